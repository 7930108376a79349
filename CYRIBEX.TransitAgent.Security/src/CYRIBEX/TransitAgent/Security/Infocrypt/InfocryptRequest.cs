/*
 * Base of all requests; each subclass sets QueryId, which is sent as the "id" field.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal abstract class InfocryptRequest
    {
        [InfocryptField("id")]
        public abstract string QueryId { get; }
    }
}
