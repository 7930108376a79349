using System.Text;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests
{
    public static class Encodings
    {
        /// <summary>
        /// On .NET 6 this code page needs the CodePages encoding provider registered before this
        /// class is first touched, or initialization throws.
        /// </summary>
        public static readonly Encoding WinEncoding = Encoding.GetEncoding("windows-1251");
    }
}
