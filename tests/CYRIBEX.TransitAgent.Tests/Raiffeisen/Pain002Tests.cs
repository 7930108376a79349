/*
 * Unit tests of the regular-payment status processor: how it reads a pain.002 report into package
 * and payment statuses, and how it records a status request from a stored pain.001. They also
 * cover the JSON status answer built by MessageStatusHelper and which bank statuses count as
 * final. The Doc and Payment helpers put together pain.002 XML in which elements can be left out,
 * so each test can show which status source wins when several are present. The parsing tests share
 * one processor; the request test uses its own context and reads its change tracker without
 * saving.
 */
using System.Text;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Extensions;

namespace CYRIBEX.TransitAgent.Tests.Raiffeisen;

// The pain.002 reading rules, the status request of a pain.001, the status answer and the final statuses.
public class Pain002Tests
{
    /// <summary>
    /// The parsing tests run on this shared processor with no database behind the host; the context
    /// is only needed to construct it.
    /// </summary>
    private static readonly RegularPaymentDocumentStatusProcessor Processor = new(new UnitOfWork(new DataContext("Host=127.0.0.1")));

    /// <summary>
    /// group is inserted as-is inside OrgnlGrpInfAndSts, and payments follow it as siblings. The
    /// fixed CreDtTm is what CreateDateTime is checked against.
    /// </summary>
    private static byte[] Doc(string group, string payments = "") => Encoding.UTF8.GetBytes(
        "<Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:pain.002.001.03\"><CstmrPmtStsRpt>" +
        "<GrpHdr><CreDtTm>2026-03-01T10:20:30</CreDtTm></GrpHdr>" +
        $"<OrgnlGrpInfAndSts>{group}</OrgnlGrpInfAndSts>{payments}</CstmrPmtStsRpt></Document>");

    /// <summary>
    /// A null pmtInfSts or txSts leaves that element out entirely, so a test can force a
    /// fall-through to the next status source. The envelope's date elements feed the operation and
    /// value dates.
    /// </summary>
    private static string Payment(string id, string? pmtInfSts, string? txSts = null, string envelope = "") =>
        $"<OrgnlPmtInfAndSts><OrgnlPmtInfId>{id}</OrgnlPmtInfId>" +
        (pmtInfSts == null ? "" : $"<PmtInfSts>{pmtInfSts}</PmtInfSts>") +
        $"<TxInfAndSts>{(txSts == null ? "" : $"<TxSts>{txSts}</TxSts>")}<SplmtryData><Envlp>{envelope}</Envlp></SplmtryData></TxInfAndSts></OrgnlPmtInfAndSts>";

    /// <summary>
    /// Rows trace the precedence. A DtldSts wins over GrpSts (ACSC gives Accepted, and the group
    /// flag is false). GrpSts alone gives RJCT as Rejected with the flag set. Next comes PmtInfSts
    /// (PART gives PartiallyAccepted). With neither, TxSts ACSP gives AcceptedSettlementInProcess.
    /// </summary>
    [Theory]
    [InlineData("<NbOfTxsPerSts><DtldSts>ACSC</DtldSts></NbOfTxsPerSts><GrpSts>RJCT</GrpSts>", "PDNG", BankStatus.Accepted, false)]
    [InlineData("<GrpSts>RJCT</GrpSts>", "PDNG", BankStatus.Rejected, true)]
    [InlineData("", "PART", BankStatus.PartiallyAccepted, false)]
    [InlineData("", null, BankStatus.AcceptedSettlementInProcess, false)]
    public void ProcessPackageStatus_ReadsDetailedThenGroupThenPaymentThenTransactionStatus(string group, string? pmtInfSts, BankStatus expected, bool isGrpSts)
    {
        // The out value tells whether the status was taken from GrpSts.
        var status = Processor.ProcessPackageStatus("MSG-1", Doc(group, Payment("MSG-1-1", pmtInfSts, "ACSP",
            "<ReceiptDate>2026-03-01</ReceiptDate><OperationDate>2026-03-02</OperationDate>")), out var grp);

        Assert.Equal((expected, isGrpSts), (status.BankStatus, grp));
        // The envelope's ReceiptDate is expected as OperationDate and its OperationDate as
        // ValDate. CreateDateTime comes from the group header.
        Assert.Equal(("MSG-1", new DateTime(2026, 3, 1), new DateTime(2026, 3, 2), new DateTime(2026, 3, 1, 10, 20, 30)),
            (status.PackageDocumentNumber, status.OperationDate, status.ValDate, status.CreateDateTime));
    }

