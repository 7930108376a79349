/*
 * Turns ISO 20022 payment XML into status records for regular payments. CreateStatusRequestAsync
 * reads an outgoing initiation message and queues a StatusRequestEntity with one child per payment
 * block. The three Process methods parse a bank status report into PackageStatus or CommonStatus
 * values. All three share the same private helpers: MapStatus converts the bank's four-letter
 * code, GetCreateDateTime reads the report header, GetStatusDescription joins the reason texts,
 * and the date helpers read supplementary data under a payment block. The class keeps no state
 * besides the unit of work, which only CreateStatusRequestAsync uses.
 */
using System.Xml.Linq;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using CYRIBEX.TransitAgent.Mapping.Helpers;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;

/// <summary>
/// Represents a processor for handling regular payment status requests.
/// </summary>
public class RegularPaymentDocumentStatusProcessor : IRegularPaymentDocumentStatusProcessor
{
    /// <summary>
    /// Used only by CreateStatusRequestAsync to reach the status request repository.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;

    /// <summary>
    /// Initializes a new instance of the <see cref="RegularPaymentDocumentStatusProcessor"/> class.
    /// </summary>
    /// <param name="unitOfWork">The unit of work instance.</param>
    public RegularPaymentDocumentStatusProcessor(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <inheritdoc />
    public async Task CreateStatusRequestAsync(
        int userId,
        RequestMessageEntity requestMessage,
        BankStatus currentBankStatus = BankStatus.Default,
        CancellationToken cancellationToken = default)
    {
        await using var stream = new MemoryStream(requestMessage.Content);
        var payment = XDocument.Load(stream);
        var msgId = payment.Root?.GetXPathElement("/Document/CstmrCdtTrfInitn/GrpHdr/MsgId")?.Value;

        // Without a group message id the request is not queued at all; the id is only a guard and
        // is not stored, since ExternalId comes from DocumentNumber.
        if (string.IsNullOrEmpty(msgId))
        {
            return;
        }

        // One child per PmtInfId; a message with no payment blocks yields a request with an empty
        // child array.
        var partIds = payment.Root?.GetXPathElements("/Document/CstmrCdtTrfInitn/PmtInf/PmtInfId")?
            .Select(e => e.Value) ?? Enumerable.Empty<string>();
        var childPartRequests = partIds
            .Select(id => new ChildStatusRequestEntity { ExternalId = id })
            .ToArray();
        // Both timestamps are local time, so the request is due for its first poll immediately.
        var statusRequest = new StatusRequestEntity
        {
            UserId = userId,
            MessageType = requestMessage.MessageType,
            ExternalId = requestMessage.DocumentNumber,
            CreateDateTime = DateTime.Now,
            NextRequestDateTime = DateTime.Now,
            Status = currentBankStatus,
            ChildStatusRequests = childPartRequests
        };

        // Only adds the entity to the repository; no save is issued here.
        await _unitOfWork.StatusRequestRepository.AddAsync(statusRequest, cancellationToken);
    }

    /// <inheritdoc />
    public PackageStatus ProcessPackageStatus(
        string number,
        byte[] content,
        out bool isGrpSts)
    {
        isGrpSts = false;
        using var stream = new MemoryStream(content);
        var xml = XDocument.Load(stream);
        // Status precedence is DtldSts first, then GrpSts, then PmtInfSts, then TxSts; isGrpSts is
        // set only when a non-blank GrpSts value is the one used.
        string? txSts = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlGrpInfAndSts/NbOfTxsPerSts/DtldSts")?.Value;
        if (string.IsNullOrWhiteSpace(txSts))
        {
            txSts = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlGrpInfAndSts/GrpSts")?.Value;
            if (!string.IsNullOrWhiteSpace(txSts))
            {
                isGrpSts = true;
            }
        }

        // The ??= operator fills only a null, so a GrpSts that is present but blank is kept and
        // maps to Default instead of falling through to the payment-level codes.
        txSts ??= xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts/PmtInfSts")?.Value 
                 ?? xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts/TxInfAndSts/TxSts")?.Value;

        // The operation and value dates come from this payment block; when it is missing both stay
        // null.
        var statusElement = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts");

        return new PackageStatus
        {
            PackageDocumentNumber = number,
            BankStatus = MapStatus(txSts),
            CreateDateTime = GetCreateDateTime(xml.Root),
            OperationDate = GetOperationDate(statusElement),
            ValDate = GetValDate(statusElement),
            Message = GetStatusDescription(xml.Root),
            ChildStatuses = new List<CommonStatus>()
        };
    }

    /// <inheritdoc />
    public PackageStatus ProcessFullPackageStatus(
        string number,
        byte[] content,
        out bool isGrpSts)
    {
        isGrpSts = false;
        using var stream = new MemoryStream(content);
        var xml = XDocument.Load(stream);
        string? txSts = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlGrpInfAndSts/NbOfTxsPerSts/DtldSts")?.Value;
        if (string.IsNullOrWhiteSpace(txSts))
        {
            txSts = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlGrpInfAndSts/GrpSts")?.Value;
            // Unlike ProcessPackageStatus, isGrpSts becomes true whenever DtldSts is blank, even
            // if GrpSts is absent too, and no payment-level code is tried as a fallback.
            isGrpSts = true;
        }

        // Each OrgnlPmtInfAndSts element becomes one child status; package-level operation and
        // value dates are left unset.
        var txElements = xml.GetXPathElements("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts");
            
        return new PackageStatus
        {
            PackageDocumentNumber = number,
            BankStatus = MapStatus(txSts),
            CreateDateTime = GetCreateDateTime(xml.Root),
            Message = GetStatusDescription(xml.Root),
            ChildStatuses = txElements.Select(GetChildStatus).ToList()
        };
    }

    /// <inheritdoc />
    public CommonStatus ProcessPaymentStatus(
        string number,
        byte[] content)
    {
        using var stream = new MemoryStream(content);
        var xml = XDocument.Load(stream);
        // Here the transaction code TxSts wins over PmtInfSts, the reverse of the package fallback
        // order.
        var txSts = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts/TxInfAndSts/TxSts")?.Value ?? xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts/PmtInfSts")?.Value;
        var statusElement = xml.GetXPathElement("/Document/CstmrPmtStsRpt/OrgnlPmtInfAndSts");

        return new CommonStatus
        {
            ParentDocumentNumber = number,
            BankStatus = MapStatus(txSts),
            CreateDateTime = GetCreateDateTime(xml.Root),
            OperationDate = GetOperationDate(statusElement),
            ValDate = GetValDate(statusElement),
            Message = GetStatusDescription(xml.Root)
        };
    }

