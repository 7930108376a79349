using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.CurrencyContract;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;

/// <summary>
/// Asks the bank for the status of a currency contract application by its open API application id.
/// </summary>
public abstract class CurrencyContractStatusRequestProcessor : StatusRequestProcessorBase
{
    protected CurrencyContractStatusRequestProcessor(IApiClient client, IUnitOfWork unitOfWork) : base(client, unitOfWork)
    {
    }

    protected override string Endpoint => EndPoints.CURRENCY_CONTRACT_STATUS;

    protected override string IdArgument => "openApiApplicationId";

    protected override (BankStatus Status, string RecordId) Parse(byte[] response)
    {
        var model = response.ToModel<CurrencyContractStatusResponse>();
        return (model.Status, model.OpenApiApplicationId);
    }
}