    [Fact]
    public void ProcessFullPackageStatus_MakesOneChildPerPaymentFromPmtInfSts()
    {
        // Each child's status comes from PmtInfSts rather than TxSts: the first payment's TxSts of
        // RJCT is passed over for its ACSC. Only a payment whose envelope has a ReceiptDate gets
        // an OperationDate.
        var status = Processor.ProcessFullPackageStatus("MSG-1", Doc("<GrpSts>PART</GrpSts>",
            Payment("MSG-1-1", "ACSC", "RJCT", "<ReceiptDate>2026-03-01</ReceiptDate>") +
            Payment("MSG-1-2", "RJCT") + "<StsRsnInf><AddtlInf>Неверный счёт\n</AddtlInf></StsRsnInf>"), out var isGrpSts);

        Assert.True(isGrpSts);
        Assert.Equal(BankStatus.PartiallyAccepted, status.BankStatus);
        Assert.Equal(["MSG-1-1:Accepted:3/1/2026", "MSG-1-2:Rejected:"],
            status.ChildStatuses.Select(c => $"{c.ParentDocumentNumber}:{c.BankStatus}:{c.OperationDate?.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture)}"));
        Assert.Equal("Неверный счёт; ", status.Message);
    }

    /// <summary>
    /// RJCT and CANC both map to Rejected, and an unknown code such as XXXX falls back to Default.
    /// </summary>
    [Theory]
    [InlineData("RJCT", BankStatus.Rejected)]
    [InlineData("CANC", BankStatus.Rejected)]
    [InlineData("PDNG", BankStatus.Pending)]
    [InlineData("ACWC", BankStatus.AcceptedWithChange)]
    [InlineData("ACCP", BankStatus.AcceptedCustomerProfile)]
    [InlineData("PSGN", BankStatus.PartiallySigned)]
    [InlineData("FSGN", BankStatus.FullySigned)]
    [InlineData("ATTN", BankStatus.Attention)]
    [InlineData("ACSC", BankStatus.Accepted)]
    [InlineData("DELT", BankStatus.Deleted)]
    [InlineData("NPMT", BankStatus.NotFound)]
    [InlineData("DBLC", BankStatus.Blocked)]
    [InlineData("XXXX", BankStatus.Default)]
    public void ProcessPaymentStatus_MapsTheTransactionStatusBeforeThePaymentStatus(string txSts, BankStatus expected)
    {
        // A 120-character reason is expected whole in the message, joined to the first reason with
        // "; ".
        var longText = new string('x', 120);
        // GrpSts and PmtInfSts are both ACSP, so the status that varies by row can only have come
        // from TxSts.
        var status = Processor.ProcessPaymentStatus("MSG-1-1", Doc("<GrpSts>ACSP</GrpSts>",
            Payment("MSG-1-1", "ACSP", txSts) + $"<StsRsnInf><AddtlInf>Коротко</AddtlInf><AddtlInf>{longText}</AddtlInf></StsRsnInf>"));

        Assert.Equal((expected, "MSG-1-1"), (status.BankStatus, status.ParentDocumentNumber));
        Assert.Equal("Коротко; " + longText, status.Message);
    }

