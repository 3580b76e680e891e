using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace GALVAFEN.Utils
{
    /// <summary>
    /// Plays an animated GIF file: its frames, decoded by GifBitmapDecoder, are shown in turn.
    /// </summary>
    public class GifImage : Image
    {
        private readonly BitmapFrame[] m_Frames = new BitmapFrame[0];
        private readonly DispatcherTimer m_Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private int m_Frame;

        public GifImage(string path)
        {
            if (File.Exists(path))
            {
                var decoder = new GifBitmapDecoder(new Uri(Path.GetFullPath(path)), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                m_Frames = new BitmapFrame[decoder.Frames.Count];
                decoder.Frames.CopyTo(m_Frames, 0);
            }
            if (m_Frames.Length > 0)
            {
                Source = m_Frames[0];
            }
            m_Timer.Tick += (s, e) =>
            {
                m_Frame = (m_Frame + 1) % m_Frames.Length;
                Source = m_Frames[m_Frame];
            };
        }

        public void StartAnimate()
        {
            if (m_Frames.Length > 1)
            {
                m_Timer.Start();
            }
        }

        public void StopAnimate()
        {
            m_Timer.Stop();
        }
    }

    /// <summary>
    /// One step of the main window's hint tour.
    /// </summary>
    public class GuidVo
    {
        public string Content { get; set; }
        public string BtnLeftContent { get; set; }
        public string BtnContent { get; set; }
    }
}
