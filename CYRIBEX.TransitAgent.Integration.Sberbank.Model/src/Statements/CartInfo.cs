/*
 * Document details nested in a ruble transfer; RestAmount is a non-nullable decimal, so it is zero
 * when not set.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public sealed class CartInfo
{
    public string DocumentContent { get; set; }

    public string DocumentCode { get; set; }

    public string DocumentDate { get; set; }

    public string DocumentNumber { get; set; }

    public decimal RestAmount { get; set; }

    public string PaymentNumber { get; set; }
}
