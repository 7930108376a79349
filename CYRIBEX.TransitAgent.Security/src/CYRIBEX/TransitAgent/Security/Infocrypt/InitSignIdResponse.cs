namespace CYRIBEX.TransitAgent.Security.Infocrypt 
{
    /// <summary>
    /// Carries only the return code.
    /// </summary>
    internal sealed class InitSignIdResponse : InfocryptResponse
    {
    }
}
