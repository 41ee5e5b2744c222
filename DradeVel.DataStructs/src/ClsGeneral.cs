/*
 * Declares ClsGeneral, a public class with no members or state.
 */
using System.Windows;

namespace DradeVel.DataStructs
{
    public class ClsGeneral
    {
    }
}
