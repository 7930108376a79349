/*
 * Holds one bank letter: number, date, text, type code and name, CRM and integration identifiers,
 * and two attachment lists.
 */
using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.BankLetters;

public class LetterFromBankDoc
{
  public string? Number { get; set; }

  /// <summary>
  /// The date stays unparsed text here.
  /// </summary>
  public string? Date { get; set; }

  public ICollection<AttachmentFile>? Attachments { get; set; }

  public IEnumerable<BfAttachment>? BfAttachments { get; set; }

  public string? CrmNumber { get; set; }
  
  public string? Text { get; set; }

  public string? TypeCode { get; set; }

  public string? TypeName { get; set; }

  public string? IntegrationId { get; set; }
}
