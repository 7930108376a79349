namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Enums;

/// <summary>
/// Media type of a body posted to the bank.
/// </summary>
public enum ContentType
{
    Json,
    Xml
}
