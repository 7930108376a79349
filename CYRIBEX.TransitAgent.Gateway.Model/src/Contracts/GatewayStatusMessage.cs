/*
 * Plain data contract that pairs a conversation id with a severity level and a message text.
 */
using CYRIBEX.TransitAgent.Gateway.Model.Enums;

namespace CYRIBEX.TransitAgent.Gateway.Model.Contracts
{
	public class GatewayStatusMessage
	{
		public string ConversationId { get; set; }
		
		public Severity Severity { get; set; }
		
		public string Message { get; set; }
	}
}
