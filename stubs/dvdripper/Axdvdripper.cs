// Stand-in for the DVD ripper ActiveX control (its interop namespaces AxdvdripperLib and
// dvdripperLib), which can't be had and which Mono can't host. It reads the disc's structure
// for real from the VIDEO_TS folder's IFO files, and stands in for the encoder and the video
// window: a rip copies the range's VOB bytes unchanged, a preview shows a blank window, and no
// video is decoded or encoded. LicenseKey is only held; no licence decision is made here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace dvdripperLib
{
    public enum MYOUTPUT
    {
        AVI, WMV, VCD_PAL, VCD_NTSC, SVCD_PAL, SVCD_NTSC, DVD_PAL, DVD_NTSC, MPEG1, MPEG2, FLV, GPP3, PSP, MP4
    }
}

namespace AxdvdripperLib
{
    public delegate void _DdvdripperEvents_PlayingEventHandler(object sender, _DdvdripperEvents_PlayingEvent e);
    public delegate void _DdvdripperEvents_RippingEventHandler(object sender, _DdvdripperEvents_RippingEvent e);

    public class _DdvdripperEvents_PlayingEvent
    {
        public double iPos;
        public _DdvdripperEvents_PlayingEvent(double iPos) { this.iPos = iPos; }
    }

    public class _DdvdripperEvents_RippingEvent
    {
        public double iPos;
        public _DdvdripperEvents_RippingEvent(double iPos) { this.iPos = iPos; }
    }

    /// <summary>
    /// Derives from Control, whereas a wrapper generated for an ActiveX control derives from
    /// AxHost, so no COM control is created and OcxState is only held.
    /// </summary>
    public class Axdvdripper : Control, ISupportInitialize
    {
        const int Steps = 20;

        static readonly string[] videoCompressors = { "Uncompressed", "DV Video Encoder" };
        static readonly string[] audioCompressors = { "PCM", "MPEG Layer-3" };
        static readonly string[] wmvProfiles = { "Video 768 Kbps", "Audio only 128 Kbps", "Video 2 Mbps" };
        static readonly bool[] wmvAudioOnly = { false, true, false };

        class Title
        {
            public string[] Languages;
            public string[] SubTitles;
            public int Length;
            public List<FileInfo> Vobs = new List<FileInfo>();
            public long Bytes;
        }

        public event _DdvdripperEvents_PlayingEventHandler Playing;
        public event _DdvdripperEvents_RippingEventHandler Ripping;
        public event EventHandler RipCompleted;

        public AxHost.State OcxState { get; set; }
        public string LicenseKey { get; set; }

        public short Language { get; set; }
        public short SubTitle { get; set; }
        public bool UseDeinterlace { get; set; }
        public dvdripperLib.MYOUTPUT OutputType { get; set; }

        public bool UseAudioCompressor { get; set; }
        public bool UseVideoCompressor { get; set; }
        public short AudioCompressor { get; set; }
        public short VideoCompressor { get; set; }
        public short AVIFrameRate { get; set; }
        public short AVIHeight { get; set; }
        public short AVIWidth { get; set; }

        public short WMVProfile { get; set; }

        public double MPEGFrameRate { get; set; }
        public int MPEGAudioBitrate { get; set; }
        public short MPEGAudioChannels { get; set; }
        public int MPEGAudioSampleRate { get; set; }
        public int MPEGVideoBitrate { get; set; }
        public short MPEGWidth { get; set; }
        public short MPEGHeight { get; set; }

        public int FLVAudioBitrate { get; set; }
        public short FLVAudioChannels { get; set; }
        public int FLVAudioSampleRate { get; set; }
        public int FLVVideoBitrate { get; set; }
        public short FLVHeight { get; set; }
        public short FLVWidth { get; set; }
        public short FLVFrameRate { get; set; }

        public short Video3GPVideoCodec { get; set; }
        public short Video3GPAudioCodec { get; set; }
        public int Video3GPVideoBitrate { get; set; }
        public int Video3GPAudioSampleRate { get; set; }
        public short Video3GPHeight { get; set; }
        public short Video3GPWidth { get; set; }

        public short MP4Codec { get; set; }
        public int MP4VideoBitrate { get; set; }
        public int MP4AudioBitrate { get; set; }
        public short MP4Height { get; set; }
        public short MP4Width { get; set; }
        public short MP4Framerate { get; set; }
        public short MP4AudioChannels { get; set; }
        public int MP4AudioSampleRate { get; set; }
        public string MP4Title { get; set; }
        public string MP4Author { get; set; }
        public string MP4Comment { get; set; }
        public string MP4Copyright { get; set; }
        public string MP4Album { get; set; }

        string videoTs;
        List<Title> titles = new List<Title>();
        Title current;

        bool popUp;
        string caption;
        Rectangle videoBounds;
        int videoOwner;
        int videoStyle;
        Form videoWindow;

        Timer timer = new Timer();
        double position;
        double end;
        double step;
        FileStream output;
        long copied;

        public Axdvdripper()
        {
            timer.Interval = 50;
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void BeginInit() { }
        public void EndInit() { }

        public string BrowseFolder(string title)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = title;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : "";
            }
        }

        public void SetDVDPath(string path)
        {
            string sub = Path.Combine(path, "VIDEO_TS");
            videoTs = Directory.Exists(sub) ? sub : path;
        }

