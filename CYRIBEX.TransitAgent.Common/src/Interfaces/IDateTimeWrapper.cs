/*
 * Supplies the current local time, the local date and the UTC date behind a replaceable interface.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IDateTimeWrapper
    {
        public DateTime Now { get; }

        public DateTime Today { get; }

        public DateTime UtcToday { get; }
    }
}
