/*
 * Response carrying only the inherited "retcode"; no other field is read.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class CalcSignResponse : InfocryptResponse
    {

    }
}
