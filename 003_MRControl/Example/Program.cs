using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MRControl;
using Newtonsoft.Json;

namespace MRControlExample
{
    /// <summary>
    /// A short example: a canvas on a form with a text, a picture, a background, the camera box and the game-video
    /// box. "Export" (and closing the form) prints GetInPutList(1920, 1080) as JSON.
    /// Arguments: [text] [picture file] [background file] [camera name]; the defaults use the library's images.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string images = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image");
            string text = args.Length > 0 ? args[0] : "Hello";
            string picture = args.Length > 1 ? args[1] : Path.Combine(images, "ic-default-camera.png");
            string background = args.Length > 2 ? args[2] : Path.Combine(images, "ic-default-video.png");
            string camera = args.Length > 3 ? args[3] : "camera0";

            var form = new Form { Text = "MRControl example", ClientSize = new Size(960, 600) };
            var canvas = new UserControl1 { Dock = DockStyle.Fill };
            var export = new Button { Text = "Export", Dock = DockStyle.Bottom };
            form.Controls.Add(canvas);
            form.Controls.Add(export);
            canvas.SetGameBtnEvent = () => Console.WriteLine("camera removed");
            canvas.SetGameVideoBtnEvent = () => Console.WriteLine("game video removed");
            Action print = () => Console.WriteLine(JsonConvert.SerializeObject(canvas.GetInPutList(1920, 1080), Formatting.Indented));
            export.Click += (s, e) => print();
            form.FormClosing += (s, e) => print();
            form.Shown += (s, e) =>
            {
                canvas.AddBackGround(background);
                canvas.AddImage(picture);
                canvas.AddCameraImage(camera, "ic-default-camera.png");
                canvas.AddGameImage("ic-default-video.png");
                canvas.AddText(text, 24, "#FF8000");
            };
            Application.Run(form);
        }
    }
}
