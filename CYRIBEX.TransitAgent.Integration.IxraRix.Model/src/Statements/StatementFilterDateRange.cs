/*
 * Date range bounds kept as optional strings, not DateTime values.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class StatementFilterDateRange
    {
        public string? From { get; set; }
        public string? To { get; set; }
    }
}
