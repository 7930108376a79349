namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter.Requests;

/// <summary>
/// Содержимое запроса на проверку конечных счетов в T-банке
/// </summary>
public class CheckAccountsExistRequestContent
{
    /// <summary>
    /// USERHASH
    /// </summary>
    public string UserHash { get; set; }

    /// <summary>
    /// Список кошельков для проверки
    /// </summary>
    public string[] AccountNumbers { get; set; }
}
