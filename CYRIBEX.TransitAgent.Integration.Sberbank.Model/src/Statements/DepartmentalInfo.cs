/*
 * Departmental details nested in a ruble transfer, all held as strings, so codes, periods and
 * dates reach callers unparsed.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public sealed class DepartmentalInfo
{
    public string Uip { get; set; }

    public string DrawerStatus101 { get; set; }

    public string Kbk { get; set; }

    public string Oktmo { get; set; }

    public string ReasonCode106 { get; set; }

    public string TaxPeriod107 { get; set; }

    public string DocNumber108 { get; set; }

    public string DocDate109 { get; set; }

    public string PaymentKind110 { get; set; }
}
