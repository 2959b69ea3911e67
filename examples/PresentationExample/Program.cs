using System;
using System.Windows.Forms;
using Elnevex.SigNETPro.Presentation.LogoManager;

namespace PresentationExample
{
    /// <summary>
    /// Opens the logo manager for an installation:
    ///     PresentationExample &lt;installationId&gt;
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
            // PresentationExample <installationId> <language>: the audio manager (AudioForm) goes here.
            Console.Error.WriteLine("usage: PresentationExample <installationId>");
            return 1;
        }
    }
}
