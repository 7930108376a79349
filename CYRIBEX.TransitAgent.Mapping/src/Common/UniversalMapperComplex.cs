using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;

namespace CYRIBEX.TransitAgent.Mapping.Common;

/// <summary>
/// A registered mapper together with the criteria it serves and its priority. IsInRegistry and
/// IsCorrection are non-nullable here, unlike in GetMapperArguments.
/// </summary>
public class UniversalMapperComplex
{
    public UniversalMapper Mapper { get; set; }

    public MapperPriority Priority { get; set; }

    public string? Ogrn { get; set; }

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
    /// Тип Формат
    /// </summary>
    public FormatType? FormatType { get; set; }

    /// <summary>
    /// Тип документа подтверждения получателя/отправителя
    /// </summary>
    public DocumentType? OriginalDocumentType { get; set; }

    /// <summary>
    /// Документ передан в реестре
    /// </summary>
    public bool IsInRegistry { get; set; }

    /// <summary>
    /// Признак корректировки
    /// </summary>
    public bool IsCorrection { get; set; }

    /// <summary>
    /// Текст документа
    /// </summary>
    public string? FileText { get; set; }
}
