/*
 * Checks the Sberbank model helpers by calling them directly with fixed inputs. The helpers
 * covered are the BankStatus final-status and description lookups, the UploadBankStatus success
 * and error checks, the routing of SberbankMessageType to a document type and category, the choice
 * of UploadSubType, reading a request's blob content, and money formatting. Each test builds its
 * own values and shares no state, so the tests can run in any order. Inputs with no mapping are
 * expected to throw NotImplementedException, and the tests assert that as part of the contract.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Extensions;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Enums;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Helpers;

namespace CYRIBEX.TransitAgent.Tests.Sberbank;

public class SberbankModelTests
{
    /// <summary>
    /// Only IMPLEMENTED, DELAYED and REFUSEDBYBANK count as final. ACCEPTED is an intermediate
    /// state, and UNKNOWN is not treated as final either.
    /// </summary>
    [Theory]
    [InlineData(BankStatus.IMPLEMENTED, true)]
    [InlineData(BankStatus.DELAYED, true)]
    [InlineData(BankStatus.REFUSEDBYBANK, true)]
    [InlineData(BankStatus.ACCEPTED, false)]
    [InlineData(BankStatus.UNKNOWN, false)]
    public void IsFinalStatus(BankStatus status, bool expected)
    {
        Assert.Equal(expected, status.IsFinalStatus());
    }

    [Fact]
    public void ReadmeExample_RoutesAMessageAndDescribesStatuses()
    {
        // --- the README example, as written ---
        var message = new SberbankExchangeMessage { DocumentNumber = "ST-1", MessageType = SberbankMessageType.StatementResponse };
        // the terminal's document type and category for a message from the bank
        DocumentType type = message.MessageType.GetDocumentType();
        DocumentCategory category = message.MessageType.GetDocumentCategory();
        // the bank's status: its name and text, and whether it is final
        var (name, description) = BankStatus.ACCEPTED.GetDescription();
        bool final = BankStatus.ACCEPTED.IsFinalStatus();
        // an upload's status
        bool uploaded = UploadBankStatus.SIGNED.IsSuccessStatus();
        Console.WriteLine($"{message.DocumentNumber}: {type} ({category}); {name}: {description}, final: {final}; uploaded: {uploaded}");
        // --- end of the example ---

        Assert.Equal((DocumentType.Statement, DocumentCategory.BankStatement), (type, category));
        // ACCEPTED has its own name and text and is not final, which agrees with the IsFinalStatus
        // theory above.
        Assert.Equal(("Принят", "Электронный документ принят на стороне Банка", false), (name, description, final));
        Assert.True(uploaded);
    }

    [Fact]
    public void GetDescription_UnmappedStatus()
    {
        // A status with no mapping still returns a name and text pair instead of throwing, so
        // callers always get something to display.
        Assert.Equal(("Ошибка", "Статус не распознан"), BankStatus.UNKNOWN.GetDescription());
    }

    /// <summary>
    /// Success and error are not complementary. UPLOADING is neither, so a caller must check both
    /// to tell a pending upload from a finished one.
    /// </summary>
    [Theory]
    [InlineData(UploadBankStatus.ATTACHING, true, false)]
    [InlineData(UploadBankStatus.SIGNED, true, false)]
    [InlineData(UploadBankStatus.ANTIVIRUS_ERROR, false, true)]
    [InlineData(UploadBankStatus.UPLOADING, false, false)]
    public void UploadStatusChecks(UploadBankStatus status, bool success, bool error)
    {
        Assert.Equal(success, status.IsSuccessStatus());
        Assert.Equal(error, status.IsErrorStatus());
        // the second copy, kept for callers of its namespace, agrees
        Assert.Equal(success, Integration.Sberbank.Model.Enums.Extensions.UploadBankStatusExtensions.IsSuccessStatus(status));
        Assert.Equal(error, Integration.Sberbank.Model.Enums.Extensions.UploadBankStatusExtensions.IsErrorStatus(status));
    }

    /// <summary>
    /// None of these four types is imported in the module. CurrencyControlLetterFromBankResponse
    /// shares the LetterFromBank type but falls in the Common category, so the category cannot be
    /// derived from the type alone.
    /// </summary>
    [Theory]
    [InlineData(SberbankMessageType.StatementResponse, DocumentType.Statement, DocumentCategory.BankStatement)]
    [InlineData(SberbankMessageType.LetterFromBankResponse, DocumentType.LetterFromBank, DocumentCategory.LetterFromBank)]
    [InlineData(SberbankMessageType.CurrencyControlLetterFromBankResponse, DocumentType.LetterFromBank, DocumentCategory.Common)]
    [InlineData(SberbankMessageType.UploadResponse, DocumentType.AttachmentTransit, DocumentCategory.Common)]
    public void MessageType_RoutesToDocumentTypeAndCategory(SberbankMessageType type, DocumentType documentType, DocumentCategory category)
    {
        Assert.False(type.IsImportInModule());
        Assert.Equal(documentType, type.GetDocumentType());
        Assert.Equal(category, type.GetDocumentCategory());
    }

    [Fact]
    public void MessageType_ImportInModuleAndUnmapped()
    {
        // DictionaryResponse is the one type here for which IsImportInModule is true.
        Assert.True(SberbankMessageType.DictionaryResponse.IsImportInModule());
        // AccountInfosResponse has no document type, and GetDocumentType throws instead of
        // returning a default.
        Assert.Throws<NotImplementedException>(() => SberbankMessageType.AccountInfosResponse.GetDocumentType());
    }

    /// <summary>
    /// For BankLetter the subtype depends on the letter type: None gives the generic letter and
    /// CurrencyControl gives the currency-control message. CurrencyOperations resolves even with a
    /// null letter type.
    /// </summary>
    [Theory]
    [InlineData(DocumentType.BankLetter, BankLetterType.None, UploadSubType.GenericLetterToBank)]
    [InlineData(DocumentType.BankLetter, BankLetterType.CurrencyControl, UploadSubType.CCMessageToBank)]
    [InlineData(DocumentType.CurrencyOperations, null, UploadSubType.CurrencyOperationDetails)]
    [InlineData(DocumentType.InternalControlList, BankLetterType.None, UploadSubType.InternalControlStatement)]
    public void GetSubType(DocumentType type, BankLetterType? letterType, UploadSubType expected)
    {
        Assert.Equal(expected, type.GetSubType(letterType));
    }

    /// <summary>
    /// A BankLetter needs a recognised letter type, so null or DEFAULT throws. Statement has no
    /// upload subtype at all.
    /// </summary>
    [Theory]
    [InlineData(DocumentType.BankLetter, null)]
    [InlineData(DocumentType.BankLetter, BankLetterType.DEFAULT)]
    [InlineData(DocumentType.Statement, null)]
    public void GetSubType_ThrowsForUnmappedDocument(DocumentType type, BankLetterType? letterType)
    {
        Assert.Throws<NotImplementedException>(() => type.GetSubType(letterType));
    }

    [Fact]
    public void ConvertContent_ReadsPayloadAndNullContent()
    {
        // The content is serialised with ToBlob and read back through ConvertContent, and the
        // round trip must keep both the string and the byte array.
        var request = new SberbankRequest
        {
            Type = SberbankRequestType.CertificateRequestCreateRequest,
            Content = new CertificateRequestCreateRequest { UserHash = "u1", Request = new byte[] { 1, 2 } }.ToBlob()
        };

        var content = request.ConvertContent<CertificateRequestCreateRequest>()!;

        Assert.Equal("u1", content.UserHash);
        Assert.Equal(new byte[] { 1, 2 }, content.Request);
        // A request built without Content returns null instead of throwing. That is why the
        // null-forgiving operator is applied only to the filled request.
        Assert.Null(new SberbankRequest().ConvertContent<CertificateRequestCreateRequest>());
    }

    [Fact]
    public void MoneyAmounts_UseInvariantTwoDecimals()
    {
        // Amounts always use two decimals and a dot, whatever the culture: 1500 becomes 1500.00
        // and 7.1 becomes 7.10.
        Assert.Equal("1500.00", new MoneyAmount { Amount = 1500m }.GetAmountString());
        Assert.Equal("7.10", new NullableMoneyAmount { Amount = 7.1m }.ToString());
        // A NullableMoneyAmount with no amount returns null from ToString, not an empty string.
        Assert.Null(new NullableMoneyAmount().ToString());
    }
}
