/*
 * Hosts the ripper control on a Form and drives it from the Form's Shown handler. It prints each
 * title's length in seconds with its audio and subtitle names, then starts ripping title 1 from 0
 * to its full length into args[1]. Application.Run keeps the message loop going until RipCompleted
 * closes the form, or until a failed StartRip closes it and sets exit code 1.
 */
using System;
using System.Windows.Forms;
using DVDRipperLibrary;

namespace DVDRipperExample
{
    /// <summary>
    /// Hosts a DVDRipperControl on a Form, lists the disc's titles and rips title 1 whole.
    /// Usage: DVDRipperExample.exe DISC OUT
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            int status = 0;
            Form form = new Form();
            DVDRipperControl ripper = new DVDRipperControl();
            form.Controls.Add(ripper);
            AxdvdripperLib.Axdvdripper dvd = ripper.axdvdripper;
            dvd.Ripping += (sender, e) => Console.WriteLine("Ripping " + e.iPos);
            dvd.RipCompleted += (sender, e) => form.Close();

            // The disc is read only once the form is shown, inside Application.Run, so events
            // raised later reach the handlers through the running message loop.
            form.Shown += (sender, e) =>
            {
                dvd.SetDVDPath(args[0]);
                dvd.ReadTitlesInfo();
                for (short t = 1; t <= dvd.GetTitleCount(); t++)
                {
                    Console.WriteLine("Title " + t + ": " + dvd.SetTitle(t) + " s");
                    for (short i = 0; i < dvd.GetLanguagesCount(); i++)
                        Console.WriteLine("  Audio " + i + " " + dvd.GetLanguagesName(i));
                    for (short i = 0; i < dvd.GetSubTitleCount(); i++)
                        Console.WriteLine("  Subtitle " + i + " " + dvd.GetSubTitleName(i));
                }

                // SetTitle also selects the title, so the language, subtitle and StartRip calls
                // below apply to title 1.
                int length = dvd.SetTitle(1);
                dvd.Language = 0;
                dvd.SubTitle = -1;
                short result = dvd.StartRip(0, length, args[1]);
                // Any result but 1 counts as failure; closing the form here makes Application.Run
                // return, because no RipCompleted will come.
                if (result != 1)
                {
                    Console.WriteLine("StartRip returned " + result);
                    status = 1;
                    form.Close();
                }
            };
            Application.Run(form);
            // Set by the Shown handler during Application.Run, so it holds 1 only after a failed
            // StartRip.
            return status;
        }
    }
}
