/*
 * Describes a canceled payment by message id, number, amount and date, each of which can be read
 * and set.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface ICanceledPayment
    {
        public string MessageId { get; set; }
        public string Number { get; set; }
        public decimal Amount { get;  set; }
        public DateTime Date { get;  set; }
    }
}
