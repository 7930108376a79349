/*
 * Handles status requests for the BrasaTro_CurrencyContractAmendmentRequest message type by
 * reusing CurrencyContractStatusRequestProcessor as is. The API client and unit of work go
 * straight to the base constructor.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;

public class CurrencyContractAmendentStatusRequestProcessor : CurrencyContractStatusRequestProcessor
{
    public CurrencyContractAmendentStatusRequestProcessor(
        IApiClient client,
        IUnitOfWork unitOfWork) : base (
            client,
            unitOfWork)
    {
    }

    /// <summary>
    /// The only member this class changes; everything else comes from the base processor.
    /// </summary>
    public override BrasaTroMessageType Type => BrasaTroMessageType.BrasaTro_CurrencyContractAmendmentRequest;
}
