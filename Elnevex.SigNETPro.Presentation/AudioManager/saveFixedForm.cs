using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Elnevex.SigNETPro.Presentation.AudioManager
{
    /// <summary>
    /// Shown while InputWavFile is encoded to the Speex file OutputSpeexFile (by the Speex encoder,
    /// speexenc; an input that is already a .spx file is copied); closes when done and enables the
    /// audio form again, which save() disabled.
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
            string input = Path.GetFullPath(InputWavFile.Replace('\\', Path.DirectorySeparatorChar));
            string output = Path.GetFullPath(OutputSpeexFile.Replace('\\', Path.DirectorySeparatorChar));
            if (Path.GetExtension(input).ToLower() == ".spx")
            {
                File.Copy(input, output, true);
            }
            else
            {
                ProcessStartInfo info = new ProcessStartInfo("speexenc", "\"" + input + "\" \"" + output + "\"");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                using (Process speexenc = Process.Start(info))
                {
                    speexenc.WaitForExit();
                }
            }
            _audioForm.SafeAudioFormAccess(true);
        }
    }
}
