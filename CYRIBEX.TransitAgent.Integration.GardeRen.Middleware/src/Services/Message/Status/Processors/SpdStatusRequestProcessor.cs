using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;

/// <summary>
/// Asks the bank for the status of an SPD by its document id.
/// </summary>
public class SpdStatusRequestProcessor : StatusRequestProcessorBase
{
    public SpdStatusRequestProcessor(IApiClient client, IUnitOfWork unitOfWork) : base(client, unitOfWork)
    {
    }

    public override BrasaTroMessageType Type => BrasaTroMessageType.BrasaTro_SpdRequest;

    protected override string Endpoint => EndPoints.SPD_STATUS_ENDPOINT;

    protected override string IdArgument => "documentId";

    protected override (BankStatus Status, string RecordId) Parse(byte[] response)
    {
        var model = response.ToModel<SpdStatusResponse>();
        return (model.Status, model.DocumentId);
    }
}
