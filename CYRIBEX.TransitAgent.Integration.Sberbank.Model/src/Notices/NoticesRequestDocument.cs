/*
 * Asks for the notices of one account on one non-nullable date.
 */
using System;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Notices;

public class NoticesRequestDocument
{
    public string AccountNumber { get; set; }

    public DateTime NoticesDate { get; set; }
}
