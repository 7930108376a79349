/*
 * Read-only record that pairs a client id and hash with an organization name and description.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IUserHash
    {
        public string ClientId { get; }

        public string Hash { get; }

        public string OrgName { get; }

        public string Description { get; }
    }
}
