/*
 * Date range, start and end, for which request counters are asked.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.RequestInfos;

public class RequestInfosRequest
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
