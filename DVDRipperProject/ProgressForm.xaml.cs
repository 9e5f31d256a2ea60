using System.Windows;
using System.Windows.Controls;

namespace DVDRipperProject
{
    public partial class ProgressForm : Window
    {
        /// <summary>
        /// Set once the window is closing, so that Cancel's handler does not close it again.
        /// </summary>
        public bool forceclose;

        public ProgressForm()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window cancels the rip as Cancel does.
            forceclose = true;
            btnCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
