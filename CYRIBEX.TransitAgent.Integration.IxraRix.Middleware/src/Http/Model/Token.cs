namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Model;

/// <summary>
/// The claims of an access token that the adapter reads: the bank's user id.
/// </summary>
public class Token
{
    public string Sub { get; set; } = default!;
}
