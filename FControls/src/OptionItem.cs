/*
 * A serializable item holding a single string of content, set at construction or later.
 */
using System;

namespace FControls
{
    [Serializable()]
    public class OptionItem
    {
        public OptionItem()
        {
        }

        public OptionItem(string content)
        {
            Content = content;
        }

        public string Content { get; set; }
    }
}
