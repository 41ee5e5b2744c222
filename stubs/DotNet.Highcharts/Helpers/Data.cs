// Part of the DotNet.Highcharts replacement: the values of a series (numbers, or [name, number] pairs for a pie), written as an array.
namespace DotNet.Highcharts.Helpers
{
    public class Data
    {
        internal readonly object[] Values;

        public Data(object[] data)
        {
            Values = data;
        }
    }
}
