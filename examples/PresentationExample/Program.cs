using System;
using System.Windows.Forms;
using Elnevex.SigNETPro.Presentation.AudioManager;
using Elnevex.SigNETPro.Presentation.LogoManager;
using Elnevex.SigNETPro.Presentation.VirtualKeypad;
using PManCtrlStandIn;

namespace PresentationExample
{
    /// <summary>
    /// Opens the logo manager, or the audio manager in a language, for an installation, or prints
    /// the keypad screen of the control stand-in, again after sending it keys:
    ///     PresentationExample &lt;installationId&gt;
    ///     PresentationExample &lt;installationId&gt; &lt;language&gt;
    ///     PresentationExample keypad [keys]
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs its forms.
        /// </summary>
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
            // "keypad" never parses as an integer, so it reaches this check only after both form
            // branches have been skipped.
            if (args.Length >= 1 && args.Length <= 2 && args[0] == "keypad")
            {
                // This is the same password that SetPassword gives PManCtrl below, and an empty
                // language map leaves the MAP answer with no characters.
                KeypadControl control = new KeypadControl("siemens", "");
                LCDStruct screen = new LCDStruct(control);
                screen.Refresh();
                Print(screen);
                if (args.Length == 2)
                {
                    PManCtrl keypad = new PManCtrl(control);
                    keypad.SetPassword("siemens");
                    Console.WriteLine("keys " + args[1] + (keypad.SendKeyPadKeys(args[1]) ? " sent" : " refused"));
                    screen.Refresh();
                    Print(screen);
                }
                return 0;
            }
            // This is reached with no arguments, with more than two, or with a first argument that
            // is neither an integer nor "keypad".
            Console.Error.WriteLine("usage: PresentationExample <installationId> [<language>] | keypad [keys]");
            return 1;
        }

        private static void Print(LCDStruct screen)
        {
            // The bars frame each row so that leading and trailing spaces stay visible.
            Console.WriteLine("|" + screen.getDisplay(0) + "|");
            Console.WriteLine("|" + screen.getDisplay(1) + "|");
            Console.WriteLine("LEDs: " + string.Join(" ", screen.LedRow()) + ", edit mode: " + (screen.EditMode() ? "on" : "off"));
        }
    }
}
