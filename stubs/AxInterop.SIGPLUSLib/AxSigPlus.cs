// Stand-in for the signature pad and its ActiveX control, which can't be had here. It is a plain
// Windows Forms control with only the members that src/Window1.xaml.cs calls: it paints the pad's
// LCD, scaled to its own size, and takes the mouse as the pen. It is not the pad's real driver.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace AxSIGPLUSLib
{
    /// <summary>
    /// A 240 x 64 LCD with a foreground (destination 0), which is what the pad shows, and a
    /// background (destination 1), plus the pen points, hotspots and signature window that the
    /// pad keeps. While TabletState is 1 the mouse is the pen.
    /// </summary>
    public class AxSigPlus : Control
    {
        private const int LcdWidth = 240;
        private const int LcdHeight = 64;

        private readonly Bitmap foreground = NewLcdImage();
        private readonly Bitmap background = NewLcdImage();
        private readonly List<Point> points = new List<Point>();
        private readonly Dictionary<int, Rectangle> hotSpots = new Dictionary<int, Rectangle>();
        private Font lcdFont = new Font(FontFamily.GenericSansSerif, 15, GraphicsUnit.Pixel);
        private Rectangle inkWindow, sigWindow;
        private int eventMask;
        private bool penIsDown;
        private StringBuilder keyText = new StringBuilder();
        private byte[] key = new byte[0];

        /// <summary>Measures and draws text alike, trailing spaces included, as the word wrap needs.</summary>
        private static readonly StringFormat TextFormat = NewTextFormat();

        /// <summary>Raised when the pen touches the pad, if bit 0 of the event mask is set.</summary>
        public event EventHandler PenDown;

        /// <summary>Raised when the pen leaves the pad, if bit 1 of the event mask is set.</summary>
        public event EventHandler PenUp;

        public AxSigPlus()
        {
            // The LCD is repainted on every change, so double buffering keeps it from flickering.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>1 puts the pad under the program's control, so pen points are collected; 0 releases it.</summary>
        public int TabletState { get; set; }

        /// <summary>Kept as set; the stand-in has no screen saver to return to.</summary>
        public int LCDCaptureMode { get; set; }

        /// <summary>
        /// Feeds one text into the key that AutoKeyFinish makes. A null text counts as empty.
        /// </summary>
        public string AutoKeyData
        {
            set
            {
                // The separator keeps "ab" + "c" from giving the same key as "a" + "bc".
                keyText.Append(value).Append('\0');
            }
        }

        /// <summary>
        /// The collected points as "x,y" pairs, then an HMAC-SHA256 of that text under the key
        /// that AutoKeyFinish made, which binds the signature to the texts fed into the key.
        /// </summary>
        public string SigString
        {
            get
            {
                string text = string.Join(" ", points.Select(p => p.X + "," + p.Y));
                using (HMACSHA256 hmac = new HMACSHA256(key))
                {
                    byte[] mac = hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
                    return text + ";" + BitConverter.ToString(mac).Replace("-", "");
                }
            }
        }

        /// <summary>Returns the LCD's width in the low 16 bits and its height in the high 16 bits.</summary>
        public int GetLCDSize()
        {
            return Pack(LcdWidth, LcdHeight);
        }

        /// <summary>
        /// Picks the font for LCDWriteString and GetLCDStringSize, height in pixels. The other
        /// numbers are ignored by the stand-in.
        /// </summary>
        public void LCDSetFont(int height, int option1, int option2, int option3, int option4, int option5, string face)
        {
            lcdFont = new Font(face, height, GraphicsUnit.Pixel);
        }

        /// <summary>Measures text in the current font, packed as GetLCDSize packs the LCD's size.</summary>
        public int GetLCDStringSize(string text)
        {
            using (Graphics g = Graphics.FromImage(foreground))
            {
                SizeF size = g.MeasureString(text, lcdFont, PointF.Empty, TextFormat);
                return Pack((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }

        /// <summary>
        /// Writes text at x, y into destination dest (0 foreground, 1 background). The mode and
        /// the other numbers are ignored by the stand-in.
        /// </summary>
        public void LCDWriteString(int dest, int mode, int x, int y, int option1, int option2, int option3, string text)
        {
            using (Graphics g = Graphics.FromImage(Destination(dest)))
            {
                // One bit a pixel, as on the pad's monochrome LCD.
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                g.DrawString(text, lcdFont, Brushes.Black, x, y, TextFormat);
            }
            Refresh();
        }

        /// <summary>Draws the GDI bitmap hbitmap into destination dest at x, y, scaled to width x height.</summary>
        public void LCDWriteBitmap(int dest, int mode, int x, int y, int width, int height, int hbitmap)
        {
            using (Bitmap bitmap = Image.FromHbitmap(new IntPtr(hbitmap)))
            using (Graphics g = Graphics.FromImage(Destination(dest)))
            {
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(bitmap, new Rectangle(x, y, width, height));
            }
            Refresh();
        }

        /// <summary>
        /// Changes a rectangle of the foreground: mode 0 clears it, 1 inverts it and 2 copies it
        /// from the background.
        /// </summary>
        public void LCDRefresh(int mode, int x, int y, int width, int height)
        {
            Rectangle area = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(0, 0, LcdWidth, LcdHeight));
            if (mode == 1)
            {
                for (int px = area.Left; px < area.Right; px++)
                {
                    for (int py = area.Top; py < area.Bottom; py++)
                    {
                        Color c = foreground.GetPixel(px, py);
                        foreground.SetPixel(px, py, Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B));
                    }
                }
            }
            else
            {
                using (Graphics g = Graphics.FromImage(foreground))
                {
                    if (mode == 0)
                    {
                        g.FillRectangle(Brushes.White, area);
                    }
                    else if (mode == 2)
                    {
                        g.CompositingMode = CompositingMode.SourceCopy;
                        g.DrawImage(background, area, area, GraphicsUnit.Pixel);
                    }
                }
            }
            Refresh();
        }

        /// <summary>Sets the rectangle of the LCD in which the pen leaves ink.</summary>
        public void LCDSetWindow(int x, int y, int width, int height)
        {
            inkWindow = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Sets the signature window, in LCD coordinates; the callers pass 1 for mode, which the
        /// stand-in ignores.
        /// </summary>
        public void SetSigWindow(int mode, int x, int y, int width, int height)
        {
            sigWindow = new Rectangle(x, y, width, height);
        }

        /// <summary>Drops the collected points that lie outside the signature window.</summary>
        public void ClearSigWindow(int mode)
        {
            points.RemoveAll(p => !sigWindow.Contains(p));
        }

        /// <summary>Drops all collected points.</summary>
        public void ClearTablet()
        {
            points.Clear();
        }

        /// <summary>Returns how many points are collected.</summary>
        public int NumberOfTabletPoints()
        {
            return points.Count;
        }

        /// <summary>Bit 0 lets PenDown be raised and bit 1 PenUp.</summary>
        public void SetEventEnableMask(int mask)
        {
            eventMask = mask;
        }

        /// <summary>
        /// Registers hotspot number at x, y, width x height, in LCD coordinates; the callers pass
        /// 1 for mode, which the stand-in ignores.
        /// </summary>
        public void KeyPadAddHotSpot(int number, int mode, int x, int y, int width, int height)
        {
            hotSpots[number] = new Rectangle(x, y, width, height);
        }

        /// <summary>Returns how many collected points lie in hotspot number, 0 if it is not registered.</summary>
        public int KeyPadQueryHotSpot(int number)
        {
            Rectangle spot;
            return hotSpots.TryGetValue(number, out spot) ? points.Count(p => spot.Contains(p)) : 0;
        }

        /// <summary>Forgets all hotspots.</summary>
        public void KeyPadClearHotSpotList()
        {
            hotSpots.Clear();
        }

        /// <summary>Starts a new key; AutoKeyData feeds it and AutoKeyFinish makes it.</summary>
        public void AutoKeyStart()
        {
            keyText = new StringBuilder();
        }

        /// <summary>Makes the key, a SHA-256 hash of the texts fed in since AutoKeyStart.</summary>
        public void AutoKeyFinish()
        {
            using (SHA256 sha = SHA256.Create())
            {
                key = sha.ComputeHash(Encoding.UTF8.GetBytes(keyText.ToString()));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            e.Graphics.DrawImage(foreground, ClientRectangle);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (TabletState == 1)
            {
                penIsDown = true;
                points.Add(ToLcd(e.Location));
                if ((eventMask & 0x01) != 0 && PenDown != null)
                {
                    PenDown(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (penIsDown && TabletState == 1)
            {
                Point last = points[points.Count - 1];
                Point next = ToLcd(e.Location);
                points.Add(next);
                using (Graphics g = Graphics.FromImage(foreground))
                {
                    g.SetClip(inkWindow);
                    g.DrawLine(Pens.Black, last, next);
                }
                Refresh();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (penIsDown)
            {
                penIsDown = false;
                if ((eventMask & 0x02) != 0 && PenUp != null)
                {
                    PenUp(this, EventArgs.Empty);
                }
            }
        }

        private static Bitmap NewLcdImage()
        {
            Bitmap image = new Bitmap(LcdWidth, LcdHeight);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
            }
            return image;
        }

        private static int Pack(int width, int height)
        {
            return (height << 16) | (width & 0xFFFF);
        }

        private static StringFormat NewTextFormat()
        {
            StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        private Bitmap Destination(int dest)
        {
            return dest == 1 ? background : foreground;
        }

        private Point ToLcd(Point location)
        {
            return new Point(location.X * LcdWidth / ClientSize.Width, location.Y * LcdHeight / ClientSize.Height);
        }
    }
}
