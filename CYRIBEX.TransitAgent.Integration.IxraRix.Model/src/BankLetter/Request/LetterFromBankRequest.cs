/*
 * Query for letters from the bank: an optional Filter that narrows by a date range and can
 * restrict to unread letters.
 */
using System;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class DateRange
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }

    public class Filter
    {
        public DateRange DateRange { get; set; }
        public bool UnreadOnly { get; set; }
    }

    public class LetterFromBankRequest
    {
        public Filter? Filter { get; set; }
    }
}
