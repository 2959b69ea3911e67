/*
 * Tests LogoManagerForm by calling its private handlers and fields by reflection, feeding them
 * made-up mouse events and logo files. The result is read from the grid's cell colours or from the
 * _lcdMatrix field. A logo is 128 by 45 pixels held in 720 bytes, 16 per row, with the most
 * significant bit leftmost; the tests write logos raw (.bin), LZO-packed (.raw) or as BMP. Message
 * boxes and the preview window are modal, so WhileClosingModal closes them from a timer and
 * returns what they showed. The last two tests read the keypad screen through LCDStruct over
 * KeypadControl, with and without a matching password.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Elnevex.SigNETPro.Presentation.LogoManager;
using Elnevex.SigNETPro.Presentation.VirtualKeypad;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
using PManCtrlStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The logo jobs through LogoManagerForm's own handlers (private, so by reflection), and the
    /// keypad screen through LCDStruct over the control stand-in.
    /// </summary>
    public class PresentationTests
    {
        /// <summary>
        /// The back colour the tests take as a lit pixel; any other colour counts as off.
        /// </summary>
        private static readonly Color On = Color.FromArgb(2, 71, 254);
        /// <summary>
        /// The test assembly's folder; the Logos installation folders and all test files are put
        /// under it.
        /// </summary>
        private static readonly string Dir = Path.GetDirectoryName(typeof(PresentationTests).Assembly.Location);

        private static object Call(object form, string method, params object[] args)
        {
            // Only non-public instance members are found. A misspelt name gives null and so a
            // NullReferenceException rather than a clear message.
            return form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static T Field<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void SetField(object form, string field, object value)
        {
            form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        // A fresh installation folder, seeded from default.raw; the form is shown so that its Load
        // sets up the messages.
        private static LogoManagerForm OpenForm(int installationId)
        {
            // The folder is deleted with its contents, so a logo saved by an earlier run cannot be
            // loaded instead.
            string folder = Path.Combine(Dir, "Logos", installationId.ToString());
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            LogoManagerForm form = new LogoManagerForm();
            form.SetLanguageAndInstallationID("en-GB", installationId);
            form.Show();
            return form;
        }

        private static Color Cell(LogoManagerForm form, int x, int y)
        {
            // Rows are indexed by y and cells by x, the reverse order of the (x, y) arguments.
            return Field<DataGridView>(form, "dataGridView1").Rows[y].Cells[x].Style.BackColor;
        }

        private static void Paint(LogoManagerForm form, int x, int y)
        {
            // The event args take the column first, then the row, along with a single left-button
            // press.
            Call(form, "dataGridView1_CellMouseDown", form, new DataGridViewCellMouseEventArgs(x, y, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        }

        // Runs action while a timer closes the first modal window it sees after action opened it,
        // handing it to look first; returns what look saw, or null when no window came.
        private static string WhileClosingModal(Action action, Func<Form, string> look)
        {
            // Windows Forms Timer ticks run on the UI thread. While the action is blocked in a
            // modal window's message loop, that loop keeps delivering them every 200 ms.
            string seen = null;
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // Only the first modal form found is handed to look and closed. The timer is
                // stopped first, so a later tick cannot close a second one.
                foreach (Form open in Application.OpenForms)
                {
                    if (open.Modal)
                    {
                        timer.Stop();
                        seen = look(open);
                        open.Close();
                        return;
                    }
                }
            };
            timer.Start();
            action();
            // Stopping here covers the case where no modal window came, so the timer cannot fire
            // later in another test.
            timer.Stop();
            return seen;
        }

        // Mono's message box draws its message itself, from the field msgbox_text.
        private static string Texts(Control control)
        {
            FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            // A control without msgbox_text contributes its Text. Children are added after "|",
            // depth first, so a search over the result covers the whole window.
            string text = message != null ? (string)message.GetValue(control) : control.Text;
            foreach (Control child in control.Controls)
            {
                text += "|" + Texts(child);
            }
            return text;
        }

        private static void Load(LogoManagerForm form, string file)
        {
            // LogoLoad reads the file named by _currentFilename, so setting that field chooses the
            // file.
            SetField(form, "_currentFilename", file);
            Call(form, "LogoLoad");
        }

        private static byte[] Logo(int x, int y)
        {
            // 128 one-bit pixels make 16 bytes per row, and 45 rows make 720 bytes. Example: (10,
            // 2) sets bits[33] to 0x20, since 2 * 16 + 10 / 8 = 33 and 0x80 >> 2 = 0x20.
            byte[] bits = new byte[720];
            bits[y * 16 + x / 8] = (byte)(0x80 >> (x % 8));
            return bits;
        }

        // A 128 x 45 BMP, 1 bpp (black, white) or 24 bpp, black only at (x, y).
        private static string Bmp(string name, int bitsPerPixel, int x, int y)
        {
            // A 1 bpp row of 128 pixels is 16 bytes and a 24 bpp row is 384; both are already
            // multiples of four, so rows need no padding. Pixel data starts after the 54 header
            // bytes, plus two 4-byte palette entries at 1 bpp.
            int stride = bitsPerPixel == 1 ? 16 : 128 * 3;
            int offset = 54 + (bitsPerPixel == 1 ? 8 : 0);
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(Dir, name))))
            {
                // The file header (signature, file size, reserved, data offset) comes first, then
                // the 40-byte info header: width 128, a positive height of 45, one plane and the
                // bit depth, followed by no compression and the image size.
                w.Write((short)0x4D42); w.Write(offset + stride * 45); w.Write(0); w.Write(offset);
                w.Write(40); w.Write(128); w.Write(45); w.Write((short)1); w.Write((short)bitsPerPixel);
                w.Write(0); w.Write(stride * 45); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
                if (bitsPerPixel == 1)
                {
                    // Palette entry 0 is black and entry 1 is white, so a 0 bit is a black pixel.
                    w.Write(0); w.Write(0x00FFFFFF);
                }
                // Rows are written from 44 down to 0 because a positive height stores the bottom
                // row first.
                for (int row = 44; row >= 0; row--)
                {
                    byte[] line = new byte[stride];
                    for (int i = 0; i < stride; i++)
                    {
                        line[i] = 0xFF;
                    }
                    // Every pixel starts white (all bits 1, or all bytes 0xFF) and only (x, y) is
                    // made black. For example, x = 64 at 1 bpp clears bit 0x80 of byte 8.
                    if (row == y)
                    {
                        if (bitsPerPixel == 1)
                            line[x / 8] &= (byte)~(0x80 >> (x % 8));
                        else
                            line[x * 3] = line[x * 3 + 1] = line[x * 3 + 2] = 0;
                    }
                    w.Write(line);
                }
            }
            return Path.Combine(Dir, name);
        }

        [Fact]
        public void PaintingACellAndDraggingAlongItsRowTurnsThosePixelsOn()
        {
            LogoManagerForm form = OpenForm(8001);
            Paint(form, 3, 4);
            // The test expects the press at (15, 20) and the move to (40, 20) to light columns 3
            // to 8 of row 4 and no further. The end cell must also reach _lcdMatrix, which is
            // indexed [x, y].
            Call(form, "dataGridView1_MouseDown", form, new MouseEventArgs(MouseButtons.Left, 1, 15, 20, 0));
            Call(form, "dataGridView1_MouseMove", form, new MouseEventArgs(MouseButtons.Left, 0, 40, 20, 0));
            for (int x = 3; x <= 8; x++)
            {
                Assert.Equal(On, Cell(form, x, 4));
            }
            Assert.Equal(On, Field<Color[,]>(form, "_lcdMatrix")[8, 4]);
            Assert.NotEqual(On, Cell(form, 9, 4));
            form.Close();
        }

        [Fact]
        public void ClearTurnsEveryPixelOff()
        {
            LogoManagerForm form = OpenForm(8002);
            Paint(form, 10, 10);
            Call(form, "buttonNew_Click", form, EventArgs.Empty);
            Assert.NotEqual(On, Cell(form, 10, 10));
            form.Close();
        }

        [Fact]
        public void MagnifyX3MakesCellsEightPixelsAndScrolls()
        {
            LogoManagerForm form = OpenForm(8003);
            // At the third magnify choice, cells are 8 pixels square and the 128 by 45 grid needs
            // both scroll bars.
            Field<ComboBox>(form, "comboBoxMagnify").SelectedIndex = 2;
            DataGridView grid = Field<DataGridView>(form, "dataGridView1");
            Assert.Equal(8, grid.Columns[127].Width);
            Assert.Equal(8, grid.Rows[44].Height);
            Assert.Equal(ScrollBars.Both, grid.ScrollBars);
            form.Close();
        }

        [Fact]
        public void SaveWritesLogoRawThroughLzoAndAFreshFormOpensIt()
        {
            LogoManagerForm form = OpenForm(8004);
            Paint(form, 10, 2);
            // Save writes to the form's current file, which for installation 8004 is
            // Logos/8004/logo.raw.
            Call(form, "buttonSave_Click", form, EventArgs.Empty);
            form.Close();
            byte[] raw = File.ReadAllBytes(Path.Combine(Dir, "Logos", "8004", "logo.raw"));
            byte[] bits = new byte[2000];
            int count = 0;
            // The LZO data unpacks with status 0 to 720 bytes, and the pixel painted at (10, 2) is
            // bits[33] = 0x20, as worked out in Logo.
            Assert.Equal(0, externCGlobalFun.lzo_decompress(raw, raw.Length, bits, ref count));
            Assert.Equal(720, count);
            Assert.Equal(0x20, bits[33]);

            // The form is not shown: setting the installation id alone loads the saved logo into
            // the grid.
            LogoManagerForm reopened = new LogoManagerForm();
            reopened.SetLanguageAndInstallationID("en-GB", 8004);
            Assert.Equal(On, Cell(reopened, 10, 2));
            reopened.Close();

            // A detailed logo compresses to 720 bytes or more, and opens all the same.
            byte[] detail = new byte[720];
            // The fixed seed gives the same bytes on every run, and random bits barely compress.
            new Random(5).NextBytes(detail);
            File.WriteAllBytes(Path.Combine(Dir, "logo-detail.bin"), detail);
            string detailed = Path.Combine(Dir, "Logos", "8009", "logo.raw");
            LogoManagerForm busy = OpenForm(8009);
            // The busy form loads the raw 720 bytes; its target is then pointed at installation
            // 8009's logo.raw so the save lands there.
            Load(busy, Path.Combine(Dir, "logo-detail.bin"));
            SetField(busy, "_currentFilename", detailed);
            Call(busy, "buttonSave_Click", busy, EventArgs.Empty);
            busy.Close();
            Assert.True(new FileInfo(detailed).Length >= 720);
            reopened = new LogoManagerForm();
            reopened.SetLanguageAndInstallationID("en-GB", 8009);
            // Only row 0 is compared: pixel x is lit exactly when bit 0x80 >> (x % 8) of detail[x
            // / 8] is set.
            Assert.Equal(Enumerable.Range(0, 128).Select(x => (detail[x / 8] & (0x80 >> (x % 8))) != 0),
                Enumerable.Range(0, 128).Select(x => Cell(reopened, x, 0) == On));
            reopened.Close();
        }

        [Fact]
        public void LoadTakesRawBinAndMonochromeBmp()
        {
            LogoManagerForm form = OpenForm(8005);
            string bin = Path.Combine(Dir, "logo-test.bin");
            // A .bin file is the 720 bytes as they are, laid out as in Logo.
            File.WriteAllBytes(bin, Logo(5, 6));
            Load(form, bin);
            Assert.Equal(On, Cell(form, 5, 6));

            byte[] packed = new byte[1024];
            // lzoCompress returns the packed length, and only that many bytes of the buffer are
            // written as the .raw file.
            int size = new externCGlobalFun().lzoCompress(Logo(100, 40), 720, packed);
            string raw = Path.Combine(Dir, "logo-test.raw");
            File.WriteAllBytes(raw, packed.Take(size).ToArray());
            Load(form, raw);
            Assert.Equal(On, Cell(form, 100, 40));
            // Loading replaces the whole picture, so the pixel from the .bin is off again.
            Assert.NotEqual(On, Cell(form, 5, 6));

            // In the 1 bpp BMP the black pixel is the one that becomes lit, and its left neighbour
            // stays off.
            Load(form, Bmp("logo-test-mono.bmp", 1, 64, 20));
            Assert.Equal(On, Cell(form, 64, 20));
            Assert.NotEqual(On, Cell(form, 63, 20));
            form.Close();
        }

        [Fact]
        public void LoadRefusesAColourBmpAndAWrongSizeRawWithTheirWarnings()
        {
            LogoManagerForm form = OpenForm(8006);
            string colour = Bmp("logo-test-colour.bmp", 24, 1, 1);
            // The 24 bpp file is refused: the box text must mention "monochrome", and nothing is
            // loaded into _lcdMatrix.
            string warning = WhileClosingModal(() => Load(form, colour), Texts);
            Assert.Contains("monochrome", warning);
            Assert.NotEqual(On, Field<Color[,]>(form, "_lcdMatrix")[1, 1]);

            byte[] packed = new byte[1024];
            // These 700 zero bytes are packed correctly, yet the load still fails because they
            // unpack to fewer than the 720 bytes a logo needs.
            int size = new externCGlobalFun().lzoCompress(new byte[700], 700, packed);
            string raw = Path.Combine(Dir, "logo-test-short.raw");
            File.WriteAllBytes(raw, packed.Take(size).ToArray());
            warning = WhileClosingModal(() => Load(form, raw), Texts);
            Assert.Contains("expected size", warning);
            form.Close();
        }

        [Fact]
        public void PreviewShowsTheSavedLogoOnTheKeypadScreen()
        {
            LogoManagerForm form = OpenForm(8008);
            Paint(form, 20, 10);
            Call(form, "buttonSave_Click", form, EventArgs.Empty);
            Color pixel = Color.Empty, background = Color.Empty;
            // The preview window's first control holds the screen image. The test takes each logo
            // pixel as a 3 by 3 block and reads the centre of block (20, 10) and of its right
            // neighbour.
            WhileClosingModal(() => Call(form, "buttonPreview_Click", form, EventArgs.Empty), keypad =>
            {
                Bitmap screen = (Bitmap)((PictureBox)keypad.Controls[0]).Image;
                pixel = screen.GetPixel(20 * 3 + 1, 10 * 3 + 1);
                background = screen.GetPixel(21 * 3 + 1, 10 * 3 + 1);
                return keypad.GetType().Name;
            });
            Assert.Equal(Color.Black.ToArgb(), pixel.ToArgb());
            Assert.NotEqual(Color.Black.ToArgb(), background.ToArgb());
            // Preview also leaves an unpacked logo.bin of 720 bytes beside the saved logo.raw.
            Assert.Equal(720, new FileInfo(Path.Combine(Dir, "Logos", "8008", "logo.bin")).Length);
            form.Close();
        }

        [Fact]
        public void LCDStructConnectsRefreshesAndParsesRowsLedsAndEditMode()
        {
            // KeypadControl takes a password and the local characters, and LCDStruct reads the
            // screen from it on each Refresh.
            KeypadControl control = new KeypadControl("siemens", "\u00C4\u00D6\u00DC");
            LCDStruct lcd = new LCDStruct(control);
            lcd.Refresh();
            // Rows come back padded to 16 characters. At the start LED 4 is on and edit mode is
            // off.
            Assert.Equal("SYSTEM READY    ", lcd.getDisplay(0));
            Assert.Equal(GenericLCDStruct.LedState.ON, lcd.LedRow()[4]);
            Assert.False(lcd.EditMode());

            // PManCtrl drives the same control, and its keys are accepted once its password
            // matches the control's.
            PManCtrl keypad = new PManCtrl(control);
            keypad.SetPassword("siemens");
            Assert.True(keypad.SendKeyPadKeys("3E42"));
            // A second Refresh is needed before the new row, LEDs and edit mode can be read.
            lcd.Refresh();
            Assert.Equal("42              ", lcd.getDisplay(1));
            Assert.Equal(GenericLCDStruct.LedState.ON, lcd.LedRow()[2]);
            Assert.True(lcd.EditMode());
            // Index 1 picks the second of the local characters given to KeypadControl.
            Assert.Equal("\u00D6", lcd.LocalUnicodeChar(1));
        }

        [Fact]
        public void LCDStructWithAWrongPasswordGetsNoDisplay()
        {
            // With a password the control does not match, Refresh gets no screen and row 0 stays
            // null.
            LCDStruct lcd = new LCDStruct(new KeypadControl("other", ""));
            lcd.Refresh();
            Assert.Null(lcd.getDisplay(0));
        }
    }
}
