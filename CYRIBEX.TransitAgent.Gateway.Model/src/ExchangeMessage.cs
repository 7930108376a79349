/*
 * Settable implementation of IExchangeMessage, letting callers fill the members that the interface
 * exposes read-only.
 */
namespace CYRIBEX.TransitAgent.Gateway.Model
{
	public class ExchangeMessage : IExchangeMessage
	{
		public string ExternalId { get; set; }
		
		public int AdapterId { get; set; }
		
		public byte[] Content { get; set; }
	}
}
