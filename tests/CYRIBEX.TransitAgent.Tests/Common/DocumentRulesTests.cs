/*
 * Checks the document status and type rules. Whether a status is final depends on the document
 * type. The file also covers error and in-work sets, error headers, the status order index and
 * Russian descriptions, with separate texts for the SPFS category. It tests the mapping between
 * payment and document types and from document type to category, and employee status texts,
 * including the exception for an undefined value.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;

namespace CYRIBEX.TransitAgent.Tests.Common;

public class DocumentRulesTests
{
    /// <summary>
    /// With no type, DONE is final and UNK_RECEIVED is not; for BankLetter, NACCEPT is not final;
    /// for CurrencyContract it is the other way round, with UNK_RECEIVED final and DONE not.
    /// </summary>
    [Theory]
    [InlineData(DocumentStatus.DONE, null, true)]
    [InlineData(DocumentStatus.UNK_RECEIVED, null, false)]
    [InlineData(DocumentStatus.NACCEPT, DocumentType.BankLetter, false)]
    [InlineData(DocumentStatus.DONE, DocumentType.BankLetter, true)]
    [InlineData(DocumentStatus.UNK_RECEIVED, DocumentType.CurrencyContract, true)]
    [InlineData(DocumentStatus.DONE, DocumentType.CurrencyContract, false)]
    public void IsFinalStatus_DependsOnDocumentType(DocumentStatus status, DocumentType? type, bool expected)
    {
        Assert.Equal(expected, status.IsFinalStatus(type));
    }

    [Fact]
    public void StatusSets_ErrorChecksAndOrder()
    {
        Assert.True(DocumentStatus.CONVERT_ERROR.IsErrorStatus());
        Assert.False(DocumentStatus.DONE.IsErrorStatus());
        Assert.True(DocumentStatus.DRAFT.IsNotSentToBank());
        Assert.Contains(DocumentStatus.ACCEPTED, DocumentStatusExtensions.InWorkStatuses);
        Assert.Null(DocumentStatus.ACCEPTED.GetErrorHeader());
        // Only some statuses have an error header: ACCEPTED has none, while DUPLICATE's header
        // starts with "Убедитесь".
        Assert.StartsWith("Убедитесь", DocumentStatus.DUPLICATE.GetErrorHeader());
        // The index orders statuses along their path; REJECTED gets int.MaxValue, so it sorts
        // last, and DRAFT gets -1, outside the order.
        Assert.True(DocumentStatus.SENTTONSD.GetOrderIndex() < DocumentStatus.DELIVERED.GetOrderIndex());
        Assert.Equal(int.MaxValue, DocumentStatus.REJECTED.GetOrderIndex());
        Assert.Equal(-1, DocumentStatus.DRAFT.GetOrderIndex());
    }

    /// <summary>
    /// SPFS replaces the recipient wording of SENTTODEST and DELIVERED with service-bureau texts,
    /// while DONE reads the same for every category.
    /// </summary>
    [Theory]
    [InlineData(DocumentStatus.SENTTODEST, DocumentCategory.SPFS, "Направлено в сервис-бюро")]
    [InlineData(DocumentStatus.SENTTODEST, DocumentCategory.GENERIC, "Направлено получателю")]
    [InlineData(DocumentStatus.DELIVERED, DocumentCategory.SPFS, "Доставлено в сервис-бюро")]
    [InlineData(DocumentStatus.DONE, DocumentCategory.SPFS, "Исполнено")]
    public void StatusDescription_UsesSpfsTextsForSpfsCategory(DocumentStatus status, DocumentCategory category, string expected)
    {
        Assert.Equal(expected, status.Description(category));
    }

    [Fact]
    public void StatusDescription_CoversEveryMember()
    {
        // Every member needs a non-empty description, so a member added without a text fails here.
        foreach (var status in Enum.GetValues<DocumentStatus>())
        {
            Assert.False(string.IsNullOrEmpty(status.Description()));
        }
    }

    [Fact]
    public void DocumentTypeDescription_CoversEveryMember()
    {
        foreach (var type in Enum.GetValues<DocumentType>())
        {
            Assert.False(string.IsNullOrEmpty(type.Description()));
        }
    }

    [Fact]
    public void PaymentTypes_MapBothWays()
    {
        // Each payment document type maps to a payment type and back to itself; a non-payment type
        // such as Statement maps to null.
        foreach (var type in DocumentTypeExtensions.PaymentDocumentTypes)
        {
            Assert.True(type.IsPayment());
            Assert.Equal(type, type.ToPaymentType()!.Value.ToDocumentType());
        }

        Assert.False(DocumentType.Statement.IsPayment());
        Assert.Null(DocumentType.Statement.ToPaymentType());
    }

    /// <summary>
    /// Different payment document types, such as Svo and PaymentCurrencyBuy, share the PAYMENT
    /// category, and a type with no specific category falls to GENERIC.
    /// </summary>
    [Theory]
    [InlineData(DocumentType.StatementRequest, DocumentCategory.CAMT)]
    [InlineData(DocumentType.Svo, DocumentCategory.PAYMENT)]
    [InlineData(DocumentType.PaymentCurrencyBuy, DocumentCategory.PAYMENT)]
    [InlineData(DocumentType.BankLetter, DocumentCategory.BANKLETTER)]
    [InlineData(DocumentType.Deposit, DocumentCategory.DEPOSIT)]
    [InlineData(DocumentType.SpfsSwiftMX, DocumentCategory.SPFS)]
    [InlineData(DocumentType.Notice, DocumentCategory.GENERIC)]
    public void MapToCategory(DocumentType type, DocumentCategory expected)
    {
        Assert.Equal(expected, type.MapToCategory());
    }

    [Fact]
    public void EmployeeStatusText_KnownAndUnknown()
    {
        // UNKNOWN has an empty text, while a value outside the enum, such as 999, throws
        // NotImplementedException.
        Assert.Equal("счетОтсутствует", EmployeeStatus.MISSING_ACCOUNT.GetStatusText());
        Assert.Equal(string.Empty, EmployeeStatus.UNKNOWN.GetStatusText());
        Assert.Throws<NotImplementedException>(() => ((EmployeeStatus)999).GetStatusText());
    }
}
