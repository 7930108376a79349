using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.CurrencyPayment;

/// <summary>
/// The currency answers are pain.002 documents as well: the group status is read as a package status, the
/// individual status as a payment status.
/// </summary>
public class CurrencyPaymentDocumentStatusProcessor : ICurrencyPaymentDocumentStatusProcessor
{
    private readonly IRegularPaymentDocumentStatusProcessor _processor;

    public CurrencyPaymentDocumentStatusProcessor(IRegularPaymentDocumentStatusProcessor processor)
    {
        _processor = processor ?? throw new ArgumentNullException(nameof(processor));
    }

    public PackageStatus ProcessGroupStatus(string msgId, byte[] content) =>
        _processor.ProcessPackageStatus(msgId, content, out _);

    public CommonStatus ProcessIndividualStatus(string pmtInfId, byte[] content) =>
        _processor.ProcessPaymentStatus(pmtInfId, content);
}
