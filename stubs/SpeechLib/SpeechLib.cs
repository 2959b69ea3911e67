// Stands in for the SAPI 5 speech COM interop (SpeechLib) that AudioForm's text to speech uses.
// Only the members AudioForm calls, written from its calls. Compile-level for now: what would speak
// or write a WAV throws until it hands on to Debian's espeak-ng (issue 9).
using System;
using System.Collections;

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
    /// A WAV file that speech is written to.
    /// </summary>
    public class SpFileStream
    {
        public void Open(string fileName, SpeechStreamFileMode fileMode, bool doEvents)
        {
            throw new NotImplementedException("issue 9: open the WAV file espeak-ng writes");
        }

        public void Close()
        {
            throw new NotImplementedException("issue 9");
        }
    }

    public class SpVoice
    {
        public ISpeechObjectToken Voice { get; set; }
        public int Rate { get; set; }
        public int Volume { get; set; }
        /// <summary>
        /// null speaks aloud; a stream writes the speech to its file.
        /// </summary>
        public SpFileStream AudioOutputStream { get; set; }

        public ISpeechObjectTokens GetVoices(string requiredAttributes, string optionalAttributes)
        {
            throw new NotImplementedException("issue 9: the voices espeak-ng lists");
        }

        public int Speak(string text, SpeechVoiceSpeakFlags flags)
        {
            throw new NotImplementedException("issue 9: speak or write the text through espeak-ng");
        }

        public void Pause()
        {
            throw new NotImplementedException("issue 9");
        }

        public void Resume()
        {
            throw new NotImplementedException("issue 9");
        }

        public bool WaitUntilDone(int msTimeout)
        {
            throw new NotImplementedException("issue 9");
        }
    }

    public class SpVoiceClass : SpVoice
    {
    }
}
