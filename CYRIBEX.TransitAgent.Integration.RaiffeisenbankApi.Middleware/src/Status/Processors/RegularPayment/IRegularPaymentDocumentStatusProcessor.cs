using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;

/// <summary>
/// Ruble payments: the status request of a pain.001 message and the reading of the bank's pain.002 answers.
/// </summary>
public interface IRegularPaymentDocumentStatusProcessor
{
    /// <summary>
    /// Adds a status request with one child per PmtInfId of the pain.001 in requestMessage.Content.
    /// </summary>
    Task CreateStatusRequestAsync(int userId, RequestMessageEntity requestMessage,
        BankStatus currentBankStatus = BankStatus.Default, CancellationToken cancellationToken = default);

    /// <summary>
    /// The package status of a pain.002; isGrpSts tells whether it came from GrpSts.
    /// </summary>
    PackageStatus ProcessPackageStatus(string number, byte[] content, out bool isGrpSts);

    /// <summary>
    /// The package status of a full pain.002 with one child status per OrgnlPmtInfAndSts.
    /// </summary>
    PackageStatus ProcessFullPackageStatus(string number, byte[] content, out bool isGrpSts);

    /// <summary>
    /// The status of one payment from a pain.002.
    /// </summary>
    CommonStatus ProcessPaymentStatus(string number, byte[] content);
}