    [Fact]
    public async Task CreateStatusRequestAsync_AddsOneChildPerPmtInfIdAndNothingWithoutMsgId()
    {
        var context = new DataContext("Host=127.0.0.1");
        var processor = new RegularPaymentDocumentStatusProcessor(new UnitOfWork(context));

        // The second pain.001 has an empty MsgId and is expected to add nothing, so exactly one
        // request is tracked afterwards.
        await processor.CreateStatusRequestAsync(7, Pain001("DOC-1", "MSG-1", "MSG-1-1", "MSG-1-2"));
        await processor.CreateStatusRequestAsync(7, Pain001("DOC-2", ""));

        // Nothing is saved; the added entities are read back from the context's change tracker.
        var request = Assert.Single(context.ChangeTracker.Entries<StatusRequestEntity>()).Entity;
        // The request's ExternalId is the stored document number (DOC-1), not the MsgId, while
        // each child's ExternalId is a PmtInfId.
        Assert.Equal((7, "DOC-1", RaiffeisenMessageType.PaymentRequest, BankStatus.Default),
            (request.UserId, request.ExternalId, request.MessageType, request.Status));
        Assert.Equal(["MSG-1-1", "MSG-1-2"], request.ChildStatusRequests!.Select(c => c.ExternalId));
    }

    /// <summary>
    /// Public static so that the database tests can reuse it. It writes one PmtInf per id, each
    /// holding only its PmtInfId; with no ids the message has no PmtInf at all.
    /// </summary>
    public static RequestMessageEntity Pain001(string documentNumber, string msgId, params string[] pmtInfIds) => new()
    {
        DocumentNumber = documentNumber,
        MessageType = RaiffeisenMessageType.PaymentRequest,
        Content = Encoding.UTF8.GetBytes(
            "<Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:pain.001.001.03\"><CstmrCdtTrfInitn>" +
            $"<GrpHdr><MsgId>{msgId}</MsgId></GrpHdr>" +
            string.Concat(pmtInfIds.Select(id => $"<PmtInf><PmtInfId>{id}</PmtInfId></PmtInf>")) +
            "</CstmrCdtTrfInitn></Document>")
    };

    [Fact]
    public void CreateStatusResponse_AnswersWithACommonStatusOfTheDocument()
    {
        var response = MessageStatusHelper.CreateStatusResponse("DOC-1", BankStatus.NotFound, "Нет данных");

        // The content is read back as a CommonStatus, so the answer must round-trip through the
        // same JSON model.
        var status = response.Content.ToModel<CommonStatus>();
        Assert.Equal(RaiffeisenMessageType.Status, response.MessageType);
        Assert.Equal(("DOC-1", BankStatus.NotFound, "Нет данных"), (status.ParentDocumentNumber, status.BankStatus, status.Message));
        // The raw JSON must carry a camel-case key and the enum as its name, with exactly this
        // spacing.
        Assert.Contains("\"bankStatus\": \"NotFound\"", Encoding.UTF8.GetString(response.Content));
    }

    /// <summary>
    /// CANCELED is expected not to be final, even though the CANC code maps to Rejected, which is
    /// final.
    /// </summary>
    [Theory]
    [InlineData(BankStatus.Accepted, true)]
    [InlineData(BankStatus.Rejected, true)]
    [InlineData(BankStatus.PartiallyAccepted, true)]
    [InlineData(BankStatus.Deleted, true)]
    [InlineData(BankStatus.NotFound, true)]
    [InlineData(BankStatus.DONE, true)]
    [InlineData(BankStatus.Default, false)]
    [InlineData(BankStatus.Pending, false)]
    [InlineData(BankStatus.AcceptedSettlementInProcess, false)]
    [InlineData(BankStatus.CANCELED, false)]
    public void IsFinalStatus_AnswersForTheStatusesTheAdapterReads(BankStatus status, bool final) =>
        Assert.Equal(final, status.IsFinalStatus());
}