        public void ReadTitlesInfo()
        {
            titles.Clear();
            current = null;
            string[] ifos = Directory.GetFiles(videoTs, "VTS_??_0.IFO");
            Array.Sort(ifos, StringComparer.OrdinalIgnoreCase);
            foreach (string ifo in ifos)
            {
                byte[] data = File.ReadAllBytes(ifo);
                Title title = new Title();
                title.Languages = ReadCodes(data, 0x202, 8);
                title.SubTitles = ReadCodes(data, 0x254, 6);
                int pgci = ReadNumber(data, 0xCC, 4) * 2048;
                int pgc = pgci + ReadNumber(data, pgci + 0x0C, 4);
                title.Length = Bcd(data[pgc + 4]) * 3600 + Bcd(data[pgc + 5]) * 60 + Bcd(data[pgc + 6]);
                string prefix = ifo.Substring(0, ifo.Length - "0.IFO".Length);
                for (int k = 1; File.Exists(prefix + k + ".VOB"); k++)
                {
                    title.Vobs.Add(new FileInfo(prefix + k + ".VOB"));
                    title.Bytes += title.Vobs[k - 1].Length;
                }
                titles.Add(title);
            }
        }

        static string[] ReadCodes(byte[] data, int countAt, int size)
        {
            string[] codes = new string[ReadNumber(data, countAt, 2)];
            for (int i = 0; i < codes.Length; i++)
            {
                codes[i] = Encoding.ASCII.GetString(data, countAt + 2 + i * size + 2, 2).TrimEnd('\0');
            }
            return codes;
        }

        static int ReadNumber(byte[] data, int at, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[at + i];
            }
            return value;
        }

        static int Bcd(byte b)
        {
            return (b >> 4) * 10 + (b & 0x0F);
        }

        public short GetTitleCount() { return (short)titles.Count; }

        public int SetTitle(short n)
        {
            current = n >= 1 && n <= titles.Count ? titles[n - 1] : null;
            return current != null ? current.Length : 0;
        }

        public short GetLanguagesCount() { return (short)(current != null ? current.Languages.Length : 0); }
        public string GetLanguagesName(short i) { return current.Languages[i]; }
        public short GetSubTitleCount() { return (short)(current != null ? current.SubTitles.Length : 0); }
        public string GetSubTitleName(short i) { return current.SubTitles[i]; }

        public short GetVideoCompressorCount() { return (short)videoCompressors.Length; }
        public string GetVideoCompressorName(short i) { return videoCompressors[i]; }
        public short GetAudioCompressorCount() { return (short)audioCompressors.Length; }
        public string GetAudioCompressorName(short i) { return audioCompressors[i]; }
        public short GetWMVProfileCount() { return (short)wmvProfiles.Length; }
        public string GetWMVProfileName(short i) { return wmvProfiles[i]; }
        public bool WMVProfileIsAudioOnly(short i) { return wmvAudioOnly[i]; }

        public void SetVideoWinPopUp(bool popUp) { this.popUp = popUp; }
        public void SetVideoWinCaption(string caption) { this.caption = caption; }
        public void SetVideoWndPos(short left, short top, short width, short height) { videoBounds = new Rectangle(left, top, width, height); }
        public void SetVideoWinOwner(int owner) { videoOwner = owner; }
        public void SetVideoWinStyle(int style) { videoStyle = style; }

        public short InitControl()
        {
            return (short)(current == null ? -1 : 0);
        }

        public void Preview(double start, double end)
        {
            Stop();
            if (popUp)
            {
                videoWindow = new Form();
                videoWindow.Text = caption;
                videoWindow.StartPosition = FormStartPosition.Manual;
                videoWindow.Bounds = videoBounds;
                videoWindow.Show();
            }
            Run(start, end);
        }

        public short StartRip(double start, double end, string file)
        {
            Stop();
            if (current == null)
            {
                return -1;
            }
            if (Language < 0 || Language >= current.Languages.Length)
            {
                return -2;
            }
            if (end <= start)
            {
                return -3;
            }
            try
            {
                output = new FileStream(file, FileMode.Create, FileAccess.Write);
            }
            catch (Exception)
            {
                return -3;
            }
            copied = Offset(start);
            Run(start, end);
            return 1;
        }

        public void Stop()
        {
            timer.Stop();
            if (output != null)
            {
                output.Close();
                output = null;
            }
            if (videoWindow != null)
            {
                videoWindow.Close();
                videoWindow = null;
            }
        }

        void Run(double start, double end)
        {
            position = start;
            this.end = end;
            step = (end - start) / Steps;
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // State is brought up to date before the event, because a handler may open a modal
            // window whose message loop runs the next ticks before this one returns.
            bool ripping = output != null;
            position = Math.Min(position + step, end);
            if (ripping)
            {
                CopyTo(Offset(position));
            }
            bool done = position >= end;
            if (done)
            {
                Stop();
            }

            if (ripping)
            {
                if (Ripping != null) Ripping(this, new _DdvdripperEvents_RippingEvent(position));
                if (done && RipCompleted != null) RipCompleted(this, EventArgs.Empty);
            }
            else if (Playing != null)
            {
                Playing(this, new _DdvdripperEvents_PlayingEvent(position));
            }
        }

        long Offset(double at)
        {
            return current.Length > 0 ? (long)(current.Bytes * Math.Max(0, Math.Min(at, current.Length)) / current.Length) : current.Bytes;
        }

        void CopyTo(long to)
        {
            long at = 0;
            byte[] buffer = new byte[65536];
            foreach (FileInfo vob in current.Vobs)
            {
                long stop = Math.Min(to, at + vob.Length);
                if (copied < stop)
                {
                    using (FileStream input = vob.OpenRead())
                    {
                        input.Position = copied - at;
                        while (copied < stop)
                        {
                            int n = input.Read(buffer, 0, (int)Math.Min(buffer.Length, stop - copied));
                            output.Write(buffer, 0, n);
                            copied += n;
                        }
                    }
                }
                at += vob.Length;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
