using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

namespace CYRIBEX.TransitAgent.Mapping.Common;

/// <summary>
/// Lookup key used to choose a document mapper. Fields not set by the constructor stay null, and
/// the With methods change this same instance and return it for chaining.
/// </summary>
public class GetMapperArguments
{
    /// <summary>
    /// Тип документа, получателем которого является система АБ2.0
    /// </summary>
    public DocumentType DocumentType { get; set; }

    /// <summary>
    /// Код вида предстоящего платежа
    /// </summary>
    public PaymentType? PaymentType { get; set; }

    /// <summary>
    /// Тип валютного контракта/кредитного договора
    /// </summary>
    public CurrencyContractType? CurrencyContractType { get; set; }

    /// <summary>
    /// Тип ПС
    /// </summary>
    public BankControlStatementInfoType? BcsType { get; set; }

    /// <summary>
    /// Тип исходного формата
    /// </summary>
    public MappingDocumentFormat? SourceFormat { get; set; }

    /// <summary>
    /// Тип конечного формата
    /// </summary>
    public MappingDocumentFormat? TargetFormat { get; set; }

    /// <summary>
    /// Формат выгрузки ПС
    /// </summary>
    public FormatType? FormatType { get; set; }

    /// <summary>
    /// Тип документа подтверждения получателя/отправителя
    /// </summary>
    public DocumentType? OriginalDocumentType { get; set; }

    /// <summary>
    /// ОГРН
    /// </summary>
    public string? Ogrn { get; set; }
    
    /// <summary>
    /// В реестре
    /// </summary>   
    public bool? IsInRegistry { get; set; }

    /// <summary>
    /// Корректировка
    /// </summary>
    public bool? IsCorrection { get; set; }
    /// <summary>
    /// Тип формы
    /// </summary>
    public FormType? FormType { get; set; }

    /// <summary>
    /// TargetFormat, IsInRegistry and IsCorrection are not constructor parameters; set them through
    /// the With methods.
    /// </summary>
    public GetMapperArguments(DocumentType documentType, PaymentType? paymentType = null,
        CurrencyContractType? currencyContractType = null, BankControlStatementInfoType? bcsType = null,
        MappingDocumentFormat? sourceFormat = null, FormatType? formatType = null, DocumentType? originalDocumentType = null, string? ogrn = null, FormType? formType = null)
    {
        DocumentType = documentType;
        PaymentType = paymentType;
        CurrencyContractType = currencyContractType;
        BcsType = bcsType;
        SourceFormat = sourceFormat;
        FormatType = formatType;
        OriginalDocumentType = originalDocumentType;
        Ogrn = ogrn;
        FormType = formType;
    }

    public GetMapperArguments WithTargetFormat(MappingDocumentFormat? targetFormat)
    {
        TargetFormat = targetFormat;
        return this;
    }

    public GetMapperArguments WithIsInRegistry(bool? inRegistry)
    {
        IsInRegistry = inRegistry;

        return this;
    }

    public GetMapperArguments WithIsCorrection(bool? inCorrection)
    {
        IsCorrection = inCorrection;

        return this;
    }

    public GetMapperArguments WithFormatType(FormatType? formatType)
    {
        FormatType = formatType;
        return this;
    }
}
