using System;
using System.Windows.Forms;
using Elnevex.SigNETPro.Presentation.AudioManager;
using Elnevex.SigNETPro.Presentation.LogoManager;

namespace PresentationExample
{
    /// <summary>
    /// Opens the logo manager, or the audio manager in a language, for an installation:
    ///     PresentationExample &lt;installationId&gt;
    ///     PresentationExample &lt;installationId&gt; &lt;language&gt;
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            int installationId;
            if (args.Length == 1 && int.TryParse(args[0], out installationId))
            {
                LogoManagerForm form = new LogoManagerForm();
                form.SetLanguageAndInstallationID("en-GB", installationId);
                Application.Run(form);
                return 0;
            }
            if (args.Length == 2 && int.TryParse(args[0], out installationId))
            {
                AudioForm form = new AudioForm();
                form.SetLanguageAndInstallationID(args[1], installationId);
                Application.Run(form);
                return 0;
            }
            Console.Error.WriteLine("usage: PresentationExample <installationId> [<language>]");
            return 1;
        }
    }
}
