/*
 * Chooses the icon for a tree node in XAML bindings. When used as a markup extension it hands out
 * one shared converter instance. The converter turns a ComboTreeViewModel into its own ItemImage,
 * or into a packaged group or leaf picture when that image is null. Binding back always gives an
 * empty string.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

namespace FControls
{    
    [ValueConversion(typeof(Object), typeof(String)), MarkupExtensionReturnType(typeof(IValueConverter))]  
    public class TreeImageConverter : MarkupExtension, IValueConverter
    {
        private static TreeImageConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The instance is created lazily on first use and then reused by every binding.
            if (_converter == null) _converter = new TreeImageConverter();
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null; 
                // A value of another type leaves this null, so the next property access throws and
                // the catch returns value.ToString() instead.
                var fileName = value as ComboTreeViewModel;

                ImageSource img =null;

                if (fileName.ItemImage == null)
                {

                    // Parents get the group picture and other nodes the leaf picture, both loaded
                    // from the assembly's resources.
                    if(fileName.IsParent)
                       img =  new BitmapImage(new System.Uri("/FControls;component/Filter/Images/group.jpg", System.UriKind.Relative));   
                    else
                        img = new BitmapImage(new System.Uri("/FControls;component/Filter/Images/leaf.jpg", System.UriKind.Relative));   


                }
                else
                {
                   img = fileName.ItemImage;                
                }

                return img;
            }
            catch
            {
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns this for any input.
            return string.Empty;
        }
    }     
}
