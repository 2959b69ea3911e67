// Stands in for the SAPI 5 speech COM interop (SpeechLib) that AudioForm's text to speech uses.
// Only the members AudioForm calls, written from its calls. It hands on to Debian's espeak-ng: the
// voices are those `espeak-ng --voices` lists, speech goes to the sound device or, through an
// SpFileStream, to a WAV file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SpeechLib
{
    public enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0,
        SVSFlagsAsync = 1
    }

    public enum SpeechStreamFileMode
    {
        SSFMCreateForWrite = 3
    }

    /// <summary>
    /// One installed voice.
    /// </summary>
    public interface ISpeechObjectToken
    {
        string GetDescription(int locale);
    }

    public interface ISpeechObjectTokens : IEnumerable
    {
        ISpeechObjectToken Item(int index);
    }

    /// <summary>
    /// One espeak-ng voice: Id is its voice file, as `espeak-ng -v` takes it.
    /// </summary>
    internal class SpObjectToken : ISpeechObjectToken
    {
        internal string Id;
        internal string Name;

        public string GetDescription(int locale)
        {
            return Name;
        }
    }

    internal class SpObjectTokens : List<ISpeechObjectToken>, ISpeechObjectTokens
    {
        public ISpeechObjectToken Item(int index)
        {
            return this[index];
        }
    }

    /// <summary>
    /// A WAV file that speech is written to; Open starts it empty, espeak-ng writes and closes it.
    /// </summary>
    public class SpFileStream
    {
        internal string FileName;

        public void Open(string fileName, SpeechStreamFileMode fileMode, bool doEvents)
        {
            FileName = fileName.Replace('\\', '/');
            File.Create(FileName).Close();
        }

        public void Close()
        {
        }
    }

    public class SpVoice
    {
        [DllImport("libc")]
        private static extern int kill(int pid, int signal);

        private Process _espeak;

        public ISpeechObjectToken Voice { get; set; }
        /// <summary>
        /// -10 to 10, 0 normal speed; each step is a factor 3^(1/10).
        /// </summary>
        public int Rate { get; set; }
        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Volume { get; set; } = 100;
        /// <summary>
        /// null speaks aloud; a stream writes the speech to its file.
        /// </summary>
        public SpFileStream AudioOutputStream { get; set; }

        public ISpeechObjectTokens GetVoices(string requiredAttributes, string optionalAttributes)
        {
            SpObjectTokens voices = new SpObjectTokens();
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng", "--voices");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process list = Process.Start(info))
            {
                // Pty Language Age/Gender VoiceName File [Other Languages]
                list.StandardOutput.ReadLine();
                string line;
                while ((line = list.StandardOutput.ReadLine()) != null)
                {
                    string[] columns = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    voices.Add(new SpObjectToken { Name = columns[3].Replace('_', ' '), Id = columns[4] });
                }
            }
            return voices;
        }

        public int Speak(string text, SpeechVoiceSpeakFlags flags)
        {
            string arguments = "-s " + (int)(175 * Math.Pow(3, Rate / 10.0)) + " -a " + Volume;
            if (Voice != null)
            {
                arguments += " -v " + ((SpObjectToken)Voice).Id;
            }
            if (AudioOutputStream != null)
            {
                arguments += " -w \"" + AudioOutputStream.FileName + "\"";
            }
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng", arguments + " --stdin");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            _espeak = Process.Start(info);
            _espeak.StandardInput.Write(text);
            _espeak.StandardInput.Close();
            if ((flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0)
            {
                _espeak.WaitForExit();
            }
            return 1;
        }

        public void Pause()
        {
            if (_espeak != null && !_espeak.HasExited)
            {
                kill(_espeak.Id, 19); // SIGSTOP
            }
        }

        public void Resume()
        {
            if (_espeak != null && !_espeak.HasExited)
            {
                kill(_espeak.Id, 18); // SIGCONT
            }
        }

        public bool WaitUntilDone(int msTimeout)
        {
            return _espeak == null || _espeak.WaitForExit(msTimeout);
        }
    }

    public class SpVoiceClass : SpVoice
    {
    }
}
