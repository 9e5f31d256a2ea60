/*
 * Drives a DVD ripping ActiveX control that sits in a Windows Forms host. The user picks a DVD
 * folder, a title, an audio track and a subtitle, previews a range, and rips it to one of seven
 * output formats. Window_Loaded creates the control and fills the format list and each format's
 * setting lists and boxes, restoring each value from RegistryTools or else from a built-in
 * default. It also subscribes to the control's Playing, Ripping and RipCompleted events, so the
 * handlers that touch the control rely on it having run. Title, language and subtitle choices flow
 * through the list-box handlers into selectedTitle, selectedLang and the subtitle list's position,
 * which btnPlay_Click and btnRip_Click both push into the control before InitControl. Numeric
 * boxes accept only digits while typing, most reset to a default on losing focus when empty or
 * below one, and every edit is written back to the settings store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;
using DVDRipperLibrary;
using dvdripperLib;

namespace DVDRipperProject
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Title number in the control's 1-based numbering. lbTitles_SelectionChanged stores the
        /// list position plus one, so the first listed title (position 0) becomes 1. btnPlay_Click
        /// and btnRip_Click pass it to SetTitle, and it stays 0 until a title has been chosen.
        /// </summary>
        int selectedTitle;
        /// <summary>
        /// A position in lbLanguage, set in lbSubTitles_SelectionChanged, which lbLanguage and
        /// lbSubTitles both raise.
        /// </summary>
        int selectedLang;
        /// <summary>
        /// Open rip progress dialog, or null when none is shown. axdvdripper_Ripping creates it on
        /// the first progress event, and axdvdripper_RipCompleted and btnCancel_Click close it and
        /// set it back to null. Its non-null state is what those handlers and Window_Activated use
        /// to tell that a rip is running.
        /// </summary>
        ProgressForm progressForm;
        /// <summary>
        /// Settings store shared by every Load method and every LostFocus, SelectionChanged and
        /// check-box handler. The load methods treat a null from Read as no stored value and fall
        /// back to a built-in default. The handlers write the box's current text or the list's
        /// selected position back under the same key name.
        /// </summary>
        RegistryTools _reg = new RegistryTools();
        /// <summary>
        /// Hosts the ripping control, reached through axdvdripper. It is created in Window_Loaded
        /// rather than in the constructor, so any handler that calls axdvdripper depends on
        /// Window_Loaded having run first.
        /// </summary>
        DVDRipperControl dvdRipperControl;

        public MainWindow()
        {
            InitializeComponent();
            // Both groups stay disabled until btnDVD_Click has accepted a DVD path and switches
            // them on.
            groupBoxMenuOptions.IsEnabled = false;
            groupBoxRipSettings.IsEnabled = false;

            // The help text is read from help.rtf in the folder returned by GetMyAppData. LoadFile
            // throws when that file is missing and nothing here catches the exception, so the
            // window is then never constructed.
            LoadFile(_reg.GetMyAppData() + @"\help.rtf", richTextHelp);
        }

        /// <summary>
        /// Replaces the whole content of richTextBox with the RTF read from filename. A null or
        /// empty name throws ArgumentNullException and a path that does not exist throws
        /// FileNotFoundException, both before any stream is opened. The using block closes the
        /// stream even if parsing fails.
        /// </summary>
        private void LoadFile(string filename, RichTextBox richTextBox)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException();
            }

            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException();
            }

            using (System.IO.FileStream fs = System.IO.File.OpenRead(filename))
            {
                // The range spans ContentStart to ContentEnd, so Load overwrites everything
                // already in the document instead of inserting at one position.
                TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                range.Load(fs, DataFormats.Rtf);
            }
        }

        /// <summary>
        /// Opens the product home page. Process.Start with a bare address asks the shell to open it
        /// in the default handler; if that throws for any reason, the catch starts iexplore with
        /// the same address as its argument. An exception from that fallback is not caught.
        /// </summary>
        private void HomeSite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.mediaconverter.example");
            }
            catch (Exception)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("iexplore", "http://www.mediaconverter.example"));
            }
        }

        /// <summary>
        /// Runs once the window has loaded: it creates the control, places it in windowsFormsHost1
        /// and then fills every settings tab. The order matters because LoadWmvSettings and
        /// LoadAviSettings query axdvdripper for its WMV profiles and compressors, so they must run
        /// after dvdRipperControl exists.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dvdRipperControl = new DVDRipperLibrary.DVDRipperControl();
            this.windowsFormsHost1.Child = dvdRipperControl;
            // Start time defaults to 0. The end time is filled later from SetTitle's return value
            // in lbTitles_SelectionChanged.
            tbStartTime.Text = "0";

            LoadCBFormat();
            LoadAviSettings();
            LoadWmvSettings();
            LoadMpegSettings();
            LoadFlvSettings();
            Load3GPSettings();
            LoadMP4Settings();
            LoadPSPSettings();
            LoadPreviewSettings();

            // The three subscriptions come last, after all lists are populated. Playing updates
            // the position box, Ripping drives the progress dialog and RipCompleted closes it.
            dvdRipperControl.axdvdripper.Playing += new AxdvdripperLib._DdvdripperEvents_PlayingEventHandler(axdvdripper_Playing);
            dvdRipperControl.axdvdripper.Ripping += new AxdvdripperLib._DdvdripperEvents_RippingEventHandler(axdvdripper_Ripping);
            dvdRipperControl.axdvdripper.RipCompleted += new EventHandler(axdvdripper_RipCompleted);
        }

        /// <summary>
        /// Ends a rip by filling the bar to its Maximum before closing the dialog, then releases
        /// progressForm and re-enables tabControl1, which btnRip_Click disabled when StartRip
        /// returned 1. If no dialog exists, only the tab control is re-enabled.
        /// </summary>
        void axdvdripper_RipCompleted(object sender, EventArgs e)
        {
            if (progressForm != null)
            {
                progressForm.progressBar1.Value = progressForm.progressBar1.Maximum;
                progressForm.Close();
            }
            progressForm = null;

            tabControl1.IsEnabled = true;
        }

        /// <summary>
        /// Handles each progress report from the control. The first report, while progressForm is
        /// null, builds the dialog with a range equal to end minus start, hooks its Cancel button
        /// to btnCancel_Click and shows it. Later reports only move the bar.
        /// </summary>
        void axdvdripper_Ripping(object sender, AxdvdripperLib._DdvdripperEvents_RippingEvent e)
        {
            if (progressForm == null)
            {
                progressForm = new ProgressForm();
                // Maximum is the length of the ripped span; for example, start 0 and end 3600 give
                // 3600. Both time boxes are parsed at this point, so non-numeric text in either
                // throws here.
                progressForm.progressBar1.Maximum = Convert.ToDouble(tbEndTime.Text) - Convert.ToDouble(tbStartTime.Text);
                progressForm.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                // ShowDialog does not return until the dialog closes, so this first Ripping call
                // stays open for the whole rip, until RipCompleted or btnCancel_Click closes the
                // dialog.
                progressForm.ShowDialog();
            }
            else
            {
                // The bar counts from the start of the span. With start 600 and end 1800 the
                // Maximum is 1200, and a report at iPos 1200 sets the value to 600, half way.
                progressForm.progressBar1.Value = e.iPos - Convert.ToDouble(tbStartTime.Text);
            }
        }

        /// <summary>
        /// Cancels a rip from the progress dialog's button. The control is stopped first, then the
        /// dialog is closed unless its forceclose flag is set, and finally the field is cleared and
        /// the tabs re-enabled as in RipCompleted.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            dvdRipperControl.axdvdripper.Stop();
            if (progressForm != null)
            {
                if (!progressForm.forceclose)
                {
                    progressForm.Close();
                }
            }
            progressForm = null;

            tabControl1.IsEnabled = true;
        }

        void axdvdripper_Playing(object sender, AxdvdripperLib._DdvdripperEvents_PlayingEvent e)
        {
            // The position the control reports is shown as is, with no conversion.
            tbCurrentPlayPosition.Text = e.iPos.ToString();
        }


        /// <summary>
        /// Fills the PSP codec list and restores the PSP fields. The codec is stored as a list
        /// position, so a stored number keeps its meaning only while the items stay in this order;
        /// btnRip_Click sends the same position to MP4Codec.
        /// </summary>
        private void LoadPSPSettings()
        {
            cbPSPVideoCodec.Items.Add("MP4");
            cbPSPVideoCodec.Items.Add("H264");

            if (_reg.Read("PSPVideoCodec") != null)
            {
                // The stored value is the position saved by cbPSPVideoCodec_SelectionChanged. With
                // nothing stored, position 0 (MP4) is selected.
                cbPSPVideoCodec.SelectedIndex = Convert.ToInt16(_reg.Read("PSPVideoCodec"));
            }
            else
            {
                cbPSPVideoCodec.SelectedIndex = 0;
            }

            // Each ternary calls Read twice, once to test for null and once for the value. The
            // defaults here (512000, 128000, 320 and 240) match those the PSP LostFocus handlers
            // restore.
            tbPSPVideoBitrate.Text = _reg.Read("PSPVideoBitrate") != null ? _reg.Read("PSPVideoBitrate").ToString() : "512000";
            tbPSPAudioBitrate.Text = _reg.Read("PSPAudioBitrate") != null ? _reg.Read("PSPAudioBitrate").ToString() : "128000";
            tbPSPWidth.Text = _reg.Read("PSPWidth") != null ? _reg.Read("PSPWidth").ToString() : "320";
            tbPSPHeight.Text = _reg.Read("PSPHeight") != null ? _reg.Read("PSPHeight").ToString() : "240";
        }

        /// <summary>
        /// Restores the preview window options. The stored ShowPreview flag sets the check box and
        /// gbPreview together, so the group is editable only while preview is on;
        /// checkBoxShowPreview_Checked and _Unchecked keep the two in step afterwards.
        /// </summary>
        private void LoadPreviewSettings()
        {
            if (_reg.Read("ShowPreview") != null)
            {
                checkBoxShowPreview.IsChecked = Convert.ToBoolean(_reg.Read("ShowPreview"));
                gbPreview.IsEnabled = Convert.ToBoolean(_reg.Read("ShowPreview"));
            }
            else
            {
                checkBoxShowPreview.IsChecked = false;
                gbPreview.IsEnabled = false;
            }
            
            // The defaults place a 640 by 480 window at the corner (0, 0) under the caption
            // MyCaption. btnPlay_Click converts the four numbers with Convert.ToInt16.
            tbCaption.Text = _reg.Read("Caption") != null ? _reg.Read("Caption").ToString() : "MyCaption";
            tbPreviewTop.Text = _reg.Read("PreviewTop") != null ? _reg.Read("PreviewTop").ToString() : "0";
            tbPreviewLeft.Text = _reg.Read("PreviewLeft") != null ? _reg.Read("PreviewLeft").ToString() : "0";
            tbPreviewWidth.Text = _reg.Read("PreviewWidth") != null ? _reg.Read("PreviewWidth").ToString() : "640";
            tbPreviewHeight.Text = _reg.Read("PreviewHeight") != null ? _reg.Read("PreviewHeight").ToString() : "480";
        }
        /// <summary>
        /// Fills the MP4 codec list and restores the MP4 fields. The defaults (256000, 96000, 25,
        /// 2, 44100, 240 and 320) match what the MP4 LostFocus handlers restore.
        /// </summary>
        private void LoadMP4Settings()
        {
            cbMP4Codec.Items.Add("MP4");
            cbMP4Codec.Items.Add("H.264");

            if (_reg.Read("MP4Codec") != null)
            {
                cbMP4Codec.SelectedIndex = Convert.ToInt16(_reg.Read("MP4Codec"));
            }
            else
            {
                cbMP4Codec.SelectedIndex = 0;
            }

            tbMP4VideoBitrate.Text = _reg.Read("MP4VideoBitrate") != null ? _reg.Read("MP4VideoBitrate").ToString() : "256000";
            tbMP4AudioBitrate.Text = _reg.Read("MP4AudioBitrate") != null ? _reg.Read("MP4AudioBitrate").ToString() : "96000";
            tbMP4FrameRate.Text = _reg.Read("MP4FrameRate") != null ? _reg.Read("MP4FrameRate").ToString() : "25";
            tbMP4AudioChannels.Text = _reg.Read("MP4AudioChannels") != null ? _reg.Read("MP4AudioChannels").ToString() : "2";
            tbMP4AudioSampleRate.Text = _reg.Read("MP4AudioSampleRate") != null ? _reg.Read("MP4AudioSampleRate").ToString() : "44100";
            tbMP4Height.Text = _reg.Read("MP4Height") != null ? _reg.Read("MP4Height").ToString() : "240";
            tbMP4Width.Text = _reg.Read("MP4Width") != null ? _reg.Read("MP4Width").ToString() : "320";
        }

        /// <summary>
        /// Fills both 3GP codec lists and restores their positions and the numeric 3GP fields.
        /// btnRip_Click casts each list's SelectedIndex to short for Video3GPVideoCodec and
        /// Video3GPAudioCodec, so reordering these items would change the number sent for the same
        /// label.
        /// </summary>
        private void Load3GPSettings()
        {
            cb3GPAudioCodec.Items.Add("ACC");
            cb3GPAudioCodec.Items.Add("AMR");

            if (_reg.Read("3GPAudioCodec") != null)
            {
                cb3GPAudioCodec.SelectedIndex = Convert.ToInt16(_reg.Read("3GPAudioCodec"));
            }
            else
            {
                cb3GPAudioCodec.SelectedIndex = 0;
            }

            cb3GPVideoCodec.Items.Add("MPEG4");
            cb3GPVideoCodec.Items.Add("H.263");

            if (_reg.Read("3GPVideoCodec") != null)
            {
                cb3GPVideoCodec.SelectedIndex = Convert.ToInt16(_reg.Read("3GPVideoCodec"));
            }
            else
            {
                cb3GPVideoCodec.SelectedIndex = 0;
            }

            // The defaults 190000, 22050, 240 and 320 match those the 3GP LostFocus handlers
            // restore.
            tb3GPVideoBitrate.Text = _reg.Read("3GPVideoBitrate") != null ? _reg.Read("3GPVideoBitrate").ToString() : "190000";
            tb3GPAudioSampleRate.Text = _reg.Read("3GPAudioSampleRate") != null ? _reg.Read("3GPAudioSampleRate").ToString() : "22050";
            tb3GPheight.Text = _reg.Read("3GPheight") != null ? _reg.Read("3GPheight").ToString() : "240";
            tb3GPwidth.Text = _reg.Read("3GPwidth") != null ? _reg.Read("3GPwidth").ToString() : "320";
        }
        /// <summary>
        /// Restores the FLV fields, which have no lists. The audio bitrate uses the key
        /// FlbAudioBitrate, the same key that tbFlbAudioBitrate_LostFocus writes, so a stored value
        /// is read back under the name it was saved with.
        /// </summary>
        private void LoadFlvSettings()
        {
            tbFlbAudioBitrate.Text = _reg.Read("FlbAudioBitrate") != null ? _reg.Read("FlbAudioBitrate").ToString() : "128000";
            tbFlvAudioChannels.Text = _reg.Read("FlvAudioChannels") != null ? _reg.Read("FlvAudioChannels").ToString() : "2";
            tbFlvAudioRate.Text = _reg.Read("FlvAudioRate") != null ? _reg.Read("FlvAudioRate").ToString() : "44100";
            tbFlvVideoBitrate.Text = _reg.Read("FlvVideoBitrate") != null ? _reg.Read("FlvVideoBitrate").ToString() : "512000";
            tbFlvHeight.Text = _reg.Read("FlvHeight") != null ? _reg.Read("FlvHeight").ToString() : "240";
            tbFlvWidth.Text = _reg.Read("FlvWidth") != null ? _reg.Read("FlvWidth").ToString() : "320";
            tbFlvFrameRate.Text = _reg.Read("FlvFrameRate") != null ? _reg.Read("FlvFrameRate").ToString() : "25";
        }
        /// <summary>
        /// Fills the three MPEG lists and restores the MPEG fields. The order of cbMpegType
        /// matters: btnRip_Click sends SelectedIndex + 2 as the output type, and both btnRip_Click
        /// and cbMpegType_SelectionChanged treat positions 6 and 7 (MPEG1 and MPEG2) as the only
        /// types that use the custom fields.
        /// </summary>
        private void LoadMpegSettings()
        {
            cbMpegType.Items.Add("VCD PAL");
            cbMpegType.Items.Add("VCD NTSC");
            cbMpegType.Items.Add("SVCD PAL");
            cbMpegType.Items.Add("SVCD NTSC");
            cbMpegType.Items.Add("DVD PAL");
            cbMpegType.Items.Add("DVD NTSC");
            cbMpegType.Items.Add("MPEG1");
            cbMpegType.Items.Add("MPEG2");

            if (_reg.Read("MpegType") != null)
            {
                cbMpegType.SelectedIndex = Convert.ToInt16(_reg.Read("MpegType"));
            }
            else
            {
                cbMpegType.SelectedIndex = 0;
            }

            // btnRip_Click reads the frame rate and audio rate lists through their Text and
            // converts it to a number, so every item here must be plain numeric text.
            cbMpegFrameRate.Items.Add("23.976");
            cbMpegFrameRate.Items.Add("24");
            cbMpegFrameRate.Items.Add("25");
            cbMpegFrameRate.Items.Add("29.97");
            cbMpegFrameRate.Items.Add("30");
            cbMpegFrameRate.Items.Add("50");
            cbMpegFrameRate.Items.Add("59.94");

            if (_reg.Read("MpegFrameRate") != null)
            {
                cbMpegFrameRate.SelectedIndex = Convert.ToInt16(_reg.Read("MpegFrameRate"));
            }
            else
            {
                cbMpegFrameRate.SelectedIndex = 0;
            }

            cbMPEGAudioRate.Items.Add("32000");
            cbMPEGAudioRate.Items.Add("44100");
            cbMPEGAudioRate.Items.Add("48000");

            if (_reg.Read("MPEGAudioRate") != null)
            {
                cbMPEGAudioRate.SelectedIndex = Convert.ToInt16(_reg.Read("MPEGAudioRate"));
            }
            else
            {
                // With nothing stored, the audio rate starts at position 1, which is 44100.
                cbMPEGAudioRate.SelectedIndex = 1;
            }

            // The defaults 4600000, 224000, 2, 240 and 320 match those the MPEG LostFocus handlers
            // restore.
            tbMpegVideoBitrate.Text = _reg.Read("MpegVideoBitrate") != null ? _reg.Read("MpegVideoBitrate").ToString() : "4600000";
            tbMpegAudioBitrate.Text = _reg.Read("MpegAudioBitrate") != null ? _reg.Read("MpegAudioBitrate").ToString() : "224000";
            tbMpegAudioChanells.Text = _reg.Read("MpegAudioChanells") != null ? _reg.Read("MpegAudioChanells").ToString() : "2";
            tbMpegHeight.Text = _reg.Read("MpegHeight") != null ? _reg.Read("MpegHeight").ToString() : "240";
            tbMpegWigth.Text = _reg.Read("MpegWigth") != null ? _reg.Read("MpegWigth").ToString() : "320";
        }
        /// <summary>
        /// Lists the WMV profiles the control reports, leaving out every one for which
        /// WMVProfileIsAudioOnly is true. If none remain, no selection is made and cbWMV keeps
        /// SelectedIndex -1, the value btnRip_Click would then send as WMVProfile.
        /// </summary>
        private void LoadWmvSettings()
        {
            for (short i = 0; i < dvdRipperControl.axdvdripper.GetWMVProfileCount(); i++)
            {
                if (!dvdRipperControl.axdvdripper.WMVProfileIsAudioOnly(i))
                {
                    cbWMV.Items.Add(dvdRipperControl.axdvdripper.GetWMVProfileName(i));
                }
            }

            if (cbWMV.Items.Count > 0)
            {
                if (_reg.Read("WMV") != null)
                {
                    cbWMV.SelectedIndex = Convert.ToInt16(_reg.Read("WMV"));
                }
                else
                {
                    cbWMV.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Lists every video and audio compressor the control reports and preselects one of each. A
        /// stored list position wins; otherwise the default is the position of the entry named DV
        /// Video Encoder (video) or MPEG Layer-3 (audio), or 0 when no entry has that name. For
        /// example, with compressors A, DV Video Encoder and B, dvc ends at 1.
        /// </summary>
        private void LoadAviSettings()
        {
            int dvc = 0;
            int dac = 0;

            // dvc is overwritten on every match, so if a name occurs more than once the last
            // position is kept.
            for (short i = 0; i < dvdRipperControl.axdvdripper.GetVideoCompressorCount(); i++)
            {
                cbAviVideoCompress.Items.Add(dvdRipperControl.axdvdripper.GetVideoCompressorName(i));

                if (dvdRipperControl.axdvdripper.GetVideoCompressorName(i) == "DV Video Encoder")
                {
                    dvc = i;
                }
            }

            if (_reg.Read("AviVideoCompress") != null)
            {
                cbAviVideoCompress.SelectedIndex = Convert.ToInt16(_reg.Read("AviVideoCompress"));
            }
            else
            {
                cbAviVideoCompress.SelectedIndex = dvc;
            }

            // GetAudioCompressorName is called twice for each position, once to add it to the list
            // and once to compare it.
            for (short j = 0; j < dvdRipperControl.axdvdripper.GetAudioCompressorCount(); j++)
            {
                cbAviAudioCompress.Items.Add(dvdRipperControl.axdvdripper.GetAudioCompressorName(j));

                if (dvdRipperControl.axdvdripper.GetAudioCompressorName(j) == "MPEG Layer-3")
                {
                    dac = j;
                }
            }

            if (_reg.Read("AviAudioCompress") != null)
            {
                cbAviAudioCompress.SelectedIndex = Convert.ToInt16(_reg.Read("AviAudioCompress"));
            }
            else
            {
                cbAviAudioCompress.SelectedIndex = dac;
            }

            // The defaults 240, 320 and 25 match those the AVI LostFocus handlers restore.
            tbAviHeight.Text = _reg.Read("AviHeight") != null ? _reg.Read("AviHeight").ToString() : "240";
            tbAviWidth.Text = _reg.Read("AviWidth") != null ? _reg.Read("AviWidth").ToString() : "320";
            tbAviFrameRate.Text = _reg.Read("AviFrameRate") != null ? _reg.Read("AviFrameRate").ToString() : "25";
        }

        /// <summary>
        /// Lists the seven output formats. Positions 0 to 6 are the case labels of the switch in
        /// btnRip_Click, so any added or reordered item must be matched there. AVI is preselected,
        /// and the chosen format is not stored.
        /// </summary>
        private void LoadCBFormat()
        {
            comboBoxFormat.Items.Add("AVI");
            comboBoxFormat.Items.Add("WMV");
            comboBoxFormat.Items.Add("MPEG");
            comboBoxFormat.Items.Add("FLV");
            comboBoxFormat.Items.Add("3GP");
            comboBoxFormat.Items.Add("PSP");
            comboBoxFormat.Items.Add("MP4");
            comboBoxFormat.SelectedIndex = 0;
        }

        /// <summary>
        /// Picks the DVD source. It stops any playback or rip, asks for a folder and, on a
        /// non-empty result, sets it as the DVD path. A cancelled or empty choice returns before
        /// anything is cleared, so the previous lists and enabled states remain.
        /// </summary>
        private void btnDVD_Click(object sender, RoutedEventArgs e)
        {
            dvdRipperControl.axdvdripper.Stop();
            string myPath = dvdRipperControl.axdvdripper.BrowseFolder("Select DVD drive");

            if (myPath.Length > 0)
            {
                dvdRipperControl.axdvdripper.SetDVDPath(myPath);
            }
            else
            {
                return;
            }

            // The three lists are emptied for the new disc. When checkBoxReadInfo is off they stay
            // empty, and selectedTitle and selectedLang are not reset here.
            lbTitles.Items.Clear();
            lbLanguage.Items.Clear();
            lbSubTitles.Items.Clear();

            if (checkBoxReadInfo.IsChecked == true)
            {
                dvdRipperControl.axdvdripper.ReadTitlesInfo();

                short n;

                n = dvdRipperControl.axdvdripper.GetTitleCount();

                int i;
                // Titles are numbered from 1, so the list reads Title 1 to Title n and position p
                // stands for title p + 1.
                for (i = 1; i <= n; i++)
                {
                    lbTitles.Items.Add("Title " + i);
                }

                if (lbTitles.Items.Count > 0)
                {
                    // Selecting the first title raises lbTitles_SelectionChanged, which loads that
                    // title's languages, subtitles and end time.
                    lbTitles.SelectedIndex = 0;
                }
            }

            // The groups are enabled after any non-empty path, even when title info was not read.
            groupBoxMenuOptions.IsEnabled = true;
            groupBoxRipSettings.IsEnabled = true;
        }

        /// <summary>
        /// Toggles preview playback, using the button's own caption as the state: Play means idle,
        /// and any other caption means a preview is running. Starting pushes the preview window
        /// options, title, language and subtitle into the control, initialises it and previews from
        /// start to end. Stopping calls Stop and restores the locked controls.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (btnPlay.Content.ToString() == "Play")
            {
                dvdRipperControl.axdvdripper.Stop();

                dvdRipperControl.axdvdripper.SetVideoWinPopUp(checkBoxShowPreview.IsChecked == true);
                dvdRipperControl.axdvdripper.SetVideoWinCaption(tbCaption.Text);

                // Each preview box is converted with Convert.ToInt16, so digit-only text above
                // 32767, such as 40000, throws OverflowException here.
                dvdRipperControl.axdvdripper.SetVideoWndPos(Convert.ToInt16(tbPreviewLeft.Text),
                                                            Convert.ToInt16(tbPreviewTop.Text),
                                                            Convert.ToInt16(tbPreviewWidth.Text),
                                                            Convert.ToInt16(tbPreviewHeight.Text));

                dvdRipperControl.axdvdripper.SetVideoWinOwner(0);
                dvdRipperControl.axdvdripper.SetVideoWinStyle(1);

                dvdRipperControl.axdvdripper.SetTitle(Convert.ToInt16(selectedTitle));
                dvdRipperControl.axdvdripper.Language = Convert.ToInt16(selectedLang);
                dvdRipperControl.axdvdripper.UseDeinterlace = true;

                // When subtitles are not disabled, the list position is sent as the subtitle
                // number; an empty subtitle list also sends -1, because SelectedIndex is -1 with
                // nothing selected.
                if (cbDisableSubtitles.IsChecked == true)
                {
                    dvdRipperControl.axdvdripper.SubTitle = -1;
                }
                else
                {
                    dvdRipperControl.axdvdripper.SubTitle = (short)lbSubTitles.SelectedIndex;
                }

                short result = dvdRipperControl.axdvdripper.InitControl();
                // A -1 from InitControl is reported, and the caption stays Play with all controls
                // left enabled.
                if (result == -1)
                {
                    MessageBox.Show("Init Control Failed, make sure select the dvd first");
                }
                else
                {
                    // The range is parsed from the time boxes at this point. After a successful
                    // start the caption becomes Stop, which routes the next click to the stop
                    // branch.
                    dvdRipperControl.axdvdripper.Preview(Convert.ToDouble(tbStartTime.Text), Convert.ToDouble(tbEndTime.Text));
                    btnPlay.Content = "Stop";

                    ControlsWhenPlay(false);
                }

            }
            else
            {
                dvdRipperControl.axdvdripper.Stop();
                btnPlay.Content = "Play";

                ControlsWhenPlay(true);
            }
        }

        /// <summary>
        /// Locks the rip settings, the DVD button and the Rip button during a preview (false) and
        /// unlocks them when it stops (true).
        /// </summary>
        private void ControlsWhenPlay(bool isEnable)
        {
            groupBoxRipSettings.IsEnabled = isEnable;
            btnSelectDVD.IsEnabled = isEnable;
            btnRip.IsEnabled = isEnable;
        }

        /// <summary>
        /// Allow only digits
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            // The pattern matches any run of one or more non-digits, so a single stray character
            // rejects the whole input: 12 passes, while 1a and -5 fail. An empty string passes
            // because nothing matches. A new Regex is built on every call.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Setting Handled to true keeps the typed text out of the box. Every PreviewTextInput
        /// handler in this class applies the same test to its own box; the event covers typed text
        /// only, so text set from code is not filtered.
        /// </summary>
        private void tbStartTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbEndTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbAviWidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbAviHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbAviFrameRate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// The digits-only rule also applies to bitrates, so they are entered as whole numbers in
        /// their raw form, such as 4600000.
        /// </summary>
        private void tbMpegVideoBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMpegWigth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMpegAudioBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMpegHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMpegAudioChanells_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlvVideoBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlbAudioBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlvAudioRate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlvAudioChannels_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlvFrameRate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlvWidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbFlvHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// The 3GP boxes follow the same digits-only rule as the other tabs.
        /// </summary>
        private void tb3GPAudioSampleRate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tb3GPVideoBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tb3GPwidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tb3GPheight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4VideoBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4AudioBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4AudioSampleRate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4AudioChannels_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4FrameRate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4Width_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbMP4Height_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }  
                
        /// <summary>
        /// The preview position boxes also accept only digits, so the preview window cannot be
        /// given a negative coordinate by typing.
        /// </summary>
        private void tbPreviewTop_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbPreviewLeft_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbPreviewWidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbPreviewHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Most LostFocus handlers share this pattern: an empty box or a value below 1 is replaced
        /// by the tab's default, and then the text is stored. The empty test comes first so Convert
        /// never sees an empty string, which would throw FormatException. For example, 0 becomes
        /// 320 here.
        /// </summary>
        private void tbAviWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            // Width is checked with Convert.ToInt16, so digit strings above 32767 throw
            // OverflowException instead of being reset.
            if (tbAviWidth.Text.Length < 1 || Convert.ToInt16(tbAviWidth.Text) < 1)
            {
                tbAviWidth.Text = "320";
            }

            _reg.Write("AviWidth", tbAviWidth.Text);
        }

        private void tbAviHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbAviHeight.Text.Length < 1 || Convert.ToInt16(tbAviHeight.Text) < 1)
            {
                tbAviHeight.Text = "240";
            }

            _reg.Write("AviHeight", tbAviHeight.Text);
        }

        private void tbAviFrameRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbAviFrameRate.Text.Length < 1 || Convert.ToInt16(tbAviFrameRate.Text) < 1)
            {
                tbAviFrameRate.Text = "25";
            }

            _reg.Write("AviFrameRate", tbAviFrameRate.Text);
        }

        private void tbMpegVideoBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMpegVideoBitrate.Text.Length < 1 || Convert.ToDouble(tbMpegVideoBitrate.Text) < 1)
            {
                tbMpegVideoBitrate.Text = "4600000";
            }

            _reg.Write("MpegVideoBitrate", tbMpegVideoBitrate.Text);
        }

        private void tbMpegAudioBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMpegAudioBitrate.Text.Length < 1 || Convert.ToDouble(tbMpegAudioBitrate.Text) < 1)
            {
                tbMpegAudioBitrate.Text = "224000";
            }

            _reg.Write("MpegAudioBitrate", tbMpegAudioBitrate.Text);
        }

        /// <summary>
        /// The channel count must be at least 1; 0 is reset to 2.
        /// </summary>
        private void tbMpegAudioChanells_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMpegAudioChanells.Text.Length < 1 || Convert.ToInt16(tbMpegAudioChanells.Text) < 1)
            {
                tbMpegAudioChanells.Text = "2";
            }

            _reg.Write("MpegAudioChanells", tbMpegAudioChanells.Text);
        }

        private void tbMpegWigth_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMpegWigth.Text.Length < 1 || Convert.ToInt16(tbMpegWigth.Text) < 1)
            {
                tbMpegWigth.Text = "320";
            }

            _reg.Write("MpegWigth", tbMpegWigth.Text);
        }

        private void tbMpegHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMpegHeight.Text.Length < 1 || Convert.ToInt16(tbMpegHeight.Text) < 1)
            {
                tbMpegHeight.Text = "240";
            }

            _reg.Write("MpegHeight", tbMpegHeight.Text);
        }

        private void tbFlvVideoBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlvVideoBitrate.Text.Length < 1 || Convert.ToDouble(tbFlvVideoBitrate.Text) < 1)
            {
                tbFlvVideoBitrate.Text = "512000";
            }

            _reg.Write("FlvVideoBitrate", tbFlvVideoBitrate.Text);
        }

        private void tbFlbAudioBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlbAudioBitrate.Text.Length < 1 || Convert.ToDouble(tbFlbAudioBitrate.Text) < 1)
            {
                tbFlbAudioBitrate.Text = "128000";
            }

            _reg.Write("FlbAudioBitrate", tbFlbAudioBitrate.Text);
        }

        private void tbFlvAudioRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlvAudioRate.Text.Length < 1 || Convert.ToDouble(tbFlvAudioRate.Text) < 1)
            {
                tbFlvAudioRate.Text = "44100";
            }

            _reg.Write("FlvAudioRate", tbFlvAudioRate.Text);
        }

        private void tbFlvAudioChannels_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlvAudioChannels.Text.Length < 1 || Convert.ToInt16(tbFlvAudioChannels.Text) < 1)
            {
                tbFlvAudioChannels.Text = "2";
            }

            _reg.Write("FlvAudioChannels", tbFlvAudioChannels.Text);
        }

        /// <summary>
        /// The digits-only filter rules out a decimal point, so this frame rate is always a whole
        /// number such as 25.
        /// </summary>
        private void tbFlvFrameRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlvFrameRate.Text.Length < 1 || Convert.ToInt16(tbFlvFrameRate.Text) < 1)
            {
                tbFlvFrameRate.Text = "25";
            }

            _reg.Write("FlvFrameRate", tbFlvFrameRate.Text);
        }

        private void tbFlvWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlvWidth.Text.Length < 1 || Convert.ToInt16(tbFlvWidth.Text) < 1)
            {
                tbFlvWidth.Text = "320";
            }

            _reg.Write("FlvWidth", tbFlvWidth.Text);
        }

        private void tbFlvHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbFlvHeight.Text.Length < 1 || Convert.ToInt16(tbFlvHeight.Text) < 1)
            {
                tbFlvHeight.Text = "240";
            }

            _reg.Write("FlvHeight", tbFlvHeight.Text);
        }

        /// <summary>
        /// The sample rate is stored as typed once it is at least 1; no list of allowed rates is
        /// enforced.
        /// </summary>
        private void tb3GPAudioSampleRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tb3GPAudioSampleRate.Text.Length < 1 || Convert.ToDouble(tb3GPAudioSampleRate.Text) < 1)
            {
                tb3GPAudioSampleRate.Text = "22050";
            }

            _reg.Write("3GPAudioSampleRate", tb3GPAudioSampleRate.Text);
        }

        private void tb3GPVideoBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tb3GPVideoBitrate.Text.Length < 1 || Convert.ToDouble(tb3GPVideoBitrate.Text) < 1)
            {
                tb3GPVideoBitrate.Text = "190000";
            }

            _reg.Write("3GPVideoBitrate", tb3GPVideoBitrate.Text);
        }

        private void tb3GPwidth_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tb3GPwidth.Text.Length < 1 || Convert.ToInt16(tb3GPwidth.Text) < 1)
            {
                tb3GPwidth.Text = "320";
            }

            _reg.Write("3GPwidth", tb3GPwidth.Text);
        }

        private void tb3GPheight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tb3GPheight.Text.Length < 1 || Convert.ToInt16(tb3GPheight.Text) < 1)
            {
                tb3GPheight.Text = "240";
            }

            _reg.Write("3GPheight", tb3GPheight.Text);
        }

        /// <summary>
        /// Each MP4 box writes under the same key that LoadMP4Settings reads.
        /// </summary>
        private void tbMP4VideoBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4VideoBitrate.Text.Length < 1 || Convert.ToDouble(tbMP4VideoBitrate.Text) < 1)
            {
                tbMP4VideoBitrate.Text = "256000";
            }

            _reg.Write("MP4VideoBitrate", tbMP4VideoBitrate.Text);
        }

        private void tbMP4AudioBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4AudioBitrate.Text.Length < 1 || Convert.ToDouble(tbMP4AudioBitrate.Text) < 1)
            {
                tbMP4AudioBitrate.Text = "96000";
            }

            _reg.Write("MP4AudioBitrate", tbMP4AudioBitrate.Text);
        }

        private void tbMP4AudioSampleRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4AudioSampleRate.Text.Length < 1 || Convert.ToDouble(tbMP4AudioSampleRate.Text) < 1)
            {
                tbMP4AudioSampleRate.Text = "44100";
            }

            _reg.Write("MP4AudioSampleRate", tbMP4AudioSampleRate.Text);
        }

        private void tbMP4AudioChannels_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4AudioChannels.Text.Length < 1 || Convert.ToInt16(tbMP4AudioChannels.Text) < 1)
            {
                tbMP4AudioChannels.Text = "2";
            }

            _reg.Write("MP4AudioChannels", tbMP4AudioChannels.Text);
        }

        private void tbMP4FrameRate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4FrameRate.Text.Length < 1 || Convert.ToInt16(tbMP4FrameRate.Text) < 1)
            {
                tbMP4FrameRate.Text = "25";
            }

            _reg.Write("MP4FrameRate", tbMP4FrameRate.Text);
        }

        private void tbMP4Width_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4Width.Text.Length < 1 || Convert.ToInt16(tbMP4Width.Text) < 1)
            {
                tbMP4Width.Text = "320";
            }

            _reg.Write("MP4Width", tbMP4Width.Text);
        }

        private void tbMP4Height_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMP4Height.Text.Length < 1 || Convert.ToInt16(tbMP4Height.Text) < 1)
            {
                tbMP4Height.Text = "240";
            }

            _reg.Write("MP4Height", tbMP4Height.Text);
        }

        /// <summary>
        /// Top and left only get the empty check, so 0 is kept as a valid coordinate.
        /// </summary>
        private void tbPreviewTop_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPreviewTop.Text.Length < 1)
            {
                tbPreviewTop.Text = "0";
            }

            _reg.Write("PreviewTop", tbPreviewTop.Text);
        }

        private void tbPreviewLeft_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPreviewLeft.Text.Length < 1)
            {
                tbPreviewLeft.Text = "0";
            }

            _reg.Write("PreviewLeft", tbPreviewLeft.Text);
        }

        /// <summary>
        /// An empty or zero width falls back to 800 here, while LoadPreviewSettings uses 640 when
        /// nothing is stored.
        /// </summary>
        private void tbPreviewWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPreviewWidth.Text.Length < 1 || Convert.ToInt16(tbPreviewWidth.Text) < 1)
            {
                tbPreviewWidth.Text = "800";
            }

            _reg.Write("PreviewWidth", tbPreviewWidth.Text);
        }

        /// <summary>
        /// An empty or zero height falls back to 600 here, while LoadPreviewSettings uses 480 when
        /// nothing is stored.
        /// </summary>
        private void tbPreviewHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPreviewHeight.Text.Length < 1 || Convert.ToInt16(tbPreviewHeight.Text) < 1)
            {
                tbPreviewHeight.Text = "600";
            }

            _reg.Write("PreviewHeight", tbPreviewHeight.Text);
        }

        /// <summary>
        /// The caption has no check; any text, including an empty string, is stored as typed.
        /// </summary>
        private void tbCaption_LostFocus(object sender, RoutedEventArgs e)
        {
            _reg.Write("Caption", tbCaption.Text);
        }

        private void tbPSPVideoBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbPSPVideoBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPSPVideoBitrate.Text.Length < 1 || Convert.ToDouble(tbPSPVideoBitrate.Text) < 1)
            {
                tbPSPVideoBitrate.Text = "512000";
            }

            _reg.Write("PSPVideoBitrate", tbPSPVideoBitrate.Text);
        }

        private void tbPSPAudioBitrate_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPSPAudioBitrate.Text.Length < 1 || Convert.ToDouble(tbPSPAudioBitrate.Text) < 1)
            {
                tbPSPAudioBitrate.Text = "128000";
            }

            _reg.Write("PSPAudioBitrate", tbPSPAudioBitrate.Text);
        }

        /// <summary>
        /// PSP width and height are tested with Convert.ToInt32, so the test itself overflows only
        /// above 2147483647.
        /// </summary>
        private void tbPSPWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPSPWidth.Text.Length < 1 || Convert.ToInt32(tbPSPWidth.Text) < 1)
            {
                tbPSPWidth.Text = "320";
            }

            _reg.Write("PSPWidth", tbPSPWidth.Text);
        }

        private void tbPSPHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbPSPHeight.Text.Length < 1 || Convert.ToInt32(tbPSPHeight.Text) < 1)
            {
                tbPSPHeight.Text = "240";
            }

            _reg.Write("PSPHeight", tbPSPHeight.Text);
        }

        private void tbPSPAudioBitrate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbPSPWidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void tbPSPHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Loads the chosen title. The list position plus one is the title number, and SetTitle's
        /// return value becomes the end time. The title's audio tracks and subtitles are then
        /// listed and the first of each selected. When lbTitles loses its selection, the position
        /// is -1 and n is 0.
        /// </summary>
        private void lbTitles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            short n = (short)(lbTitles.SelectedIndex + 1);

            // The end-time box takes whatever SetTitle returns; with the default start of 0, a
            // returned 3600 gives the span 0 to 3600.
            tbEndTime.Text = dvdRipperControl.axdvdripper.SetTitle(n).ToString();

            short l;
            l = dvdRipperControl.axdvdripper.GetLanguagesCount();

            lbLanguage.Items.Clear();
            lbSubTitles.Items.Clear();

            short i;
            for (i = 0; i < l; i++)
            {
                string s = dvdRipperControl.axdvdripper.GetLanguagesName(i);
                // Tracks are labelled from 0, as Track 0 followed by the name, so a list position
                // equals the track number later sent as Language.
                lbLanguage.Items.Add("Track " + i + " " + s);
            }

            // selectedTitle is updated after the language list is rebuilt but before track 0 is
            // selected.
            selectedTitle = lbTitles.SelectedIndex + 1;

            if (lbLanguage.Items.Count > 0)
            {
                lbLanguage.SelectedIndex = 0;
            }

            short k = dvdRipperControl.axdvdripper.GetSubTitleCount();

            // Subtitle positions start at 0 and are sent unchanged as SubTitle by btnPlay_Click
            // and btnRip_Click.
            lbSubTitles.Items.Clear();

            short j;
            for (j = 0; j < k; j++)
            {
                string st = dvdRipperControl.axdvdripper.GetSubTitleName(j);
                lbSubTitles.Items.Add(st);
            }

            // Selecting track 0 above has already copied it into selectedLang; selecting the
            // first subtitle copies lbLanguage's index again.
            if (lbSubTitles.Items.Count > 0)
            {
                lbSubTitles.SelectedIndex = 0;
            }
        }

        private void lbSubTitles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raised by both lbLanguage and lbSubTitles, so selectedLang follows the language the
            // user picks.
            selectedLang = lbLanguage.SelectedIndex;
        }

        /// <summary>
        /// Rips the chosen span. It applies title, language and subtitle as btnPlay_Click does,
        /// sets the output type and format settings for the selected format, initialises the
        /// control, asks for a file name and starts the rip. Cancelling the save dialog leaves the
        /// control configured but starts nothing.
        /// </summary>
        private void btnRip_Click(object sender, RoutedEventArgs e)
        {
            dvdRipperControl.axdvdripper.Stop();
            dvdRipperControl.axdvdripper.SetTitle(Convert.ToInt16(selectedTitle));
            dvdRipperControl.axdvdripper.Language = Convert.ToInt16(selectedLang);
            dvdRipperControl.axdvdripper.UseDeinterlace = true;

            if (cbDisableSubtitles.IsChecked == true)
            {
                dvdRipperControl.axdvdripper.SubTitle = -1;
            }
            else
            {
                dvdRipperControl.axdvdripper.SubTitle = (short)lbSubTitles.SelectedIndex;
            }

            // Each case sets filter to the extension of its format, and the save dialog below uses
            // it.
            string filter = string.Empty;

            switch (comboBoxFormat.SelectedIndex)
            {
                case 0:
                    filter = "AVI File (*.avi)|*.avi||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.AVI;
                    dvdRipperControl.axdvdripper.UseAudioCompressor = true;
                    dvdRipperControl.axdvdripper.UseVideoCompressor = true;
                    dvdRipperControl.axdvdripper.AudioCompressor = (short)cbAviAudioCompress.SelectedIndex;
                    dvdRipperControl.axdvdripper.VideoCompressor = (short)cbAviVideoCompress.SelectedIndex;
                    dvdRipperControl.axdvdripper.AVIFrameRate = Convert.ToInt16(tbAviFrameRate.Text);
                    dvdRipperControl.axdvdripper.AVIHeight = Convert.ToInt16(tbAviHeight.Text);
                    dvdRipperControl.axdvdripper.AVIWidth = Convert.ToInt16(tbAviWidth.Text);

                    break;
                case 1:
                    filter = "WMV File (*.wmv)|*.wmv||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.WMV;
                    dvdRipperControl.axdvdripper.WMVProfile = (short)cbWMV.SelectedIndex;

                    break;
                case 2:
                    filter = "MPEG File (*.mpg)|*.mpg||";
                    // MPEG types map to output types by offset: position 0 (VCD PAL) is sent as 2
                    // and position 7 (MPEG2) as 9.
                    dvdRipperControl.axdvdripper.OutputType = (MYOUTPUT)(cbMpegType.SelectedIndex + 2);

                    // Only MPEG1 and MPEG2 send the frame rate, bitrates, channels and size. The
                    // other six types use none of these fields, which are the ones
                    // ActiveMpegSettings disables.
                    if (cbMpegType.SelectedIndex == 6 || cbMpegType.SelectedIndex == 7)
                    {
                        // The frame rate and audio rate come from the lists' Text, which is the
                        // selected item's label, such as 29.97 or 44100.
                        dvdRipperControl.axdvdripper.MPEGFrameRate = Convert.ToDouble(cbMpegFrameRate.Text);
                        dvdRipperControl.axdvdripper.MPEGAudioBitrate = Convert.ToInt32(tbMpegAudioBitrate.Text);
                        dvdRipperControl.axdvdripper.MPEGAudioChannels = Convert.ToInt16(tbMpegAudioChanells.Text);
                        dvdRipperControl.axdvdripper.MPEGAudioSampleRate = Convert.ToInt32(cbMPEGAudioRate.Text);
                        dvdRipperControl.axdvdripper.MPEGVideoBitrate = Convert.ToInt32(tbMpegVideoBitrate.Text);
                        dvdRipperControl.axdvdripper.MPEGWidth = Convert.ToInt16(tbMpegWigth.Text);
                        dvdRipperControl.axdvdripper.MPEGHeight = Convert.ToInt16(tbMpegHeight.Text);
                    }

                    break;
                case 3:
                    filter = "FLV File (*.flv)|*.flv||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.FLV;
                    dvdRipperControl.axdvdripper.FLVAudioBitrate = Convert.ToInt32(tbFlbAudioBitrate.Text);
                    dvdRipperControl.axdvdripper.FLVAudioChannels = Convert.ToInt16(tbFlvAudioChannels.Text);
                    dvdRipperControl.axdvdripper.FLVAudioSampleRate = Convert.ToInt32(tbFlvAudioRate.Text);
                    dvdRipperControl.axdvdripper.FLVVideoBitrate = Convert.ToInt32(tbFlvVideoBitrate.Text);
                    dvdRipperControl.axdvdripper.FLVHeight = Convert.ToInt16(tbFlvHeight.Text);
                    dvdRipperControl.axdvdripper.FLVWidth = Convert.ToInt16(tbFlvWidth.Text);
                    dvdRipperControl.axdvdripper.FLVFrameRate = Convert.ToInt16(tbFlvFrameRate.Text);
                    
                    break;
                case 4:
                    filter = "3GP File (*.3gp)|*.3gp||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.GPP3;
                    dvdRipperControl.axdvdripper.Video3GPVideoCodec = (short)cb3GPVideoCodec.SelectedIndex;
                    dvdRipperControl.axdvdripper.Video3GPAudioCodec = (short)cb3GPAudioCodec.SelectedIndex;
                    dvdRipperControl.axdvdripper.Video3GPVideoBitrate = Convert.ToInt32(tb3GPVideoBitrate.Text);
                    dvdRipperControl.axdvdripper.Video3GPAudioSampleRate = Convert.ToInt32(tb3GPAudioSampleRate.Text);
                    dvdRipperControl.axdvdripper.Video3GPHeight = Convert.ToInt16(tb3GPheight.Text);
                    dvdRipperControl.axdvdripper.Video3GPWidth = Convert.ToInt16(tb3GPwidth.Text);
                    
                    break;
                case 5:
                    // The PSP format writes to the same MP4 properties as the MP4 format, setting
                    // codec, bitrates and size but not frame rate, channels or sample rate.
                    filter = "PSP File (*.mp4)|*.mp4||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.PSP;
                    dvdRipperControl.axdvdripper.MP4Codec = (short)cbPSPVideoCodec.SelectedIndex;
                    dvdRipperControl.axdvdripper.MP4VideoBitrate = Convert.ToInt32(tbPSPVideoBitrate.Text);
                    dvdRipperControl.axdvdripper.MP4AudioBitrate = Convert.ToInt32(tbPSPAudioBitrate.Text);
                    dvdRipperControl.axdvdripper.MP4Height = Convert.ToInt16(tbPSPHeight.Text);
                    dvdRipperControl.axdvdripper.MP4Width = Convert.ToInt16(tbPSPWidth.Text);

                    break;
                case 6:
                    filter = "MP4 File (*.mp4)|*.mp4||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.MP4;
                    dvdRipperControl.axdvdripper.MP4Width = Convert.ToInt16(tbMP4Width.Text);
                    dvdRipperControl.axdvdripper.MP4Height = Convert.ToInt16(tbMP4Height.Text);
                    dvdRipperControl.axdvdripper.MP4VideoBitrate = Convert.ToInt32(tbMP4VideoBitrate.Text);
                    dvdRipperControl.axdvdripper.MP4AudioBitrate = Convert.ToInt32(tbMP4AudioBitrate.Text);
                    dvdRipperControl.axdvdripper.MP4Framerate = Convert.ToInt16(tbMP4FrameRate.Text);
                    dvdRipperControl.axdvdripper.MP4AudioChannels = Convert.ToInt16(tbMP4AudioChannels.Text);
                    dvdRipperControl.axdvdripper.MP4AudioSampleRate = Convert.ToInt32(tbMP4AudioSampleRate.Text);
                    dvdRipperControl.axdvdripper.MP4Codec = (short)cbMP4Codec.SelectedIndex;

                    // MP4 output first asks for tag text in a modal MP4Info dialog. Its five text
                    // boxes are read after it closes, whichever way it was closed.
                    MP4Info mp4 = new MP4Info();
                    mp4.Activate();
                    mp4.ShowDialog();

                    dvdRipperControl.axdvdripper.MP4Title = mp4.tbMP4Title.Text;
                    dvdRipperControl.axdvdripper.MP4Author = mp4.tbMP4Author.Text;
                    dvdRipperControl.axdvdripper.MP4Comment = mp4.tbMP4Comment.Text;
                    dvdRipperControl.axdvdripper.MP4Copyright = mp4.tbMP4Copy.Text;
                    dvdRipperControl.axdvdripper.MP4Album = mp4.tbMP4Album.Text;

                    mp4 = null;
                    break;
                // Any position outside 0 to 6, including -1 when nothing is selected, falls back
                // to the AVI settings.
                default:
                    filter = "AVI File (*.avi)|*.avi||";
                    dvdRipperControl.axdvdripper.OutputType = MYOUTPUT.AVI;
                    dvdRipperControl.axdvdripper.UseAudioCompressor = true;
                    dvdRipperControl.axdvdripper.UseVideoCompressor = true;
                    dvdRipperControl.axdvdripper.AudioCompressor = (short)cbAviAudioCompress.SelectedIndex;
                    dvdRipperControl.axdvdripper.VideoCompressor = (short)cbAviVideoCompress.SelectedIndex;
                    dvdRipperControl.axdvdripper.AVIFrameRate = Convert.ToInt16(tbAviFrameRate.Text);
                    dvdRipperControl.axdvdripper.AVIHeight = Convert.ToInt16(tbAviHeight.Text);
                    dvdRipperControl.axdvdripper.AVIWidth = Convert.ToInt16(tbAviWidth.Text);

                    break;
            }

            // The control is initialised before the save dialog, so every setting above is applied
            // even if the dialog is cancelled.
            dvdRipperControl.axdvdripper.InitControl();

            // Configure save file dialog box
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            // Windows Forms SaveFileDialog, using the filter chosen by the switch.
            dlg.Filter = filter;

            // Show save file dialog box
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The span is parsed from the time boxes again here, and the chosen path is passed
                // as the output file.
                short result = dvdRipperControl.axdvdripper.StartRip(Convert.ToDouble(tbStartTime.Text),
                                                                     Convert.ToDouble(tbEndTime.Text),
                                                                     dlg.FileName);

                // A result of 1 disables tabControl1 until RipCompleted or Cancel re-enables it. A
                // result of 0 does nothing, -1, -2 and -3 each show an error box, and any other
                // value is ignored.
                switch (result)
                {
                    case 0:
                        break;
                    case 1:
                        tabControl1.IsEnabled = false;
                        break;
                    case -1:
                        MessageBox.Show("Title error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case -2:
                        MessageBox.Show("Audio language error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case -3:
                        MessageBox.Show("Unknown error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Enables the custom MPEG fields only for positions 6 and 7, matching the fields
        /// btnRip_Click sends, and stores the new position under MpegType.
        /// </summary>
        private void cbMpegType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbMpegType.SelectedIndex == 6 ||
                cbMpegType.SelectedIndex == 7)
            {
                ActiveMpegSettings(true);
            }
            else
            {
                ActiveMpegSettings(false);
            }
            _reg.Write("MpegType", cbMpegType.SelectedIndex);
        }

        /// <summary>
        /// Turns on or off every MPEG field that btnRip_Click sends only for MPEG1 and MPEG2.
        /// </summary>
        private void ActiveMpegSettings(bool isEnable)
        {
            cbMpegFrameRate.IsEnabled = isEnable;
            cbMPEGAudioRate.IsEnabled = isEnable;
            tbMpegAudioBitrate.IsEnabled = isEnable;
            tbMpegAudioChanells.IsEnabled = isEnable;
            tbMpegHeight.IsEnabled = isEnable;
            tbMpegVideoBitrate.IsEnabled = isEnable;
            tbMpegWigth.IsEnabled = isEnable;
        }

        /// <summary>
        /// Whenever the main window is activated during a rip, the progress dialog is brought
        /// forward again so it stays in front of the main window.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (progressForm != null)
            {
                progressForm.Activate();
            }
        }

        /// <summary>
        /// The list handlers store positions, not item text. LoadAviSettings restores by position,
        /// so if the compressors the control reports change between runs, the same number can
        /// select a different entry.
        /// </summary>
        private void cbAviVideoCompress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("AviVideoCompress", cbAviVideoCompress.SelectedIndex);
        }

        private void cbAviAudioCompress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("AviAudioCompress", cbAviAudioCompress.SelectedIndex);
        }

        /// <summary>
        /// The stored WMV position counts only the listed profiles that are not audio-only, as
        /// LoadWmvSettings builds the list.
        /// </summary>
        private void cbWMV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("WMV", cbWMV.SelectedIndex);
        }

        private void cbMpegFrameRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("MpegFrameRate", cbMpegFrameRate.SelectedIndex);
        }

        private void cbMPEGAudioRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("MPEGAudioRate", cbMPEGAudioRate.SelectedIndex);
        }

        private void cb3GPAudioCodec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("3GPAudioCodec", cb3GPAudioCodec.SelectedIndex);
        }

        /// <summary>
        /// Stored for LoadMP4Settings, which restores it as the selected position.
        /// </summary>
        private void cbMP4Codec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("MP4Codec", cbMP4Codec.SelectedIndex);
        }

        /// <summary>
        /// The flag is stored as a bool, which LoadPreviewSettings reads back with
        /// Convert.ToBoolean to set both the box and gbPreview.
        /// </summary>
        private void checkBoxShowPreview_Checked(object sender, RoutedEventArgs e)
        {
            _reg.Write("ShowPreview", true);
            gbPreview.IsEnabled = true;
        }

        /// <summary>
        /// Clearing the box disables gbPreview, so the preview fields cannot be edited while
        /// preview is off.
        /// </summary>
        private void checkBoxShowPreview_Unchecked(object sender, RoutedEventArgs e)
        {
            _reg.Write("ShowPreview", false);
            gbPreview.IsEnabled = false;
        }

        private void cb3GPVideoCodec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("3GPVideoCodec", cb3GPVideoCodec.SelectedIndex);
        }

        /// <summary>
        /// Stored for LoadPSPSettings; btnRip_Click sends the same position to MP4Codec.
        /// </summary>
        private void cbPSPVideoCodec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _reg.Write("PSPVideoCodec", cbPSPVideoCodec.SelectedIndex);
        }
    }
}
