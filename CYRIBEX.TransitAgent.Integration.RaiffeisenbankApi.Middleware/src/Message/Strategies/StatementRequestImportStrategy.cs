/*
 * Answers a statement request for one account and one day. It fetches that day's account
 * statement, attaches a "transactions" array gathered page by page to the first statement, and
 * stores the JSON as a StatementResponse on the request message. When the date is today, both
 * paths switch to their intraday variants. A 404 on the account or an empty statement list gets a
 * Status response instead. All three paths return Received, so the outcome is known only from the
 * response set on the request message.
 */
using System.Globalization;
using System.Net;
using System.Text;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Statements;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Strategies;

public class StatementRequestImportStrategy : IMessageImportStrategy
{
    private readonly IApiClient _client;

    public RaiffeisenMessageType MessageType => RaiffeisenMessageType.StatementRequest;

    public StatementRequestImportStrategy(IApiClient client)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
    }

    public async Task<Adapter.Enums.MessageStatus> ExecuteAsync(
	    RequestMessageEntity requestMessage, int userId, CancellationToken cancellationToken = default)
    {
	    ArgumentNullException.ThrowIfNull(requestMessage);
	    
	    var request = requestMessage.Content.ToModel<StatementRequest>();

	    // получаем счёт за день
	    var statementDate = request.StatementDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	    // The from and to values are the same day, with limit 1 and offset 0, so at most one
	    // statement record is asked for.
	    var queryParams = new Dictionary<string, object>
	    {
		    ["fields"] = "DocumentNumber, AccountNumber, Date, Currency, IncomeBalance, IncomeBalanceRur, " +
			    "CreditAmount, CreditAmountRur, CreditDocumentsCount, DebitAmount, DebitAmountRur, " +
			    "DebitDocumentsCount, OutcomeBalance, OutcomeBalanceRur, OrganizationName",
		    ["from"] = statementDate,
		    ["to"] = statementDate,
		    ["limit"] = "1",
		    ["offset"] = "0"
	    };

	    var path = $"api/v1/accounts/{request.AccountNumber}/statements";
	    var transactionsPath = "api/v1/statement/transactions";
	    // получаем выписку на текущий день
	    if (request.StatementDate.Date == DateTime.Today)
	    {
		    path += "/intraday";
		    transactionsPath += "/intraday";
	    }

	    byte[] content;
	    try
	    {
		    content = await _client
			    .GetWithAccessTokenAsync(path, userId, requestMessage, queryParams, cancellationToken);
	    }
	    catch (HttpResponseException e) when (e.HttpStatusCode == HttpStatusCode.NotFound)
	    {
		    requestMessage.Response = MessageStatusHelper.CreateStatusResponse(
			    requestMessage.DocumentNumber, BankStatus.Rejected, "Не найден счёт пользователя"
		    );
		    return Adapter.Enums.MessageStatus.Received;
	    }

	    var accountInfo = Encoding.UTF8.GetString(content);
	    var statements = JArray.Parse(accountInfo);
	    // An empty array is answered with NotFound rather than Rejected, and no transaction
	    // request is made.
	    if (statements.Count == 0)
	    {
		    requestMessage.Response = MessageStatusHelper.CreateStatusResponse(
			    requestMessage.DocumentNumber, BankStatus.NotFound, "Не найдено данных по выписке за период"
		    );
		    return Adapter.Enums.MessageStatus.Received;
	    }

	    // With limit 1 this is the only element expected. Its "transactions" property is set to
	    // the collected array before it is serialized.
	    var currentStatement = statements.First!;

	    // получаем транзакции
	    currentStatement["transactions"] = await GetStatementTransactionsAsync(
		    transactionsPath, request.AccountNumber, request.StatementDate, 
		    userId, requestMessage, cancellationToken);
	    var response = currentStatement.ToString();

	    requestMessage.Response = new ResponseMessageEntity
	    {
		    MessageType = RaiffeisenMessageType.StatementResponse,
		    Content = Encoding.UTF8.GetBytes(response)
	    };
	    return Adapter.Enums.MessageStatus.Received;
    }

    /// <summary>
    /// Collects every transaction for the account and date by requesting pages of up to 1000 and
    /// appending their items to one array. Each page is a separate GetWithAccessTokenAsync call, so
    /// the user's block is taken and released once per page.
    /// </summary>
    private async Task<JArray> GetStatementTransactionsAsync(
	    string endpoint, string accountNumber, DateTime statementDate, int userId, 
	    RequestMessageEntity requestMessage, CancellationToken cancellationToken = default)
    {
	    ArgumentNullException.ThrowIfNull(endpoint);
	    ArgumentNullException.ThrowIfNull(requestMessage);

	    var statementDateStr = statementDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	    var result = new JArray();
	    var queryParams = new Dictionary<string, object>
	    {
		    // клиенту нужны только операции по его счёту
		    ["account"] = accountNumber,
		    ["fields"] = "ContractorInn, CreditDocument, Debet, Credit, DocumentNumber, Account, " +
			    "OrganizationName, Purpose, ValuationDate, ContractorName, DocumentDate, " +
			    "OperationDate, OperationType, StatementDate, StatementType, Avisetype, " +
			    "ContractorAccount, ContractorBankName, ContractorBankBic, AccountCurrency, " +
			    "Uip, RubPaymentId, Spc, Personalkpp, Corrkpp, Gvc, PersonalBankCorrAccount, " +
			    "CorrBankCorrAccount",
		    ["statementDate"] = statementDateStr,
		    ["limit"] = 1000 // макс. количество операций из API банка
	    };

	    var response = new JArray();
	    var offset = 0;

	    // работа с пейджингом
	    do
	    {
		    // The same dictionary serves every page, so only the offset changes between requests.
		    queryParams["offset"] = offset;
		    var content = await _client
			    .GetWithAccessTokenAsync(endpoint, userId, requestMessage, queryParams, cancellationToken);

		    var str = Encoding.UTF8.GetString(content);
		    response = JArray.Parse(str);

		    foreach (var item in response)
		    {
			    result.Add(item);
		    }

		    // The next offset is the count collected so far. For example, 2500 transactions give
		    // requests at offsets 0, 1000 and 2000, which return 1000, 1000 and 500 items, and the
		    // short page ends the loop. With exactly 1000 transactions, one more request is made
		    // at offset 1000.
		    offset = result.Count;
	    } while (response.Count == 1000); // если достигли макс. количество - запрашиваем дальше
	    return result;
    }
}
