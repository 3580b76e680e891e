/*
 * A WinForms canvas control that lays out text labels, images, a camera box, a game-video box and
 * a background picture as child controls, each paired with an AddControlDragAttr wrapper kept in
 * listcontrolsattr. Every adder goes through ControlsAdd, which adds the child, routes the
 * wrapper's events back to SetOtherLabelVisible, DeleteCurrent and SetAudioEvent, and hides the
 * labels of every wrapper. GetInPutList later walks Controls and turns each label and picture box
 * into an Input_listItem, scaled from the parent's size to a requested width and height. The
 * adders size themselves from Parent, so the control must already sit inside a parent before they
 * are called.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using MRModel;
using System.Drawing;
using System.IO;
using System.Text;

namespace MRControl
{
    public class UserControl1 : UserControl
    {
        /// <summary>
        /// One wrapper per control added through ControlsAdd; DeleteCurrent and AddBackGround
        /// remove entries, and GetInPutList looks up a picture box's wrapper here to find its image
        /// path.
        /// </summary>
        private List<AddControlDragAttr> listcontrolsattr = new List<AddControlDragAttr>();

        /// <summary>
        /// 设置摄像头
        /// </summary>
        public delegate void SetGameBtn();
        /// <summary>
        /// Invoked by DeleteCurrent when a picture box named "camera" is removed; it is called
        /// without a null check, so a subscriber must be attached before that happens.
        /// </summary>
        public SetGameBtn SetGameBtnEvent;

        /// <summary>
        /// 设置游戏视频
        /// </summary>
        public delegate void SetGameVideoBtn();
        /// <summary>
        /// Invoked by DeleteCurrent when a picture box named "gameVideo" is removed, also without a
        /// null check.
        /// </summary>
        public SetGameVideoBtn SetGameVideoBtnEvent;

        /// <summary>
        /// 当前摄像头的名字
        /// </summary>
        private string cameraname = "";

        /// <summary>
        /// 背景
        /// </summary>
        private PictureBox Picbg;
        /// <summary>
        /// Counter for background file names; GetPath increments it before use, so the first file
        /// is 1.png, and numbering starts again with each new instance.
        /// </summary>
        private int bgnum = 0;
        /// <summary>
        /// Set by AddGameImage and flipped by SetAudioEvent; when true, GetInPutList appends a
        /// "gameAudio" item.
        /// </summary>
        public bool AudioOn = false;

        private System.ComponentModel.IContainer components = null;

        public UserControl1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when a wrapper raises OtherLabelsVisibleEvent: hides the labels of every other
        /// wrapper and leaves the one around the given control as it is.
        /// </summary>
        public void SetOtherLabelVisible(Control control)
        {
            foreach (var item in listcontrolsattr)
            {
                if (item.CurrControl != control)
                {
                    item.LabsVisible = false;
                }
            }
        }

        /// <summary>
        /// Removes the first wrapper tied to the control, firing the camera or video event first
        /// for those boxes, then removes and disposes the control even when no wrapper was found.
        /// </summary>
        public void DeleteCurrent(Control control)
        {
            for (int i = 0; i < listcontrolsattr.Count; i++)
            {
                if (listcontrolsattr[i].CurrControl == control)
                {
                    if (control is PictureBox)
                    {
                        if (control.Name == "camera")
                        {
                            SetGameBtnEvent();
                        }

                        if (control.Name == "gameVideo")
                        {
                            SetGameVideoBtnEvent();
                        }
                    }
                    // The loop stops right after RemoveAt, so it never walks over the shifted
                    // indices.
                    listcontrolsattr.RemoveAt(i);
                    break;
                }
            }
            Controls.Remove(control);
            // Labels carry no background image, hence the null-conditional call.
            control.BackgroundImage?.Dispose();
            control.Dispose();
        }

        /// <summary>
        /// Adds a draggable autosized label at the top-left corner; the color string is parsed by
        /// ColorTranslator.FromHtml, and the font keeps this control's family and style with the
        /// given size. MaximumSize keeps the label from growing past the parent's size.
        /// </summary>
        public void AddText(string txt, float fontsize, string color)
        {
            Label lab = new Label()
            {
                Text = txt,
                Location = new Point(0, 0),
                Font = new Font(Font.FontFamily, fontsize, Font.Style),
                MaximumSize = new Size(Parent.Width, Parent.Height),
                AutoSize = true,
                ForeColor = ColorTranslator.FromHtml(color),
                BackColor = Color.Transparent,
            };
            // An empty image path is stored because GetInPutList exports a label's text, not a
            // path.
            ControlsAdd(lab,"",true);
            lab.BringToFront();
        }

        /// <summary>
        /// A missing file returns silently; otherwise the image is fitted inside the parent while
        /// keeping its aspect ratio, and the file path is stored as the wrapper's imagepath for
        /// export.
        /// </summary>
        public void AddImage(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            Image im = Image.FromFile(path);
            int bmWidth = im.Width;
            int bmHeight = im.Height;
            int parentWidth = Parent.Width;
            int parentHeight = Parent.Height;

            int height = 0;
            int width = 0;

            // Compares aspect ratios by cross-multiplying: a 400x300 image in an 800x450 parent
            // gives 180000 < 240000, so the height fills (450) and the width becomes 400*450/300 =
            // 600.
            if (bmWidth * parentHeight < bmHeight * parentWidth)
            {
                height = parentHeight;
                width = bmWidth * parentHeight / bmHeight;
            }
            else
            {
                width = parentWidth;
                height = parentWidth * bmHeight / bmWidth;
            }
            // 实例化容器
            PictureBox p = new PictureBox()
            {
                Name = "picture",
                Size = new Size(width, height),
                MaximumSize = new Size(Parent.Width, Parent.Height),
                AutoSize = true,
                Location = new Point(0, 0),
                BackgroundImage = im,
                BackgroundImageLayout = ImageLayout.Stretch,
            };
            ControlsAdd(p, path, true);
            p.BringToFront();
        }

        /// <summary>
        /// Places a full-width 16:9 box at y = min(1.5 × box height, parent height − box height),
        /// floored at 0; for an 800x900 parent the box is 800x450 at y = min(675, 450) = 450. The
        /// camera name is kept for export, and the box's window handle is returned as a decimal
        /// string.
        /// </summary>
        public string AddCameraImage(string cameraName,string image)
        {
            cameraname = cameraName;

            // 容器高度
            int pheight = Parent.Width * 9 / 16;

            // 实例化容器
            PictureBox p = new PictureBox()
            {
                Name = "camera",
                Size = new Size(Parent.Width, pheight),
                MaximumSize = new Size(Parent.Width, Parent.Height),
                AutoSize = true,
                Location = new Point(0, Math.Max(0, Math.Min(pheight + pheight / 2, Parent.Height - pheight))),
                BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/" + image)),
                BackgroundImageLayout = ImageLayout.Stretch,
            };
            // The stored path is the default camera image, not the image argument; GetInPutList
            // exports the camera name for this box anyway.
            ControlsAdd(p, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/ic-default-camera.png"),true);
            p.BringToFront();

            // 返回画面句柄
            return p.Handle.ToInt32().ToString();
        }

        /// <summary>
        /// Same 16:9 full-width box as the camera, placed at y = min(box height / 4, parent height
        /// − box height), floored at 0; for an 800x450 parent that is min(112, 0) = 0. Adding it
        /// also switches AudioOn on.
        /// </summary>
        public string AddGameImage(string image)
        {
            // 容器高度
            int pheight = Parent.Width * 9 / 16;

            // 实例化容器
            PictureBox p = new PictureBox()
            {
                Name = "gameVideo",
                Size = new Size(Parent.Width, pheight),
                MaximumSize = new Size(Parent.Width, Parent.Height),
                AutoSize = true,
                Location = new Point(0, Math.Max(0, Math.Min(pheight / 4, Parent.Height - pheight))),
                BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/" + image)),
                BackgroundImageLayout = ImageLayout.Stretch,
            };
            // This default video path is what GetInPutList exports as the box's src.
            ControlsAdd(p, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/ic-default-video.png"), true);
            p.BringToFront();

            AudioOn = true;

            // 返回画面句柄
            return p.Handle.ToInt32().ToString();
        }

        /// <summary>
        /// Replaces the current background: the old wrapper and control are removed first, then
        /// ZoomImage writes a parent-sized copy to a new file. Result 1 means the source already
        /// matches the parent size, so the original path is used; 0 means failure, and the method
        /// returns with no background at all.
        /// </summary>
        public void AddBackGround(string path)
        {
            if (Picbg != null)
            {
                foreach (var item in listcontrolsattr)
                {
                    if (item.CurrControl == Picbg)
                    {
                        item.BackgroundDelete();
                        // Removing during foreach is allowed only because break follows at once,
                        // before the enumerator advances.
                        listcontrolsattr.Remove(item);
                        break;
                    }
                }
                Controls.Remove(Picbg);
            }
            string temppath = GetPath();
            // ZoomImage disposes the loaded image itself on both of its success paths.
            int result = ZoomImage(Image.FromFile(path), Parent.Width, Parent.Height, temppath);
            if (result == 1)
            {
                temppath = path;
            }
            else if (result != 2)
            {
                return;
            }

            Picbg = new PictureBox()
            {
                Name = "picture",
                Size = new Size(Parent.Width, Parent.Height),
                Location = new Point(0, 0),
                BackgroundImage = Image.FromFile(temppath),
                BackgroundImageLayout = ImageLayout.Stretch,
            };

            // The background is not draggable and is not brought to front, so it stays behind the
            // children added before it.
            ControlsAdd(Picbg,temppath,false);
        }

        /// <summary>
        /// Builds a folder under LocalApplicationData, creates it when absent, and returns the next
        /// numbered .png path in it.
        /// </summary>
        private string GetPath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + "NOLOMR" + "/" + "bg" + "/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            bgnum++;
            return path + "/" + bgnum + ".png";
        }

        public void ControlsAdd(Control ct,string imagepath = "",bool candrag = true)
        {
            Controls.Add(ct);
            AddControlDragAttr ad = new AddControlDragAttr(ct,candrag);
            ad.imagepath = imagepath;
            // Each lambda captures ct, so the wrapper's events always act on the control it was
            // created for.
            ad.OtherLabelsVisibleEvent += (sender1, e1) => {
                SetOtherLabelVisible(ct);
            };
            ad.DeleteCurrentEvent += (sender1, e1) => {
                DeleteCurrent(ct);
            };
            ad.SetAudioEvent += (sender1, e1) => {
                SetAudioEvent();
            };
            listcontrolsattr.Add(ad);
            // Hides the labels of every wrapper, including the one just added.
            foreach (var item in listcontrolsattr)
            {
                item.LabsVisible = false;
            }
        }

        /// <summary>
        /// 设置游戏录音事件
        /// </summary>
        private void SetAudioEvent()
        {
            AudioOn = !AudioOn;
        }

        /// <summary>
        /// 获取UTF-8编码
        /// </summary>
        /// <param name="str">输入字符串</param>
        /// <returns></returns>
        private string GetUtfStr(string str)
        {
            Encoding utf8 = Encoding.UTF8;
            Encoding defutf = Encoding.Default;
            byte[] defbytes = utf8.GetBytes(str);
            byte[] utf8bytes = Encoding.Convert(defutf, utf8, defbytes);
            char[] chars = new char[utf8.GetCharCount(utf8bytes, 0, utf8bytes.Length)];
            utf8.GetChars(utf8bytes, 0, utf8bytes.Length, chars, 0);
            System.String str_Result = new System.String(chars);
            return str_Result;
        }

        /// <summary>
        /// Only labels with text and picture boxes are exported, in Controls order; positions and
        /// sizes are scaled from the parent's size to the target width and height.
        /// </summary>
        public Input_listItem_Root GetInPutList(int width, int height)
        {
            // 定义包含所有输入流的文件
            Input_listItem_Root inputListRoot = new Input_listItem_Root();
            inputListRoot.input_list = new List<Input_listItem>();
            
            foreach (Control temp in Controls)
            {
                Input_listItem inputItem = null;

                // 如果当前类型为文本
                if (temp is Label)
                {
                    var templabel = (Label)temp;

                    if (templabel.Text != "")
                    {
                        inputItem = new Input_listItem();
                        // Color is written as "0x" plus RRGGBB hex, so red becomes "0xFF0000" and
                        // alpha is dropped; the font size is rounded to an int by Convert.ToInt32.
                        inputItem.color = "0x" + templabel.ForeColor.R.ToString("X2") + templabel.ForeColor.G.ToString("X2") + templabel.ForeColor.B.ToString("X2");
                        inputItem.size = Convert.ToInt32(templabel.Font.Size);
                        inputItem.type = "text";
                        inputItem.src = templabel.Text;
                    }
                }
                else if (temp is PictureBox)
                {
                    var tempImage = (PictureBox)temp;
                    inputItem = new Input_listItem();
                    inputItem.color = "";
                    inputItem.size = 0;
                    // The type is the control's Name, which for boxes made here is "picture",
                    // "camera" or "gameVideo".
                    inputItem.type = tempImage.Name;
                    // 如果当前图片不是摄像头，写入图片数据
                    foreach (var item in listcontrolsattr)
                    {
                        // A camera exports its stored camera name; other boxes export their
                        // wrapper's path, and a box with no wrapper leaves src unset.
                        if (item.CurrControl == temp)
                        {
                            if (tempImage.Name == "camera")
                            {
                                inputItem.src = cameraname;
                            }
                            else
                            {
                                inputItem.src = item.imagepath;
                            }
                            break;
                        }
                    }
                }

                if (inputItem != null)
                {
                    // 获取网格基于当前窗体的坐标点
                    inputItem.x = temp.Left * width / Parent.Width;
                    inputItem.y = temp.Top * height / Parent.Height;
                    // 获取网格基于当前窗体的宽高
                    inputItem.width = temp.Width * width / Parent.Width;
                    inputItem.height = temp.Height * height / Parent.Height;
                    // 获取当前网格在所有网格的顺序
                    inputItem.zOrder = Controls.GetChildIndex(temp);
                    // 写入
                    inputListRoot.input_list.Add(inputItem);
                }
            }

            // The audio entry comes after every control and has only its type set.
            if (AudioOn)
            {
                Input_listItem inputItem = new Input_listItem() {type = "gameAudio"};
                inputListRoot.input_list.Add(inputItem);
            }

            return inputListRoot;
        }

        /// <summary>
        /// Renders the source to fill destWidth x destHeight, scaling until both sides cover the
        /// target and centring the overflow, then saves it to path. Returns 1 when the sizes
        /// already match, 2 after saving, 0 on any exception. For example, 1000x1000 into 800x450
        /// scales to 800x800 at Y = (450 − 800) / 2 = −175, cropping top and bottom.
        /// </summary>
        private int ZoomImage(Image sourImage, int destWidth, int destHeight, string path)
        {
            try
            {
                int width = 0, height = 0;
                //按比例缩放           
                int sourWidth = sourImage.Width;
                int sourHeight = sourImage.Height;
                if (sourHeight == destHeight && sourWidth == destWidth)
                {
                    // The source is disposed even here, so the caller reloads the image from its
                    // original path.
                    sourImage.Dispose();
                    return 1;
                }
                int X = 0, Y = 0;
                if (sourWidth * destHeight < sourHeight * destWidth)
                {
                    width = destWidth;
                    height = (destWidth * sourHeight) / sourWidth;
                    if (destHeight > height)
                    {
                        Y = (height - destHeight) / 2;
                    }
                    else
                    {
                        Y = (destHeight - height) / 2;
                    }
                }
                else
                {
                    height = destHeight;
                    width = (sourWidth * destHeight) / sourHeight;
                    if (destWidth > width)
                    {
                        X = (destWidth - width) / 2;
                    }
                    else
                    {
                        X = (destWidth - width) / 2;
                    }
                }
                System.Drawing.Bitmap destBitmap = new System.Drawing.Bitmap(destWidth, destHeight);
                Graphics g = System.Drawing.Graphics.FromImage(destBitmap);
                g.Clear(Color.Transparent);
                //设置画布的描绘质量         
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(sourImage, new System.Drawing.Rectangle(X, Y, width, height), 0, 0, sourImage.Width, sourImage.Height, System.Drawing.GraphicsUnit.Pixel);
                g.Dispose();
                sourImage.Dispose();
                destBitmap.Save(path);
                destBitmap.Dispose();
                return 2;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Disposes the designer container before the base control cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: font-based scaling and an initial 800x450 client size.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
        }
    }
}
