/*
 * Base of all responses; "retcode" is parsed into InfocryptResponseCode, and ExecuteQuery throws
 * unless it is OK.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal class InfocryptResponse
    {
        [InfocryptField("retcode")]
        public InfocryptResponseCode ResponseCode { get; set; }
    }
}
