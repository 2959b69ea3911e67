using System.Drawing;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    /// <summary>
    /// Base of the keypad screens: the surface they draw on and the pen that clears lines.
    /// </summary>
    public abstract class GenericTextLCDDisplay
    {
        protected Graphics _graphics;
        protected Pen _activePen;
    }
}
