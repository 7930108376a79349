using System.Collections.Concurrent;

namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    /// <summary>
    /// Ids arrive as one ';'-separated string.
    /// </summary>
    internal sealed class ObjIdResponse : InfocryptResponse
    {
        [InfocryptField("data")]
        public string Ids { get; set; }
    }
}
