/*
 * Pairs an integer id with a name, and can simulate a button click.
 */
using System;
using System.Windows.Controls;
using System.Windows;
namespace FControls
{
    [Serializable()]
    public class Fidnamepair
    {
        public int iId;
        public string strName;
        public string[] arr;

        public Fidnamepair()
        {
        }
        public Fidnamepair(int idx, string str)
        {
            this.iId = idx;
            this.strName = str;
        }
        public static void PerformClick(Button btnObject)
        {
            // Raises Click with the button as source, so its handlers run without user input.
            btnObject.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, btnObject));
        }
    }
}
