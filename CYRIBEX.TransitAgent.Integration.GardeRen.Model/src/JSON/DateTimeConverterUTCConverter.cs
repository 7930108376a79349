using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.JSON
{
    /// <summary>
    /// Конвертер для приведения к тектовому представлению даты времени в формате UTC ISO 8601
    /// </summary>
    public class DateTimeConverterUTCConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// Конструктор с определением преобразуемого форммата времени
        /// </summary>
        public DateTimeConverterUTCConverter()
        {
            // Fractional seconds are dropped and "Z" is written as a literal suffix, so the output
            // always ends in Z at whole-second precision; the time is turned to UTC before it is written.
            DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
            DateTimeStyles = System.Globalization.DateTimeStyles.AdjustToUniversal;
        }
    }
}
