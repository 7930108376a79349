/*
 * Read-only view of an exchanged message: an external id, an adapter number and raw byte content.
 */
namespace CYRIBEX.TransitAgent.Gateway.Model;

public interface IExchangeMessage
{
	string ExternalId { get; }
	int AdapterId { get; }
	byte[] Content { get; }
}
