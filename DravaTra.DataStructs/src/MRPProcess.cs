/*
 * Declares MRPProcess, a class with no members or serialization attributes.
 */
namespace DravaTra.DataStructs
{
    public class MRPProcess
    {
    }
}
