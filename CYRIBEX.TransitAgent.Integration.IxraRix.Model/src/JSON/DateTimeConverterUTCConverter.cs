using Newtonsoft.Json.Converters;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.JSON
{
    /// <summary>
    /// ISO converter with a fixed output format for UTC timestamps.
    /// </summary>
    public class DateTimeConverterUTCConverter : IsoDateTimeConverter
    {
        // например "2024-09-06T12:20:12.123Z"
        public DateTimeConverterUTCConverter()
        {
            // "Z" here is literal text in the custom format. Seven fractional digits are written,
            // so .123 seconds becomes ".1230000Z". The time is turned to UTC before it is written.
            DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffffZ";
            DateTimeStyles = System.Globalization.DateTimeStyles.AdjustToUniversal;
        }
    }
}
