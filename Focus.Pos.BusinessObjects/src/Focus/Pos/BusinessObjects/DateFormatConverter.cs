/*
 * Makes Json.NET read and write dates in a format chosen per use.
 */
namespace Focus.Pos.BusinessObjects
{
    public class DateFormatConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public DateFormatConverter(string Format)
        {
            DateTimeFormat = Format;
        }        
    }
}
