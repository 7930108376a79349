using System.Text;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests
{
    public static class Encodings
    {
        /// <summary>
        /// This code page needs the CodePages encoding provider, which is registered here before
        /// the encoding is first fetched.
        /// </summary>
        public static readonly Encoding WinEncoding;

        static Encodings()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            WinEncoding = Encoding.GetEncoding("windows-1251");
        }
    }
}
