// Stand-in for the IxraRix bank: the clients (organisations) the bank knows, with their API credentials and accounts.
namespace IxraRixBank;

public class BankOptions
{
    public int AccessTokenLifetimeSeconds { get; set; } = 3600;
    public int PrimaryTokenLifetimeSeconds { get; set; } = 300;
    public List<BankClient> Clients { get; set; } = new();
}

public class BankClient
{
    public string ClientId { get; set; } = "";
    public string ClientSecret { get; set; } = "";
    public long Id { get; set; }
    public string BriefName { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Inn { get; set; } = "";
    public string Kpp { get; set; } = "";
    public string Ogrn { get; set; } = "";
    public string Okpo { get; set; } = "";
    public string Oktmo { get; set; } = "";
    public List<BankAccount> Accounts { get; set; } = new();
}

public class BankAccount
{
    public string Number { get; set; } = "";
    public string Bic { get; set; } = "";
    public string Currency { get; set; } = "RUB";
    public long AccountGroup { get; set; }
    public string GroupName { get; set; } = "";
}
