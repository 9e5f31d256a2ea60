/*
 * Tests RegistryTools against the real current-user registry and the folder the tests run from.
 */
using System.IO;
using DVDRipperProject;
using Microsoft.Win32;
using Xunit;

namespace DVDRipper.Tests
{
    public class RegistryToolsTests
    {
        [Fact]
        public void AValueWrittenIsReadBackAfterARestartAndANameNeverWrittenReadsNull()
        {
            try
            {
                // Each call makes a new RegistryTools, which opens the key again, so the read-back
                // comes from the registry and not from an object.
                new RegistryTools().Write("TestsMpegType", 6);
                Assert.Equal(6, System.Convert.ToInt16(new RegistryTools().Read("TestsMpegType")));
                Assert.Null(new RegistryTools().Read("TestsNeverWritten"));
            }
            finally
            {
                // Runs even when an assertion fails; passing false to DeleteValue means a missing
                // value throws no error.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\DVDRipperProject", true))
                {
                    key.DeleteValue("TestsMpegType", false);
                }
            }
        }

        [Fact]
        public void TheHelpFileTheWindowLoadsShipsWithTheProgram()
        {
            // GetMyAppData trims the trailing separator, so the backslash is added here.
            string help = new RegistryTools().GetMyAppData() + @"\help.rtf";
            Assert.True(File.Exists(help));
            Assert.StartsWith(@"{\rtf", File.ReadAllText(help));
        }
    }
}
