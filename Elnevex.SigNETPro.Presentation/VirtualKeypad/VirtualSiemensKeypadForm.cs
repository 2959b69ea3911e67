/*
 * Opens a fixed-size dialog showing the keypad LCD at three screen pixels per LCD pixel, with a
 * Close button underneath. The caller sets the logo file and then calls StartInit, which draws the
 * logo into a new bitmap and shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    /// <summary>
    /// The keypad on screen; its LCD shows the logo file it is given (45 rows of 16 bytes).
    /// </summary>
    public class VirtualSiemensKeypadForm : Form
    {
        /// <summary>
        /// Makes the picture box 384 x 135 for the 128 x 45 LCD.
        /// </summary>
        private const int PixelSize = 3;

        private string _logoFile;
        private PictureBox _lcd;

        public VirtualSiemensKeypadForm()
        {
            _lcd = new PictureBox();
            _lcd.Location = new Point(20, 20);
            _lcd.Size = new Size(KeypadLCDDisplay.Width * PixelSize, KeypadLCDDisplay.Height * PixelSize);
            _lcd.BorderStyle = BorderStyle.Fixed3D;
            Button close = new Button();
            close.Text = "Close";
            // Aligns the button's right edge with the LCD (Close is 75 wide) and places it 20
            // pixels below the LCD.
            close.Location = new Point(20 + _lcd.Width - 75, 40 + _lcd.Height);
            close.DialogResult = DialogResult.OK;
            Controls.Add(_lcd);
            Controls.Add(close);
            AcceptButton = close;
            BackColor = Color.DimGray;
            // Leaves a 20-pixel margin on each side and room below the LCD for the button.
            ClientSize = new Size(_lcd.Width + 40, _lcd.Height + 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Text = "Virtual Keypad";
            TopMost = true;
        }

        public void setLogoFile(string logoFile)
        {
            _logoFile = logoFile;
        }

        /// <summary>
        /// setLogoFile must be called first; with no file set, DrawLogo's file read throws.
        /// </summary>
        public void StartInit()
        {
            Bitmap surface = new Bitmap(_lcd.Width, _lcd.Height);
            new KeypadLCDDisplay(surface, PixelSize, _logoFile).DrawLogo();
            _lcd.Image = surface;
        }
    }
}