    private static DateTime? GetOperationDate(XElement? xml)
    {
        // Reads ReceiptDate relative to the given payment block; a missing block, a missing
        // element or unparsable text gives null.
        var operationDateValue = xml?.GetXPathElement("./TxInfAndSts/SplmtryData/Envlp/ReceiptDate")?.Value;
        return !DateTime.TryParse(operationDateValue, out DateTime operationDate) ? null : operationDate;
    }
    
    private static DateTime? GetValDate(XElement? xml)
    {
        // The value date is read from the OperationDate element, not from ReceiptDate.
        var operationDateValue = xml?.GetXPathElement("./TxInfAndSts/SplmtryData/Envlp/OperationDate")?.Value;
        return !DateTime.TryParse(operationDateValue, out DateTime valDate) ? null : valDate;
    }

    private static DateTime GetCreateDateTime(XElement? document)
    {
        var creationDateValue = document.FindElement("GrpHdr").FindElement("CreDtTm")?.Value;
        // A missing or unparsable CreDtTm falls back to the current local time, so the result is
        // never null.
        return !DateTime.TryParse(creationDateValue, out DateTime creationTime) ? DateTime.Now : creationTime;
    }

    private static string? GetStatusDescription(XElement? xml)
    {
        if (xml == null)
        {
            return null;
        }

        XNamespace ns = xml.GetDefaultNamespace();

        // Every StsRsnInf anywhere under the root counts, with names resolved in the root's
        // default namespace.
        var statusInfoElements = xml.Descendants(ns + "StsRsnInf");
        // Texts under 100 characters lose trailing newlines and get a separator, so 'Bad IBAN\n'
        // becomes 'Bad IBAN; '; longer texts are appended unchanged with no separator.
        var finalDescription = statusInfoElements
            .SelectMany(stsRsnInf => stsRsnInf.Elements(ns + "AddtlInf").Select(b => b.Value.Length < 100
                ? b.Value.TrimEnd('\n') + "; "
                : b.Value));
        
        // Returns an empty string, not null, when no reason text exists.
        return string.Concat(finalDescription);
    }

    #region Helpers

    private static BankStatus MapStatus(string? statusCode)
    {
        // Unknown or null codes map to Default; RJCT and CANC both map to Rejected.
        return statusCode switch
        {
            "RJCT" => BankStatus.Rejected,
            "PDNG" => BankStatus.Pending,
            "ACWC" => BankStatus.AcceptedWithChange,
            "ACCP" => BankStatus.AcceptedCustomerProfile,
            "PSGN" => BankStatus.PartiallySigned,
            "FSGN" => BankStatus.FullySigned,
            "ACSP" => BankStatus.AcceptedSettlementInProcess,
            "ATTN" => BankStatus.Attention,
            "PART" => BankStatus.PartiallyAccepted,
            "ACSC" => BankStatus.Accepted,
            "DELT" => BankStatus.Deleted,
            "NPMT" => BankStatus.NotFound,
            "DBLC" => BankStatus.Blocked,
            "CANC" => BankStatus.Rejected,
            _ => BankStatus.Default
        };
    }

    private static CommonStatus GetChildStatus(XElement pmtInf)
    {
        // Child entries carry no creation time or message; the id is later matched against
        // ChildStatusRequestEntity.ExternalId.
        var parentDocumentNumber = pmtInf.GetXPathElement("./OrgnlPmtInfId")?.Value;
        var pmtInfSts = pmtInf.GetXPathElement("./PmtInfSts")?.Value;

        return new CommonStatus
        {
            ParentDocumentNumber = parentDocumentNumber,
            OperationDate = GetOperationDate(pmtInf),
            ValDate = GetValDate(pmtInf),
            BankStatus = MapStatus(pmtInfSts)
        };
    }

    #endregion
}
