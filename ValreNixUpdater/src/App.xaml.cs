using System.Windows;

namespace ValreNixUpdater
{
    public partial class App : Application
    {
    }
}
