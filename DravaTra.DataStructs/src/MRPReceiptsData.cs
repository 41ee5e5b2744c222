/*
 * Declares a class with no members or contract attributes, so instances carry no data.
 */
namespace DravaTra.DataStructs
{
    public class MRPReceiptsData
    {
  
    }

}
