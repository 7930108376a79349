/*
 * Date range together with the RequestInfo counter rows that belong to it.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.RequestInfos;

public class RequestInfosResponse
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public RequestInfo[] RequestInfos { get; set; }
}
