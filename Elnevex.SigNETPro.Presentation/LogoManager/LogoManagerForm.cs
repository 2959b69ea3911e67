/*
 * Edits a 128 x 45 one-bit logo as a DataGridView whose cells are the pixels, keeping each pixel's
 * colour in _lcdMatrix, indexed [x, y]. Init reads the logo folder from Presentation.xml and
 * builds the grid. SetInstallation or SetLanguageAndInstallationID then copies default.raw into a
 * per-installation logo.raw if there is none, and LogoOpen unpacks it through lzoDecompress into
 * the matrix, which DrawGrid paints. Mouse handlers paint single pixels and straight lines.
 * SaveFile packs the grid back into 720 bytes and writes them through lzoCompress. Preview writes
 * an unpacked logo.bin for the keypad form, Load imports .bin, .raw or .bmp files, and Export
 * writes a monochrome bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using Elnevex.SigNETPro.Presentation.VirtualKeypad;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.UIServices.Localization;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

namespace Elnevex.SigNETPro.Presentation.LogoManager
{
    /// <summary>
    /// New Logo.
    /// With the new Raster size of 128X45, the 5760 bits have to fit into 720 bytes(720x8bits=5760bits).
    /// </summary>
    public partial class LogoManagerForm : Form
    {
        /// <summary>
        /// The "off" pixel colour. Init sets it to RGB 255,255,255, and clearDisplay fills every
        /// pixel with it.
        /// </summary>
        private Color _green;
        /// <summary>
        /// The "on" pixel colour. SaveFile and Export test each cell for equality with this value,
        /// so any other cell colour is written as an off pixel.
        /// </summary>
        private Color _blue;
        /// <summary>
        /// The colour that clicks and drags paint with. A left button sets it to _blue and any
        /// other button to _green. The palette border routines read it to decide which panel gets
        /// the orange frame.
        /// </summary>
        private Color _currentColor;
        /// <summary>
        /// Brushes in the two pixel colours. The border routines use them to paint over the frame
        /// of the palette panel that is not selected.
        /// </summary>
        private Brush _blueBrush;
        private Brush _greenBrush;
        /// <summary>
        /// Pixel size in screen points, set by the Magnify combo. DrawGrid applies it to every
        /// column and row.
        /// </summary>
        private int _cellWidth;
        private int _cellHeight;
        /// <summary>
        /// The logo file that Save overwrites and Preview unpacks. btnLoad_Click replaces it only
        /// for the length of one import and then restores it.
        /// </summary>
        private string _currentFilename;
        /// <summary>
        /// Root logo folder. Each installation has a subfolder named by its id that holds logo.raw
        /// and logo.bin.
        /// </summary>
        private string _logoPath;
        /// <summary>
        /// Used as the size of the compression output buffer in SaveFile, and so as the longest
        /// logo file that LogoOpen decompresses.
        /// </summary>
        private const int LogoBufferSize    = 1024;
        /// <summary>
        /// Packed size of a logo: 128 * 45 / 8 = 720 bytes. Every decompressed logo must be exactly
        /// this long.
        /// </summary>
        private const int PixelWidth        = 128;
        private const int PixelHeight       = 45;
        private const int TotalByteCount    = PixelWidth * PixelHeight / 8;
        /// <summary>
        /// Colour of each pixel, indexed [column, row], that is [x, y]. This is the reverse of the
        /// grid's Rows[y].Cells[x].
        /// </summary>
        private Color[,] _lcdMatrix;
        private LogManager _logManager;
        private LanguageResourceManager _resourceManager;
        private string _langauge;
        /// <summary>
        /// Supplies the lzoCompress and lzoDecompress calls used to save, open and preview logos.
        /// </summary>
        private externCGlobalFun _externCGlobalFun;
        /// <summary>
        /// Names the per-installation subfolder under _logoPath.
        /// </summary>
        private int _installationId;
        /// <summary>
        /// Path of the logo.bin that UncompressFile writes and the preview form reads.
        /// </summary>
        private string _currentRawPath;
        /// <summary>
        /// Status of the last decompression in LogoOpen. Zero counts as success, and -1 is set here
        /// for an oversized file.
        /// </summary>
        private int _decomressResult;
        /// <summary>
        /// Raw MouseDown arguments. MouseMove uses them to find the offset between the pointer's
        /// pixel position and the cell index.
        /// </summary>
        private MouseEventArgs _cellMouseDown;
        /// <summary>
        /// Column and row of the cell where the current drag started, or -1 when no drag is active.
        /// </summary>
        private int _cidx = -1;
        private int _ridx = -1;

        #region Constructors

        /// <summary>
        /// InitializeComponent has to run before Init, because Init sizes and fills the designer's
        /// grid and palette controls.
        /// </summary>
        public LogoManagerForm()
        {
            InitializeComponent();
            Init();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does the same work as SetInstallation, but first turns a relative _logoPath into an
        /// absolute one and records the language. On any failure it falls back to "en-GB", logs the
        /// error and leaves the logo unopened.
        /// </summary>
        public void SetLanguageAndInstallationID(string language, int installationId)
        {
            try
            {
                _langauge = language;
                _installationId = installationId;
                // A path with no colon is taken as relative, so "..\\Logos" becomes "<exe
                // folder>\\..\\Logos". A path with a drive letter contains a colon and is left as
                // it is.
                if( _logoPath.Contains(":") == false ) // this is a relative path like "..\\Logos". if so then prepend the program path.
                {
                    _logoPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + _logoPath;
                }

                // before opening the logo need to create the file if it does not exist.
                FileInfo fiLogo = new FileInfo(_logoPath + "\\" + installationId + "\\logo.raw");
                // The subfolder is created before the copy. DirectoryInfo.Create does nothing when
                // the folder already exists, so only a missing logo.raw triggers the copy of
                // default.raw.
                if (fiLogo.Exists == false)
                {
                    FileInfo currentRawLogo = new FileInfo(_logoPath + "\\default.raw");
                    // after that if it does not exist copy the file from default.
                    DirectoryInfo diLogo = new DirectoryInfo(_logoPath + "\\" + installationId);
                    diLogo.Create();
                    currentRawLogo.CopyTo(_logoPath + "\\" + installationId + "\\logo.raw");
                }
                // regardless of what just happened we always try to open "logo.raw"
                _currentFilename = _logoPath + "\\" + installationId + "\\logo.raw";
                LogoOpen();
            }
            catch(Exception err)
            {
                _langauge = "en-GB";
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.SetInstallation " + err.Message );
            }
        }
        
        /// <summary>
        /// Only stores the code. The culture is applied in Form1_Load, so this must be called
        /// before the form first loads to have any effect.
        /// </summary>
        public void SetLanguage(string lang)
        {
            try
            {
                _langauge = lang;
            }
            catch 
            {
                _langauge = "en-GB";
            }
        }

        /// <summary>
        /// Runs when the form first loads. It applies the stored culture, defaulting to "en-GB"
        /// when none was set, and localizes every control whose resource key carries the
        /// "LogoManager_" prefix.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            _resourceManager = LanguageResourceManager.GetLanguageResourceManager();
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            XMLFileManager fileManager = new XMLFileManager( appPath + "\\Presentation.xml");
            //Set the current  language 
            if ((_langauge == null) || (_langauge == ""))
            {
                _langauge = "en-GB";
            }
            // SetCulture must come before LocalizeStrings and GetString, so the strings are looked
            // up in the chosen language.
            _resourceManager.SetCulture(_langauge);
            _resourceManager.LocalizeStrings(this, "LogoManager_");
            //Set the form Name 
            this.Text = _resourceManager.GetString("LogoManager_LogoManagerForm");
        }


        /// <summary>
        /// Builds the editing state. It reads the logo path, allocates and clears the matrix,
        /// creates 128 columns and 45 rows, paints the grid and selects magnification x1. If
        /// LogManager.Instance is null it returns before any of this.
        /// </summary>
        private void Init()
        {
            try
            {
                _logManager = LogManager.Instance;
                if (_logManager == null)
                    return;
                ReadXmlLogoPath();

                dataGridView1.AllowUserToAddRows = false;
                dataGridView1.AllowUserToDeleteRows = false;
                dataGridView1.ReadOnly = true;

                // The matrix must exist before clearDisplay and DrawGrid, which both index it.
                _lcdMatrix      = new Color[PixelWidth, PixelHeight];

                _green          = Color.FromArgb( 255, 255, 255);
                _blue           = Color.FromArgb( 2, 71, 254 );
                _cellWidth      = 5;
                _cellHeight     = 5;
                dataGridView1.ScrollBars = ScrollBars.None;

                _currentColor   = _blue;
                _blueBrush      = new SolidBrush(_blue);
                _greenBrush     = new SolidBrush(_green);

                clearDisplay();

                panelOffColor.BackColor = _green;
                panelOnColor.BackColor  = _blue;

                // clear the Grid from any left-over columns
                dataGridView1.Columns.Clear();
                dataGridView1.Rows.Clear();


                // At the starting size of 5 points, 128 columns and 45 rows cover 640 x 225, which
                // matches the designer's grid size, so no scroll bars are needed.
                for (int i=0; i < PixelWidth; i++)
                {
                    try
                    {
                        dataGridView1.Columns.Add(i.ToString(), i.ToString());
                        dataGridView1.Columns[i].Width = _cellWidth;
                    }
                    catch(Exception ex) {
                        Console.WriteLine("Width error " + ex.ToString());
                    }
                }
                for (int i = 0; i < PixelHeight; i++)
                {
                    dataGridView1.Rows.Add();
                    dataGridView1.Rows[i].Height = _cellHeight;
                }

                DrawGrid();

                // Changing the index from none to 0 raises comboBox1_SelectedIndexChanged, which
                // redraws the grid at 5 points.
                comboBoxMagnify.SelectedIndex = 0;

                _currentFilename = string.Empty;
                // Created last, so LogoOpen, SaveFile and UncompressFile can run only after Init
                // has finished.
                _externCGlobalFun = new externCGlobalFun();


            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1, "LogoManagerForm.Init " + e.Message );
            }
        }

        // this should be called when the form is repainted or opened
        // if this is not called the form is not updated to the right colors so they might even be white.
        private void Form1_Shown(object sender, EventArgs e)
        {
            try
            {
                // The palette frame is drawn straight onto the panels and is not kept, so it must
                // be redrawn once the form becomes visible.
                if (_currentColor == _blue)
                {
                    DrawOnPanelBorder();
                }
                else
                {
                    DrawOffPanelBorder();
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.Form1_Shown " + ex.Message );
            }
        }

        /// <summary>
        /// Writes the grid to _currentFilename, the installation's logo.raw once SetInstallation
        /// has run. With no file set, it shows a message and saves nothing.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (_currentFilename == null || _currentFilename.Length == 0)
                {
                    // A new TopMost form is passed as the owner, so the message box opens above
                    // this TopMost editor.
                    Form form = new Form();
                    form.TopMost = true;
                    MessageBox.Show(form, "Error finding log file", "Unable to save file");
                    return;
                }
                SaveFile(_currentFilename);
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonSave_Click " + ex.Message );
            }
            
        }

        // assign the Magnify or Shrink item to the pixelSize variable
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Maps x1 to x4 to cell sizes of 5, 6, 8 and 10 points. Only x1 fits the 640 x 225
                // grid. At x2 the logo is already 768 x 270, so scroll bars are turned on.
                switch (comboBoxMagnify.SelectedIndex)
                {
                    case 0:
                        _cellWidth      = 5;
                        _cellHeight     = 5;
                        dataGridView1.ScrollBars = ScrollBars.None;
                        break;
                    case 1:
                        _cellWidth      = 6;
                        _cellHeight     = 6;
                        dataGridView1.ScrollBars = ScrollBars.Both;
                        break;
                    case 2:
                        _cellWidth      = 8;
                        _cellHeight     = 8;
                        dataGridView1.ScrollBars = ScrollBars.Both;
                        break;
                    case 3:
                        _cellWidth      = 10;
                        _cellHeight     = 10;
                        dataGridView1.ScrollBars = ScrollBars.Both;
                        break;
                }
                DrawGrid();
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.comboBox1_SelectedIndexChanged " + ex.Message );
            }
            
        }

        // refresh the view, magnifying it if needed , and selecting the right foreground and background colors
        private void DrawGrid()
        {
            // Copies _lcdMatrix into the cell back colours. Note the swapped indices: matrix [j,
            // i] goes to row i, column j. The size is reapplied as well, so a magnification change
            // takes effect.
            try
            {
                for (int i = 0; i < PixelHeight; i++)
                {
                    for (int j = 0; j < PixelWidth; j++)
                    {
                        dataGridView1.Columns[j].Width = _cellWidth;
                        dataGridView1.Rows[i].Height        = _cellHeight;
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = _lcdMatrix[j,i];
                    }
                }
                // Mono repaints no cell when only its style changes.
                dataGridView1.Invalidate();
                // Removes the highlight from the current cell so it does not hide that pixel's
                // colour. If there is no current cell, the exception is caught and logged.
                dataGridView1.CurrentCell.Selected = false;
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR , 1,"LogoManagerForm.DrawGrid " + ex.Message );
            }
        }
        
        // click fires here and change the active cell
        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A left click paints _blue and any other button paints _green. The choice stays in
            // _currentColor for the drag that follows in dataGridView1_MouseMove.
            if (e.Button == MouseButtons.Left)
            {
                _currentColor = _blue;
            }
            else
            {
                _currentColor = _green;
            }

            // Records the anchor cell. MouseMove draws lines from it, and MouseUp or Leave clears
            // it back to -1.
            _cidx = e.ColumnIndex;
            _ridx = e.RowIndex;

            // The grid cell and the matrix are both updated. SaveFile and Export read the grid,
            // while DrawGrid rebuilds the grid from the matrix.
            dataGridView1.Rows[_ridx].Cells[_cidx].Style.BackColor = _currentColor;

            _lcdMatrix[_cidx, _ridx] = _currentColor;
        }

        // This will open a dialog and let you choose a name for the file to save.
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            // Lets the user choose a file name in SaveAsForm, which starts at _logoPath. It saves
            // only when the dialog returns OK with a non-empty name.
            try
            {
                SaveAsForm form = new SaveAsForm();
                form.LogoPath = _logoPath;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    if (form.FileName() != null && form.FileName().Length > 0)
                    {
                        SaveFile(form.FileName());
                    }
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonSaveAs_Click " + ex.Message );
            }
        }

        // read a .raw logo file
        private void LogoOpenT()
        {
            int numRead = 0;
            byte[] bytes;
            int idx = 0;
            byte select;
            byte data = 0;
            int column = 0;
            int pixelWritten = 0;
            int currentRow = 0;

            try
            {
                if (_currentFilename != null)
                {
                    bytes = new byte[LogoBufferSize];
                    clearDisplay();
                    // open the file
                    BinaryReader brReader = new BinaryReader(File.Open(_currentFilename, FileMode.Open));
                    // Reads at most TotalByteCount bytes of the file as they are, without
                    // decompression, into a LogoBufferSize buffer.
                    numRead = brReader.Read(bytes, 0, TotalByteCount);

                    //close the file
                    brReader.Close();

                    // A file shorter than 720 bytes shows the localized size message, and the
                    // matrix stays cleared.
                    if( numRead != TotalByteCount )
                    {
                        Form form = new Form();
                        form.TopMost = true;
                        MessageBox.Show(form ,
                            _resourceManager.GetString("LogoManager_SizeMessage"), 
                            _resourceManager.GetString("LogoManager_SizeTitle"));
                        return;
                    }

                    // loop through the byte
                    do 
                    {
                        // Each byte is read from its top bit down, one pixel per bit. A set bit
                        // marks the pixel _blue, and a clear bit leaves the colour from
                        // clearDisplay.
                        select = 0x80;
                        data = bytes[idx];
                        for(int loop = 0; loop < 8; loop++)
                        {
                            if((data & select) > 0)
                            {
                                _lcdMatrix[column,currentRow] = _blue;
                            }
                            select >>= 1;
                            column++;
                            pixelWritten++;
                            if(column == 86)
                            {
                                column = 0;
                                currentRow++;
                            }
                        }
                        idx++;
                    } while (pixelWritten < 3870);

                    DrawGrid();
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonOpen_Click " + ex.Message );
            }
        }
        
        // create a new logo on the grid
        private void buttonNew_Click(object sender, EventArgs e)
        {
            // Blanks the matrix and repaints it. Nothing on disk changes until Save is pressed.
            try
            {
                clearDisplay();
                DrawGrid();
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonNew_Click " + ex.Message );
            }
        }

        // clears the logo, set the array to blank
        private void clearDisplay()
        {
            // Sets every pixel to _green in the matrix only. Callers must follow with DrawGrid to
            // show the change.
            try
            {
                for (int i = 0; i < PixelWidth; i++)
                {
                    for (int j = 0; j < PixelHeight; j++)
                    {
                        _lcdMatrix[i,j] = _green;
                    }
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.clearDisplay " + ex.Message );
            }
        }

        // write the file in a raw binary file.
        private void SaveFile(string filename)
        {
            byte[] bByteToSendUC;
            int byteCount = 0;
            byte select;
            BinaryWriter writer;
            int pixelCounter = 0;
            byte data = 0;

            byte[] bOutput = null;

            try
            {
                if (filename != null && filename.Length > 0)
                {
                    // Bits are read from the grid's cell colours, not from _lcdMatrix. Only cells
                    // whose colour equals _blue become set bits.
                    bByteToSendUC = new byte[TotalByteCount];
                    // Pixels are packed row by row, leftmost first, starting at the top bit
                    // (0x80). A row of 128 pixels is exactly 16 bytes, so no
                    // byte spans two rows, and 45 rows fill exactly the 720 bytes of
                    // bByteToSendUC.
                    select = 0x80;
                    for (int i = 0; i < PixelHeight; i++)
                    {
                        for (int j = 0; j < PixelWidth; j++)
                        {
                            if(dataGridView1.Rows[i].Cells[j].Style.BackColor == _blue)
                            {
                                data |= select;
                            }
                            select >>= 1;
                            pixelCounter++;
                            // Example: a row starting with the pixels on, off, off, on, followed
                            // by four off pixels, gives 0x80 | 0x10 = 0x90 as its first byte. The
                            // mask and the accumulator then reset for the next byte.
                            if( pixelCounter == 8 )
                            {
                                pixelCounter = 0;
                                bByteToSendUC[byteCount] = data;
                                byteCount++;
                                select = 0x80;
                                data = 0; // also have to reset the buffer value.
                            }
                        }
                    }

                    // The compressed form is written to a LogoBufferSize buffer. This matches the
                    // largest file LogoOpen will decompress.
                    bOutput = new byte[LogoBufferSize];
                    int size = _externCGlobalFun.lzoCompress(bByteToSendUC, bByteToSendUC.Length, bOutput);
                    
                    // FileMode.Create truncates any existing file, and exactly the size bytes that
                    // lzoCompress returned are written.
                    writer = new BinaryWriter(File.Open(filename, FileMode.Create));
                    writer.Write(bOutput,0 , size);
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.SaveFile " + ex.Message );
            }
        }

        /// <summary>
        /// The designer field named Close hides Form.Close, so base.Close is called explicitly.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            try
            {
                Dispose();
                base.Close();
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonClose_Click " + ex.Message );
            }
        }

        private void panelOnColor_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                DrawOnPanelBorder();
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.panelOnColor_MouseClick " + ex.Message );
            }
        }

        private void panelOffColor_MouseClick(object sender, MouseEventArgs e)
        {
            DrawOffPanelBorder();
        }

        /// <summary>
        /// Needs a current file. It unpacks that file into logo.bin, checks that logo.bin exists
        /// and shows it in the keypad form as a modal dialog. It previews the saved file, not
        /// unsaved edits on the grid.
        /// </summary>
        private void buttonPreview_Click(object sender, EventArgs e)
        {
            try
            {
                if (_currentFilename != null && _currentFilename.Length > 0)
                {
                    VirtualSiemensKeypadForm virtualKeypadForm = new VirtualSiemensKeypadForm();

                    // UncompressFile already shows its own size message for a bad length. This
                    // path only logs and stops.
                    if(!UncompressFile())
                    {
                        _logManager.log( abLogger.typeLog.ERROR , 1 , "LogoManagerForm.Preview Failed to uncompress file, so return" );
                        return;
                    }

                    _logManager.log( abLogger.typeLog.ERROR , 1 , "LogoManagerForm.Preview bin path " + _currentRawPath);

                    FileInfo fiCheck = new FileInfo( _currentRawPath );
                    if( fiCheck.Exists == false )
                    {
                        _logManager.log(abLogger.typeLog.ERROR , 1 , "LogoManagerForm.Preview unable to find bin path " + _currentRawPath);
                        return;
                    }

                    virtualKeypadForm.setLogoFile( _currentRawPath );
                    virtualKeypadForm.StartInit();
                    virtualKeypadForm.ShowDialog();

                    // The modal dialog may have covered the palette, so the frame is redrawn for
                    // the current colour.
                    if (_currentColor == _blue)
                    {
                        DrawOnPanelBorder();
                    }
                    else
                    {
                        DrawOffPanelBorder();
                    }
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR , 1,"LogoManagerForm.buttonPreview_Click " + ex.Message );
            }
        }

        /// <summary>
        /// Selects the on colour. It paints the off panel's frame in its own colour, which erases
        /// any orange frame there, and draws an orange frame around the on panel.
        /// </summary>
        private void DrawOnPanelBorder()
        {
            try
            {                
                panelOffColor.BackColor = _green;
                _currentColor = _blue;
                Rectangle bounds = panelOffColor.DisplayRectangle;
                // The frame is drawn one point inside the panel's display rectangle, so a 35 x 35
                // panel gets a 34 x 34 frame with a pen 3 points wide.
                Rectangle rctGreenElement = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                // CreateGraphics draws directly on the screen and is not kept, so Paint, Shown and
                // VisibleChanged each call this again.
                Graphics gGreen = panelOffColor.CreateGraphics();
                gGreen.DrawRectangle(new Pen(_greenBrush, 3F), rctGreenElement);

                bounds = panelOnColor.DisplayRectangle;
                Rectangle rectBlueElement = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                Graphics gBlue = panelOnColor.CreateGraphics();
                gBlue.DrawRectangle(new Pen(Brushes.Orange, 3F), rectBlueElement);
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.DrawOnPanelBorder " + ex.Message );
            }
            
        }

        /// <summary>
        /// The mirror of DrawOnPanelBorder. It selects the off colour, paints the on panel's frame
        /// in _blue and draws the orange frame around the off panel.
        /// </summary>
        private void DrawOffPanelBorder()
        {
            try
            {                
                Rectangle bounds = panelOnColor.DisplayRectangle;
                Rectangle rectBlueElement = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                Graphics gBlue = panelOnColor.CreateGraphics();
                gBlue.DrawRectangle(new Pen(_blueBrush, 3F), rectBlueElement);
            
                _currentColor = _green;
                _logManager.log(abLogger.typeLog.ERROR,1, "LogoManagerForm COLOR GREEN 4 ");
                bounds = panelOffColor.DisplayRectangle;
                Rectangle rectGreenElement = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                Graphics gGreen = panelOffColor.CreateGraphics();
                gGreen.DrawRectangle(new Pen(Brushes.Orange, 3F), rectGreenElement);
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.DrawOffPanelBorder " + ex.Message );
            }
            
        }

        // read a logo path from the Presentation.xml
        public void ReadXmlLogoPath()
        {
            // Scans the whole file. Each LogoPath element with at least one attribute takes the
            // value of its first attribute, so the last such element wins.
            try
            {
                String appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                
                XmlReader reader = XmlReader.Create(File.OpenRead(appPath + "\\Presentation.xml"));
                bool found = false;
                while (reader.Read()) 
                {
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.Equals("LogoPath")) && ( reader.AttributeCount > 0 ) )
                    {
                        reader.MoveToFirstAttribute(); // Name
                        _logoPath = reader.Value;
                        found = true;
                    }
                }
                // With no usable LogoPath element, a fixed default folder is used.
                if( found == false )
                {
                    _logoPath = @"C:\Program Files\SigNETpro\Logos";
                }

            }
            catch (Exception ex)
            {
                // If Presentation.xml cannot be read, a fixed default folder is used as well, and
                // the error is logged.
                _logoPath = @"C:\Program Files\SigNETpro\Logos\";
                _logManager.log(abLogger.typeLog.ERROR,1, "LogoManagerForm.ReadXmlLogoPath " + ex.Message);
            }
        }

        private void LogoManagerForm_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Every repaint redraws the palette frame, because the frame is drawn outside the
                // panels' own painting.
                if (_currentColor == _blue)
                {
                    DrawOnPanelBorder();
                }
                else
                {
                    DrawOffPanelBorder();
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonSave_Paint " + ex.Message );
            }
        }

        private void LogoManagerForm_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Same as the Paint handler, but any exception is dropped without logging.
                if (_currentColor == _blue)
                {
                    DrawOnPanelBorder();
                }
                else
                {
                    DrawOffPanelBorder();
                }
            }
            catch
            {
            }
            
        }

        // keep this public/visible so the FormMaintServer.cs can call it.         
        public void SetInstallation(int installationId)
        {
            // Makes installationId current and opens its logo. For example, _logoPath "C:\Logos"
            // and id 7 open "C:\Logos\7\logo.raw", copied first from "C:\Logos\default.raw" when
            // missing.
            try
            {
                _installationId = installationId;
                // before opening the logo need to create the file if it does not exist.
                FileInfo fiLogo = new FileInfo(_logoPath + "\\" + installationId + "\\logo.raw");
                // This uses _logoPath as it stands.
                if (fiLogo.Exists == false)
                {
                    FileInfo currentRawLogo = new FileInfo(_logoPath + "\\default.raw");
                    // after that if it does not exist copy the file from default.
                    DirectoryInfo diLogo = new DirectoryInfo(_logoPath + "\\" + installationId);
                    diLogo.Create();
                    currentRawLogo.CopyTo(_logoPath + "\\" + installationId + "\\logo.raw");
                }
                // regardless of what just happened we always try to open "logo.raw"
                _currentFilename = _logoPath + "\\" + installationId + "\\logo.raw";
                LogoOpen();
            }
            catch(Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.SetInstallation " + ex.Message );
            }
        }

        /// <summary>
        /// Loads _currentFilename into the matrix and repaints. The file is read whole and
        /// decompressed into a 10000-byte buffer, which must yield exactly 720 bytes and status 0.
        /// </summary>
        private void LogoOpen()
        {
            byte[] bByteToSendUC = null;
            int byteCount = 0;
            byte select;
            byte data = 0;
            int decompressedCount = 0;

            try
            {
                _logManager.log(abLogger.typeLog.ERROR,1, "LogoManagerForm.LogoOpen Top of method");
                if (_currentFilename != null)
                {
                    clearDisplay();

                    FileInfo fi = new FileInfo(_currentFilename);
                    // The buffer is sized from the file length, so the whole file is read in one
                    // call.
                    byte[] fileData = new byte[fi.Length];

                    BinaryReader brReader = new BinaryReader(File.Open(_currentFilename, FileMode.Open));
                    brReader.Read(fileData, 0, (int)fi.Length);
                    bByteToSendUC = new byte[10000];
                    //close the file
                    brReader.Close();

                    // A compressed logo can be longer than the raw 720 bytes, up to the
                    // LogoBufferSize bytes of SaveFile's output buffer. A longer file is not
                    // decompressed and counts as a failure.
                    if( fileData.Length <= LogoBufferSize )
                    {
                        _decomressResult = _externCGlobalFun.lzoDecompress( fileData , fileData.Length , bByteToSendUC , ref decompressedCount );
                    }
                    else
                    {
                        _decomressResult = -1;
                    }

                    // On a bad length or status, the logo is replaced by 720 zero bytes, so a
                    // blank logo is shown instead of nothing. The message box needs
                    // _resourceManager, which stays null until Form1_Load. A call made before the
                    // form loads therefore only logs.
                    if (decompressedCount != TotalByteCount || _decomressResult != 0)
                    {
                        _logManager.log(abLogger.typeLog.ERROR , 1 , "LogoManagerForm.LogoOpen: unexpected file length or decompress error. ");
                        if( _resourceManager != null )
                        {
                            Form form = new Form();
                            form.TopMost = true;
                            MessageBox.Show(form,
                                _resourceManager.GetString("LogoManager_SizeMessage"),
                                _resourceManager.GetString("LogoManager_SizeTitle"));
                        }
                        bByteToSendUC = new byte[TotalByteCount];
                        decompressedCount = TotalByteCount;
                    }
                    // The mask starts at 0x80, the top bit of a byte, so each byte
                    // is read leftmost pixel first. Each row is 16 bytes (16 x 8 = 128 pixels), so
                    // pixel (x, y) sits in byte y * 16 + x / 8 under mask 0x80 >> (x % 8). For x =
                    // 10, y = 2 that is byte 33, mask 0x20.
                    select = 0x80;
                    int row;
                    // Walks 45 rows of 16 bytes each, so byteCount goes from 0 to 720 and uses
                    // every byte of the logo exactly once.
                    for(row =0; row < PixelHeight; row++)
                    {
                        for( int j=0; j<16; j++)
                        {
                            select = 0x80;
                            data = bByteToSendUC[byteCount];

                            for (int i = 0; i < 8; i++)
                            {
                                if((data & select) > 0)
                                {
                                    _lcdMatrix[i+j*8,row] = _blue;
                                }
                                select >>= 1;
                            }
                            byteCount++;
                        }
                    }
                    DrawGrid();
                }
            }
            catch (Exception ex)
            {
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.LogoOpen_Click " + ex.Message );
            }
        }


        /// <summary>
        /// Imports an image chosen in btnLoad_Click into the matrix and repaints. The type is
        /// chosen by a substring test on the name, not on the ending, so "a.raw.bmp" is handled as
        /// .raw. A .bin file is taken as already packed, a .raw file is decompressed, and a .bmp
        /// file must be one bit per pixel. The import is kept only when Save is pressed.
        /// </summary>
        private void LogoLoad()
        {
            byte[] bDataToSend = null;
            byte[] bByteToSendUC = null;
            byte[] bOutput = null;

            int byteCount = 0;
            byte select;
            byte data = 0;
            int iDecompRes;

            try
            {
                if (_currentFilename != null)
                {
                    clearDisplay();
                    if (_currentFilename.Contains(".bin") ||
                        _currentFilename.Contains(".raw") )
                    {
                        FileInfo fi = new FileInfo( _currentFilename );
                        bDataToSend = new byte[fi.Length];

                        BinaryReader brReader = new BinaryReader(File.Open(_currentFilename, FileMode.Open));
                        brReader.Read(bDataToSend, 0, (int)fi.Length);

                        //close the file
                        brReader.Close();

                        // A .raw file must decompress to exactly 720 bytes with status 0.
                        // Otherwise the size message is shown and the matrix stays cleared.
                        if( _currentFilename.Contains(".raw") )
                        {
                            // load from binary and display in view
                            bOutput = new byte[ 2000 ];
                            int decompressedCount = 0;
                            iDecompRes = _externCGlobalFun.lzoDecompress( bDataToSend , bDataToSend.Length , bOutput , ref decompressedCount );

                            if( decompressedCount != TotalByteCount || iDecompRes != 0 )
                            {
                                Form form = new Form();
                                form.TopMost = true;
                                MessageBox.Show(form, _resourceManager.GetString("LogoManager_SizeMessage"), _resourceManager.GetString("LogoManager_SizeTitle"));
                                return;
                            }
                            bByteToSendUC = new byte[decompressedCount];
                            Array.Copy( bOutput , bByteToSendUC , decompressedCount );
                        }
                        else
                        {
                            bByteToSendUC = bDataToSend;
                        }

                        // Only the upper size limit is checked here. The loop below then reads 16
                        // bytes for each of the 45 rows.
                        if (bByteToSendUC.Length > TotalByteCount)
                        {
                            Form form = new Form();
                            form.TopMost = true;
                            MessageBox.Show(form,
                                _resourceManager.GetString("LogoManager_SizeMessage"),
                                _resourceManager.GetString("LogoManager_SizeTitle"));
                            return;
                        }
                        select = 0x80;

                        // into banks
                        for (int i = 0; i < PixelHeight; i++)
                        {
                            for (int k = 0; k < 16; k++)
                            {
                                select = 0x80;
                                data = bByteToSendUC[byteCount];

                                for (int j = 0; j < 8; j++)
                                {
                                    if ((data & select) > 0)
                                    {
                                        _lcdMatrix[j + k * 8, i] = _blue;
                                    }
                                    select >>= 1;
                                }
                                byteCount++;
                            }
                        }
                    }
                    else if (_currentFilename.Contains(".bmp"))
                    {
                        Bitmap bitmap = new Bitmap(_currentFilename);
                        // Only Format1bppIndexed bitmaps are accepted. Any other format shows the
                        // monochrome warning and loads nothing.
                        if (bitmap.PixelFormat != PixelFormat.Format1bppIndexed)
                        {
                            Form form = new Form();
                            form.TopMost = true;
                            MessageBox.Show(form, _resourceManager.GetString("LogoManager_WarningBitmapMonochrome"), "WARNING!");
                            return;
                        }

                        // Bitmap pixel (i, j) maps straight to matrix [i, j], with no scaling.
                        // Only pixels whose ARGB equals opaque black are turned on.
                        for (int i = 0; i < bitmap.Width; i++)
                        {
                            for (int j = 0; j < bitmap.Height; j++)
                            {
                                Color pixel = bitmap.GetPixel(i, j);
                                if (pixel.ToArgb() == Color.Black.ToArgb())
                                {
                                    _lcdMatrix[i, j] = _blue;
                                }
                            }
                        }
                    }
                    else
                    {
                        Form form = new Form();
                        form.TopMost = true;
                        MessageBox.Show(form, _resourceManager.GetString("LogoManager_WarningBitmapExtention"), "WARNING!");
                        return;
                    }

                    DrawGrid();
                }
            }
            catch (Exception ex)
            {
                // Unlike the other loaders, this one shows the exception text to the user as well
                // as logging it.
                Form form = new Form();
                form.TopMost = true;
                MessageBox.Show(form, ex.Message, "WARNING!");
                _logManager.log(abLogger.typeLog.ERROR, 1,"LogoManagerForm.buttonOpen_Click " + ex.Message );
            }
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            // Setting _currentFilename first so we can save the path to the logo the user was already editing.
            string currentFilenameBackup = _currentFilename; 
            // FilterIndex is 1-based, so the dialog opens on the .bin filter. A .raw file is
            // reachable only through "All files".
            openFileDialog1.Filter = "Raw binary 1 bit per pixel Files(*.bin)|*.bin|Bitmap Image (*.bmp)|*.bmp|All files (*.*)|*.*";
            openFileDialog1.FilterIndex = 1;
            // FileName is cleared first, so a cancelled dialog leaves it empty and the else branch
            // runs.
            openFileDialog1.FileName = "";
            
            openFileDialog1.ShowDialog();
            _currentFilename = openFileDialog1.FileName;

            if (_currentFilename != null && _currentFilename.Length != 0)
            {
                // The filename is put back after loading, so a later Save writes the imported
                // image to the installation's logo file and not to the file that was imported.
                LogoLoad();
                _currentFilename = currentFilenameBackup;
            }
            else
            {
                _currentFilename = currentFilenameBackup;
            }
        }

        /// <summary>
        /// ASCIIEncoding replaces any character outside 0 to 127 with '?', so non-ASCII text does
        /// not survive a round trip through these two helpers.
        /// </summary>
        public byte[] StrToByteArray(string str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(str);
        }


        public string ByteArrayToStr(byte[] dBytes)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            return enc.GetString(dBytes);
        }

        /// <summary>
        /// Decompresses _currentFilename and writes the 720 raw bytes to logo.bin in the
        /// installation folder, overwriting it. It returns true only when that file was written. A
        /// bad length or status shows the size message, and any exception, such as a missing file,
        /// returns false with no message.
        /// </summary>
        private bool UncompressFile()
        {
            try
            {
                byte[] bDataToSend = null;
                byte[] bByteToSendUC = null;
                byte[] bOutput = null;
                int bByteToSendUCcount = 0;
                int iDecompRes;

                // The decompressed logo goes to logo.bin in the folder of _installationId. The
                // keypad preview reads that file.
                _currentRawPath = _logoPath + "\\" + _installationId + "\\logo.bin";

                FileInfo fi = new FileInfo( _currentFilename );
                bDataToSend = new byte[fi.Length];

                // open the file
                BinaryReader brReader = new BinaryReader(File.Open(_currentFilename, FileMode.Open));
                brReader.Read(bDataToSend, 0, (int)fi.Length);

                // load from binary
                bOutput = new byte[2000];
                // The 2000-byte output buffer is larger than the 720 bytes expected, so the length
                // check below can report a longer result.
                iDecompRes = _externCGlobalFun.lzoDecompress( bDataToSend , bDataToSend.Length , bOutput , ref bByteToSendUCcount );

                //close the file
                brReader.Close();

                if( bByteToSendUCcount != TotalByteCount || iDecompRes != 0 )
                {
                    Form form = new Form();
                    form.TopMost = true;
                    MessageBox.Show(form, _resourceManager.GetString("LogoManager_SizeMessage"), _resourceManager.GetString("LogoManager_SizeTitle"));
                    return false;
                }

                bByteToSendUC = new byte[TotalByteCount];
                Array.Copy( bOutput , bByteToSendUC , TotalByteCount );

                // coverting to bin, must have the right size.
                if (bByteToSendUC.Length != TotalByteCount)
                {
                    Form form = new Form();
                    form.TopMost = true;
                    MessageBox.Show(form,
                        _resourceManager.GetString("LogoManager_SizeMessage"),
                        _resourceManager.GetString("LogoManager_SizeTitle"));
                    return false;
                }

                //Write to bin file.
                BinaryWriter bwWriter = new BinaryWriter(File.Open(_currentRawPath, FileMode.Create));
                // Only the bytes reported by lzoDecompress are written, and after the check above
                // that is exactly 720.
                bwWriter.Write(bOutput, 0, bByteToSendUCcount );
                bwWriter.Close();

                return true;
            }
            catch( Exception )
            {
                return false;
            }
        }

        // Open a dialog and let the user choose a place to save it
        private void Export_Click(object sender, EventArgs e)
        {
            // Builds a 128 x 45 one-bit bitmap from the grid's cell colours. Cells equal to _blue
            // become black and all other cells white. Only a confirmed Save dialog writes the
            // file.
            Bitmap bitmap = new Bitmap(PixelWidth, PixelHeight, PixelFormat.Format1bppIndexed);
            int i, j;
            for (i = 0; i < PixelHeight; i++)
            {
                for (j = 0; j < PixelWidth; j++)
                {
                    SetPixel(bitmap, j, i, Color.Black);
                    if (dataGridView1.Rows[i].Cells[j].Style.BackColor == _blue)
                    {
                        // each pixel are there booleans. each row consists of bytes and bits(8 bits per byte)
                        // each 8 bit is followed by a next byte and then a next set of bits (8 bits each)
                        SetPixel(bitmap, j, i, Color.Black );
                    }
                    else
                    {
                        SetPixel(bitmap, j, i, Color.White);
                    }
                }
            }

            SaveFileDialog save = new SaveFileDialog();
            save.Filter = "Bitmap files (*.bmp)|*.bmp";
            save.FilterIndex = 2;
            save.RestoreDirectory = true;

            if (save.ShowDialog() == DialogResult.OK && save.CheckPathExists)
            {
                bitmap.Save(save.FileNames[0], ImageFormat.Bmp);
            }
        }

        /// <summary>
        /// Sets one pixel of a Format1bppIndexed bitmap. It locks the whole bitmap, copies every
        /// byte out, changes one bit and copies all the bytes back. Any colour other than Black
        /// sets the bit, which selects palette entry 1, and Black clears it, which selects entry 0.
        /// </summary>
        private void SetPixel(Bitmap bitmap, int x, int y, Color color)
        {
            BitmapData image = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                               ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
            IntPtr pointer = image.Scan0;

            // The stride can be negative for a bottom-up bitmap, so its absolute value sizes the
            // copy. For 128 pixels the stride is 16 bytes, so the buffer is 720 bytes.
            int bufferSize = Math.Abs(image.Stride) * bitmap.Height;
            byte[] data = new byte[bufferSize];
            Marshal.Copy(pointer, data, 0, bufferSize);

            // Example: x = 37, y = 4 gives the address 4 * 16 + 37 / 8 = 68 and the mask 0x80 >> 5
            // = 0x04.
            int address = y * image.Stride + (x >> 3);
            byte select = (byte)(0x80 >> (x & 7));

            if (color != Color.Black)
            {
                data[address] |= select;
            }
            else
            {
                data[address] &= (byte)(select ^ 255);
            }

            Marshal.Copy(data, 0, pointer, data.Length);
            bitmap.UnlockBits(image);
        }

        // Since mouseDown only fires once, use this feature
        private void dataGridView1_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // sdx and sdy are the gap between the anchor cell's index and the cell found from
                // the raw press position. This covers a scrolled grid. At 10 points, scrolled by
                // 20 columns, a press at X = 50 hits column 25, so sdx = 25 - 5 = 20. A move to X
                // = 90 then maps to column 9 + 20 = 29.
                int sdx = 0;
                if (_cellMouseDown != null)
                {
                    sdx = _cidx - _cellMouseDown.X / dataGridView1.Columns[0].Width;
                }
                int sdy = 0;
                if (_cellMouseDown != null)
                {
                    sdy = _ridx - _cellMouseDown.Y / dataGridView1.Rows[0].Height;
                }
                int ecx = e.X / dataGridView1.Columns[0].Width + sdx;
                int ecy = e.Y / dataGridView1.Rows[0].Height + sdy;

                // Only acts during a drag, that is after CellMouseDown has set an anchor.
                if (_cidx != -1 && _ridx != -1)
                {
                    int minx = _cidx < ecx ? _cidx : ecx;
                    int maxx = _cidx > ecx ? _cidx : ecx;
                    int miny = _ridx < ecy ? _ridx : ecy;
                    int maxy = _ridx > ecy ? _ridx : ecy;

                    // A pointer on the anchor's row or column paints the straight run from the
                    // anchor to the pointer. On the anchor's row, miny equals maxy, so the second
                    // loop paints one cell. Cells already painted are not cleared when the pointer
                    // moves back.
                    if (ecx == _cidx || ecy == _ridx)
                    {
                        for (int i = minx; i <= maxx; i++)
                        {
                            dataGridView1.Rows[_ridx].Cells[i].Style.BackColor = _currentColor;
                            _lcdMatrix[i, _ridx] = _currentColor;
                        }
                        for (int i = miny; i <= maxy; i++)
                        {
                            dataGridView1.Rows[i].Cells[minx].Style.BackColor = _currentColor;
                            _lcdMatrix[minx, i] = _currentColor;
                        }
                    }
                    else
                    {
                        // A move off both the anchor's row and column ends the drag. No more cells
                        // are painted until the next press.
                        dataGridView1.Rows[_ridx].Cells[_cidx].Selected = false;
                        _cidx = -1;
                        _ridx = -1;
                        _cellMouseDown = null;
                    }
                    // The selection highlight is cleared so the newly painted cells show their
                    // colour.
                    dataGridView1.ClearSelection();
                    dataGridView1.Invalidate();
                }
            }
            catch
            {
                // Any exception in the move handler, such as the pointer mapping past the last
                // column, ends the drag in the same way.
                dataGridView1.Rows[_ridx].Cells[_cidx].Selected = false;
                _cidx = -1;
                _ridx = -1;
                _cellMouseDown = null;
            }
        }

        private void dataGridView1_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends the drag. The selection highlight on the anchor cell is
            // removed and both indices go back to -1.
            if (_cidx != -1 && _ridx != -1)
            {
                dataGridView1.Rows[_ridx].Cells[_cidx].Selected = false;
            }
            _cidx = -1;
            _ridx = -1;
            _cellMouseDown = null;
        }

        private void dataGridView1_Leave(object sender, EventArgs e)
        {
            // Leaving the grid ends any drag, so a later move cannot extend a line from a stale
            // anchor.
            if (_cidx != -1 && _ridx != -1)
            {
                dataGridView1.Rows[_ridx].Cells[_cidx].Selected = false;
            }
            _cidx = -1;
            _ridx = -1;
            _cellMouseDown = null;
        }

        private void dataGridView1_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the raw position of the press is stored here. The anchor cell itself is set in
            // dataGridView1_CellMouseDown.
            _cellMouseDown = e;
        }

        #endregion
    }
}
