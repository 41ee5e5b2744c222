/*
 * An observable list of option items, so bound views update on change.
 */
using System;
using System.Collections.ObjectModel;

namespace FControls
{
    [Serializable()]
    public class OptionItems : ObservableCollection<OptionItem>
    {
        public OptionItems()
        {
        }
    }
}
