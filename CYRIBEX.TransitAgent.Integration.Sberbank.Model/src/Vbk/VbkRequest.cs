namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Vbk;

/// <summary>
/// Carries only the identifier; per its summary it may be either the outside or the inside form,
/// and nothing here records which.
/// </summary>
public sealed class VbkRequest
{
    /// <summary>
    /// Индентификатор, приешний (Outside) или внутренний (Inside).
    /// </summary>
    public string ExternalId { get; set; }
}
