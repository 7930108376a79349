/*
 * Selects organization, holding, or OrganizationOrHolding management.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums
{
    public enum ManagementMode
    {
        /// <summary>
        /// As the first member this is value 0, so it is also the default of an unset field.
        /// </summary>
        OrganizationOrHolding,

        Organization,

        Holding
    }
}
