/*
 * Adds drag-to-move and handle-based resizing to a WinForms control, plus a delete button and, for
 * a control named "gameVideo", an audio toggle button. The constructor hooks the control's mouse
 * events and adds eight small handle labels and the buttons to the control's parent, and
 * SetBarBounds lays them out around the control's edges. Pressing the control hides the handles,
 * moving it drags it within its grandparent's width and height, and releasing places the handles
 * again and raises OtherLabelsVisibleEvent. Dragging a handle resizes the control from the bounds
 * captured at press, and the buttons raise DeleteCurrentEvent or SetAudioEvent for subscribers.
 */
using MRModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MRControl
{
	public class AddControlDragAttr
	{
		public string imagepath;
		/// <summary>
		/// Handles are indexed clockwise from top-left (0 top-left, 2 top-right, 4 bottom-right, 6
		/// bottom-left, odd indexes at edge midpoints); the index is stored in TabIndex and picks
		/// which edges move in label_MouseMove.
		/// </summary>
		private Label[] labels = new Label[8];
		/// <summary>
		/// The image is loaded from disk when the object is created, so a missing file makes
		/// construction throw.
		/// </summary>
		private Button deletebtn = new Button()
		{
			Name = "btn1",
			Size = new Size(30, 30),
			Text = "",
			BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/ic-delete.png")),
			BackgroundImageLayout = ImageLayout.Stretch,
			Cursor = Cursors.Hand
		};

		private Color barColor = Color.FromArgb(255, 255, 102, 0);
		private int barSize = 7;
		/// <summary>
		/// One cursor per handle index, diagonal for corners and straight for edge midpoints.
		/// </summary>
		private Cursor[] cursors = new Cursor[] { Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE };

		/// <summary>
		/// Press location in the control's own coordinates; moves add the mouse's offset from this
		/// point to the control's location.
		/// </summary>
		private Point downPoint;
		/// <summary>
		/// Bounds captured when a handle is pressed; resize math always starts from these, so
		/// repeated moves don't compound.
		/// </summary>
		private int normalLeft, normalTop, normalWidth, normalHeight;
		private bool dragging, isDown;

		private bool CanDrag = true;
		public bool AudioOn = true;
		private Button Audiobtn;
		/// <summary>
		/// The control must already have a Parent, because handles and buttons are added to
		/// Parent.Controls as siblings. With drag false, no MouseMove handler or handles are
		/// created, and clicks only toggle the buttons.
		/// </summary>
		public AddControlDragAttr(Control control, bool drag = true)
		{
			this.CurrControl = control;
			CanDrag = drag;
			CurrControl.MouseDown += control_MouseDown;
			CurrControl.MouseUp += control_MouseUp;
			if (CanDrag)
			{
				CurrControl.MouseMove += control_MouseMove;

				for (int i = 0; i < labels.Length; i++)
				{
					labels[i] = new Label()
					{
						TabIndex = i,
						BackColor = BarColor,
						Cursor = cursors[i],
						Text = "",
						Visible = false
					};
					labels[i].MouseDown += label_MouseDown;
					labels[i].MouseMove += label_MouseMove;
					labels[i].MouseUp += label_MouseUp;
					CurrControl.Parent.Controls.Add(labels[i]);
				}
			}
			deletebtn.Click += Deletebtn_Click;
			deletebtn.Paint += Deletebtn_Paint;
			CurrControl.Parent.Controls.Add(deletebtn);
			if (CurrControl.Name == "gameVideo")
			{
				Audiobtn = new Button()
				{
					Name = "Audiobtn",
					Size = new Size(30, 30),
					Text = "",
					BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/ic-voice-on.png")),
					BackgroundImageLayout = ImageLayout.Stretch,
					Cursor = Cursors.Hand
				};
				Audiobtn.Click += Audiobtn_Click;
				CurrControl.Parent.Controls.Add(Audiobtn);
			}
		}

		private void Audiobtn_Click(object sender, EventArgs e)
		{
			// Disposing the old image releases it before the replacement is loaded from file.
			Audiobtn.BackgroundImage.Dispose();
			if (AudioOn)
			{				
				AudioOn = false;
				Audiobtn.BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/ic-voice-off.png"));
			}
			else
			{
				AudioOn = true;
				Audiobtn.BackgroundImage = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource/Image/ic-voice-on.png"));
			}
			// Sender and args are null; handlers read AudioOn from this object.
			SetAudioEvent?.Invoke(null, null);
		}
		private void Deletebtn_Paint(object sender, PaintEventArgs e)
		{
			var b = sender as Button;
			System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
			// For the 30x30 button, r is 3,3,24,24 for the drawn ellipse and then 6,6,18,18 for
			// the clipping region.
			var r = b.ClientRectangle;
			r.Inflate(-3, -3);
			e.Graphics.DrawEllipse(Pens.BlanchedAlmond, r);
			r.Inflate(-3, -3);
			// The button keeps its size, so the region is set once; setting it again would repaint.
			if (b.Region == null)
			{
				p.AddEllipse(r);
				b.Region = new Region(p);
			}
			p.Dispose();
		}

		/// <summary>
		/// Removes the handles and delete button from the parent without raising
		/// DeleteCurrentEvent.
		/// </summary>
		public void BackgroundDelete()
		{
			for (int i = 0; i < labels.Length; i++)
			{
				CurrControl.Parent.Controls.Remove(labels[i]);
			}
			CurrControl.Parent.Controls.Remove(deletebtn);
		}

		/// <summary>
		/// Detaches the handles and buttons but leaves the control itself in the parent;
		/// DeleteCurrentEvent tells subscribers to act on it.
		/// </summary>
		private void Deletebtn_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < labels.Length; i++)
			{
				CurrControl.Parent.Controls.Remove(labels[i]);
			}
			CurrControl.Parent.Controls.Remove(deletebtn);
			if (Audiobtn != null)
			{
				CurrControl.Parent.Controls.Remove(Audiobtn);
			}
			DeleteCurrentEvent?.Invoke(null, null);
		}

		/// <summary>
		/// 当前框选的控件
		/// </summary>
		public Control CurrControl { get; private set; }
		/// <summary>
		/// Smallest width or height, in pixels, that a handle drag can leave.
		/// </summary>
		public int ControlMinSize
		{
			get
			{
				return 10;
			}
		}
		/// <summary>
		/// The setter writes to every label, so it needs the labels created by drag mode.
		/// </summary>
		public Color BarColor
		{
			get
			{
				return barColor;
			}
			set
			{
				for (int i = 0; i < labels.Length; i++)
				{
					labels[i].BackColor = value;
				}
				barColor = value;
			}
		}

		private bool labsVisible = false;
		/// <summary>
		/// Handles change only in drag mode; the delete and audio buttons follow the value in both
		/// modes.
		/// </summary>
		public bool LabsVisible
		{
			get
			{
				return labsVisible;
			}
			set
			{
				if (CanDrag)
				{
					foreach (Label item in labels)
					{
						item.Visible = value;
					}
				}
				deletebtn.Visible = value;
				if (Audiobtn != null)
				{
					Audiobtn.Visible = value;
				}
				labsVisible = value;
			}
		}

		public event EventHandler OtherLabelsVisibleEvent;
		public event EventHandler DeleteCurrentEvent;
		public event EventHandler SetAudioEvent;
		/// <summary>
		/// 控制线的尺寸
		/// </summary>
		public int BarSize
		{
			get
			{
				return barSize;
			}
			set
			{
				foreach (Label item in labels)
				{
					item.Size = new Size(value, value);
				}
				barSize = value;
			}
		}

		/// <summary>
		/// In drag mode the press starts a move; otherwise the buttons are placed and the control
		/// goes behind its siblings.
		/// </summary>
		private void control_MouseDown(object sender, MouseEventArgs e)
		{
			if (CanDrag)
			{
				downPoint = e.Location;
				isDown = true;
				LabsVisible = false;
				CurrControl.BringToFront();
			}
			else
			{
				SetBarBounds();
				CurrControl.SendToBack();
			}

		}

		private void control_MouseMove(object sender, MouseEventArgs e)
		{
			if (isDown)
			{
				// Example: control at (100,50), pressed at (10,10), mouse now at (15,8), gives
				// newLeft 105 and newTop 48.
				var newLeft = CurrControl.Location.X + e.Location.X - downPoint.X;
				var newTop = CurrControl.Location.Y + e.Location.Y - downPoint.Y;
				// If the whole move doesn't fit inside the grandparent, each axis is tried alone,
				// so the control can still slide along an edge.
				if (newLeft >= 0 && newLeft + CurrControl.Width <= CurrControl.Parent.Parent.Width && newTop >= 0 && newTop + CurrControl.Height <= CurrControl.Parent.Parent.Height)
				{
					CurrControl.Location = new Point(newLeft, newTop);
				}
				else
				{
					if (newLeft >= 0 && newLeft + CurrControl.Width <= CurrControl.Parent.Parent.Width)
					{
						CurrControl.Location = new Point(newLeft, CurrControl.Location.Y);
					}

					if (newTop >= 0 && newTop + CurrControl.Height <= CurrControl.Parent.Parent.Height)
					{
						CurrControl.Location = new Point(CurrControl.Location.X, newTop);
					}
				}

				LabsVisible = false;
			}
		}

		private void control_MouseUp(object sender, MouseEventArgs e)
		{
			if (CanDrag)
			{
				// Applies the final offset with the same clamping as a move before laying out the
				// handles.
				var newLeft = CurrControl.Location.X + e.Location.X - downPoint.X;
				var newTop = CurrControl.Location.Y + e.Location.Y - downPoint.Y;
				if (newLeft >= 0 && newLeft + CurrControl.Width <= CurrControl.Parent.Parent.Width && newTop >= 0 && newTop + CurrControl.Height <= CurrControl.Parent.Parent.Height)
				{
					CurrControl.Location = new Point(newLeft, newTop);
				}
				else
				{
					if (newLeft >= 0 && newLeft + CurrControl.Width <= CurrControl.Parent.Parent.Width)
					{
						CurrControl.Location = new Point(newLeft, CurrControl.Location.Y);
					}

					if (newTop >= 0 && newTop + CurrControl.Height <= CurrControl.Parent.Parent.Height)
					{
						CurrControl.Location = new Point(CurrControl.Location.X, newTop);
					}
				}
				SetBarBounds();
				isDown = false;
				LabsVisible = true;
				// Raised after this control's handles are shown.
				OtherLabelsVisibleEvent?.Invoke(null, null);
			}
			else
			{
				SetBarBounds();
				// Without dragging, each click toggles the buttons on or off.
				LabsVisible = !LabsVisible;
			}

		}


		private void label_MouseDown(object sender, MouseEventArgs e)
		{
			dragging = true;
			normalLeft = CurrControl.Left;
			normalTop = CurrControl.Top;
			normalWidth = CurrControl.Width;
			normalHeight = CurrControl.Height;
			LabsVisible = false;
		}
		/// <summary>
		/// e is in the handle's coordinates, so e.X and e.Y are the pointer's offset from that
		/// handle's top-left corner.
		/// </summary>
		private void label_MouseMove(object sender, MouseEventArgs e)
		{

			int left = CurrControl.Left;
			int width = CurrControl.Width;
			int top = CurrControl.Top;
			int height = CurrControl.Height;

			if (dragging)
			{
				switch ((sender as Control).TabIndex)
				{
					case 0:
						// The left edge follows the pointer but stops ControlMinSize short of the
						// right edge. Example: normalLeft 100, normalWidth 50, e.X -20 gives left
						// 80 and width 150 - 80 = 70; e.X 45 caps left at 140, width 10.
						left = (normalLeft + e.X) < (normalLeft + normalWidth - ControlMinSize) ? (normalLeft + e.X) : (normalLeft + normalWidth - ControlMinSize);
						top = (normalTop + e.Y) < (normalTop + normalHeight - ControlMinSize) ? (normalTop + e.Y) : (normalTop + normalHeight - ControlMinSize);
						// Width and height come from the new left and top, so the opposite edges stay put.
						width = normalLeft + normalWidth - Math.Max(left, 0);
						height = normalTop + normalHeight - Math.Max(top, 0);
						break;
					case 1:
						top = (normalTop + e.Y) < (normalTop + normalHeight - ControlMinSize) ? (normalTop + e.Y) : (normalTop + normalHeight - ControlMinSize);
						height = normalTop + normalHeight - Math.Max(top, 0);
						break;
					case 2:
						// Right-side handles grow width by e.X with a floor of ControlMinSize; the
						// left edge doesn't move.
						width = normalWidth + e.X > ControlMinSize ? normalWidth + e.X : ControlMinSize;
						top = (normalTop + e.Y) < (normalTop + normalHeight - ControlMinSize) ? (normalTop + e.Y) : (normalTop + normalHeight - ControlMinSize);
						height = normalTop + normalHeight - Math.Max(top, 0);
						break;
					case 3:
						width = normalWidth + e.X > ControlMinSize ? normalWidth + e.X : ControlMinSize;
						break;
					case 4:
						width = normalWidth + e.X > ControlMinSize ? normalWidth + e.X : ControlMinSize;
						height = normalHeight + e.Y > ControlMinSize ? normalHeight + e.Y : ControlMinSize;
						break;
					case 5:
						height = normalHeight + e.Y > ControlMinSize ? normalHeight + e.Y : ControlMinSize;
						break;
					case 6:
						left = (normalLeft + e.X) < (normalLeft + normalWidth - ControlMinSize) ? (normalLeft + e.X) : (normalLeft + normalWidth - ControlMinSize);
						width = normalLeft + normalWidth - Math.Max(left, 0);
						height = normalHeight + e.Y > ControlMinSize ? normalHeight + e.Y : ControlMinSize;
						break;
					case 7:
						left = (normalLeft + e.X) < (normalLeft + normalWidth - ControlMinSize) ? (normalLeft + e.X) : (normalLeft + normalWidth - ControlMinSize);
						width = normalLeft + normalWidth - Math.Max(left, 0);
						break;
					default:
						break;
				}
				// Clamping to 0 matches the Math.Max used above, so a left of -5 becomes 0 and
				// width was already measured from 0.
				left = left <= 0 ? 0 : left;
				top = top <= 0 ? 0 : top;
				// If the new far edge would pass the grandparent's width or height, that axis
				// keeps its current size.
				width = left + width <= CurrControl.Parent.Parent.Width ? width : CurrControl.Width;
				height = top + height <= CurrControl.Parent.Parent.Height ? height : CurrControl.Height;
				CurrControl.SetBounds(left, top, width, height);
			}
		}
		private void label_MouseUp(object sender, MouseEventArgs e)
		{
			dragging = false;
			SetBarBounds();
			LabsVisible = true;
		}


		/// <summary>
		/// Handles sit around a box grown by BarSize. Example: BarSize 7, control at (100,50) size
		/// 200x100 gives left 93, top 43, width 207, height 107, half 3; top-left handle at
		/// (96,46), top-right at (297,46).
		/// </summary>
		private void SetBarBounds()
		{
			int left = CurrControl.Left - BarSize;
			int top = CurrControl.Top - BarSize;
			int width = CurrControl.Width + BarSize;
			int height = CurrControl.Height + BarSize;
			int half = BarSize / 2;


			var newLeft = new List<int>() { left + half, left + width / 2, left + width - half, left + width - half, left + width - half, left + width / 2, left + half, left + half };
			var newTop = new List<int>() { top + half, top + half, top + half, top + height / 2, top + height - half, top + height - half, top + height - half, top + height / 2 };
			for (int i = 0; i < labels.Length; i++)
			{
				// The delete button is placed even when not dragging; with the example it lands at
				// (270,49), inside the control's top-right corner.
				if (i == 2)
				{
					deletebtn.SetBounds(newLeft[i] - 30 + half, newTop[i] + half, 30, 30);
					deletebtn.BringToFront();
				}
				if (CanDrag)
				{
					labels[i].SetBounds(newLeft[i], newTop[i], BarSize, BarSize);
					labels[i].BringToFront();
				}
				if (i == 4 && Audiobtn != null)
				{
					// With the example, bottom-right y is 147, so the audio button is at
					// (270,120), inside the bottom-right corner.
					Audiobtn.SetBounds(newLeft[i] - 30 + half, newTop[i] + half - 30, 30, 30);
					Audiobtn.BringToFront();
				}
			}
		}
	}
}
