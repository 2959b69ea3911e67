// Stands in for the SAPI 4 DirectSS speech control's COM interop (ACTIVEVOICEPROJECTLib) that
// AudioForm's text to speech uses. Only the members AudioForm calls, written from its calls.
// Compile-level for now: what would speak or write a WAV throws until it hands on to Debian's
// espeak-ng (issue 9).
using System;

namespace ACTIVEVOICEPROJECTLib
{
    public delegate void TextDataDoneEventHandler(int hi, int low, int flags);
    public delegate void ErrorEventHandler(uint warning, string details, string message);
    public delegate void WarningEventHandler(uint warning, string details, string message);

    public class DirectSSClass
    {
        /// <summary>
        /// Raised when TextData has finished writing FileName.
        /// </summary>
        public event TextDataDoneEventHandler TextDataDone;
        public event ErrorEventHandler Error;
        public event WarningEventHandler Warning;

        /// <summary>
        /// The voice in use, numbered from 1 to CountEngines.
        /// </summary>
        public int CurrentMode { get; set; }
        /// <summary>
        /// "" speaks aloud; a path makes TextData write the speech to that WAV file.
        /// </summary>
        public string FileName { get; set; }
        public int LastError { get; private set; }

        public int CountEngines
        {
            get { throw new NotImplementedException("issue 9: the voices espeak-ng lists"); }
        }

        public int MinPitch
        {
            get { throw new NotImplementedException("issue 9"); }
        }

        public int MaxPitch
        {
            get { throw new NotImplementedException("issue 9"); }
        }

        public string ModeName(int mode)
        {
            throw new NotImplementedException("issue 9");
        }

        public void Speak(string text)
        {
            throw new NotImplementedException("issue 9: speak the text through espeak-ng");
        }

        public void TextData(int characterSet, int flags, string text)
        {
            throw new NotImplementedException("issue 9: write the text to FileName through espeak-ng, then raise TextDataDone");
        }

        public void AudioPause()
        {
            throw new NotImplementedException("issue 9");
        }

        public void AudioResume()
        {
            throw new NotImplementedException("issue 9");
        }
    }
}
