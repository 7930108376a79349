/*
 * Fixed numeric adapter identifiers with explicit values, with 1 reserved for the gateway.
 */
namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    public enum AdapterId : int
    {
        Gateway = 1,
        Sberbank = 2,
        Raiffeisenbank = 3,
        Ralmebex = 4,
        Brasatro = 5,
        Solvonia = 6,
        VtbMsb = 7,
        BankRussiaApi = 8,
    }
}
