/*
 * A dialog window whose layout comes from its XAML; its OK button only closes it.
 */
using System.Windows;

namespace DVDRipperProject
{
    public partial class MP4Info : Window
    {
        public MP4Info()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
