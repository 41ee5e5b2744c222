using System.Dynamic;
using System.Windows;

namespace Focus.Company.UI
{
    /// <summary>
    /// The application resource "Resource" that GlobalPref.GetResourceValueResx binds to: each
    /// key, read as a property, is the message of that key in the application's resources
    /// (Messages.xaml); a key with no message gives null, and the caller shows the key itself.
    /// </summary>
    public class ResourceStrings : DynamicObject
    {
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = Application.Current.TryFindResource(binder.Name) as string;
            return true;
        }
    }
}
