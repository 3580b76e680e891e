/*
 * Exercises UserControl1, a WinForms layout canvas, by placing it in a Panel on a Form and driving
 * its child controls directly. Protected On* handlers are invoked through reflection instead of
 * real mouse or click input. GetInPutList exports the layout scaled to a target resolution. Images
 * come from Resource/Image in the output folder or from blank PNGs written to the temp folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MRControl;
using Xunit;

namespace Tests
{
    public class MRControlTests
    {
        /// <summary>
        /// Items added by file name alone are expected to export their src as a full path under
        /// this folder.
        /// </summary>
        static readonly string Images = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image");

        /// <summary>
        /// The canvas gets a parent panel of the same size. The background test's 800x450 result
        /// matches that size.
        /// </summary>
        static UserControl1 NewCanvas(int width = 800, int height = 450)
        {
            var panel = new Panel { Size = new Size(width, height) };
            var canvas = new UserControl1 { Size = new Size(width, height) };
            new Form().Controls.Add(panel);
            panel.Controls.Add(canvas);
            return canvas;
        }

        /// <summary>
        /// Writes an empty bitmap of the given size under a unique temp name. Only its dimensions
        /// matter to the tests.
        /// </summary>
        static string Picture(int width, int height)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path);
            }
            return path;
        }

        /// <summary>
        /// Invokes a protected Control method such as OnClick or OnMouseMove by name. A misspelt
        /// name makes GetMethod return null and Invoke throw.
        /// </summary>
        static void Raise(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Resize handles are labels with empty Text, told apart by TabIndex (0 is top-left and 4
        /// is bottom-right in the drag test). Single throws unless exactly one matches.
        /// </summary>
        static Control Handle(UserControl1 canvas, int index)
        {
            return canvas.Controls.OfType<Label>().Single(l => l.Text == "" && l.TabIndex == index);
        }

        [Fact]
        public void GetInPutList_ExportsEveryItemScaledWithColourOrderAndCameraName()
        {
            var canvas = NewCanvas();
            canvas.AddText("Hi", 12, "#FF8000");
            canvas.AddCameraImage("cam0", "ic-default-camera.png");
            canvas.AddGameImage("ic-default-video.png");

            // Exporting an 800x450 canvas at 1600x900 doubles every coordinate. The list comes
            // back as video, camera, text, then the gameAudio entry added with the video.
            var list = canvas.GetInPutList(1600, 900).input_list;

            Assert.Equal(new[] { "gameVideo", "camera", "text", "gameAudio" }, list.Select(i => i.type));
            var text = list[2];
            Assert.Equal("Hi", text.src);
            // The "#FF8000" colour is exported as "0xFF8000", with the size kept as given.
            Assert.Equal("0xFF8000", text.color);
            Assert.Equal(12, text.size);
            var camera = list[1];
            Assert.Equal("cam0", camera.src);
            // The camera item fills the 800x450 canvas, so doubled it becomes 0,0,1600,900. Its
            // src is the camera name "cam0", not a path, and its zOrder is 1, above the video's 0.
            Assert.Equal(new[] { 0, 0, 1600, 450 * 2 }, new[] { camera.x, camera.y, camera.width, camera.height });
            Assert.Equal(1, camera.zOrder);
            var video = list[0];
            Assert.Equal(Path.Combine(Images, "ic-default-video.png"), video.src);
            Assert.Equal(new[] { 0, 0, 1600, 900 }, new[] { video.x, video.y, video.width, video.height });
            Assert.Equal(0, video.zOrder);
        }

        [Fact]
        public void AddImageContainsAndAddBackGroundCoversOrUsesAnImageOfTheParentSize()
        {
            // A 400x400 image in an 800x450 canvas is fitted inside it, sized to the canvas
            // height: 450x450. A 1000x500 background (2:1) does not match the 16:9 parent, so it
            // is written to a new 800x450 file with a different src.
            var canvas = NewCanvas();
            string square = Picture(400, 400);
            canvas.AddImage(square);
            canvas.AddBackGround(Picture(1000, 500));

            var list = canvas.GetInPutList(800, 450).input_list;
            var image = list.Single(i => i.src == square);
            Assert.Equal(new[] { 450, 450 }, new[] { image.width, image.height });
            var background = list.Single(i => i.src != square);
            Assert.True(background.zOrder > image.zOrder);
            using (var written = Image.FromFile(background.src))
            {
                Assert.Equal(new Size(800, 450), written.Size);
            }

            // A background already at the parent size is used by its own path. Adding it replaces
            // the earlier background, so the list still holds two items.
            string exact = Picture(800, 450);
            canvas.AddBackGround(exact);
            list = canvas.GetInPutList(800, 450).input_list;
            Assert.Equal(2, list.Count);
            Assert.Contains(list, i => i.src == exact);
        }

        [Fact]
        public void DraggingAResizeHandleStopsAtControlMinSize()
        {
            var canvas = NewCanvas();
            canvas.AddCameraImage("cam0", "ic-default-camera.png");
            var box = canvas.Controls.OfType<PictureBox>().Single();
            // Mouse-move coordinates are offsets from the mouse-down point (0,0). The box starts
            // at 100,100 with size 200x100.
            box.SetBounds(100, 100, 200, 100);

            var bottomRight = Handle(canvas, 4);
            Raise(bottomRight, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // Dragging bottom-right by (50,20) grows the box to 250x120 in place. Dragging by
            // (-500,-500) would make it negative, and it stops at 10x10.
            Raise(bottomRight, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 50, 20, 0));
            Assert.Equal(new Rectangle(100, 100, 250, 120), box.Bounds);
            Raise(bottomRight, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, -500, -500, 0));
            Assert.Equal(new Size(10, 10), box.Size);
            Raise(bottomRight, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

            var topLeft = Handle(canvas, 0);
            Raise(topLeft, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // From 10x10, dragging top-left inward cannot shrink the box further, so its location
            // stays at 100,100.
            Raise(topLeft, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 500, 500, 0));
            Assert.Equal(new Point(100, 100), box.Location);
            Raise(topLeft, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

            box.SetBounds(100, 100, 200, 100);
            Raise(topLeft, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // Dragging top-left by (-20,-10) moves the corner to 80,90 and grows the size by the
            // same amounts to 220x110, keeping the bottom-right at 300,200.
            Raise(topLeft, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, -20, -10, 0));
            Assert.Equal(new Rectangle(80, 90, 220, 110), box.Bounds);
        }

        [Fact]
        public void DeleteButtonRemovesTheItemWithItsHandlesAndCallsTheDelegate()
        {
            var canvas = NewCanvas();
            int cameraCalls = 0, videoCalls = 0;
            canvas.SetGameBtnEvent = () => cameraCalls++;
            canvas.SetGameVideoBtnEvent = () => videoCalls++;
            canvas.AddCameraImage("cam0", "ic-default-camera.png");
            canvas.AddGameImage("ic-default-video.png");

            // Each item's delete button is named btn1 and listed in the order added: [0] is the
            // camera and [1] is the video.
            var deleteButtons = canvas.Controls.OfType<Button>().Where(b => b.Name == "btn1").ToList();
            // Deleting the video calls only SetGameVideoBtnEvent. It removes the video and its
            // sound button, leaving the camera item's ten controls.
            Raise(deleteButtons[1], "OnClick", EventArgs.Empty);
            Assert.Equal(1, videoCalls);
            Assert.Equal(0, cameraCalls);
            Assert.DoesNotContain(canvas.Controls.OfType<Control>(), c => c.Name == "gameVideo" || c.Name == "Audiobtn");
            Assert.Equal(8 + 1 + 1, canvas.Controls.Count);

            // Deleting the camera calls its own delegate once and leaves the canvas with no
            // controls.
            Raise(deleteButtons[0], "OnClick", EventArgs.Empty);
            Assert.Equal(1, cameraCalls);
            Assert.Empty(canvas.Controls);
        }

        [Fact]
        public void SoundButtonTogglesTheGameAudioEntry()
        {
            var canvas = NewCanvas();
            canvas.AddGameImage("ic-default-video.png");
            var sound = canvas.Controls.OfType<Button>().Single(b => b.Name == "Audiobtn");

            // The first click drops the gameAudio entry from the export, and the second click
            // restores it.
            Raise(sound, "OnClick", EventArgs.Empty);
            Assert.DoesNotContain(canvas.GetInPutList(800, 450).input_list, i => i.type == "gameAudio");
            Raise(sound, "OnClick", EventArgs.Empty);
            Assert.Contains(canvas.GetInPutList(800, 450).input_list, i => i.type == "gameAudio");
        }
    }
}
