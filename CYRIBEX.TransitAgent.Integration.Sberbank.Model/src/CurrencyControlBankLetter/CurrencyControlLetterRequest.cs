/*
 * Describes a currency-control letter to be sent to the bank: sender details, subject and text,
 * digest signatures, BfAttachment entries, and two LinkedDoc references, one to a referenced
 * document and one to the root message.
 */
using System;
using System.Collections.Generic;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CurrencyControlBankLetter;

public class CurrencyControlLetterRequest {
  public string AuthPersonName { get; set; }

  public string AuthPersonTelfax { get; set; }

  /// <summary>
  /// Typed as DateTime, unlike the string Date on CurrencyControlLetterFromBank, so a date taken
  /// from an incoming letter must be parsed before it can be used here.
  /// </summary>
  public System.DateTime Date { get; set; }

  public List<DigestSignature> DigestSignatures { get; set; }

  public string ExternalId { get; set; }

  public string Number { get; set; }

  public string OrgName { get; set; }

  public LinkedDoc RefDocument { get; set; }

  public LinkedDoc RootMessage { get; set; }

  public string Subject { get; set; }

  public string Text { get; set; }
  
  public IEnumerable<BfAttachment> BfAttachments { get; set; }
}
