/*
 * Puts a 420 by 310 DVDRipperControl on a shown form. Checks that the control is the parent of its
 * axdvdripper, that the ripper covers the whole client rectangle and has a non-empty licence key,
 * and that disposing the control also disposes the ripper.
 */
using System.Windows.Forms;
using DVDRipperLibrary;
using Xunit;

namespace DVDRipper.Tests
{
    public class DVDRipperControlTests
    {
        [Fact]
        public void ShownOnAFormItHoldsTheRipperFillingItAndDisposesItWithItself()
        {
            using (Form form = new Form())
            {
                DVDRipperControl control = new DVDRipperControl();
                control.Size = new System.Drawing.Size(420, 310);
                form.Controls.Add(control);
                form.Show();

                Assert.Same(control, control.axdvdripper.Parent);
                Assert.Equal(control.ClientRectangle, control.axdvdripper.Bounds);
                Assert.False(string.IsNullOrEmpty(control.axdvdripper.LicenseKey));

                control.Dispose();
                Assert.True(control.axdvdripper.IsDisposed);
            }
        }
    }
}
