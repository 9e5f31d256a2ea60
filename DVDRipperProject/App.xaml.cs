using System.Windows;

namespace DVDRipperProject
{
    public partial class App : Application
    {
    }
}
