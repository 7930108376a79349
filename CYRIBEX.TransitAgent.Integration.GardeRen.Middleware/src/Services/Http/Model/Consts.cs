/*
 * Repeats the path of EndPoints.CREATE_AND_SUBMIT_PAYROLL, visible only inside this assembly.
 */
namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Model;

internal static class Consts
{
    public const string CREATE_AND_SUBMIT_PAYROLL =
        "/api/v1/salary/payment-registry/create-submit";
}
