/*
 * Response that adds an int parsed from "data_length" to the inherited "retcode".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class AddSignDataResponse : InfocryptResponse
    {
        [InfocryptField("data_length")]
        public int DataLength { get; set; }
    }
}
