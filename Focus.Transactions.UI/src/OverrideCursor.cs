/*
 * Swaps the mouse cursor for the lifetime of an instance. Constructing with a cursor pushes it
 * onto a stack shared by every instance and shows it. Dispose pops it and restores the cursor now
 * on top, or no override when the stack is empty.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;

namespace Focus.Transactions.UI
{
    public class OverrideCursor : IDisposable
    {
        public OverrideCursor()
        {
        }

        public OverrideCursor(Cursor changeToCursor)
        {
            s_Stack.Push(changeToCursor);
            m_Pushed = true;

            if (Mouse.OverrideCursor != changeToCursor)
                Mouse.OverrideCursor = changeToCursor;
        }

        public void Dispose()
        {
            if (!m_Pushed)
                return;

            m_Pushed = false;
            // Pop removes the top entry whichever instance pushed it, so nested instances must be
            // disposed in reverse order of creation.
            s_Stack.Pop();

            Cursor cursor = s_Stack.Count > 0 ? s_Stack.Peek() : null;

            if (cursor != Mouse.OverrideCursor)
                Mouse.OverrideCursor = cursor;
        }

        static Stack<Cursor> s_Stack = new Stack<Cursor>();
        bool m_Pushed;
    }
}
