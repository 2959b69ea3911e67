/*
 * Defines the abstract contract for a keypad LCD model: subclasses parse a raw keypad string and
 * expose display rows, LED states and mapped characters, and they set the protected edit flag that
 * EditMode reports.
 */
using System.Collections.Generic;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    public abstract class GenericLCDStruct
    {
        public enum LedState
        {
            OFF = 0,
            ON,
            FLASHING
        }

        protected bool _editMode;

        public abstract void ParseData(string keypadStruct);
        public abstract string getDisplay(int row);
        public abstract void Refresh();
        public abstract IList<LedState> LedRow();
        public abstract string LocalUnicodeChar(int offset);

        public GenericLCDStruct() { }

        public bool EditMode()
        {
            return _editMode;
        }
        
    }
}
