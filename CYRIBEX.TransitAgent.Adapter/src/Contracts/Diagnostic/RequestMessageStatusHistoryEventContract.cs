/*
 * One status change of a request message: its time, its status and an optional description.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;

namespace CYRIBEX.TransitAgent.Adapter.Contracts.Diagnostic;

public class RequestMessageStatusHistoryEventContract
{
    public DateTime DateTime { get; set; }
    public MessageStatus Status { get; set; }
    public string? Description { get; set; } 
}
