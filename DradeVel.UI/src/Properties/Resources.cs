using System.Drawing;

namespace DradeVel.UI.Properties
{
    /// <summary>
    /// The images the GST screens draw: cancelewb, the stamp printed over a cancelled e-way bill
    /// (a blank placeholder image, embedded in the assembly).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap cancelewb
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("DradeVel.UI.Images.cancelewb.png")); }
        }
    }
}
