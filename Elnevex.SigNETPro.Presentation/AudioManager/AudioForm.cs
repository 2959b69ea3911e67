/*
 * Lets a user give each message of an installation a voice clip and then replay or bundle the
 * stored clips. A clip can be made by text-to-speech, imported from a .wav or .spx file, or
 * recorded from the microphone. SetLanguageAndInstallationID fixes _panelDir, reads section
 * numbers into _messagesIdx and name/text records into the dictionaries, and fills three message
 * combos whose positions index _messagesIdx. Each of the three audio tabs leads to save(), which
 * checks the clip, resamples a .wav to 8000 Hz with wavResample.exe and opens saveFixedForm with
 * <section>.spx in _panelDir as the output. Shared fields such as _file, _inputFile, _extension
 * and _messageIndex carry the current clip between handlers, so they must be set before save() or
 * play() runs. The Generate Audio Bundle buttons rewrite the messages file and pass _messagesIdx
 * and _panelDir to SpxFileGenerator, while two BackgroundWorkers drive the recording bar and the
 * stored-message replay.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elnevex.SigNETPro.UIServices.Localization;
using System.IO;
using System.Drawing;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Microsoft.VisualBasic.Devices;


namespace Elnevex.SigNETPro.Presentation.AudioManager
{

	/// <summary>
	/// Summary description for AudioForm.
	/// </summary>
	public partial class AudioForm : System.Windows.Forms.Form
	{
        #region Components
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.ComboBox cmbRecMessages;
        internal System.Windows.Forms.ProgressBar ProgressBar1;
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label lblMaxBar;
        private System.Windows.Forms.Label lblMidBar;
        private System.Windows.Forms.Label lblInitBar;
        private System.Windows.Forms.Label lblSubHeader;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage TextToSpeechTab;
        private System.Windows.Forms.TabPage AudioImporttab;
        private System.Windows.Forms.TabPage AudioMictab;
        private System.Windows.Forms.GroupBox Manualgroup;
        private System.Windows.Forms.ComboBox cmbVoices;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.GroupBox TTSgroup;
        private System.Windows.Forms.Label lblSpeech;
        private System.Windows.Forms.TextBox tbSpeech;
        private System.Windows.Forms.Button Browse;
        internal System.Windows.Forms.ComboBox cmbImportMessages;
        private System.Windows.Forms.Label lblImportNameTitle;
        private System.Windows.Forms.Label lblVolume;
        private System.Windows.Forms.Label lblRate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TrackBar Volume;
        private System.Windows.Forms.TrackBar Pitch;
        private System.Windows.Forms.TrackBar Rate;
        private System.Windows.Forms.Button TTSPause;
        private System.Windows.Forms.Button Speak;
        private System.Windows.Forms.Label RateMin;
        private System.Windows.Forms.Label RateMax;
        private System.Windows.Forms.Label VolumeMax;
        private System.Windows.Forms.Label VolumeMin;
        private System.Windows.Forms.Button SaveAuto;
        private System.Windows.Forms.Label PitchMin;
        private System.Windows.Forms.Label PitchMax;
        private System.Windows.Forms.GroupBox AudioImportgroup;
        private System.Windows.Forms.Button PlayImport;
        private System.Windows.Forms.Button SaveImport;
        internal System.Windows.Forms.ComboBox cmbTTSMessages;
        private System.Windows.Forms.Label lblTTSName;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button TTSClose;
        private System.Windows.Forms.Button ImportClose;
        private System.Windows.Forms.Button MicClose;
        private System.Windows.Forms.GroupBox groupBoxTest;
        private System.Windows.Forms.Button btnPlayNextTest;
        private System.Windows.Forms.Button btnPauseTest;
        private System.Windows.Forms.Button btnPalyPrevTest;
        private System.Windows.Forms.Button btnPlayTest;
        private System.Windows.Forms.Button btnStopTest;
        private System.ComponentModel.BackgroundWorker testBackgroundWorker;
        private TabPage tabImpoExpo;
        private Button btnImportDef;
        private Button btnExportProf;
        private Label lblImportFrom;
        private ComboBox cmbImportFrom;
        private GroupBox importExportGroup;
        private Button btnSave;
        private Button btnCancel;
        private Button btnRecord;
        private GroupBox AudioExportgroupBox;
        private GroupBox AudioImportgroupBox;
        #endregion

        /// <summary>
        /// Declares the ANSI mciSendStringA entry of winmm.dll. The code sends it text commands
        /// (open, record, pause, save, close) on the MCI device alias recsound, which record(),
        /// reset() and backgroundWorker_ProgressChanged share.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]

        private static extern int mciSendString(string lpstrCommand, string lpstrReturnString, int uReturnLength, int hwndCallback);

        #region Variables
        /// <summary>
        /// Path of the file the current action works on. save() takes its extension from the text
        /// after the last '.', and after a .wav save it is switched to the &lt;section&gt;.spx path
        /// in _panelDir.
        /// </summary>
        private string _file;
		/// <summary>
		/// Extension including its dot, such as ".wav" or ".spx". It is compared case-insensitively
		/// to choose the play and save branch.
		/// </summary>
		private string _extension;
        private Microsoft.VisualBasic.Devices.Computer _computer;
        private LanguageResourceManager _resourceManager;
        private LogManager _lm;
        private SpeechLib.SpVoice speech = new SpeechLib.SpVoiceClass();
        /// <summary>
        /// Folder of the executing assembly, set in audioManagerInit. It is the working folder for
        /// SpeexDecD.exe and wavResample.exe and holds Presentation.xml.
        /// </summary>
        public string _speexDir = "";
        /// <summary>
        /// Root of the audio folders: &lt;exe folder&gt;\Audio, unless Presentation.xml names an
        /// existing AudioPath. Language folders and Installations\&lt;id&gt; sit under it.
        /// </summary>
        public string _saveDir=""; 
        /// <summary>
        /// DirectSS mode for the selected SAPI4 voice, one more than its combo index.
        /// SaveAuto_Click applies it before TextData.
        /// </summary>
        private int _newMode;
        private ACTIVEVOICEPROJECTLib.DirectSSClass _directSS;
        private bool _pause;
        private string _language;
        private int _installationID;
        /// <summary>
        /// Maps message name to message text. loadMessageFiles fills it and SaveTextMessages writes
        /// it back; its keys fill the three message combos.
        /// </summary>
        private Dictionary<string, string> _messageCollection;
        /// <summary>
        /// Maps message name to the section string from its "//&lt;section&gt;" line, so
        /// SaveTextMessages can write each record's header line again.
        /// </summary>
        private Dictionary<string, string> _messageCollectionCode;
        /// <summary>
        /// Section number of the selected message, parsed from _messagesIdx. The per-message files
        /// are named from it, e.g. section 12 uses 12.wav and 12.spx in _panelDir.
        /// </summary>
        private int _messageIndex;
        /// <summary>
        /// Installation folder path ending in a backslash, so file names are appended to it
        /// directly, as in _panelDir + 12 + ".wav".
        /// </summary>
        private string _panelDir;
        /// <summary>
        /// Size limit passed to SpxFileGenerator; it stays 2000000 unless Presentation.xml supplies
        /// a value.
        /// </summary>
        private int _maxBundleSize = 2000000;
        /// <summary>
        /// Source file that save() measures and, when it is not already &lt;section&gt;.wav, copies
        /// into _panelDir. For an import it is the browsed file.
        /// </summary>
        private string _inputFile;
        /// <summary>
        /// Set on any key release in tbSpeech and cleared when save() stores the text, so only
        /// edited text is written back.
        /// </summary>
        private bool _textEdited;
        /// <summary>
        /// First cmbVoices index that belongs to a SpeechLib voice; indices below it go to the
        /// DirectSS object. audioManagerInit sets it to 0.
        /// </summary>
        private int _SAPI4Cutoff;
        /// <summary>
        /// When true, directSS_TextDataDone returns at once. Speak_Click sets it for plain speech,
        /// and SaveAuto_Click clears it so file output goes on to ThreadSpeexSave.
        /// </summary>
        private bool _SAPI4SyncFlag;
        /// <summary>
        /// Text copied from tbSpeech when it loses focus after an edit; save() stores it under
        /// _currentMessage.
        /// </summary>
        private string _editedText;
        private string _currentMessage;
        private FileInfo _fileInfo;
        /// <summary>
        /// Zero-based position in _messagesIdx for the stored-message replay, shown to the user as
        /// position + 1.
        /// </summary>
        private int _messageNum;
        /// <summary>
        /// Replay control read by the replay worker between messages: 0 playing, 1 stop and rewind,
        /// 2 pause, 3 list finished.
        /// </summary>
        private int _testPause;
        /// <summary>
        /// Section numbers in messages-file order. Combo position i stands for section
        /// _messagesIdx[i], so the combos must list names in the same order.
        /// </summary>
        private string [] _messagesIdx;
		#endregion

        #region Public Methods
        /// <summary>
        /// Controls must exist before audioManagerInit touches them, hence this order. The message
        /// combos are filled later, by SetLanguageAndInstallationID, SetInstallationID or a profile
        /// import.
        /// </summary>
        public AudioForm()
		{

			InitializeComponent();
			
			audioManagerInit();
		} 
        #endregion

        #region Private Methods
        /// <summary>
        /// Method Initialize Audio Form
        /// </summary>

        private void audioManagerInit ()
		{
			// Sets defaults, reads Presentation.xml from the exe folder, then builds the voice
			// list and puts the mic tab buttons in their idle state. Any exception is logged and
			// ends the setup at that point.
			try
			{
                _file = "";
                _extension = "";
                _computer = null;
                _textEdited = false;
                _SAPI4Cutoff = 0;
                // GetModules()[0].FullyQualifiedName is the file path of this assembly, so this
                // yields its folder.
                _speexDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                Elnevex.SigNETPro.TechnicalServices.XmlParsing.XMLFileManager XmlConfig = 
                    new TechnicalServices.XmlParsing.XMLFileManager(_speexDir + @"\Presentation.xml");
                
                _saveDir = Path.Combine(_speexDir, "Audio");

                try
                {
                    string AudioPath = XmlConfig.XMLFileReader("AudioPath", "id", 0);
                    // An AudioPath without a drive colon is taken as relative to the exe folder:
                    // "Sounds" becomes <exe>\Sounds, while "D:\Audio" is used as given.
                    if (AudioPath.Contains(":") == false)
                    {
                        AudioPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\" + AudioPath;
                    }
                    // A folder that does not exist leaves the <exe>\Audio default. A failed read
                    // is swallowed by the empty outer catch with the same result.
                    if (Directory.Exists(AudioPath))
                    {
                        _saveDir = AudioPath;
                    }
                    try
                    {
                        // Int16.Parse accepts only -32768 to 32767, so a larger value, a
                        // non-number or a failed read all restore 2000000.
                        _maxBundleSize = Int16.Parse(XmlConfig.XMLFileReader("Logo", "max", 0));
                    }
                    catch
                    {
                        _maxBundleSize = 2000000;
                    }
                }
                catch
                {
                }

                _computer = new Microsoft.VisualBasic.Devices.Computer();
				_lm = LogManager.Instance;
				_resourceManager = LanguageResourceManager.GetLanguageResourceManager();

				FillLanguageCombo();
                // With no entries in cmbVoices this throws, and the catch skips the remaining
                // setup lines, including the usage log entry.
                cmbVoices.SelectedIndex = 0;
                btnSave.Enabled = false;
                btnPlay.Enabled = false;
                btnCancel.Enabled = false;
                cmbRecMessages.Text = _resourceManager.GetString("AudioManager_cbxFile");
                _lm.log(abLogger.typeLog.Usage, 5, "AudioManager.AudioForm.audioManagerInit: " + _resourceManager.GetString("AudioManager_AudioFormActive"));

			}
			catch(Exception exc)
			{
				_lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormaudioManagerInit: " + exc.Message);
			}
		}

        /// <summary>
        /// Toggles microphone recording through MCI. The first call opens and starts the recsound
        /// device and the bar timer; the second saves it as &lt;section&gt;.wav in _panelDir and
        /// closes it, after which Play and Save work on that file.
        /// </summary>
        private void record()
		{
			try
			{
				// The mode is read from the button caption, so the idle caption must equal the
				// AudioManager_btnRecord string. reset() and the stop branch restore it.
				if ( btnRecord.Text == _resourceManager.GetString("AudioManager_btnRecord") ) //start recording mode 
				{    //no need to localise these strings 
					mciSendString("open new Type waveaudio Alias recsound", "", 0, 0); 
					btnRecord.Text = _resourceManager.GetString("AudioManager_StopRecord"); 
					mciSendString("record recsound", "", 0, 0);
                    btnSave.Enabled = false;
                    btnPlay.Enabled = false;
                    // 200 is the step count for backgroundWorker_DoWork. At 100 ms a step, the bar
                    // fills in about 10 s, matching the 0s/5s/10s labels.
                    backgroundWorker1.RunWorkerAsync(200);
				}
				else//stop recording mode
				{        //again, no localisation required
					btnRecord.Text = _resourceManager.GetString("AudioManager_btnRecord");
                    // The file name comes from _messageIndex at stop time, so it belongs to the
                    // message selected in cmbRecMessages.
                    _file = _panelDir + _messageIndex +".wav";
					// wait for something happen (blocking wait)  
					System.Threading.Thread.Sleep(1000); 

					// no need for blocking here because it's quick  
					mciSendString("save recsound \""+_file+"\"", "", 0, 0);  
					mciSendString("close recsound ", "", 0, 0); 
                    // Setting .wav lets btnPlay_Click play the recording and lets save() take its
                    // .wav branch.
                    _extension = ".wav";
                    btnPlay.Enabled = true;
                    btnSave.Enabled = true;
                    ProgressBar1.Value = 0;
                }
			}
			catch(Exception exc)
			{
				_lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormrecord: " + exc.Message);
				reset();
			}
		}

        /// <summary>
        /// Returns the mic tab to its idle state: closes the MCI device, stops playback and deletes
        /// &lt;section&gt;.wav of the current _messageIndex. Record is disabled too and comes back
        /// only when cmbRecMessages_SelectedIndexChanged runs again.
        /// </summary>
        private void reset()
		{
			try
			{
                mciSendString("close recsound ", "", 0, 0);
				
				_computer.Audio.Stop();
	
				// This removes the recorded .wav; the .spx of a saved message has a different name
				// and is kept.
				if (File.Exists(_panelDir+_messageIndex+".wav"))
					File.Delete(_panelDir+_messageIndex+".wav");

				btnPlay.Text = _resourceManager.GetString("AudioManager_btnPlay");
                btnPlay.Enabled = false;
				btnRecord.Text = _resourceManager.GetString("AudioManager_btnRecord");
                btnRecord.Enabled = false;
                btnSave.Enabled = false;
                btnCancel.Enabled = false;
                cmbRecMessages.Text = _resourceManager.GetString("AudioManager_cbxFile");
                _file = "";
				_extension = "";
                ProgressBar1.Value = 0;
			}
			catch(Exception exc)
			{
				_lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormreset: " + exc.Message);
			}
		}

        /// <summary>
        /// Plays one file and blocks the calling thread until it ends. A .spx goes to the external
        /// SpeexDecD.exe, a .wav to Computer.Audio with WaitToComplete. Any failure is logged, the
        /// decoder is closed and reset() runs.
        /// </summary>
        private void play(string extension, string playFile)
        {
            System.Diagnostics.Process speexDecD = null;
            try
            {
                _computer = new Microsoft.VisualBasic.Devices.Computer();
                // Replay calls this on its worker, so the bar is reset on the form's thread.
                Invoke((MethodInvoker)delegate { ProgressBar1.Value = 0; });
                // The .spx test uses the extension argument, so listenSpxStoredFiles can pass
                // ".spx" whatever the form's current file is.
                if (extension.ToLower() == ".spx") //if at play mode
                {
                    speexDecD = new System.Diagnostics.Process();
                    speexDecD.StartInfo.WorkingDirectory = _speexDir;
                    speexDecD.StartInfo.FileName = Path.Combine(_speexDir, "SpeexDecD.exe");
                    speexDecD.StartInfo.Arguments = "\"" + playFile + "\"";
                    speexDecD.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    speexDecD.Start();
                    // At most 85 checks 250 ms apart, so the wait for the decoder ends after about
                    // 21 s even if it is still running.
                    int count = 85;
                    while (!speexDecD.HasExited && count-- != 0) //wait for decode speex process, limited time
                    {
                        System.Threading.Thread.Sleep(250); //250ms is a litle be block
                    }
                    if (!speexDecD.HasExited) //if time over and not exited
                        speexDecD.Close();
                }
                else if (_extension.ToLower() == ".wav")
                {
                    if (playFile != "")
                        _computer.Audio.Play(playFile, Microsoft.VisualBasic.AudioPlayMode.WaitToComplete);
                }
                else
                {
                    Form frm = new Form();
                    frm.TopMost = true;
                    MessageBox.Show(frm, _resourceManager.GetString("AudioManager_SelectAudioFile"));
                    reset();
                    return;
                }
            }
            catch (Exception exc)
            {
                _lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormplay: " + exc.Message);
                if (speexDecD != null)
                    speexDecD.Close();
                reset();
            }
        }

        /// <summary>
        /// Checks the chosen file, brings a .wav to &lt;section&gt;.wav in _panelDir resampled to
        /// 8000 Hz, and opens saveFixedForm to produce &lt;section&gt;.spx; a .spx goes straight to
        /// saveFixedForm. Edited message text is stored afterwards. _file and _inputFile must be
        /// set first: _file picks the branch, and _inputFile is what gets measured and copied.
        /// </summary>
        private void save()
        {

            try
            {
                long duration;
                saveFixedForm spx = new saveFixedForm(this, _language);

                // For a path with no '.', LastIndexOf returns -1, Substring throws, and the catch
                // resets the mic tab.
                _extension = _file.Substring(_file.LastIndexOf('.'));
                if (_extension.ToLower() == ".wav")
                {
                    // Duration in milliseconds, read from the header; -1 means the file is not PCM
                    // or no data chunk was found.
                    duration = GetWavFileDuration(_inputFile);
                    if (duration == -1) //File not wav.
                    {
                        Form frm = new Form();
                        frm.TopMost = true;
                        MessageBox.Show(frm, _resourceManager.GetString("AudioManager_FileNotWav"));
                        Browse.Enabled = true;
                        return;
                    }
                    // 7500 ms is the 7.5 s limit: a 6000 ms clip passes, and anything longer is
                    // refused. Browse is enabled again so another file can be picked.
                    if (duration < 0 || duration > 7500) //File too long
                    {
                        Form frm = new Form();
                        frm.TopMost = true;
                        MessageBox.Show(frm, _resourceManager.GetString("AudioManager_FileTooLong"));
                        Browse.Enabled = true;
                        return;
                    }
                }
                else  // file spx  check the file size
                {
                    // Any extension other than .wav lands here. A .spx must exist and be at most
                    // 100000 bytes.
                    FileInfo fileSize = new FileInfo(_inputFile);
                    if (!fileSize.Exists || fileSize.Length > 100000)
                    {
                            Form frm = new Form();
                            frm.TopMost = true;
                            MessageBox.Show(frm, _resourceManager.GetString("AudioManager_FileTooLong"));
                            Browse.Enabled = true;
                            return;
                    }
                }
                // Disables the whole form while the file is converted. Here, only the
                // unknown-extension branch and the catch turn it back on.
                SafeAudioFormAccess(false);
                if (_extension.ToLower() == ".wav")
                {
                    // Recorded and TTS files already sit at <index>.wav, so only an imported file
                    // is copied. File.Copy here overwrites the wav of an earlier save.
                    if (!_inputFile.Equals(_panelDir + _messageIndex + ".wav"))
                    {
                        File.Copy(_inputFile, _panelDir + _messageIndex + ".wav", true);
                    }
                    //Re-sampling to 8000 the new wav
                    
                    wavResampling(_messageIndex + ".wav");
                    // wavResampling has replaced <section>.wav in place with its 8000 Hz copy, so
                    // that file is the encoder input.
                    spx.InputWavFile = _panelDir + _messageIndex + ".wav";
                    _file = _panelDir + _messageIndex + ".spx";
                    _extension = ".spx";
                    spx.OutputSpeexFile = _panelDir + _messageIndex + ".spx";
                    // This pattern recurs: a throwaway TopMost form owns each dialog and message
                    // box so it shows above this form, which is itself TopMost.
                    Form frm = new Form();
                    frm.TopMost = true;
                    spx.ShowDialog(frm);
                }
                else if (_extension.ToLower() == ".spx")
                {
                    // A .spx is handed over as it is, and the return skips the text-saving step
                    // below.
                    spx.InputWavFile = _file;
                    spx.OutputSpeexFile = _panelDir + _messageIndex + ".spx";
                    spx.ShowDialog();
                    return;
                }
                else //Alert.  something wrong!
                {
                    Form frm = new Form();
                    frm.TopMost = true;
                    MessageBox.Show(frm, _resourceManager.GetString("AudioManager_selectFileMsg"));
                    SafeAudioFormAccess(true);
                    
                    return;
                }

                // Edited text is written only when a .wav save reaches this point. It goes into
                // the entry of the message last chosen in the TTS combo.
                if (_textEdited)  //save text
                {
					_textEdited = false;
					_messageCollection[_currentMessage] = _editedText;
					SaveTextMessages();
				}
            }

            catch (Exception exc)
            {
                _lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormsave: " + exc.Message);
                SafeAudioFormAccess(true);
                reset();
            }
        }
        /// <summary>
        /// Loads the messages text file of the installation
        /// </summary>
        /// <param name="strPath"></param>

        private void loadMessageFiles (string strPath)
        {
			// Reads the installation's messages file as three-line records: a "//<section>" line,
			// the message name, then its text. It fills name → text and name → section. Names are
			// dictionary keys, so a repeated name is skipped.
			StreamReader sr=null;
            try
            {
				// New dictionaries are made on each call, so a reload replaces the previous
				// messages rather than adding to them.
				_messageCollection = new Dictionary<string, string>();
				_messageCollectionCode = new Dictionary<string, string>();

				string str, message, sectionStr;

				sr = new StreamReader(_saveDir + "\\Installations\\" + _installationID.ToString() + @"\" + _fileInfo.Name);
				str = sr.ReadLine();

				while (str != null)
				{
					// The third '/'-separated field of "//<section>" is the section number. A line
					// with fewer than two '/' gives none, and its record is skipped.
					string[] fields = str.Split('/');
					sectionStr = fields.Length > 2 ? fields[2] : null;
					message = sr.ReadLine();
					str = sr.ReadLine();

					// A trailing record that has no text line is dropped, as is a record with no
					// section or with a name already read; the records after it still load.
					if (str != null && sectionStr != null && message != null && !_messageCollection.ContainsKey(message))
					{ 
					    _messageCollectionCode.Add(message, sectionStr);
						_messageCollection.Add(message, str);
					}
					str = sr.ReadLine();
				}
				sr.Close();
			}

            catch(Exception exc)
            {
                _lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormloadMessageFiles: " + exc.Message);
                try { sr.Close(); }
                catch { }
            }
        }
        #endregion

        #region Events

        #region TAB: Mic Record

        private void btnRecord_Click(object sender, System.EventArgs e)
		{
			try
			{
                errorProvider1.SetError(btnRecord, "");
                record();
            }
			catch (Exception exc)
			{
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
							"AudioForm.btnRecord_Click " + exc.Message.ToString());
					 
				
			}
		}

        private void btnCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
                // Clearing the selection raises cmbRecMessages_SelectedIndexChanged, whose lookup
                // at index -1 fails and resets the tab; reset() below then runs once more.
                cmbRecMessages.SelectedIndex = -1;
				reset();
			}
			catch (Exception exc)
			{
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
						   "AudioForm.btnCancel_Click " + exc.Message.ToString());
					
				
			}
		}

        private void btnPlay_Click(object sender, System.EventArgs e)
		{
			try
			{
                // The bar worker starts before play() blocks the UI thread. If the worker is still
                // busy from an earlier run, RunWorkerAsync throws and the catch only logs, so
                // nothing plays.
                backgroundWorker1.RunWorkerAsync(200);
                btnRecord.Enabled = false;
                btnPlay.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
				// play() returns only after playback ends, so the buttons below are re-enabled
				// when the clip is over.
				play(_extension, _file);
                Cursor.Current = Cursors.Default;
                btnRecord.Enabled = true;
                btnPlay.Enabled = true;
			}
			catch (Exception exc)
			{
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
							"AudioForm.btnPlay_Click " + exc.Message.ToString());
					 
				
			}
		}

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            try
            { 
					// Pointing both paths at the recording makes save() take its .wav branch
					// without copying.
					_file = _panelDir + _messageIndex + ".wav";
					_inputFile=_file;
					save();
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                            "AudioForm.btnSave_Click " + exc.Message.ToString());


            }
        }

        private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			try
			{
				openFileDialog1.InitialDirectory = _saveDir; //open file at current dir
				openFileDialog1.Filter = "Audio Files(*.spx;*.wav)|*.spx;*.wav|All files (*.*)|*.*";
				openFileDialog1.FilterIndex = 1; 
				openFileDialog1.ShowDialog();
				_file = openFileDialog1.FileName;
                
				if (_file != null && _file != "")
				{
					_extension = _file.Substring( _file.LastIndexOf('.') );
					// Keeps the text after the last backslash: "C:\Sounds\alarm.wav" gives
					// "alarm.wav".
					string name=_file.Substring(_file.LastIndexOf('\\') + 1, _file.Length - _file.LastIndexOf('\\') -1);
					cmbRecMessages.Text=name;	
				}
			}
			catch (Exception exc)
			{
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                            "AudioForm.btnBrowse_Click " + exc.Message.ToString());
				
				reset();
			}
		}        

        private void cmbRecMessages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				if ( cmbRecMessages != null )
				{   
					// reset() runs before _messageIndex changes, so it deletes the recorded .wav
					// of the previously selected message.
					reset();
                    // Maps combo position to section number: position 2 with _messagesIdx
                    // {"3","12","15"} gives 15. At position -1 the lookup throws, and the catch
                    // resets the tab.
                    _messageIndex = Int32.Parse(_messagesIdx[cmbRecMessages.SelectedIndex]);
                    // The selection starts on the stored <section>.spx, so Play replays what is
                    // already saved.
                    _file = _panelDir + _messageIndex + ".spx";
                    _extension = ".spx";
                    ProgressBar1.Value = 0;
					btnRecord.Enabled = true;
					btnPlay.Enabled = true;
					btnCancel.Enabled = true;
				}
			}
			catch (Exception exc)
			{
				_lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormcbxFile_SelectedIndexChanged: " + exc.Message);
				
				reset();
			}
        }

        private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			try
			{
				// The bar moves only while Play is disabled and Cancel is enabled, which holds
				// during recording and mic-tab playback. With the default Maximum of 100, step 40
				// sets the bar to 40.
				if (!btnPlay.Enabled && btnCancel.Enabled && e.ProgressPercentage <= 100 )
				{
                    ProgressBar1.Value = ProgressBar1.Maximum * e.ProgressPercentage / 100; 
				}
				// A step above 100 means the 10-second window is over.
				if (e.ProgressPercentage > 100)
				{       
					// A Record caption means no recording is running, so the window ended during
					// playback: audio stops and the buttons come back.
					if (!btnPlay.Enabled && btnCancel.Enabled  && btnRecord.Text == _resourceManager.GetString("AudioManager_btnRecord"))
					{ 
							_computer.Audio.Stop();
                            ProgressBar1.Value = 0;
							btnRecord.Enabled = true;
							btnPlay.Enabled = true;
					}	
					else
					{ 
						// Otherwise recording has reached the 10 s limit. The device is paused,
						// not saved, and the user is prompted while Record is still enabled.
						mciSendString("pause recsound ", "", 0, 0);
						if (btnRecord.Enabled)
						{
							Form frm = new Form();
							frm.TopMost = true;
							MessageBox.Show(frm, _resourceManager.GetString("AudioManager_saveFileMsg"),"Audio Manager");	
						}
					}
				}
			}
			catch (Exception exc)
			{
				_lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioFormbackgroundWorker_ProgressChanged: " + exc.Message);
				
				reset();
			}
        }

        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			try
			{
				System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker) sender;
				if ( worker != null && e.Argument is int)
				{
                    // Resumes from the bar's position, scaled to the 0–200 step range: with
                    // Maximum 100, a bar at 30 starts at step 60. The bar is usually 0 here, since
                    // reset and the stop branch of record clear it.
                    int start = ProgressBar1.Value * 200 / ProgressBar1.Maximum;
                    int finish =  (int)e.Argument;
					worker.ReportProgress(start);
					// Each step sleeps 100 ms and reports i. ProgressChanged turns steps up to 100
					// into bar positions and reacts to steps past 100.
					for (int i = start; i <= finish; i++)
					{
                        // A full bar or an enabled Play button ends the loop early. Play is
                        // re-enabled when recording stops or when btnPlay_Click's playback
                        // returns.
                        if (ProgressBar1.Value == ProgressBar1.Maximum)
							break;
                        if (btnPlay.Enabled)
						{
                            // The bar belongs to the form's thread.
                            BeginInvoke((MethodInvoker)delegate { ProgressBar1.Value = 0; });
							break;
						}
						
                        System.Threading.Thread.Sleep(100); //delay
						worker.ReportProgress(i); //deaw each percent
					}
				}
			}
			catch (Exception exc)
			{
				_lm.log(abLogger.typeLog.ERROR, 1, "AudioManager.AudioForm.backgroundWorker_DoWork: " + exc.Message);
				reset();
			}
		}
		#endregion

		#region TAB:AudioImport

        private void Browse_Click(object sender, System.EventArgs e)
        {
            try
            {
                openFileDialog1.InitialDirectory = _saveDir; //open file at current dir
                openFileDialog1.Filter = "Audio Files(*.spx;*.wav)|*.spx;*.wav|All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 1;
                // The dialog result is not read; the buttons below depend only on whether FileName
                // is empty.
                openFileDialog1.ShowDialog();
                _file = openFileDialog1.FileName;
                // For an import, the browsed file is both the checked source and the current file;
                // save() later copies it to <section>.wav.
                _inputFile = _file;

                if (_file != null && _file != "")
                {
                    _extension = _file.Substring(_file.LastIndexOf('.'));
                    PlayImport.Enabled = true;
                    SaveImport.Enabled = true;
                }
                else
                {
                    PlayImport.Enabled = false;
                    SaveImport.Enabled = false;
                }
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                            "AudioForm.btnBrowse_Click " + exc.Message.ToString());
            }
        }
        
		#endregion

		#region TAB:TextToSpeech

		private void cmbVoices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            try
            {
			    //use SpeechLib for SAPI5
			    if (cmbVoices.SelectedIndex >= _SAPI4Cutoff)
			    {
                    Console.WriteLine(cmbVoices.SelectedIndex - _SAPI4Cutoff);
			    	// Entries from _SAPI4Cutoff on map to SpeechLib voices by offset: with a
			    	// cutoff of 2, entry 3 selects voice 1 of GetVoices.
			    	speech.Voice = speech.GetVoices("", "").Item(cmbVoices.SelectedIndex - _SAPI4Cutoff);
			    	Volume.Enabled = true;

				    lblVolume.Enabled  = true;
				    VolumeMax.Enabled  = true;
				    VolumeMin.Enabled  = true;

			    	Rate.Enabled = true;
				    lblRate.Enabled = true;
				    RateMax.Enabled = true;
				    RateMin.Enabled = true;

                    // The SpeechLib rate bar spans -10 to 10 and returns to 0 on every voice
                    // change.
                    Rate.Maximum = 10;
                    Rate.Minimum = -10;
                    RateMax.Text = "10";
                    RateMin.Text = "-10";
                    Rate.TickFrequency = 2;
                    Rate.Value = 0;
			    }
			    //use ACTIVEVOICEPROJECTLib for SAPI4
                else if (cmbVoices.SelectedIndex > -1)
                {
				    //not enabled with SAPI4
				    Volume.Enabled= false;
                    Rate.Enabled= false;

				    lblVolume.Enabled = false;
				    VolumeMax.Enabled = false;
				    VolumeMin.Enabled = false;

                    Rate.Enabled= false;
				    lblRate.Enabled  = false;
				    RateMax.Enabled  = false;
				    RateMin.Enabled  = false;
				    //set the pitch bar values according to the SAPI4 voices
                    Pitch.Minimum = _directSS.MinPitch;
				    // Pitch limits come from the DirectSS object, so the bar matches its engine.
				    Pitch.Maximum = _directSS.MaxPitch;
                    Pitch.Value = _directSS.MaxPitch - _directSS.MinPitch / 2;
				    //set the rate bar values according to the SAPI4 voices
				    Rate.Maximum = 210;
				    Rate.Minimum = 130;
				    RateMax.Text = "210";
				    RateMin.Text = "130";
				    Rate.TickFrequency = 8;
				    // Rate stays disabled for SAPI4, so only its 130 to 210 range and its 170
				    // start position change here.
				    Rate.Value = 170;
				    //set value; this will update the correct voice index before speaking text:
                    _newMode = cmbVoices.SelectedIndex + 1;
                }
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
			           "AudioForm.cmbVoices_SelectedIndexChanged " + exc.Message.ToString());
            }
		}

		private void Speak_Click(object sender, System.EventArgs e)
		{
            try
            {
                // -1 means no voice is chosen. The error icon stays until a later Speak with a
                // voice clears it.
                if (cmbVoices.SelectedIndex == -1)
                {
                    errorProvider1.SetError(Speak, "A voice must be selected");
                    return;
                }
                errorProvider1.SetError(Speak, "");
                //rate and volume used for SAPI5
                if (cmbVoices.SelectedIndex >= _SAPI4Cutoff)
                {

                    speech.Rate = Rate.Value;
                    speech.Volume = Volume.Value;

                    // Clears any file stream that SaveAuto_Click attached, so this speech is not
                    // written into that file.
                    speech.AudioOutputStream = null; //this is for data to be streamed to memory rather than written to file

                    //set the speak settings
                    speech.Speak(tbSpeech.Text, SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync);
                }
                //rate and pitch for SAPI4
                else if (cmbVoices.SelectedIndex > -1)
                {

                    // An empty FileName and the sync flag mark this as plain speech, so
                    // directSS_TextDataDone does not start a save.
                    _directSS.FileName = "";
                    _directSS.CurrentMode = cmbVoices.SelectedIndex + 1;
                    _SAPI4SyncFlag = true;
                    _directSS.Speak(tbSpeech.Text);
                }

            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
						   "AudioForm.btnSpeak_Click " + exc.Message.ToString());
            }
		}

		private void FillLanguageCombo()
		{
			_pause  = false;
            try
            {
                cmbImportMessages.Text = _resourceManager.GetString("AudioManager_cbxFile");
                cmbTTSMessages.Text = _resourceManager.GetString("AudioManager_cbxFile");

                // InitSAPI4TextToWav runs first, then one entry per SpeechLib voice is appended,
                // so SpeechLib voices come after any entries it added.
                InitSAPI4TextToWav();
				foreach (SpeechLib.ISpeechObjectToken t in speech.GetVoices("", ""))
				{
					cmbVoices.Items.Add(t.GetDescription(0x0031));
					Console.WriteLine(t.GetDescription(0x0031));
				}
			}
			catch (Exception exc)
			{
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
						   "AudioForm.FillLanguageCombo " + exc.Message.ToString());
			}
		}

		private void Pause_Click(object sender, System.EventArgs e)
		{
            try
            {
                // _pause records what the button does next. The voice index picks the engine the
                // same way Speak_Click does.
                if (_pause)
                {
                    if (cmbVoices.SelectedIndex >= _SAPI4Cutoff)
                    {
                        speech.Resume();
                    }
                    else
                    {
                        _directSS.AudioResume();
                    }
                    _pause = false;
                    TTSPause.Text = "Pause";
                    Speak.Enabled = true;
                }
                else
                {

                    // Speak stays disabled until Resume is pressed.
                    Speak.Enabled = false;
                    if (cmbVoices.SelectedIndex >= _SAPI4Cutoff)
                    {
                        speech.Pause();
                    }
                    else
                    {
                        _directSS.AudioPause();
                    }
                    _pause = true;
                    TTSPause.Text = "Resume";
                }
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                           "AudioForm.btnPause_Click " + exc.Message.ToString());
            }
		}
		#endregion

		#region Form

		private void AudioForm_Load(object sender, System.EventArgs e)
		{
			// Starts the form with nothing selected, overriding the voice picked in
			// audioManagerInit. Record and Browse wait for a message selection.
			cmbVoices.SelectedIndex = -1;
            cmbVoices.SelectedItem = -1;
            cmbImportMessages.SelectedIndex = -1;
            cmbRecMessages.SelectedIndex = -1;
            cmbTTSMessages.SelectedIndex = -1;
            PlayImport.Enabled = false;
            SaveImport.Enabled = false;
            btnRecord.Enabled = false;
            Browse.Enabled = false;
		}
		
		#endregion

        #region SAPI event methods

        //this is the event generated when SAPI writes a wav file.
        //we take this data and convert it to speex.
        private void directSS_TextDataDone(int hi, int low, int flags)
        {
            try
            {
                Console.WriteLine("TestDone: " + hi + " " + low + " " + flags);
                // Plain speech from Speak_Click ends here. Only SaveAuto_Click's SAPI4 path, which
                // clears the flag, goes on to the save.
                if (_SAPI4SyncFlag)
                    return; //if sync dont use thread

                //start thread for wav->speex
                System.Threading.ThreadStart threadDelegate = new System.Threading.ThreadStart(ThreadSpeexSave);
                System.Threading.Thread newThread = new System.Threading.Thread(threadDelegate);
                newThread.Start();

            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
               "AudioForm.directSS_TextDataDone " + exc.Message.ToString());
            }
        }

        //SAPI errors will be handled here
        private void directSS_Error(uint warning, string detials, string message)
        {
            // Both handlers only echo to the console and log; nothing is retried.
            Console.WriteLine("Error: " + warning + " " + detials + " " + message);

            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                                "AudioForm.directSS_Error- Warning: " + warning + " Details: " + detials + " Message:" + message);
            
        }
        //SAPI warnings will be handled here
        private void directSS_warning(uint warning, string detials, string message)
        {
            Console.WriteLine("Error: " + warning + " " + detials + " " + message);

            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR,1,
                "AudioForm.directSS_Warning- Warning: " + warning + " Details: " + detials + " Message:" + message);
        }
        #endregion

        #region speech methods

        //this method also saves a speech voice using the Wav streaming method
        private void SaveAuto_Click(object sender, System.EventArgs e)
        {
            try
            {

                // On the SpeechLib path, speech is rendered synchronously into <section>.wav and
                // then passed to save(). Nothing happens unless a message is selected.
                if (cmbVoices.SelectedIndex >= _SAPI4Cutoff)
                {
                    if (cmbTTSMessages.SelectedIndex != -1)
                    {
                        // SSFMCreateForWrite creates the file or overwrites an earlier one for
                        // this section.
                        SpeechLib.SpeechStreamFileMode fileMode = SpeechLib.SpeechStreamFileMode.SSFMCreateForWrite;
                        SpeechLib.SpFileStream stream = new SpeechLib.SpFileStream();
                        stream.Open(_panelDir + _messageIndex + ".wav", fileMode, false);
                        speech.AudioOutputStream = stream; //this is for data to be streamed to file

                        //set the speak settings
                        speech.Speak(tbSpeech.Text, SpeechLib.SpeechVoiceSpeakFlags.SVSFDefault);
                        // -1 waits with no time limit, so the stream is closed only after all
                        // audio is written.
                        speech.WaitUntilDone(-1);
                        stream.Close();
                        Console.WriteLine("Your wav file is ready: " + cmbTTSMessages.SelectedIndex + ".wav");
                        // Both paths point at the new wav, so save() skips the copy and resamples
                        // the file in place.
                        _inputFile = _panelDir + _messageIndex + ".wav";
                        _file = _panelDir + _messageIndex + ".wav";
                        save();

                    }
                }
                else if (cmbVoices.SelectedIndex > -1 && cmbTTSMessages.SelectedIndex != -1)
                {
                    // On the SAPI4 path, TextData writes into FileName; because the flag is
                    // cleared, directSS_TextDataDone then starts ThreadSpeexSave.
                    _directSS.CurrentMode = _newMode;

                    _directSS.FileName = _panelDir + _messageIndex + ".wav";

                    _SAPI4SyncFlag = false;//use thread in directSS_TextDataDone
                    _directSS.TextData(0, 1, tbSpeech.Text);

                    int error = _directSS.LastError;
                    // Both buttons stay off until SafeAudioFormAccess(true) turns them back on.
                    SaveAuto.Enabled = false;
                    Speak.Enabled = false;


                }
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
               "AudioForm.SaveAuto_Click " + exc.Message.ToString());
               SaveAuto.Enabled = false;
               Speak.Enabled = false;
            }
           
        }

		#endregion

        /// <summary>
		/// Re-sampling wav to 8000 
		/// </summary>
		/// <param name="wavFile"></param>

		private void wavResampling(string wavFile)
		{
			// Works on <section>.wav in _panelDir. The resampled copy goes to the same name with a
			// leading underscore, e.g. 12.wav and _12.wav.
			string inputFile = _panelDir + "\\" + wavFile;
            string outputFile = _panelDir + "\\_" + wavFile;
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}

            // Also removes a leftover file named with "App" before the dot, e.g. 12App.wav next to
            // 12.wav.
            if (File.Exists(inputFile.Replace(".", "App.")))
                File.Delete(inputFile.Replace(".", "App."));
			try
			{
				System.Diagnostics.Process wavResample = new System.Diagnostics.Process();
				wavResample.StartInfo.WorkingDirectory = _speexDir;
				wavResample.StartInfo.FileName = Path.Combine(_speexDir, "wavResample.exe");
				// Asks wavResample.exe for 8000 Hz. The paths are quoted, so folders with spaces
				// pass as one argument.
				wavResample.StartInfo.Arguments = "--rate 8000 \"" + inputFile + "\" \"" + outputFile + "\"";
				wavResample.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
				wavResample.Start();
				// There is no time limit; the method goes on only after the resampler exits.
				while (!wavResample.HasExited)
				{
					System.Threading.Thread.Sleep(500);
				}

                // The original is deleted, and its removal awaited, before the move, since
                // File.Move fails when the target name exists.
                File.Delete(inputFile); //delete the original file
                while (File.Exists(inputFile))//wait .net framwork to release the file
                    System.Threading.Thread.Sleep(500);
                File.Move(outputFile, inputFile);//finaly rename to it's correct name
            }
			catch (Exception exc)
			{
				// Only an exception whose runtime type is exactly IOException is rethrown
				// unchanged. Subclasses such as FileNotFoundException fall through to the cleanup.
				if (exc.GetType().Name == "IOException") // A platform indenpend way to identify wav file occupied which not indentified below.
				{
					throw exc;
				}
				if (File.Exists(outputFile))
				{
					System.IO.File.Delete(outputFile);
				}
				// Other failures delete the partial _<name> output and surface as a plain
				// Exception, which the caller's catch logs.
				throw new Exception("wavResample.exe failed");
			}
		}

        private void cmbTTSMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Uses the same position-to-section mapping as the other combos; tbSpeech gets the
                // stored text by message name.
                _messageIndex = Int32.Parse(_messagesIdx[cmbTTSMessages.SelectedIndex]);
                tbSpeech.Text = _messageCollection[cmbTTSMessages.SelectedItem.ToString()];

                // _currentMessage names the dictionary entry that save() overwrites when the text
                // was edited.
                _currentMessage = cmbTTSMessages.SelectedItem.ToString();

                if (_messageIndex != -1)
                {
                    tbSpeech.Enabled = true;
                    Speak.Enabled = true;
                    TTSPause.Enabled = true;
                    SaveAuto.Enabled = true;
                }
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                "AudioForm.cmbMessages_SelectedIndexChanged " + exc.Message.ToString());

            }
        }

        private void TTSClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The messages file is rewritten before the bundle is built. The success box
                // appears only when CloseAndGenerateAudioBundleFile reports code 0.
                SaveTextMessages();
                if (!CloseAndGenerateAudioBundleFile())
                    return;

                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, _resourceManager.GetString("AudioManager_BundleSaved"), _resourceManager.GetString("AudioManager_AudioTitle"));
            }
            catch (Exception exc)
            {
                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, _resourceManager.GetString("AudioManager_BundleSaveError"), _resourceManager.GetString("ParameterServerClient_ErrorTitle"));
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                "AudioForm.TTSClose_Click " + exc.Message.ToString());
                
            }
        }

        private void ImportClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Same sequence as TTSClose_Click, for the Audio Import tab.
                SaveTextMessages();
                if (!CloseAndGenerateAudioBundleFile())
                    return;

                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, _resourceManager.GetString("AudioManager_BundleSaved"), _resourceManager.GetString("AudioManager_AudioTitle"));
            }
            catch (Exception exc)
            {
                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, _resourceManager.GetString("AudioManager_BundleSaveError"), _resourceManager.GetString("ParameterServerClient_ErrorTitle"));
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                "AudioForm.ImportClose_Click " + exc.Message.ToString());

            }
        }
        private void MicClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Same sequence as TTSClose_Click, for the Mic Record tab.
                SaveTextMessages();
                if (!CloseAndGenerateAudioBundleFile())
                    return;

                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, _resourceManager.GetString("AudioManager_BundleSaved"), _resourceManager.GetString("AudioManager_AudioTitle"));
            }
            catch (Exception exc)
            {
                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, _resourceManager.GetString("AudioManager_BundleSaveError"), _resourceManager.GetString("ParameterServerClient_ErrorTitle"));
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                "AudioForm.MicClose_Click " + exc.Message.ToString());
            }
        }

        private bool CloseAndGenerateAudioBundleFile()
        {
            try
            {
                // A new generator is made on each call, using the current size limit.
                SpxFileGenerator spxGenerator = new SpxFileGenerator(_maxBundleSize);
                // The bundle follows the order of _messagesIdx and is limited by _maxBundleSize.
                // Code 2 is the size limit, of the bundle or of one message. Code 1 and unknown codes
                // share the generic save error.
                int errorCode = spxGenerator.BuildAudioFile(_messagesIdx, _panelDir);

                switch (errorCode)
                {
                    case 0:
                        break;

                    case 1:
                        //Alert problem
                        Form frm1 = new Form();
                        frm1.TopMost = true;
                        MessageBox.Show(frm1, _resourceManager.GetString("AudioManager_SaveError"));
                        break;

                    case 2:
                        //Alert problem
                        Form frm2 = new Form();
                        frm2.TopMost = true;
                        MessageBox.Show(frm2, _resourceManager.GetString("AudioManager_MaxFileSize"));
                        break;

                    default:
                        //Alert problem
                        Form frm = new Form();
                        frm.TopMost = true;
                        MessageBox.Show(frm, _resourceManager.GetString("AudioManager_SaveError"));
                        break;
                }
                // Every nonzero code has already shown its alert, so callers only skip their
                // success message.
                return errorCode == 0;
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
				"AudioForm.CloseAndGenerateAudioBundleFile " + exc.Message.ToString());
                return false;
            }
        }

        public void SetLanguageAndInstallationID(string language, int installationID)
        {
            try
            {
                _language = language;
                _installationID = installationID;

                // The culture is set before LocalizeStrings, so control texts come out in the
                // chosen language.
                _resourceManager.SetCulture(_language);
                _resourceManager.LocalizeStrings(this, "AudioManager_");

                DirectoryInfo dirInfo = new DirectoryInfo(_saveDir + @"\Installations\" + installationID.ToString());
                FileInfo[] files;
                try
                {
                    // No messages_*.txt in the folder makes files[0] throw, and a missing folder
                    // makes GetFiles throw; both leave files null.
                    files = dirInfo.GetFiles("messages_*.txt");
                    _fileInfo=files[0];
                }
                catch
                {
                    files = null;
                }
                _panelDir = _saveDir + @"\Installations\" + _installationID + @"\";

                //if no messages file was found use the messages in the language folder:
                if (files != null)
                {
                    // An installation with its own messages file takes its section numbers from
                    // that file; otherwise they come from the language folder.
                    _messagesIdx = messagesTxtReader(_panelDir);
                }
                else
                {
                    _messagesIdx = messagesTxtReader(_saveDir + @"\" + language + @"\");
                }
                // Seeds the installation from the language folder: the folder is created and each
                // top-level file copied in. CopyTo does not overwrite, so an existing file of the
                // same name throws, and the catch ends the method before loading.
                if (files == null || files.Length == 0 || !files[0].Exists)
                {
                    DirectoryInfo newDirInfo = new DirectoryInfo(_saveDir + @"\Installations\" + installationID.ToString());
                    newDirInfo.Create();

                    newDirInfo = new DirectoryInfo(_saveDir + @"\" + language);
                    files = newDirInfo.GetFiles();
                    for (int n = 0; n < files.Length; n++)
                    {
                        files[n].CopyTo(_saveDir + @"\Installations\" + installationID.ToString() + @"\" + files[n].Name);
                    }
                    Form frm = new Form();
                    frm.TopMost = true;
                    MessageBox.Show(frm, _resourceManager.GetString("AudioManager_AudioCreated"));
                }

                // Reads the installation folder again, so after seeding, _fileInfo points at the
                // copied messages file.
                files = dirInfo.GetFiles("messages_*.txt");
                _fileInfo=files[0];
                // Loads the dictionaries first, then builds the combos from their keys.
                loadMessageFiles(_saveDir + @"\Installations\" + installationID.ToString());

                LoadMessageCombo();
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                    "AudioForm.SetLangauageAndInstallationID " + exc.Message.ToString());
            }
        }

        public void SetLanguage(string lang)
        {
            try
            {
                _language = lang;
            }
            catch             
            {
                _language = "en-GB";
            }
        }

        public void SetInstallationID(int installationID)
        {
            try
            {
                _installationID = installationID;

                try
                {
                    _resourceManager.SetCulture("en-GB");
                }
                catch
                {
                    _resourceManager.SetCulture("en-GB");
                }
                
                _resourceManager.LocalizeStrings(this, "AudioManager_");

                // This variant uses en-GB only, with the per-installation copy under
                // _saveDir\en-GB\<id>; e.g. id 7 gives ...\en-GB\7\messages_en-GB.txt.
                string messagesFile = _saveDir + @"\en-GB\" + installationID.ToString() + @"\messages_en-GB.txt";

                FileInfo fInfo = new FileInfo(messagesFile);
                _panelDir = _saveDir + @"\Installations\" + _installationID + @"\";

                // When that file is missing, the folder is created and each top-level file of
                // en-GB is copied in; subfolders are not copied.
                if (!fInfo.Exists)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(_saveDir + @"\en-GB\" + installationID.ToString());
                    dirInfo.Create();

                    dirInfo = new DirectoryInfo(_saveDir + @"\en-GB");
                    FileInfo[] files = dirInfo.GetFiles();
                    for (int n = 0; n < files.Length; n++)
                    {
                        files[n].CopyTo(_saveDir + @"\en-GB\" + installationID.ToString() + @"\" + files[n].Name);
                    }
                }

                loadMessageFiles(_saveDir + @"\en-GB\" + installationID.ToString());
                LoadMessageCombo();
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                    "AudioForm.SetLangauageAndInstallationID " + exc.Message.ToString());
            }
        }

        public void LoadMessageCombo()
        {
            try
            {
                cmbTTSMessages.Items.Clear();
                cmbImportMessages.Items.Clear();
                cmbRecMessages.Items.Clear();

                // Combo order follows dictionary enumeration. Positions are matched to
                // _messagesIdx by index, so the two orders have to agree.
                foreach (KeyValuePair<string, string> entry in _messageCollection)
                {
                    cmbTTSMessages.Items.Add(entry.Key.ToString());
                    cmbImportMessages.Items.Add(entry.Key.ToString());
                    cmbRecMessages.Items.Add(entry.Key.ToString());
                }

            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                    "AudioForm.LoadMessageCombo " + exc.Message.ToString());
            }
        }

        private void cmbImportMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The stored text is shown in tbSpeech, a control of the TTS tab.
                tbSpeech.Text = _messageCollection[cmbImportMessages.SelectedItem.ToString()];
                _messageIndex = Int32.Parse(_messagesIdx[cmbImportMessages.SelectedIndex]);
                Browse.Enabled = true;
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                    "AudioForm.cmbImportMessages_SelectedIndexChanged " + exc.Message.ToString());
            }
        }

        private void PlayImport_Click(object sender, EventArgs e)
        {
            // The buttons stay off while play() blocks this thread and come back on once it
            // returns, whatever the outcome.
            PlayImport.Enabled = false;
            SaveImport.Enabled = false;
            Browse.Enabled = false;
            if (_extension.ToLower() == ".wav")
            {
                long duration = GetWavFileDuration(_inputFile);
                // Playback needs a duration strictly between 0 and 7500 ms: 6000 plays, while 0
                // (read failure) or -1 (not PCM) shows the too-long message.
                if ((duration > 0) && (duration < 7500)) //File too long
                {
                    play(_extension, _inputFile);
                }
                else
                {
                    Form frm = new Form();
                    frm.TopMost = true;
                    MessageBox.Show(frm, _resourceManager.GetString("AudioManager_FileTooLong"));
                }
            }
            else //SPX
            {
                FileInfo fileSize = new FileInfo(_inputFile);
                // A .spx plays only if it exists and is under 100000 bytes.
                if (fileSize.Exists && fileSize.Length < 100000)
                {
                    play(_extension, _inputFile);
                }
                else
                {
                    Form frm = new Form();
                    frm.TopMost = true;
                    MessageBox.Show(frm, _resourceManager.GetString("AudioManager_FileTooLong"));
                }
            }
            PlayImport.Enabled = true;
            SaveImport.Enabled = true;
            Browse.Enabled = true;
        }

        private void SaveImport_Click(object sender, EventArgs e)
        {
            // Uses _file and _inputFile as Browse_Click left them.
            save();
        }

        private void tbSpeech_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key release counts as an edit, arrow keys included.
            _textEdited = true;
        }

        private void SaveTextMessages()
        {
            StreamWriter sw=null;
			try
			{
				string sectionStr;

				// Opened with false, so the installation's messages file is overwritten. A failure
				// partway leaves only the records written so far.
				sw = new StreamWriter(_saveDir + @"\Installations\" + _installationID.ToString() + @"\" + _fileInfo.Name,false);
				//write in convenient messages file
				foreach (KeyValuePair<string, string> entry in _messageCollection)
				{
					// Writes the same three-line record that loadMessageFiles reads:
					// "//<section>", the name, then the text.
					sectionStr = "//" + _messageCollectionCode[entry.Key];
					sw.WriteLine(sectionStr);
					sw.WriteLine(entry.Key);
					sw.WriteLine(entry.Value.ToString());
					
				}
				sw.Close();
			}
			catch (Exception exc)
			{
				try{sw.Close();}
				catch{}
				Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
					"AudioForm.SaveTextessages " + exc.Message.ToString());
			}
        }
        //This private method implements the thread needed for the speex saving. 
        private void ThreadSpeexSave()
        {
            try
            {
                // Runs on the thread started by directSS_TextDataDone. It points both paths at the
                // file DirectSS wrote, resamples it and hands it to save().
                _inputFile = _panelDir + _messageIndex + ".wav";
                _file = _panelDir + _messageIndex + ".wav";
                wavResampling(_messageIndex + ".wav");
                save();
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
                    "AudioForm.ThreadSpeexSave " + exc.Message.ToString());

            }
        }
        //This has been added for safe threading.
        delegate void SetDataCallback(bool enabled);

        /// <summary>
        /// Enables or disables the whole form from any thread. Off the UI thread it calls itself
        /// again through Invoke, so the property is set on the form's thread. Enabling also turns
        /// on SaveAuto and Speak, which SaveAuto_Click switches off.
        /// </summary>
        public void SafeAudioFormAccess(bool enabled)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    //It's on a different thread, so use Invoke.
                    SetDataCallback d = new SetDataCallback(SafeAudioFormAccess);
                    this.Invoke(d, new object[] { enabled });
                }
                else
                {

                    this.Enabled = enabled;

                    if (enabled)
                    {
                        SaveAuto.Enabled = true;
                        Speak.Enabled = true;
                    }
                }
            }
            catch (Exception exc)
            {
                Form frm = new Form();
                frm.TopMost = true;
                MessageBox.Show(frm, exc.Message + " " + exc.StackTrace);
            }
        }

        /// <summary>
        /// Focus leaves the box before a button's Click runs, so _editedText is current when save()
        /// reads it.
        /// </summary>
        private void tbSpeech_Leave(object sender, EventArgs e)
        {
            if (_textEdited)
            {
				_editedText = tbSpeech.Text;
            } 
        }

        /// <summary>
        /// Runs on testBackgroundWorker and plays the stored &lt;section&gt;.spx files in
        /// _messagesIdx order, starting at _messageNum. Pause and Stop take effect only between
        /// messages, because play() blocks until the current one ends.
        /// </summary>
        private void listenSpxStoredFiles()
        {
                while (_messageNum < _messageCollection.Count
                        && _testPause == 0                        
                        )
                {
                    string messPlayPath = _panelDir + _messagesIdx[_messageNum] + ".spx";
                    // Controls are changed on the form's thread only.
                    Invoke((MethodInvoker)delegate { btnPlayTest.Text = (_messageNum + 1) + " of " + _messageCollection.Count; });
                    // _messageNum advances after each message, so after a pause the next Play
                    // starts at the following message.
                    play(".spx", messPlayPath);
                    _messageNum++;
                }
        }
        private void btnPlayTest_Click(object sender, EventArgs e)
        {
            try
            {
                // IsBusy guards RunWorkerAsync, which throws if the worker is already running.
                if (!testBackgroundWorker.IsBusy)
                {
                    if (_testPause != 0)
                    {
                        _testPause = 0;
                    }
                    // _testPause is 0 at this point, so this disables the Play button while the
                    // replay runs.
                    btnPlayTest.Enabled = (_testPause != 0);

                    testBackgroundWorker.RunWorkerAsync();
                }
            }
            catch
            {
            }
        }

        private void testBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                listenSpxStoredFiles();
                // When every message has played, the state becomes 3 and the replay rewinds; the
                // button gets its caption back and is enabled.
                if (_messageNum == _messageCollection.Count)
                {
                    _testPause = 3;
                    _messageNum = 0;
                    // The button is changed on the form's thread, which owns it.
                    Invoke((MethodInvoker)delegate { btnPlayTest.Text = _resourceManager.GetString("AudioManager_btnPlayTest"); btnPlayTest.Enabled = (_testPause != 0); });
                }
                else
                    if (_testPause == 1) //Stop
                    {
                        // Stop rewinds to the first message.
                        _messageNum = 0;
                        Invoke((MethodInvoker)delegate { btnPlayTest.Text = _resourceManager.GetString("AudioManager_btnPlayTest"); btnPlayTest.Enabled = (_testPause != 0); });
                    }
                    else
                        if (_testPause == 2)//Pause
                        {
                            // Pause keeps _messageNum, so the next Play resumes from there.
                            Invoke((MethodInvoker)delegate { btnPlayTest.Enabled = (_testPause != 0); });
                        }
            }
            catch
            {
            }
        }

        private void btnPauseTest_Click(object sender, EventArgs e)
        {
                _testPause = 2; //Pause
                // If no replay is running, the Play button is enabled at once; otherwise the
                // worker enables it after the current message.
                if (!testBackgroundWorker.IsBusy)
                {
                    btnPlayTest.Enabled = (_testPause != 0);
                }
        }

        private void btnStopTest_Click(object sender, EventArgs e)
        {
                _testPause = 1; //Back to the begining and stop
                // An idle replay is rewound here; a running one is rewound by the worker when the
                // current message ends.
                if (!testBackgroundWorker.IsBusy)
                {
                    _messageNum = 0;
                    btnPlayTest.Text = _resourceManager.GetString("AudioManager_btnPlayTest");
                    btnPlayTest.Enabled = (_testPause != 0);
                }
        }

        private void btnPalyPrevTest_Click(object sender, EventArgs e)
        {
            // Steps back without going below 0. The caption is 1-based, e.g. _messageNum 0 reads
            // "1 of 5" with five messages.
            if (_messageNum > 0)
            {
                _messageNum--;
            }
            btnPlayTest.Text = (_messageNum + 1) + " of " + _messageCollection.Count;
        }

        private void btnPlayNextTest_Click(object sender, EventArgs e)
        {
            // Steps forward up to the last message: with 5 messages, _messageNum stops at 4, shown
            // as "5 of 5".
            if (_messageNum + 1 < _messageCollection.Count)
            {
                _messageNum++;
            }
            btnPlayTest.Text = (_messageNum + 1) + " of " + _messageCollection.Count;

        }

        /// <summary>
        /// Copies the top-level files of sourceDir into destinationDir, overwriting same-named
        /// files and creating the destination if needed. Returns false when the source is missing
        /// or any copy fails; files copied before a failure stay.
        /// </summary>
        private bool copyDirFiles(string sourceDir, string destinationDir)
        {
            try
            {
                if (!Directory.Exists(sourceDir))
                {
                    return false;
                }

                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                string[] sourceFiles = Directory.GetFiles(sourceDir);
                foreach (string fileName in sourceFiles)
                {
                    File.Copy(fileName, destinationDir + "\\" + Path.GetFileName(fileName), true);
                }
                return true;
            }
            catch (Exception exc)
            {
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1,
					"AudioForm.copyDirFile " + exc.Message.ToString());
                return false;
            }
        }

        private void btnExportProf_Click(object sender, EventArgs e)
        {
            try
            {
                // Export copies the installation folder into _saveDir\My Audio Profile.
                string saveExportTo = System.IO.Path.Combine(_saveDir, "My Audio Profile");
                string exportFrom = _panelDir;
                btnExportProf.Enabled = false;
                if (copyDirFiles(exportFrom, saveExportTo))
                {
                    MessageBox.Show(_resourceManager.GetString("AudioManager_MsgProfSaved") + saveExportTo, "Audio Manager");
                    // A list with one entry holds only the default source, so the new profile is
                    // added as a second choice.
                    if (cmbImportFrom.Items.Count == 1)
                    {
                        cmbImportFrom.Items.Add(_resourceManager.GetString("AudioManager_cmbImportFromMyProf"));
                    }
                }
                else
                {
                    MessageBox.Show(_resourceManager.GetString("AudioManager_MsgErrSaveProf"), "Audio Manager");
                }
                btnExportProf.Enabled = true;
            }
            catch
            {
                MessageBox.Show(_resourceManager.GetString("AudioManager_MsgErrSaveProf"), "Audio Manager");
                btnExportProf.Enabled = true;
            }
        }

        private void btnImportDef_Click(object sender, EventArgs e)
        {
            try
            {
                string takeImportFrom = _saveDir + @"\" + _language;
                // The selected item is compared with the localized My Audio Profile text; any
                // other choice copies from the language folder.
                if ((string)cmbImportFrom.SelectedItem == _resourceManager.GetString("AudioManager_cmbImportFromMyProf"))
                {
                    takeImportFrom = System.IO.Path.Combine(_saveDir, "My Audio Profile");
                }
                string importTo = _panelDir;
                btnImportDef.Enabled = false;
                // The copied files overwrite the installation's own, then the messages and combos
                // are reloaded from them.
                if (copyDirFiles(takeImportFrom, importTo))
                {
                    loadMessageFiles(_panelDir);
                    LoadMessageCombo();

                    MessageBox.Show(_resourceManager.GetString("AudioManager_MsgProfUpdate"), "Audio Manager");
                }
                else
                {
                    MessageBox.Show(_resourceManager.GetString("AudioManager_MsgErrSaveProf"), "Audio Manager");
                }
                btnImportDef.Enabled = true;
            }
            catch
            {
                MessageBox.Show(_resourceManager.GetString("AudioManager_MsgErrSaveProf"), "Audio Manager");
                btnImportDef.Enabled = true;
            }
        }

        private void tabImpoExpo_Enter(object sender, EventArgs e)
        {
            // The list is built once, on first entry: My Audio Profile first if its folder exists,
            // then the default.
            if (cmbImportFrom.Items.Count == 0)
            {
                btnImportDef.Enabled = false;
                if (Directory.Exists(System.IO.Path.Combine(_saveDir, "My Audio Profile")))
                {
                    cmbImportFrom.Items.Add(_resourceManager.GetString("AudioManager_cmbImportFromMyProf"));
                }
                cmbImportFrom.Items.Add(_resourceManager.GetString("AudioManager_cmbImportFromDefProf"));
            }
            // Selecting entry 0 raises SelectedIndexChanged when the index changes from -1, which
            // re-enables the import button disabled above.
            cmbImportFrom.SelectedIndex = 0;
        }

        private void cmbImportFrom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Import stays disabled until a source is chosen.
            btnImportDef.Enabled = true;
        }

        /// <summary>
        /// Builds the list of message section numbers, in file order, from the first messages_*.txt
        /// in pathTxt. pathTxt must end with a backslash, because the file name is appended to it
        /// directly. A line is used only when it starts with "//" and its third '/'-separated field
        /// is a number. For example, the lines "//3" and "//12" split to "", "", "3" and "", "",
        /// "12", giving {"3", "12"}. Returns null when there is no file or no section line.
        /// </summary>
        private string[] messagesTxtReader(string pathTxt)
        {
         StreamReader sr = null;
         DirectoryInfo dirInfo;
         FileInfo[] files = null;
         try
         {
             dirInfo = new DirectoryInfo(pathTxt);
             files = dirInfo.GetFiles("messages_*.txt");

             sr = new StreamReader( pathTxt + files[0].Name);
             string sections = "";
             while (!sr.EndOfStream)
			 {
                try
                {
                    //add the first section of each split - that is the "Section" number
                    // Only a "//<section>" line names one, not a text such as "0800/123/456".
                    string line = sr.ReadLine();
                    if (!line.StartsWith("//"))
                        continue;
                    // A bare "//" or a non-numeric third field throws here, and the inner catch
                    // skips only that line.
                    int section = Int32.Parse(line.Split('/')[2]);
                    // Repeats are filtered by searching the '|'-joined string built so far for the
                    // whole number, so 2 is not taken for part of 12.
                    if ((sections + "|").IndexOf("|" + section + "|") == -1)
                    {
                        sections = sections + "|" + section.ToString();

                    }
			    }
                catch{}
             }
             sr.Close();

             // sections starts with a separating '|', which Substring(1) drops. When it is empty it
             // throws here and ends in the null return below.
             return sections.Substring(1).Split('|');
         }
         catch
         {
             if (sr != null)
             {
                 sr.Close();
             }
             return null;
         }
		}

        private void TextToSpeechTab_Leave(object sender, EventArgs e)
        {
            // Leaving a tab clears its selections and disables its buttons, so a return starts
            // from a fresh message choice.
            cmbTTSMessages.SelectedIndex = -1;
            cmbVoices.SelectedIndex = -1; 
            tbSpeech.Text = "";
            tbSpeech.Enabled = false;
            Speak.Enabled = false;
            TTSPause.Enabled = false;
            SaveAuto.Enabled = false;
        }

        private void AudioImporttab_Leave(object sender, EventArgs e)
        {
            cmbImportMessages.SelectedIndex=-1;
            Browse.Enabled = false;
            PlayImport.Enabled = false;
            SaveImport.Enabled = false;
        }

        private void AudioMictab_Leave(object sender, EventArgs e)
        {
            // Clearing this combo runs cmbRecMessages_SelectedIndexChanged, whose reset() deletes
            // the current message's recorded .wav.
            cmbRecMessages.SelectedIndex=-1;
            btnRecord.Enabled = false;
            btnPlay.Enabled = false;
            btnSave.Enabled = false;
            btnCancel.Enabled = false;
        }

        /// <summary>
        /// Reads the duration in milliseconds from a PCM .wav header. Returns -1 when the format is
        /// not PCM or no data tag is found in the scanned bytes, and 0 when reading fails.
        /// </summary>
        private long GetWavFileDuration(String filename)
        {
            BinaryReader r = null;
            int sampleRate = 0;
            short blockAlign = 0;
            int subChunk2 = 0;
            long duration = 0;
            int subChunk1Size = 0;

            try
            {
                // FileShare.ReadWrite lets the header be read while another handle has the file
                // open for writing.
                r = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

                int byteIndex;
                // Skips the 16 bytes before the fmt chunk size: the "RIFF" tag, the RIFF size,
                // "WAVE" and "fmt ".
                for (byteIndex = 0; byteIndex < 16; byteIndex++)
                {
                    r.ReadByte();
                }

                subChunk1Size = r.ReadInt32(); //SubChunk1Size

                if (r.ReadInt16() != 1) //AudioFormat        - should be PC=1
                {
                    r.Close();
                    return -1;
                }

                r.ReadInt16(); //NumChannels      - doesn't matter

                sampleRate = r.ReadInt32();   // SampleRate
                r.ReadInt32(); // ByteRate        - doesn't matter

                blockAlign = r.ReadInt16();   //BlockAlign

                // Reading has reached byte 34, so the 100-byte window covers offsets 34 to 133; a
                // data chunk further in gives -1.
                byte[] headerBuffer = r.ReadBytes(100);	// We do not know the size of the LIST INFO block
                bool subChunk2Found = false;
                // In a plain 44-byte header the tag is at offset 36, i.e. headerBuffer[2], and its
                // size is read from headerBuffer[6] to [9]. A later match overwrites an earlier
                // one.
                for (int i = 0; i < (headerBuffer.Length - 2); i++)
                {
                    //         d         a         t         a        magic number reads 'data'
                    if ((headerBuffer[i] == 0x64) && (headerBuffer[i + 1] == 0x61) && (headerBuffer[i + 2] == 0x74) && (headerBuffer[i + 3] == 0x61))
                    {
                        subChunk2 = BitConverter.ToInt32(headerBuffer, i + 4);
                        subChunk2Found = true;
                    }
                }

                if (!subChunk2Found)
                {
                    r.Close();
                    return -1;
                }

                r.Close();

                // Computes bytes × 1000 / (bytes per frame × frames per second): 96000 data bytes
                // at 8000 Hz with blockAlign 2 give 96000000 / 16000 = 6000 ms. A zero divisor
                // throws and ends in the 0 return.
                duration = 1000L * (uint)subChunk2 / (uint)(blockAlign * sampleRate);
                return duration;
            }
            catch (Exception exc)
            {
                if (r != null)
                    r.Close();
                _lm.log(abLogger.typeLog.Usage, 5,
                    "AudioManager.AudioForm.GetWavFileDuration exc exception: " + exc.ToString());
                // A read failure is logged as usage, not as an error, and reported as 0.
                return 0;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and attaches the click, selection, tab Enter/Leave and
        /// worker handlers. backgroundWorker1 is set to report progress, which ReportProgress in
        /// backgroundWorker_DoWork requires; testBackgroundWorker has DoWork only. The form is
        /// TopMost.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioForm));
            this.cmbRecMessages = new System.Windows.Forms.ComboBox();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblFileName = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.lblMaxBar = new System.Windows.Forms.Label();
            this.lblMidBar = new System.Windows.Forms.Label();
            this.lblInitBar = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.lblSubHeader = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabImpoExpo = new System.Windows.Forms.TabPage();
            this.importExportGroup = new System.Windows.Forms.GroupBox();
            this.AudioExportgroupBox = new System.Windows.Forms.GroupBox();
            this.btnExportProf = new System.Windows.Forms.Button();
            this.AudioImportgroupBox = new System.Windows.Forms.GroupBox();
            this.btnImportDef = new System.Windows.Forms.Button();
            this.cmbImportFrom = new System.Windows.Forms.ComboBox();
            this.lblImportFrom = new System.Windows.Forms.Label();
            this.TextToSpeechTab = new System.Windows.Forms.TabPage();
            this.TTSgroup = new System.Windows.Forms.GroupBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.TTSClose = new System.Windows.Forms.Button();
            this.cmbVoices = new System.Windows.Forms.ComboBox();
            this.cmbTTSMessages = new System.Windows.Forms.ComboBox();
            this.lblTTSName = new System.Windows.Forms.Label();
            this.SaveAuto = new System.Windows.Forms.Button();
            this.PitchMin = new System.Windows.Forms.Label();
            this.PitchMax = new System.Windows.Forms.Label();
            this.RateMin = new System.Windows.Forms.Label();
            this.RateMax = new System.Windows.Forms.Label();
            this.VolumeMax = new System.Windows.Forms.Label();
            this.VolumeMin = new System.Windows.Forms.Label();
            this.lblVolume = new System.Windows.Forms.Label();
            this.lblRate = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.Volume = new System.Windows.Forms.TrackBar();
            this.Pitch = new System.Windows.Forms.TrackBar();
            this.Rate = new System.Windows.Forms.TrackBar();
            this.TTSPause = new System.Windows.Forms.Button();
            this.Speak = new System.Windows.Forms.Button();
            this.lblSpeech = new System.Windows.Forms.Label();
            this.tbSpeech = new System.Windows.Forms.TextBox();
            this.AudioImporttab = new System.Windows.Forms.TabPage();
            this.AudioImportgroup = new System.Windows.Forms.GroupBox();
            this.ImportClose = new System.Windows.Forms.Button();
            this.PlayImport = new System.Windows.Forms.Button();
            this.SaveImport = new System.Windows.Forms.Button();
            this.cmbImportMessages = new System.Windows.Forms.ComboBox();
            this.Browse = new System.Windows.Forms.Button();
            this.lblImportNameTitle = new System.Windows.Forms.Label();
            this.AudioMictab = new System.Windows.Forms.TabPage();
            this.Manualgroup = new System.Windows.Forms.GroupBox();
            this.MicClose = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnRecord = new System.Windows.Forms.Button();
            this.btnPlay = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxTest = new System.Windows.Forms.GroupBox();
            this.btnPlayNextTest = new System.Windows.Forms.Button();
            this.btnPauseTest = new System.Windows.Forms.Button();
            this.btnPalyPrevTest = new System.Windows.Forms.Button();
            this.btnPlayTest = new System.Windows.Forms.Button();
            this.btnStopTest = new System.Windows.Forms.Button();
            this.testBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panel1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabImpoExpo.SuspendLayout();
            this.importExportGroup.SuspendLayout();
            this.AudioExportgroupBox.SuspendLayout();
            this.AudioImportgroupBox.SuspendLayout();
            this.TextToSpeechTab.SuspendLayout();
            this.TTSgroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Volume)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pitch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Rate)).BeginInit();
            this.AudioImporttab.SuspendLayout();
            this.AudioImportgroup.SuspendLayout();
            this.AudioMictab.SuspendLayout();
            this.Manualgroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.groupBoxTest.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbRecMessages
            // 
            this.cmbRecMessages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRecMessages.FormattingEnabled = true;
            this.cmbRecMessages.Location = new System.Drawing.Point(121, 30);
            this.cmbRecMessages.Margin = new System.Windows.Forms.Padding(2);
            this.cmbRecMessages.Name = "cmbRecMessages";
            this.cmbRecMessages.Size = new System.Drawing.Size(189, 21);
            this.cmbRecMessages.TabIndex = 11;
            this.cmbRecMessages.SelectedIndexChanged += new System.EventHandler(this.cmbRecMessages_SelectedIndexChanged);
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ProgressBar1.ForeColor = System.Drawing.Color.FromArgb(255, 255, 128);
            this.ProgressBar1.Location = new System.Drawing.Point(16, 101);
            this.ProgressBar1.Margin = new System.Windows.Forms.Padding(5);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(412, 13);
            this.ProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressBar1.TabIndex = 7;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(16, 30);
            this.lblFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(87, 13);
            this.lblFileName.TabIndex = 15;
            this.lblFileName.Text = "Message Name :";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            // 
            // lblMaxBar
            // 
            this.lblMaxBar.AutoSize = true;
            this.lblMaxBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblMaxBar.Location = new System.Drawing.Point(408, 84);
            this.lblMaxBar.Name = "lblMaxBar";
            this.lblMaxBar.Size = new System.Drawing.Size(20, 12);
            this.lblMaxBar.TabIndex = 16;
            this.lblMaxBar.Text = "10s";
            // 
            // lblMidBar
            // 
            this.lblMidBar.AutoSize = true;
            this.lblMidBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblMidBar.Location = new System.Drawing.Point(215, 84);
            this.lblMidBar.Name = "lblMidBar";
            this.lblMidBar.Size = new System.Drawing.Size(15, 12);
            this.lblMidBar.TabIndex = 17;
            this.lblMidBar.Text = "5s";
            // 
            // lblInitBar
            // 
            this.lblInitBar.AutoSize = true;
            this.lblInitBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblInitBar.Location = new System.Drawing.Point(16, 84);
            this.lblInitBar.Name = "lblInitBar";
            this.lblInitBar.Size = new System.Drawing.Size(15, 12);
            this.lblInitBar.TabIndex = 18;
            this.lblInitBar.Text = "0s";
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.Transparent;
            this.btnSave.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(329, 120);
            this.btnSave.Margin = new System.Windows.Forms.Padding(2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(99, 23);
            this.btnSave.TabIndex = 10;
            this.btnSave.Text = "Save Message";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // lblSubHeader
            // 
            this.lblSubHeader.AutoSize = true;
            this.lblSubHeader.BackColor = System.Drawing.Color.Navy;
            this.lblSubHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblSubHeader.ForeColor = System.Drawing.Color.White;
            this.lblSubHeader.Location = new System.Drawing.Point(19, 32);
            this.lblSubHeader.Name = "lblSubHeader";
            this.lblSubHeader.Size = new System.Drawing.Size(403, 15);
            this.lblSubHeader.TabIndex = 21;
            this.lblSubHeader.Text = "This audio control permit to record and play  sounds for the Alarm System";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Navy;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.lblHeader);
            this.panel1.Controls.Add(this.lblSubHeader);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(559, 54);
            this.panel1.TabIndex = 22;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblHeader.ForeColor = System.Drawing.Color.White;
            this.lblHeader.Location = new System.Drawing.Point(11, 4);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(130, 20);
            this.lblHeader.TabIndex = 22;
            this.lblHeader.Text = "Audio Manager";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabImpoExpo);
            this.tabControl1.Controls.Add(this.TextToSpeechTab);
            this.tabControl1.Controls.Add(this.AudioImporttab);
            this.tabControl1.Controls.Add(this.AudioMictab);
            this.tabControl1.Location = new System.Drawing.Point(10, 107);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(544, 360);
            this.tabControl1.TabIndex = 23;
            // 
            // tabImpoExpo
            // 
            this.tabImpoExpo.Controls.Add(this.importExportGroup);
            this.tabImpoExpo.Location = new System.Drawing.Point(4, 22);
            this.tabImpoExpo.Name = "tabImpoExpo";
            this.tabImpoExpo.Padding = new System.Windows.Forms.Padding(3);
            this.tabImpoExpo.Size = new System.Drawing.Size(536, 334);
            this.tabImpoExpo.TabIndex = 3;
            this.tabImpoExpo.Text = "Import/Export";
            this.tabImpoExpo.UseVisualStyleBackColor = true;
            this.tabImpoExpo.Enter += new System.EventHandler(this.tabImpoExpo_Enter);
            // 
            // importExportGroup
            // 
            this.importExportGroup.Controls.Add(this.AudioExportgroupBox);
            this.importExportGroup.Controls.Add(this.AudioImportgroupBox);
            this.importExportGroup.Location = new System.Drawing.Point(9, 17);
            this.importExportGroup.Name = "importExportGroup";
            this.importExportGroup.Size = new System.Drawing.Size(514, 302);
            this.importExportGroup.TabIndex = 4;
            this.importExportGroup.TabStop = false;
            this.importExportGroup.Text = "Import/Export";
            // 
            // AudioExportgroupBox
            // 
            this.AudioExportgroupBox.Controls.Add(this.btnExportProf);
            this.AudioExportgroupBox.Location = new System.Drawing.Point(15, 29);
            this.AudioExportgroupBox.Name = "AudioExportgroupBox";
            this.AudioExportgroupBox.Size = new System.Drawing.Size(485, 63);
            this.AudioExportgroupBox.TabIndex = 5;
            this.AudioExportgroupBox.TabStop = false;
            this.AudioExportgroupBox.Text = "Export";
            // 
            // btnExportProf
            // 
            this.btnExportProf.Location = new System.Drawing.Point(11, 18);
            this.btnExportProf.Name = "btnExportProf";
            this.btnExportProf.Size = new System.Drawing.Size(160, 37);
            this.btnExportProf.TabIndex = 0;
            this.btnExportProf.Text = "Save Custom Audio Profile";
            this.btnExportProf.UseVisualStyleBackColor = true;
            this.btnExportProf.Click += new System.EventHandler(this.btnExportProf_Click);
            // 
            // AudioImportgroupBox
            // 
            this.AudioImportgroupBox.Controls.Add(this.btnImportDef);
            this.AudioImportgroupBox.Controls.Add(this.cmbImportFrom);
            this.AudioImportgroupBox.Controls.Add(this.lblImportFrom);
            this.AudioImportgroupBox.Location = new System.Drawing.Point(14, 107);
            this.AudioImportgroupBox.Name = "AudioImportgroupBox";
            this.AudioImportgroupBox.Size = new System.Drawing.Size(485, 100);
            this.AudioImportgroupBox.TabIndex = 4;
            this.AudioImportgroupBox.TabStop = false;
            this.AudioImportgroupBox.Text = "Import";
            // 
            // btnImportDef
            // 
            this.btnImportDef.Location = new System.Drawing.Point(14, 30);
            this.btnImportDef.Name = "btnImportDef";
            this.btnImportDef.Size = new System.Drawing.Size(160, 37);
            this.btnImportDef.TabIndex = 1;
            this.btnImportDef.Text = "Import Audio Default";
            this.btnImportDef.UseVisualStyleBackColor = true;
            this.btnImportDef.Click += new System.EventHandler(this.btnImportDef_Click);
            // 
            // cmbImportFrom
            // 
            this.cmbImportFrom.FormattingEnabled = true;
            this.cmbImportFrom.Location = new System.Drawing.Point(200, 46);
            this.cmbImportFrom.Name = "cmbImportFrom";
            this.cmbImportFrom.Size = new System.Drawing.Size(216, 21);
            this.cmbImportFrom.TabIndex = 2;
            this.cmbImportFrom.SelectedIndexChanged += new System.EventHandler(this.cmbImportFrom_SelectedIndexChanged);
            // 
            // lblImportFrom
            // 
            this.lblImportFrom.AutoSize = true;
            this.lblImportFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblImportFrom.Location = new System.Drawing.Point(198, 23);
            this.lblImportFrom.Name = "lblImportFrom";
            this.lblImportFrom.Size = new System.Drawing.Size(77, 13);
            this.lblImportFrom.TabIndex = 3;
            this.lblImportFrom.Text = "Import From:";
            // 
            // TextToSpeechTab
            // 
            this.TextToSpeechTab.Controls.Add(this.TTSgroup);
            this.TextToSpeechTab.Location = new System.Drawing.Point(4, 22);
            this.TextToSpeechTab.Name = "TextToSpeechTab";
            this.TextToSpeechTab.Padding = new System.Windows.Forms.Padding(3);
            this.TextToSpeechTab.Size = new System.Drawing.Size(536, 334);
            this.TextToSpeechTab.TabIndex = 0;
            this.TextToSpeechTab.Text = "Text-To-Speech";
            this.TextToSpeechTab.UseVisualStyleBackColor = true;
            this.TextToSpeechTab.Leave += new System.EventHandler(this.TextToSpeechTab_Leave);
            // 
            // TTSgroup
            // 
            this.TTSgroup.Controls.Add(this.lblLanguage);
            this.TTSgroup.Controls.Add(this.TTSClose);
            this.TTSgroup.Controls.Add(this.cmbVoices);
            this.TTSgroup.Controls.Add(this.cmbTTSMessages);
            this.TTSgroup.Controls.Add(this.lblTTSName);
            this.TTSgroup.Controls.Add(this.SaveAuto);
            this.TTSgroup.Controls.Add(this.PitchMin);
            this.TTSgroup.Controls.Add(this.PitchMax);
            this.TTSgroup.Controls.Add(this.RateMin);
            this.TTSgroup.Controls.Add(this.RateMax);
            this.TTSgroup.Controls.Add(this.VolumeMax);
            this.TTSgroup.Controls.Add(this.VolumeMin);
            this.TTSgroup.Controls.Add(this.lblVolume);
            this.TTSgroup.Controls.Add(this.lblRate);
            this.TTSgroup.Controls.Add(this.label4);
            this.TTSgroup.Controls.Add(this.Volume);
            this.TTSgroup.Controls.Add(this.Pitch);
            this.TTSgroup.Controls.Add(this.Rate);
            this.TTSgroup.Controls.Add(this.TTSPause);
            this.TTSgroup.Controls.Add(this.Speak);
            this.TTSgroup.Controls.Add(this.lblSpeech);
            this.TTSgroup.Controls.Add(this.tbSpeech);
            this.TTSgroup.Location = new System.Drawing.Point(9, 17);
            this.TTSgroup.Name = "TTSgroup";
            this.TTSgroup.Size = new System.Drawing.Size(514, 302);
            this.TTSgroup.TabIndex = 0;
            this.TTSgroup.TabStop = false;
            this.TTSgroup.Text = "Convert Text To Speech";
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(16, 72);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(58, 13);
            this.lblLanguage.TabIndex = 25;
            this.lblLanguage.Text = "Language:";
            // 
            // TTSClose
            // 
            this.TTSClose.Location = new System.Drawing.Point(342, 266);
            this.TTSClose.Name = "TTSClose";
            this.TTSClose.Size = new System.Drawing.Size(135, 23);
            this.TTSClose.TabIndex = 20;
            this.TTSClose.Text = "Generate Audio Bundle";
            this.TTSClose.UseVisualStyleBackColor = true;
            this.TTSClose.Click += new System.EventHandler(this.TTSClose_Click);
            // 
            // cmbVoices
            // 
            this.cmbVoices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVoices.FormattingEnabled = true;
            this.cmbVoices.Location = new System.Drawing.Point(121, 69);
            this.cmbVoices.Name = "cmbVoices";
            this.cmbVoices.Size = new System.Drawing.Size(214, 21);
            this.cmbVoices.TabIndex = 24;
            this.cmbVoices.SelectedIndexChanged += new System.EventHandler(this.cmbVoices_SelectedIndexChanged);
            // 
            // cmbTTSMessages
            // 
            this.cmbTTSMessages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTTSMessages.FormattingEnabled = true;
            this.cmbTTSMessages.Location = new System.Drawing.Point(121, 30);
            this.cmbTTSMessages.Margin = new System.Windows.Forms.Padding(2);
            this.cmbTTSMessages.Name = "cmbTTSMessages";
            this.cmbTTSMessages.Size = new System.Drawing.Size(214, 21);
            this.cmbTTSMessages.TabIndex = 18;
            this.cmbTTSMessages.SelectedIndexChanged += new System.EventHandler(this.cmbTTSMessages_SelectedIndexChanged);
            // 
            // lblTTSName
            // 
            this.lblTTSName.AutoSize = true;
            this.lblTTSName.Location = new System.Drawing.Point(16, 30);
            this.lblTTSName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTTSName.Name = "lblTTSName";
            this.lblTTSName.Size = new System.Drawing.Size(87, 13);
            this.lblTTSName.TabIndex = 19;
            this.lblTTSName.Text = "Message Name :";
            // 
            // SaveAuto
            // 
            this.SaveAuto.Enabled = false;
            this.SaveAuto.Location = new System.Drawing.Point(184, 266);
            this.SaveAuto.Name = "SaveAuto";
            this.SaveAuto.Size = new System.Drawing.Size(100, 23);
            this.SaveAuto.TabIndex = 16;
            this.SaveAuto.Text = "Save Message";
            this.SaveAuto.UseVisualStyleBackColor = true;
            this.SaveAuto.Click += new System.EventHandler(this.SaveAuto_Click);
            // 
            // PitchMin
            // 
            this.PitchMin.AutoSize = true;
            this.PitchMin.Location = new System.Drawing.Point(338, 238);
            this.PitchMin.Name = "PitchMin";
            this.PitchMin.Size = new System.Drawing.Size(22, 13);
            this.PitchMin.TabIndex = 15;
            this.PitchMin.Text = "-10";
            this.PitchMin.Visible = false;
            // 
            // PitchMax
            // 
            this.PitchMax.AutoSize = true;
            this.PitchMax.Location = new System.Drawing.Point(339, 131);
            this.PitchMax.Name = "PitchMax";
            this.PitchMax.Size = new System.Drawing.Size(19, 13);
            this.PitchMax.TabIndex = 14;
            this.PitchMax.Text = "10";
            this.PitchMax.Visible = false;
            // 
            // RateMin
            // 
            this.RateMin.AutoSize = true;
            this.RateMin.Location = new System.Drawing.Point(402, 235);
            this.RateMin.Name = "RateMin";
            this.RateMin.Size = new System.Drawing.Size(22, 13);
            this.RateMin.TabIndex = 13;
            this.RateMin.Text = "-10";
            // 
            // RateMax
            // 
            this.RateMax.AutoSize = true;
            this.RateMax.Location = new System.Drawing.Point(402, 131);
            this.RateMax.Name = "RateMax";
            this.RateMax.Size = new System.Drawing.Size(19, 13);
            this.RateMax.TabIndex = 12;
            this.RateMax.Text = "10";
            // 
            // VolumeMax
            // 
            this.VolumeMax.AutoSize = true;
            this.VolumeMax.Location = new System.Drawing.Point(473, 131);
            this.VolumeMax.Name = "VolumeMax";
            this.VolumeMax.Size = new System.Drawing.Size(25, 13);
            this.VolumeMax.TabIndex = 11;
            this.VolumeMax.Text = "100";
            // 
            // VolumeMin
            // 
            this.VolumeMin.AutoSize = true;
            this.VolumeMin.Location = new System.Drawing.Point(473, 235);
            this.VolumeMin.Name = "VolumeMin";
            this.VolumeMin.Size = new System.Drawing.Size(13, 13);
            this.VolumeMin.TabIndex = 10;
            this.VolumeMin.Text = "0";
            // 
            // lblVolume
            // 
            this.lblVolume.AutoSize = true;
            this.lblVolume.Location = new System.Drawing.Point(426, 121);
            this.lblVolume.Name = "lblVolume";
            this.lblVolume.Size = new System.Drawing.Size(45, 13);
            this.lblVolume.TabIndex = 9;
            this.lblVolume.Text = "Volume:";
            // 
            // lblRate
            // 
            this.lblRate.AutoSize = true;
            this.lblRate.Location = new System.Drawing.Point(357, 121);
            this.lblRate.Name = "lblRate";
            this.lblRate.Size = new System.Drawing.Size(33, 13);
            this.lblRate.TabIndex = 8;
            this.lblRate.Text = "Rate:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(293, 121);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(34, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Pitch:";
            this.label4.Visible = false;
            // 
            // Volume
            // 
            this.Volume.Location = new System.Drawing.Point(426, 137);
            this.Volume.Maximum = 100;
            this.Volume.Name = "Volume";
            this.Volume.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.Volume.Size = new System.Drawing.Size(45, 104);
            this.Volume.TabIndex = 6;
            this.Volume.TickFrequency = 10;
            this.Volume.Value = 50;
            // 
            // Pitch
            // 
            this.Pitch.BackColor = System.Drawing.SystemColors.Control;
            this.Pitch.Enabled = false;
            this.Pitch.Location = new System.Drawing.Point(293, 137);
            this.Pitch.Minimum = -10;
            this.Pitch.Name = "Pitch";
            this.Pitch.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.Pitch.Size = new System.Drawing.Size(45, 104);
            this.Pitch.TabIndex = 5;
            this.Pitch.TickFrequency = 2;
            this.Pitch.Visible = false;
            // 
            // Rate
            // 
            this.Rate.Location = new System.Drawing.Point(356, 137);
            this.Rate.Minimum = -10;
            this.Rate.Name = "Rate";
            this.Rate.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.Rate.Size = new System.Drawing.Size(45, 104);
            this.Rate.TabIndex = 4;
            this.Rate.TickFrequency = 2;
            // 
            // TTSPause
            // 
            this.TTSPause.Enabled = false;
            this.TTSPause.Location = new System.Drawing.Point(97, 266);
            this.TTSPause.Name = "TTSPause";
            this.TTSPause.Size = new System.Drawing.Size(75, 23);
            this.TTSPause.TabIndex = 3;
            this.TTSPause.Text = "Pause";
            this.TTSPause.UseVisualStyleBackColor = true;
            this.TTSPause.Click += new System.EventHandler(this.Pause_Click);
            // 
            // Speak
            // 
            this.Speak.Enabled = false;
            this.Speak.Location = new System.Drawing.Point(12, 266);
            this.Speak.Name = "Speak";
            this.Speak.Size = new System.Drawing.Size(75, 23);
            this.Speak.TabIndex = 2;
            this.Speak.Text = "Speak";
            this.Speak.UseVisualStyleBackColor = true;
            this.Speak.Click += new System.EventHandler(this.Speak_Click);
            // 
            // lblSpeech
            // 
            this.lblSpeech.AutoSize = true;
            this.lblSpeech.Location = new System.Drawing.Point(17, 121);
            this.lblSpeech.Name = "lblSpeech";
            this.lblSpeech.Size = new System.Drawing.Size(171, 13);
            this.lblSpeech.TabIndex = 1;
            this.lblSpeech.Text = "Please Enter Text below to Speak:";
            // 
            // tbSpeech
            // 
            this.tbSpeech.Enabled = false;
            this.tbSpeech.Location = new System.Drawing.Point(17, 137);
            this.tbSpeech.MaxLength = 180;
            this.tbSpeech.Multiline = true;
            this.tbSpeech.Name = "tbSpeech";
            this.tbSpeech.Size = new System.Drawing.Size(260, 108);
            this.tbSpeech.TabIndex = 0;
            this.tbSpeech.Leave += new System.EventHandler(this.tbSpeech_Leave);
            this.tbSpeech.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbSpeech_KeyUp);
            // 
            // AudioImporttab
            // 
            this.AudioImporttab.Controls.Add(this.AudioImportgroup);
            this.AudioImporttab.Location = new System.Drawing.Point(4, 22);
            this.AudioImporttab.Name = "AudioImporttab";
            this.AudioImporttab.Padding = new System.Windows.Forms.Padding(3);
            this.AudioImporttab.Size = new System.Drawing.Size(536, 334);
            this.AudioImporttab.TabIndex = 1;
            this.AudioImporttab.Text = "Audio Import";
            this.AudioImporttab.UseVisualStyleBackColor = true;
            this.AudioImporttab.Leave += new System.EventHandler(this.AudioImporttab_Leave);
            // 
            // AudioImportgroup
            // 
            this.AudioImportgroup.Controls.Add(this.ImportClose);
            this.AudioImportgroup.Controls.Add(this.PlayImport);
            this.AudioImportgroup.Controls.Add(this.SaveImport);
            this.AudioImportgroup.Controls.Add(this.cmbImportMessages);
            this.AudioImportgroup.Controls.Add(this.Browse);
            this.AudioImportgroup.Controls.Add(this.lblImportNameTitle);
            this.AudioImportgroup.Location = new System.Drawing.Point(9, 17);
            this.AudioImportgroup.Name = "AudioImportgroup";
            this.AudioImportgroup.Size = new System.Drawing.Size(514, 302);
            this.AudioImportgroup.TabIndex = 19;
            this.AudioImportgroup.TabStop = false;
            this.AudioImportgroup.Text = "Audio Import";
            // 
            // ImportClose
            // 
            this.ImportClose.Location = new System.Drawing.Point(342, 266);
            this.ImportClose.Name = "ImportClose";
            this.ImportClose.Size = new System.Drawing.Size(135, 23);
            this.ImportClose.TabIndex = 21;
            this.ImportClose.Text = "Generate Audio Bundle";
            this.ImportClose.UseVisualStyleBackColor = true;
            this.ImportClose.Click += new System.EventHandler(this.ImportClose_Click);
            // 
            // PlayImport
            // 
            this.PlayImport.Location = new System.Drawing.Point(118, 70);
            this.PlayImport.Name = "PlayImport";
            this.PlayImport.Size = new System.Drawing.Size(75, 23);
            this.PlayImport.TabIndex = 20;
            this.PlayImport.Text = "Play";
            this.PlayImport.UseVisualStyleBackColor = true;
            this.PlayImport.Click += new System.EventHandler(this.PlayImport_Click);
            // 
            // SaveImport
            // 
            this.SaveImport.Location = new System.Drawing.Point(220, 70);
            this.SaveImport.Name = "SaveImport";
            this.SaveImport.Size = new System.Drawing.Size(96, 23);
            this.SaveImport.TabIndex = 19;
            this.SaveImport.Text = "Save Message";
            this.SaveImport.UseVisualStyleBackColor = true;
            this.SaveImport.Click += new System.EventHandler(this.SaveImport_Click);
            // 
            // cmbImportMessages
            // 
            this.cmbImportMessages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbImportMessages.FormattingEnabled = true;
            this.cmbImportMessages.Location = new System.Drawing.Point(121, 30);
            this.cmbImportMessages.Margin = new System.Windows.Forms.Padding(2);
            this.cmbImportMessages.Name = "cmbImportMessages";
            this.cmbImportMessages.Size = new System.Drawing.Size(189, 21);
            this.cmbImportMessages.TabIndex = 16;
            this.cmbImportMessages.SelectedIndexChanged += new System.EventHandler(this.cmbImportMessages_SelectedIndexChanged);
            // 
            // Browse
            // 
            this.Browse.Location = new System.Drawing.Point(16, 70);
            this.Browse.Name = "Browse";
            this.Browse.Size = new System.Drawing.Size(75, 23);
            this.Browse.TabIndex = 18;
            this.Browse.Text = "Browse";
            this.Browse.UseVisualStyleBackColor = true;
            this.Browse.Click += new System.EventHandler(this.Browse_Click);
            // 
            // lblImportNameTitle
            // 
            this.lblImportNameTitle.AutoSize = true;
            this.lblImportNameTitle.Location = new System.Drawing.Point(16, 30);
            this.lblImportNameTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblImportNameTitle.Name = "lblImportNameTitle";
            this.lblImportNameTitle.Size = new System.Drawing.Size(87, 13);
            this.lblImportNameTitle.TabIndex = 17;
            this.lblImportNameTitle.Text = "Message Name :";
            // 
            // AudioMictab
            // 
            this.AudioMictab.Controls.Add(this.Manualgroup);
            this.AudioMictab.Location = new System.Drawing.Point(4, 22);
            this.AudioMictab.Name = "AudioMictab";
            this.AudioMictab.Padding = new System.Windows.Forms.Padding(3);
            this.AudioMictab.Size = new System.Drawing.Size(536, 334);
            this.AudioMictab.TabIndex = 2;
            this.AudioMictab.Text = "Mic Record";
            this.AudioMictab.UseVisualStyleBackColor = true;
            this.AudioMictab.Leave += new System.EventHandler(this.AudioMictab_Leave);
            // 
            // Manualgroup
            // 
            this.Manualgroup.Controls.Add(this.MicClose);
            this.Manualgroup.Controls.Add(this.btnCancel);
            this.Manualgroup.Controls.Add(this.ProgressBar1);
            this.Manualgroup.Controls.Add(this.lblInitBar);
            this.Manualgroup.Controls.Add(this.btnRecord);
            this.Manualgroup.Controls.Add(this.lblMidBar);
            this.Manualgroup.Controls.Add(this.lblMaxBar);
            this.Manualgroup.Controls.Add(this.btnSave);
            this.Manualgroup.Controls.Add(this.cmbRecMessages);
            this.Manualgroup.Controls.Add(this.lblFileName);
            this.Manualgroup.Controls.Add(this.btnPlay);
            this.Manualgroup.Location = new System.Drawing.Point(9, 17);
            this.Manualgroup.Name = "Manualgroup";
            this.Manualgroup.Size = new System.Drawing.Size(514, 302);
            this.Manualgroup.TabIndex = 0;
            this.Manualgroup.TabStop = false;
            this.Manualgroup.Text = "Manual Message Record";
            // 
            // MicClose
            // 
            this.MicClose.Location = new System.Drawing.Point(342, 266);
            this.MicClose.Name = "MicClose";
            this.MicClose.Size = new System.Drawing.Size(135, 23);
            this.MicClose.TabIndex = 19;
            this.MicClose.Text = "Generate Audio Bundle";
            this.MicClose.UseVisualStyleBackColor = true;
            this.MicClose.Click += new System.EventHandler(this.MicClose_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(186, 120);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(78, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnRecord
            // 
            this.btnRecord.BackColor = System.Drawing.Color.Transparent;
            this.btnRecord.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRecord.Location = new System.Drawing.Point(16, 120);
            this.btnRecord.Margin = new System.Windows.Forms.Padding(2);
            this.btnRecord.Name = "btnRecord";
            this.btnRecord.Size = new System.Drawing.Size(75, 23);
            this.btnRecord.TabIndex = 8;
            this.btnRecord.Text = "Record";
            this.btnRecord.UseVisualStyleBackColor = true;
            this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.BackColor = System.Drawing.Color.Transparent;
            this.btnPlay.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPlay.Location = new System.Drawing.Point(101, 120);
            this.btnPlay.Margin = new System.Windows.Forms.Padding(2);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(75, 23);
            this.btnPlay.TabIndex = 14;
            this.btnPlay.Text = "Play";
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // groupBoxTest
            // 
            this.groupBoxTest.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxTest.Controls.Add(this.btnPlayNextTest);
            this.groupBoxTest.Controls.Add(this.btnPauseTest);
            this.groupBoxTest.Controls.Add(this.btnPalyPrevTest);
            this.groupBoxTest.Controls.Add(this.btnPlayTest);
            this.groupBoxTest.Controls.Add(this.btnStopTest);
            this.groupBoxTest.Location = new System.Drawing.Point(10, 473);
            this.groupBoxTest.Name = "groupBoxTest";
            this.groupBoxTest.Size = new System.Drawing.Size(540, 53);
            this.groupBoxTest.TabIndex = 24;
            this.groupBoxTest.TabStop = false;
            this.groupBoxTest.Text = "Stored Message Replay";
            // 
            // btnPlayNextTest
            // 
            this.btnPlayNextTest.Location = new System.Drawing.Point(404, 19);
            this.btnPlayNextTest.Name = "btnPlayNextTest";
            this.btnPlayNextTest.Size = new System.Drawing.Size(75, 23);
            this.btnPlayNextTest.TabIndex = 4;
            this.btnPlayNextTest.Text = ">>";
            this.btnPlayNextTest.UseVisualStyleBackColor = true;
            this.btnPlayNextTest.Click += new System.EventHandler(this.btnPlayNextTest_Click);
            // 
            // btnPauseTest
            // 
            this.btnPauseTest.Location = new System.Drawing.Point(323, 19);
            this.btnPauseTest.Name = "btnPauseTest";
            this.btnPauseTest.Size = new System.Drawing.Size(75, 23);
            this.btnPauseTest.TabIndex = 3;
            this.btnPauseTest.Text = "Pause";
            this.btnPauseTest.UseVisualStyleBackColor = true;
            this.btnPauseTest.Click += new System.EventHandler(this.btnPauseTest_Click);
            // 
            // btnPalyPrevTest
            // 
            this.btnPalyPrevTest.Location = new System.Drawing.Point(151, 19);
            this.btnPalyPrevTest.Name = "btnPalyPrevTest";
            this.btnPalyPrevTest.Size = new System.Drawing.Size(75, 23);
            this.btnPalyPrevTest.TabIndex = 2;
            this.btnPalyPrevTest.Text = "<<";
            this.btnPalyPrevTest.UseVisualStyleBackColor = true;
            this.btnPalyPrevTest.Click += new System.EventHandler(this.btnPalyPrevTest_Click);
            // 
            // btnPlayTest
            // 
            this.btnPlayTest.Location = new System.Drawing.Point(240, 19);
            this.btnPlayTest.Name = "btnPlayTest";
            this.btnPlayTest.Size = new System.Drawing.Size(75, 23);
            this.btnPlayTest.TabIndex = 1;
            this.btnPlayTest.Text = "Play";
            this.btnPlayTest.UseVisualStyleBackColor = true;
            this.btnPlayTest.Click += new System.EventHandler(this.btnPlayTest_Click);
            // 
            // btnStopTest
            // 
            this.btnStopTest.Location = new System.Drawing.Point(66, 19);
            this.btnStopTest.Name = "btnStopTest";
            this.btnStopTest.Size = new System.Drawing.Size(75, 23);
            this.btnStopTest.TabIndex = 0;
            this.btnStopTest.Text = "Stop";
            this.btnStopTest.UseVisualStyleBackColor = true;
            this.btnStopTest.Click += new System.EventHandler(this.btnStopTest_Click);
            // 
            // testBackgroundWorker
            // 
            this.testBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.testBackgroundWorker_DoWork);
            // 
            // AudioForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(566, 530);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.groupBoxTest);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.Name = "AudioForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.AudioForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabImpoExpo.ResumeLayout(false);
            this.importExportGroup.ResumeLayout(false);
            this.AudioExportgroupBox.ResumeLayout(false);
            this.AudioImportgroupBox.ResumeLayout(false);
            this.AudioImportgroupBox.PerformLayout();
            this.TextToSpeechTab.ResumeLayout(false);
            this.TTSgroup.ResumeLayout(false);
            this.TTSgroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Volume)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pitch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Rate)).EndInit();
            this.AudioImporttab.ResumeLayout(false);
            this.AudioImportgroup.ResumeLayout(false);
            this.AudioImportgroup.PerformLayout();
            this.AudioMictab.ResumeLayout(false);
            this.Manualgroup.ResumeLayout(false);
            this.Manualgroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.groupBoxTest.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
