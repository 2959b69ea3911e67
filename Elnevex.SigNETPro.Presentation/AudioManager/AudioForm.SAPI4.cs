namespace Elnevex.SigNETPro.Presentation.AudioManager
{
    public partial class AudioForm
    {
        /// <summary>
        /// Creates the SAPI4 engine, wires its events and lists its voices first in cmbVoices, so
        /// that the SAPI5 voices start at _SAPI4Cutoff.
        /// </summary>
        private void InitSAPI4TextToWav()
        {
            _directSS = new ACTIVEVOICEPROJECTLib.DirectSSClass();
            _directSS.TextDataDone += directSS_TextDataDone;
            _directSS.Error += directSS_Error;
            _directSS.Warning += directSS_warning;
            // Modes are numbered from 1, so voice i of the combo is mode i + 1.
            for (int mode = 1; mode <= _directSS.CountEngines; mode++)
            {
                cmbVoices.Items.Add(_directSS.ModeName(mode));
            }
            _SAPI4Cutoff = cmbVoices.Items.Count;
        }
    }
}
