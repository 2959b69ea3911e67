// Stands in for the SAPI 4 DirectSS speech control's COM interop (ACTIVEVOICEPROJECTLib) that
// AudioForm's text to speech uses. Only the members AudioForm calls, written from its calls. It
// hands on to Debian's espeak-ng: its modes are the voices `espeak-ng --voices` lists; Speak
// speaks aloud, TextData writes FileName; both raise TextDataDone when the text is done, on the
// thread that called them when that thread has a synchronization context (a form's), as the
// control's events come on the thread of its owner.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace ACTIVEVOICEPROJECTLib
{
    public delegate void TextDataDoneEventHandler(int hi, int low, int flags);
    public delegate void ErrorEventHandler(uint warning, string details, string message);
    public delegate void WarningEventHandler(uint warning, string details, string message);

    public class DirectSSClass
    {
        [DllImport("libc")]
        private static extern int kill(int pid, int signal);

        /// <summary>
        /// espeak-ng's voice files, as `espeak-ng -v` takes them, and their names.
        /// </summary>
        private List<string> _voices = new List<string>();
        private List<string> _names = new List<string>();
        private Process _espeak;

        /// <summary>
        /// Raised when TextData has finished writing FileName.
        /// </summary>
        public event TextDataDoneEventHandler TextDataDone;
        public event ErrorEventHandler Error;
        public event WarningEventHandler Warning;

        /// <summary>
        /// The voice in use, numbered from 1 to CountEngines.
        /// </summary>
        public int CurrentMode { get; set; } = 1;
        /// <summary>
        /// "" speaks aloud; a path makes TextData write the speech to that WAV file.
        /// </summary>
        public string FileName { get; set; } = "";
        public int LastError { get; private set; }

        public DirectSSClass()
        {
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
                    _names.Add(columns[3].Replace('_', ' '));
                    _voices.Add(columns[4]);
                }
            }
        }

        public int CountEngines
        {
            get { return _voices.Count; }
        }

        /// <summary>
        /// espeak-ng's pitch range (-p).
        /// </summary>
        public int MinPitch
        {
            get { return 0; }
        }

        public int MaxPitch
        {
            get { return 99; }
        }

        public string ModeName(int mode)
        {
            return _names[mode - 1];
        }

        public void Speak(string text)
        {
            Run(text, "");
        }

        public void TextData(int characterSet, int flags, string text)
        {
            Run(text, FileName);
        }

        public void AudioPause()
        {
            if (_espeak != null && !_espeak.HasExited)
            {
                kill(_espeak.Id, 19); // SIGSTOP
            }
        }

        public void AudioResume()
        {
            if (_espeak != null && !_espeak.HasExited)
            {
                kill(_espeak.Id, 18); // SIGCONT
            }
        }

        /// <summary>
        /// Starts espeak-ng on the text (to the file when one is named) and returns; its end
        /// raises TextDataDone with the time stamp split in two, or Error when espeak-ng failed.
        /// </summary>
        private void Run(string text, string file)
        {
            string arguments = "-v " + _voices[CurrentMode - 1];
            if (file != "")
            {
                arguments += " -w \"" + file.Replace('\\', '/') + "\"";
            }
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng", arguments + " --stdin");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardError = true;
            Process espeak = Process.Start(info);
            _espeak = espeak;
            espeak.StandardInput.Write(text);
            espeak.StandardInput.Close();
            SynchronizationContext owner = SynchronizationContext.Current;
            new Thread(delegate()
            {
                string errors = espeak.StandardError.ReadToEnd();
                espeak.WaitForExit();
                LastError = espeak.ExitCode;
                SendOrPostCallback done = delegate
                {
                    long stamp = DateTime.Now.Ticks;
                    if (LastError != 0 && Error != null)
                    {
                        Error((uint)LastError, errors, "espeak-ng " + arguments);
                    }
                    else if (LastError == 0 && TextDataDone != null)
                    {
                        TextDataDone((int)(stamp >> 32), (int)stamp, 0);
                    }
                };
                if (owner != null)
                {
                    owner.Post(done, null);
                }
                else
                {
                    done(null);
                }
            }).Start();
        }
    }
}
