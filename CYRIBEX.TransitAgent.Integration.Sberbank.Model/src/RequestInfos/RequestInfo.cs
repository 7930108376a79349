/*
 * Request counters for one date, user hash and type: total calls, all errors and unauthorized
 * errors.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.RequestInfos;

public class RequestInfo
{
    public DateTime Date { get; set; }

    public string UserHash { get; set; }

    public string Type { get; set; }

    public int CountAll { get; set; }

    public int CountErrorAll { get; set; }

    public int CountErrorUnauthorize { get; set; }
}
