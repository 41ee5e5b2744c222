/*
 * Single (0) or Multipe (1) modifier selection for web use.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    public enum ModifierTypeWeb
    {
        Single = 0,
        Multipe=1
    }
}
