using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.CurrencyPayment;

/// <summary>
/// Currency payments: the reading of the bank's pain.002 group and individual status answers.
/// </summary>
public interface ICurrencyPaymentDocumentStatusProcessor
{
    PackageStatus ProcessGroupStatus(string msgId, byte[] content);

    CommonStatus ProcessIndividualStatus(string pmtInfId, byte[] content);
}
