/*
 * ISO converter that writes only year, month and day and drops the time.
 */
using Newtonsoft.Json.Converters;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.JSON
{
    public class OnlyDateDateTimeConverter : IsoDateTimeConverter
    {
        public OnlyDateDateTimeConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
