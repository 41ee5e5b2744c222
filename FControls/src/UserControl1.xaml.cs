/*
 * Defines a named item holding an array of Variables records, both set through auto-properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FControls {
    public class Items {
        
        public string strName {
            get;
            set;
        }
        public Variables[] tvItemSource {
            get;
            set;
        }
        
    }
}
