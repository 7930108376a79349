/*
 * Response with no fields beyond the inherited "retcode", which ExecuteQuery checks.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class CalcSignIdResponse : InfocryptResponse
    {

    }
}
