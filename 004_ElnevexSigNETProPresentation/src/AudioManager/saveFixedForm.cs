using System;
using System.Windows.Forms;

namespace Elnevex.SigNETPro.Presentation.AudioManager
{
    /// <summary>
    /// Shown while InputWavFile is encoded to the Speex file OutputSpeexFile; closes when done.
    /// </summary>
    public class saveFixedForm : Form
    {
        private AudioForm _audioForm;
        private string _language;

        public string InputWavFile { get; set; }
        public string OutputSpeexFile { get; set; }

        public saveFixedForm(AudioForm audioForm, string lang)
        {
            _audioForm = audioForm;
            _language = lang;
            Text = "Saving...";
            TopMost = true;
            Shown += delegate
            {
                Encode();
                Close();
            };
        }

        private void Encode()
        {
            throw new NotImplementedException("issue 9: encode InputWavFile to OutputSpeexFile through the Speex encoder stand-in");
        }
    }
}
