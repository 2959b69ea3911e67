/*
 * Drives the audio form's message jobs by invoking its private handlers through reflection and
 * reading its private fields. The jobs covered are recording, import, text-to-speech, playback,
 * replay, building the bundle and exporting or importing a profile. The tests then check the WAV,
 * Speex and bundle files left in a per-installation folder under the test assembly's Audio
 * directory. Each test uses its own installation id, and its folder is deleted first so the form
 * copies the en-GB messages in afresh. Blocking dialogs are closed by a WinForms timer that
 * records their texts. Pump keeps the message loop running until a condition holds, so background
 * workers and their completion events can finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Elnevex.SigNETPro.Presentation.AudioManager;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>
    /// The audio jobs through AudioForm's own handlers (private, so by reflection) and
    /// SpxFileGenerator, on the en-GB audio folder that ships and on files made here.
    /// </summary>
    public class AudioTests
    {
        /// <summary>
        /// Generated inputs are written beside the test assembly, and Audio is where the tests
        /// expect the shipped en-GB folder and the Installations subfolder.
        /// </summary>
        private static readonly string Dir = Path.GetDirectoryName(typeof(AudioTests).Assembly.Location);
        private static readonly string Audio = Path.Combine(Dir, "Audio");

        /// <summary>
        /// Only non-public instance methods are searched. An exception thrown by the handler itself
        /// surfaces wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(object form, string method, params object[] args)
        {
            return typeof(AudioForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>
        /// Passes the form as sender and EventArgs.Empty, the (object, EventArgs) shape every
        /// handler invoked here takes.
        /// </summary>
        private static void Click(AudioForm form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>
        /// Public is in the flags, unlike SetField, so designer controls are found whichever access
        /// they have. The cast throws if T does not match the field's type.
        /// </summary>
        private static T Field<T>(AudioForm form, string field)
        {
            return (T)typeof(AudioForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(form);
        }

        private static void SetField(AudioForm form, string field, object value)
        {
            typeof(AudioForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        // Runs action while a timer closes every modal window it opens (but the encoder's, which
        // closes itself); returns their texts in order.
        private static List<string> ClosingModals(Action action)
        {
            List<string> seen = new List<string>();
            // A WinForms timer ticks on the UI thread, so it fires only while something pumps
            // messages. A modal ShowDialog inside the action does, which is how a dialog that
            // blocks the handler still gets closed.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.Modal && !(open is saveFixedForm))
                    {
                        // A dialog with a private msgbox_text field is read through it. Any other
                        // modal window is recorded by its title instead.
                        FieldInfo message = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(message != null ? (string)message.GetValue(open) : open.Text);
                        open.Close();
                        // Only one window is closed per tick, and a dialog opened after it is
                        // picked up on a later tick, 200 ms on.
                        return;
                    }
                }
            };
            timer.Start();
            action();
            // Stopping here keeps the timer from closing dialogs that a later step of the test
            // expects to see.
            timer.Stop();
            return seen;
        }

        private static void Pump(Func<bool> until)
        {
            // Thirty seconds bounds the wait. On timeout the final Assert re-evaluates the
            // condition, so the test fails instead of hanging.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!until() && DateTime.Now < end)
            {
                // DoEvents runs the posted work, such as BackgroundWorker completion events and
                // timers, that would otherwise wait for a message loop the test does not run.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(until());
        }

        private static string Panel(int installationId)
        {
            return Path.Combine(Audio, "Installations", installationId.ToString());
        }

        // A fresh installation: on first use the form copies the language folder in and says so.
        private static AudioForm OpenForm(int installationId)
        {
            // Deleting the folder makes every run a first use, which is why OpenForm can demand
            // exactly the one "created" message.
            if (Directory.Exists(Panel(installationId)))
            {
                Directory.Delete(Panel(installationId), true);
            }
            AudioForm form = new AudioForm();
            // The setup shows its dialog modally, so it runs under ClosingModals. Assert.Equal
            // then requires that exactly one dialog appeared.
            List<string> seen = ClosingModals(() => form.SetLanguageAndInstallationID("en-GB", installationId));
            Assert.Equal(new[] { "The audio file has been created." }, seen);
            form.Show();
            return form;
        }

        private static void Select(AudioForm form, string combo, int index)
        {
            // Setting SelectedIndex raises SelectedIndexChanged, so the form reacts as to a user's
            // choice. For example, index 3 on cmbRecMessages leaves _file ending in 3.spx, as the
            // play test checks.
            Field<ComboBox>(form, combo).SelectedIndex = index;
        }

        // A PCM WAV of silence: 16-bit mono.
        private static string Wav(string name, int rate, double seconds)
        {
            string path = Path.Combine(Dir, name);
            // Sample count times 2 bytes. For example, 22050 Hz for 3 s gives 66150 samples and
            // 132300 data bytes.
            int data = (int)(rate * seconds) * 2;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size excludes the 8 bytes of the tag and the size field itself, hence
                // 44 − 8 = 36 plus the data. BinaryWriter writes these ASCII chars one byte each.
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
                // The fmt chunk holds, in order: chunk size 16, format 1 (PCM), 1 channel, the
                // sample rate, and the byte rate of rate × 2 bytes per frame.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2);
                // Block align 2 and 16 bits per sample, then the data chunk's length.
                w.Write((short)2); w.Write((short)16); w.Write("data".ToCharArray()); w.Write(data);
                // Zero samples are silence in signed 16-bit PCM.
                w.Write(new byte[data]);
            }
            return path;
        }

        // Sample rate and length in ms of a PCM WAV with a 44-byte header.
        private static int[] WavInfo(string path)
        {
            byte[] wav = File.ReadAllBytes(path);
            // Offset 24 of the canonical header is the sample rate, and offset 28 is the byte
            // rate.
            int rate = BitConverter.ToInt32(wav, 24);
            // Milliseconds are data bytes × 1000 / byte rate, e.g. 132300 × 1000 / 44100 = 3000.
            // The long product is needed because a 270 s file at 8000 Hz has 4,320,000 data bytes,
            // and times 1000 that overflows int.
            return new[] { rate, (int)((wav.Length - 44) * 1000L / BitConverter.ToInt32(wav, 28)) };
        }

        private static bool IsSpeex(string path)
        {
            byte[] spx = File.ReadAllBytes(path);
            // "OggS" is the page capture pattern. The first page has a 27-byte header plus a
            // one-byte segment table, so the Speex header's 8-byte identifier starts at offset 28.
            // The length check keeps both reads inside the array.
            return spx.Length > 80 && System.Text.Encoding.ASCII.GetString(spx, 0, 4) == "OggS"
                && System.Text.Encoding.ASCII.GetString(spx, 28, 8) == "Speex   ";
        }

        // What Browse leaves behind once a file is chosen in its dialog.
        private static void Browse(AudioForm form, string file)
        {
            // Setting these three fields stands in for the file dialog. _extension gets the
            // leading dot, e.g. ".wav".
            SetField(form, "_file", file);
            SetField(form, "_inputFile", file);
            SetField(form, "_extension", Path.GetExtension(file));
        }

        [Fact]
        public void RecordingFromTheMicrophoneIsSavedAsTheMessage()
        {
            // As under a debugger: a control touched off the form's thread throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            // Records message 2 from the microphone, then saves it as an 8000 Hz WAV and a new
            // Speex file.
            AudioForm form = OpenForm(9101);
            string panel = Panel(9101);
            Field<TabControl>(form, "tabControl1").SelectedTab = Field<TabPage>(form, "AudioMictab");
            Select(form, "cmbRecMessages", 2);
            // The same handler starts and stops recording, and the button caption flips to "Stop"
            // in between.
            Click(form, "btnRecord_Click");
            Assert.Equal("Stop", Field<Button>(form, "btnRecord").Text);
            DateTime stop = DateTime.Now.AddSeconds(1.5);
            // Pumping rather than sleeping keeps the UI thread serving the recording for the 1.5
            // s.
            Pump(() => DateTime.Now > stop);
            Click(form, "btnRecord_Click");
            // The recording is finished in backgroundWorker1, so 2.wav is read only once the
            // worker is idle.
            Pump(() => !Field<BackgroundWorker>(form, "backgroundWorker1").IsBusy);
            // The device recorded 1.5 s and the 1 s the form waits before saving.
            int[] recorded = WavInfo(Path.Combine(panel, "2.wav"));
            Assert.Equal(11025, recorded[0]);
            // 1.5 s plus 1 s gives 2500 ms nominally. The range allows for timer and pumping
            // slack.
            Assert.InRange(recorded[1], 2400, 3500);

            // Saving replaces the 11025 Hz recording with an 8000 Hz WAV and writes 2.spx.
            Click(form, "btnSave_Click");
            Assert.Equal(8000, WavInfo(Path.Combine(panel, "2.wav"))[0]);
            Assert.True(IsSpeex(Path.Combine(panel, "2.spx")));
            // Differing from the shipped message proves 2.spx was encoded anew, not just the copy
            // made on first use.
            Assert.NotEqual(File.ReadAllBytes(Path.Combine(Audio, "en-GB", "2.spx")), File.ReadAllBytes(Path.Combine(panel, "2.spx")));
            // The form must have re-enabled itself once the save finished.
            Assert.True(form.Enabled);
            form.Close();
            // The flag is static, so it is reset before other tests in the same process run.
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        [Fact]
        public void ImportingAWavAndASpxSavesThemAsMessages()
        {
            AudioForm form = OpenForm(9102);
            string panel = Panel(9102);
            Select(form, "cmbImportMessages", 1);
            // 3 s of silence at 22050 Hz should come out as 1.wav at 8000 Hz, still about 3000 ms
            // long.
            Browse(form, Wav("import.wav", 22050, 3));
            Click(form, "SaveImport_Click");
            int[] wav = WavInfo(Path.Combine(panel, "1.wav"));
            Assert.Equal(8000, wav[0]);
            Assert.InRange(wav[1], 2900, 3100);
            Assert.True(IsSpeex(Path.Combine(panel, "1.spx")));
            Assert.NotEqual(File.ReadAllBytes(Path.Combine(Audio, "en-GB", "1.spx")), File.ReadAllBytes(Path.Combine(panel, "1.spx")));

            // Importing again replaces the message's wav of the first import.
            Browse(form, Wav("import2.wav", 22050, 2));
            Click(form, "SaveImport_Click");
            // About 2000 ms, not 3000, shows the second import overwrote the first.
            Assert.InRange(WavInfo(Path.Combine(panel, "1.wav"))[1], 1900, 2100);

            Select(form, "cmbImportMessages", 3);
            string spx = Path.Combine(Dir, "import.spx");
            // The shipped 0.spx serves as a genuine Speex input under a new name.
            File.Copy(Path.Combine(Audio, "en-GB", "0.spx"), spx, true);
            Browse(form, spx);
            Click(form, "SaveImport_Click");
            // A .spx import is stored byte for byte, not re-encoded.
            Assert.Equal(File.ReadAllBytes(spx), File.ReadAllBytes(Path.Combine(panel, "3.spx")));
            Assert.True(form.Enabled);
            form.Close();
        }

        [Fact]
        public void ImportRefusesAFileTooLongAndAFileThatIsNotAWav()
        {
            AudioForm form = OpenForm(9103);
            string message = Path.Combine(Panel(9103), "1.spx");
            // Taken before the refused imports, so the end of the test can show that none of them
            // touched message 1.
            byte[] before = File.ReadAllBytes(message);
            Select(form, "cmbImportMessages", 1);

            // 7.6 s at 8000 Hz is refused as too long. The test fixes only the refusal, not where
            // the limit lies.
            Browse(form, Wav("long.wav", 8000, 7.6));
            Assert.Equal(new[] { "The selected file is too long for a message." }, ClosingModals(() => Click(form, "SaveImport_Click")));
            // Also while another program reads the file, and for data of over 4.29 MB.
            using (new FileStream(Path.Combine(Dir, "long.wav"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The same refusal while the file is held open for reading with FileShare.Read.
                Assert.Equal(new[] { "The selected file is too long for a message." }, ClosingModals(() => Click(form, "SaveImport_Click")));
            }
            Browse(form, Wav("verylong.wav", 8000, 270));
            Assert.Equal(new[] { "The selected file is too long for a message." }, ClosingModals(() => Click(form, "SaveImport_Click")));

            string text = Path.Combine(Dir, "text.wav");
            // Text content under a .wav name must be refused by content, not by extension.
            File.WriteAllText(text, "This is a text file, whatever its name says, and it holds no sound at all.");
            Browse(form, text);
            Assert.Equal(new[] { "The selected file is not a WAV file." }, ClosingModals(() => Click(form, "SaveImport_Click")));

            string big = Path.Combine(Dir, "big.spx");
            // 100001 zero bytes under a .spx name are refused as too long.
            File.WriteAllBytes(big, new byte[100001]);
            Browse(form, big);
            Assert.Equal(new[] { "The selected file is too long for a message." }, ClosingModals(() => Click(form, "SaveImport_Click")));

            Assert.Equal(before, File.ReadAllBytes(message));
            // No refused import may leave a 1.wav behind.
            Assert.False(File.Exists(Path.Combine(Panel(9103), "1.wav")));
            form.Close();
        }

        [Fact]
        public void TextToSpeechWithAChosenVoiceIsPreviewedAndSavedAsTheMessage()
        {
            AudioForm form = OpenForm(9104);
            string panel = Panel(9104);
            ComboBox voices = Field<ComboBox>(form, "cmbVoices");
            // Voices before this index are used as SAPI 4 voices and the rest as SAPI 5. The
            // assert needs at least one of each.
            int sapi4Voices = Field<int>(form, "_SAPI4Cutoff");
            Assert.True(sapi4Voices > 0 && voices.Items.Count > sapi4Voices);

            // A SAPI 5 voice: written at once on the form's thread.
            int british = Enumerable.Range(sapi4Voices, voices.Items.Count - sapi4Voices)
                .First(i => (string)voices.Items[i] == "English (Great Britain)");
            voices.SelectedIndex = british;
            Select(form, "cmbTTSMessages", 4);
            // Choosing message 4 loads its stored text into tbSpeech.
            Assert.Equal("A fault has been found. Please call your installer.", Field<TextBox>(form, "tbSpeech").Text);
            Click(form, "Speak_Click");
            // An empty ErrorProvider message on Speak means the preview raised no error.
            Assert.Equal("", Field<ErrorProvider>(form, "errorProvider1").GetError(Field<Button>(form, "Speak")));
            Click(form, "SaveAuto_Click");
            int[] wav = WavInfo(Path.Combine(panel, "4.wav"));
            Assert.Equal(8000, wav[0]);
            // Wide bounds because the length of the spoken sentence depends on the voice's rate.
            Assert.InRange(wav[1], 1500, 7500);
            Assert.True(IsSpeex(Path.Combine(panel, "4.spx")));
            Assert.True(form.Enabled);

            // Empty text is no speech: the message's WAV starts empty, so the speech before is not
            // encoded again.
            DateTime written = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Backdating 4.spx lets the later assert detect whether the empty-text save rewrote
            // it.
            File.SetLastWriteTimeUtc(Path.Combine(panel, "4.spx"), written);
            Field<TextBox>(form, "tbSpeech").Text = "";
            // Any dialog shown for empty text is closed and its text is not checked.
            ClosingModals(() => Click(form, "SaveAuto_Click"));
            Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(panel, "4.spx")));

            // A SAPI 4 voice: written in the background, then encoded on a thread of its own.
            voices.SelectedIndex = voices.Items.IndexOf("English (America)");
            Select(form, "cmbTTSMessages", 2);
            byte[] before = File.ReadAllBytes(Path.Combine(panel, "2.spx"));
            Click(form, "SaveAuto_Click");
            // The SAPI 4 path returns at once with SaveAuto disabled. The work continues in the
            // background.
            Assert.False(Field<Button>(form, "SaveAuto").Enabled);
            // Both the button and the form must be enabled again before the files are read.
            Pump(() => Field<Button>(form, "SaveAuto").Enabled && form.Enabled);
            Assert.Equal(8000, WavInfo(Path.Combine(panel, "2.wav"))[0]);
            Assert.True(IsSpeex(Path.Combine(panel, "2.spx")));
            // The new 2.spx must differ from the one made on first use.
            Assert.NotEqual(before, File.ReadAllBytes(Path.Combine(panel, "2.spx")));
            form.Close();
        }

        [Fact]
        public void PlayingAMessageRunsTheSpeexPlayerOnIt()
        {
            AudioForm form = OpenForm(9105);
            Select(form, "cmbRecMessages", 3);
            // Selecting message 3 on the recording tab sets _file to that message's .spx path.
            string file = Field<string>(form, "_file");
            Assert.EndsWith("3.spx", file);
            // The player hands on to speexdec; one earlier on the PATH notes the file it decodes.
            string bin = Path.Combine(Dir, "bin-9105"), noted = Path.Combine(bin, "decoded");
            Directory.CreateDirectory(bin);
            // File.Delete does not throw for a missing file. This clears a note left by an earlier
            // run.
            File.Delete(noted);
            // The script writes its first argument to the note file, then execs the system
            // speexdec with all the arguments.
            File.WriteAllText(Path.Combine(bin, "speexdec"), "#!/bin/sh\necho \"$1\" > " + noted + "\nexec /usr/bin/speexdec \"$@\"\n");
            // The script must be executable to be found on PATH, and WaitForExit ensures chmod has
            // run before the click.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "speexdec")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepends with ':', the Unix PATH separator, so this speexdec is found before the
            // system one.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Click(form, "btnPlay_Click");
            }
            finally
            {
                // PATH is restored in finally, so a throwing handler cannot leave other tests with
                // the wrapper first on PATH.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The player must have passed the message's path with backslashes turned into forward
            // slashes.
            Assert.Equal(file.Replace('\\', '/'), File.ReadAllText(noted).Trim());
            Assert.True(Field<Button>(form, "btnPlay").Enabled);
            form.Close();
        }

        [Fact]
        public void ReplayPlaysTheStoredMessagesWithPauseStopPreviousAndNext()
        {
            Control.CheckForIllegalCrossThreadCalls = true;
            AudioForm form = OpenForm(9106);
            Button play = Field<Button>(form, "btnPlayTest");
            BackgroundWorker worker = Field<BackgroundWorker>(form, "testBackgroundWorker");
            // From the start, two Next clicks show "3 of 5", so the caption counts from 1 among
            // the five messages.
            Click(form, "btnPlayNextTest_Click");
            Click(form, "btnPlayNextTest_Click");
            Assert.Equal("3 of 5", play.Text);
            Click(form, "btnPalyPrevTest_Click");
            Assert.Equal("2 of 5", play.Text);
            Click(form, "btnStopTest_Click");
            // Stop while idle resets _messageNum to 0 and the caption to "Play".
            Assert.Equal(0, Field<int>(form, "_messageNum"));
            Assert.Equal("Play", play.Text);

            // Pause lets the message playing end, and Play goes on from the next one to the end.
            Click(form, "btnPlayTest_Click");
            // Waiting for "1 of 5" makes Pause arrive while the first message plays.
            Pump(() => play.Text == "1 of 5");
            Click(form, "btnPauseTest_Click");
            Pump(() => !worker.IsBusy);
            Assert.Equal(2, Field<int>(form, "_testPause"));
            // A range, because the worker may have moved past the first message before the pause
            // took effect.
            Assert.InRange(Field<int>(form, "_messageNum"), 1, 4);
            Assert.True(play.Enabled);
            Click(form, "btnPlayTest_Click");
            Pump(() => !worker.IsBusy);
            Assert.Equal(3, Field<int>(form, "_testPause"));
            Assert.Equal(0, Field<int>(form, "_messageNum"));
            Assert.Equal("Play", play.Text);

            // Stop lets the message playing end and goes back to the first.
            Click(form, "btnPlayNextTest_Click");
            // Playing from message 2, stopped mid-message, must also end idle at message 0.
            Click(form, "btnPlayTest_Click");
            Pump(() => play.Text == "2 of 5");
            Click(form, "btnStopTest_Click");
            Pump(() => !worker.IsBusy);
            Assert.Equal(0, Field<int>(form, "_messageNum"));
            Assert.Equal("Play", play.Text);
            form.Close();
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        [Fact]
        public void TheBundleIsGeneratedOnFirstUseAndRefusedOverTheSizeLimit()
        {
            AudioForm form = OpenForm(9107);
            string panel = Panel(9107);
            string rec = Path.Combine(panel, "spc_audio.rec");
            // A fresh installation has no bundle until a close handler builds one.
            Assert.False(File.Exists(rec));
            Assert.Equal(new[] { "The audio bundle has been saved." }, ClosingModals(() => Click(form, "TTSClose_Click")));

            // Version 1, then per message: type 1 (Speex), length, index, the .spx file; big-endian.
            byte[] bundle = File.ReadAllBytes(rec);
            // The first two bytes are the version as a big-endian 16-bit 1.
            Assert.Equal(new byte[] { 0, 1 }, bundle.Take(2).ToArray());
            int at = 2;
            for (int index = 0; index < 5; index++)
            {
                byte[] spx = File.ReadAllBytes(Path.Combine(panel, index + ".spx"));
                // Each record header is six bytes: type 0,1; length high then low; index 0,index.
                // For example, a 1234-byte 2.spx gives 0,1,4,210,0,2.
                Assert.Equal(new byte[] { 0, 1, (byte)(spx.Length >> 8), (byte)spx.Length, 0, (byte)index }, bundle.Skip(at).Take(6).ToArray());
                Assert.Equal(spx, bundle.Skip(at + 6).Take(spx.Length).ToArray());
                at += 6 + spx.Length;
            }
            // The five records must account for every byte, with nothing trailing.
            Assert.Equal(at, bundle.Length);

            // Presentation.xml's limit is 32767 bytes: a 20000-byte message is too much.
            Select(form, "cmbImportMessages", 0);
            string big = Path.Combine(Dir, "bigger.spx");
            File.WriteAllBytes(big, new byte[20000]);
            Browse(form, big);
            // A 20000-byte .spx is accepted as message 0 here. The bundle limit is what the next
            // click must enforce.
            Click(form, "SaveImport_Click");
            Assert.Equal(new[] { "The audio bundle is larger than the panel allows." }, ClosingModals(() => Click(form, "MicClose_Click")));
            // The refused build must leave the earlier bundle byte for byte.
            Assert.Equal(bundle, File.ReadAllBytes(rec));
            form.Close();
        }

        [Fact]
        public void OverTheLimitOnFirstUseLeavesNoBundle()
        {
            // A folder outside the installations drives SpxFileGenerator directly. The trailing
            // separator is needed because file names are appended by plain concatenation.
            string panel = Path.Combine(Dir, "bundle9108") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(panel);
            File.Delete(panel + "spc_audio.rec");
            File.WriteAllBytes(panel + "7.spx", new byte[40000]);
            // The constructor takes the size limit. A 40000-byte message gives return code 2, and
            // no bundle file may be created.
            Assert.Equal(2, new SpxFileGenerator(32767).BuildAudioFile(new[] { "7" }, panel));
            Assert.False(File.Exists(panel + "spc_audio.rec"));
        }

        [Fact]
        public void AFailedBuildLeavesTheEarlierBundle()
        {
            string panel = Path.Combine(Dir, "bundle9110") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(panel);
            File.Delete(panel + "1.spx");
            File.WriteAllBytes(panel + "0.spx", new byte[100]);
            SpxFileGenerator generator = new SpxFileGenerator(2000000);
            // Code 0 is success. This bundle becomes the reference that the failed builds must not
            // alter.
            Assert.Equal(0, generator.BuildAudioFile(new[] { "0" }, panel));
            byte[] bundle = File.ReadAllBytes(panel + "spc_audio.rec");

            // 1.spx is missing; then it is too long for a message's 16-bit length field.
            Assert.Equal(1, generator.BuildAudioFile(new[] { "0", "1" }, panel));
            // A missing 1.spx gives code 1 and leaves the existing file untouched.
            Assert.Equal(bundle, File.ReadAllBytes(panel + "spc_audio.rec"));
            // The overload taking a count instead of names gives code 1 here too.
            Assert.Equal(1, generator.BuildAudioFile(2, panel));
            Assert.Equal(bundle, File.ReadAllBytes(panel + "spc_audio.rec"));
            File.WriteAllBytes(panel + "1.spx", new byte[40000]);
            // A 40000-byte 1.spx gives code 2, and the earlier bundle is again kept.
            Assert.Equal(2, generator.BuildAudioFile(new[] { "0", "1" }, panel));
            Assert.Equal(bundle, File.ReadAllBytes(panel + "spc_audio.rec"));
        }

        [Fact]
        public void EveryRecordOfTheMessagesFileIsKept()
        {
            AudioForm form = OpenForm(9111);
            // The form reads message sections from this file in the installation folder.
            string messages = Path.Combine(Panel(9111), "messages_en-GB.txt");
            // Section 2 after section 12.
            File.WriteAllText(messages, "//12\nWelcome\nHello.\n//2\nSystem set\nSet.\n");
            // Calling the setup again rereads the file. The assert shows section numbers kept in
            // file order, "12" before "2", not sorted.
            form.SetLanguageAndInstallationID("en-GB", 9111);
            Assert.Equal(new[] { "12", "2" }, Field<string[]>(form, "_messagesIdx"));
            // A text with two '/' names no section.
            File.WriteAllText(messages, "//0\nWelcome\nCall 0800/123/456\n//1\nFault\nA fault.\n");
            form.SetLanguageAndInstallationID("en-GB", 9111);
            // "Call 0800/123/456" must not be taken as a section header, so only 0 and 1 are
            // found.
            Assert.Equal(new[] { "0", "1" }, Field<string[]>(form, "_messagesIdx"));

            // A name given twice: the records after it stay in the file when it is written back.
            File.WriteAllText(messages, "//0\nWelcome\nHello.\n//1\nWelcome\nAgain.\n//2\nSystem set\nSet.\n");
            form.SetLanguageAndInstallationID("en-GB", 9111);
            // The close handler writes the messages file back, and the record after the repeated
            // name must survive.
            Assert.Equal(new[] { "The audio bundle has been saved." }, ClosingModals(() => Click(form, "TTSClose_Click")));
            Assert.Contains("System set", File.ReadAllText(messages));
            form.Close();
        }

        [Fact]
        public void TheAudioProfileIsExportedAndImportedBack()
        {
            // The profile folder is removed so the list starts with only the default entry.
            string profile = Path.Combine(Audio, "My Audio Profile");
            if (Directory.Exists(profile))
            {
                Directory.Delete(profile, true);
            }
            AudioForm form = OpenForm(9109);
            string panel = Panel(9109);
            ComboBox from = Field<ComboBox>(form, "cmbImportFrom");
            // Entering the tab fills cmbImportFrom.
            Call(form, "tabImpoExpo_Enter", form, EventArgs.Empty);
            Assert.Equal(new object[] { "Default profile" }, from.Items.Cast<object>().ToArray());

            // Marker bytes in 0.spx make the exported copy and its re-import recognisable.
            File.WriteAllBytes(Path.Combine(panel, "0.spx"), new byte[] { 1, 2, 3 });
            // Single also requires that exactly one dialog appeared.
            string saved = ClosingModals(() => Click(form, "btnExportProf_Click")).Single();
            Assert.StartsWith("The audio profile has been saved to ", saved);
            Assert.EndsWith("My Audio Profile", saved);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(profile, "0.spx")));
            // After the export, the list offers the saved profile as "My profile".
            Assert.Equal(new object[] { "Default profile", "My profile" }, from.Items.Cast<object>().ToArray());

            // The default profile brings the language folder's messages back, my profile the export.
            Assert.Equal(new[] { "The audio profile has been imported." }, ClosingModals(() => Click(form, "btnImportDef_Click")));
            // Importing the default restores the shipped en-GB 0.spx.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Audio, "en-GB", "0.spx")), File.ReadAllBytes(Path.Combine(panel, "0.spx")));
            from.SelectedIndex = 1;
            Assert.Equal(new[] { "The audio profile has been imported." }, ClosingModals(() => Click(form, "btnImportDef_Click")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(panel, "0.spx")));
            // After the import the recording combo still lists five messages.
            Assert.Equal(5, Field<ComboBox>(form, "cmbRecMessages").Items.Count);
            form.Close();
        }
    }
}
