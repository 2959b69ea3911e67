/*
 * Draws the keypad's monochrome screen onto a bitmap at a fixed scale. The constructor paints the
 * whole surface in the backlight colour and prepares one-pixel bitmaps for lit and unlit dots. The
 * logo and icons are 1-bit rows, MSB first, whose dots are drawn through the inherited
 * pixel-setting methods. Text uses a system monospace font instead of LCD dots.
 */
using System.Drawing;
using System.IO;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    /// <summary>
    /// The keypad's 128 x 45 graphics screen drawn into a bitmap, each LCD pixel as a dot of
    /// pixelSize screen pixels on the backlit background.
    /// </summary>
    public class KeypadLCDDisplay : GenericGraphicsLCDDisplay
    {
        public const int Width = 128;
        public const int Height = 45;

        /// <summary>
        /// Screen pixels per LCD pixel along each side. LCD point (x, y) lands at (x * _pixelSize,
        /// y * _pixelSize).
        /// </summary>
        private readonly int _pixelSize;
        private readonly string _logoFile;
        private readonly Font _font = new Font(FontFamily.GenericMonospace, 9F);

        public KeypadLCDDisplay(Bitmap surface, int pixelSize, string logoFile)
        {
            _pixelSize = pixelSize;
            _logoFile = logoFile;
            Color backlit = Color.FromArgb(170, 210, 120);
            _brushBacklit = new SolidBrush(backlit);
            _activeBrush = _brushBacklit;
            _activePen = new Pen(backlit);
            _singlePixelOn = new Bitmap(1, 1);
            _singlePixelOn.SetPixel(0, 0, Color.Black);
            _activeSinglePixel = new Bitmap(1, 1);
            _activeSinglePixel.SetPixel(0, 0, backlit);
            // The whole surface is filled first, so pixels that nothing draws over already show
            // the unlit backlight.
            _graphics = Graphics.FromImage(surface);
            _graphics.FillRectangle(_activeBrush, 0, 0, surface.Width, surface.Height);
        }

        /// <summary>
        /// The logo file holds 720 bytes: 45 rows of 16 bytes, leftmost pixel in the top bit.
        /// </summary>
        public override void DrawLogo()
        {
            // A file shorter than 720 bytes makes the loop index past the array and throw. Bytes
            // after the first 720 are ignored.
            byte[] bits = File.ReadAllBytes(_logoFile);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // For x = 13, y = 2: byte 2 * 16 + 13 / 8 = 33, mask 0x80 >> 5 = 0x04. With
                    // pixelSize 3 the dot goes at (39, 6).
                    if ((bits[y * 16 + x / 8] & (0x80 >> (x % 8))) != 0)
                        LcdPixelSet(x * _pixelSize, y * _pixelSize, _pixelSize);
                    else
                        LcdPixelClear(x * _pixelSize, y * _pixelSize, _pixelSize);
                }
            }
        }

        /// <summary>
        /// Draws only the set bits, so the icon's clear bits leave whatever is already on screen,
        /// unlike DrawLogo, which clears them. x and y are in LCD pixels.
        /// </summary>
        public override void LcdDrawIcon(int x, int y, string iconName)
        {
            Icon icon = new IconManager().GetIcon(iconName);
            for (int row = 0; row < icon.Height; row++)
            {
                for (int column = 0; column < icon.WidthBytes * 8; column++)
                {
                    if ((icon.Bits[row * icon.WidthBytes + column / 8] & (0x80 >> (column % 8))) != 0)
                        LcdPixelSet((x + column) * _pixelSize, (y + row) * _pixelSize, _pixelSize);
                }
            }
        }

        /// <summary>
        /// The text is drawn in black at the scaled LCD position, with a fixed font size that does
        /// not change with the pixel size.
        /// </summary>
        public override void DrawWinString(int x, int y, string info, int position)
        {
            _graphics.DrawString(info, _font, Brushes.Black, x * _pixelSize, y * _pixelSize);
        }
    }
}
