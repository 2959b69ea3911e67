/*
 * Models a two-row keypad LCD with five LEDs by polling a controller and decoding its text reply.
 * The controller-based constructor connects once. After that, each Refresh asks for the display
 * and, on success, ParseData overwrites the row strings, LED states and edit flag that getDisplay,
 * LedRow and EditMode read back. Most methods catch and log exceptions and return a fallback, so
 * callers see empty or stale data instead of errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    public class LCDStruct : GenericLCDStruct
    {
        private const byte LedCount = 5;
        private const byte RowCount = 2;

        private string[] _lcdDisplay;
        private bool _backlight;
        private LedState _redLed;
        private LedState _yellowLed;
        private LedState _greenLed;
        private string _tempLeds;
        private List<LedState> _ledRow;

        private ISigNETController _sigNETController;

        /// <summary>
        /// Leaves the display array and controller null and the LED list empty, so on an instance
        /// built this way Refresh, getDisplay and ParseData end in their logged fallbacks.
        /// </summary>
        public LCDStruct()
        {
            _ledRow = new List<LedState>();
        }

        public LCDStruct(PMANCTRLLib._DPManCtrl ocx)
        {
            try
            {
                // The five OFF entries let ParseData assign slots 0 to 4 by index; on an empty
                // list those assignments would throw.
                _ledRow = new List<LedState>(LedCount);

                for (int i = 0; i < LedCount; i++)
                {
                    _ledRow.Insert(i, LedState.OFF);
                }

                _lcdDisplay = new string[RowCount];
                _sigNETController = new PManCtrl(ocx);
                _sigNETController.ConnectDirect(1, "siemens");
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.LCDStruct " + ex.Message.ToString());
            }
        }

        public override void ParseData(string keypadStruct)
        {
            try
            {
                int startOfStruct;
                string LCDHex1;
                string LCDHex2;

                StringBuilder rowText = new StringBuilder();

                // Offsets are counted from the start of the five-character tag, so row text begins
                // at +5. Each row is 32 hex digits, which gives 16 characters.
                startOfStruct = keypadStruct.IndexOf("<RKD>");
                LCDHex1 = keypadStruct.Substring(startOfStruct + 5, 32);
                LCDHex2 = keypadStruct.Substring(startOfStruct + 5 + 32, 32);

                // Steps two hex digits at a time. The 0x7f mask drops the top bit, so both "C1"
                // and "41" become 0x41, 'A'.
                for (int i = 0; i < LCDHex1.Length; i++, i++)
                {
                    Byte character = Convert.ToByte(LCDHex1.Substring(i, 2), 16);
                    character &= 0x7f;
                    rowText.Append((char)character);
                }

                _lcdDisplay[0] = rowText.ToString();

                rowText = new StringBuilder();

                for (int i = 0; i < LCDHex2.Length; i++, i++)
                {
                    Byte character = Convert.ToByte(LCDHex2.Substring(i, 2), 16);
                    character &= 0x7f;
                    rowText.Append((char)character);
                }

                _lcdDisplay[1] = rowText.ToString();

                // The LED fields come after both rows: 69 = 5 + 64, followed by four digits each
                // for green, yellow and red. Shorter input keeps the previous LED and edit values.
                if (keypadStruct.Length > 90)
                {
                    _tempLeds = keypadStruct.Substring(startOfStruct + 69, 4);
                    _greenLed = CheckLedStatus(_tempLeds);

                    _tempLeds = keypadStruct.Substring(startOfStruct + 73, 4);
                    _yellowLed = CheckLedStatus(_tempLeds);

                    _tempLeds = keypadStruct.Substring(startOfStruct + 77, 4);
                    _redLed = CheckLedStatus(_tempLeds);

                    // Slots 0 and 1 are always FLASHING; slots 2 to 4 hold red, yellow and green,
                    // the reverse of the order they are read.
                    _ledRow[0] = LedState.FLASHING;
                    _ledRow[1] = LedState.FLASHING;
                    _ledRow[2] = _redLed;
                    _ledRow[3] = _yellowLed;
                    _ledRow[4] = _greenLed;

                    // A single decimal digit whose 0x02 bit selects edit mode: "3" gives 3 & 2 =
                    // 2, so true, while "1" gives false. A non-digit throws after the LEDs are
                    // already updated.
                    Byte editMode = byte.Parse(keypadStruct.Substring(startOfStruct + 90, 1));

                    if ((editMode & 0x02) != 0)
                    {
                        _editMode = true;
                    }
                    else
                    {
                        _editMode = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.ParseData " + ex.Message.ToString());
            }
        }

        private LedState CheckLedStatus(string status)
        {
            try
            {
                // The match is exact and case-sensitive, so any other pattern, including "ffff",
                // counts as FLASHING.
                if (status.Equals("0000"))
                {
                    return LedState.OFF;
                }
                else if (status.Equals("FFFF"))
                {
                    return LedState.ON;
                }
                else
                {
                    return LedState.FLASHING;
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.CheckedLedStatus " + ex.Message.ToString());
                return LedState.OFF;
            }
        }

        public bool BackLight
        {
            get { return _backlight; }
            set { _backlight = value; }
        }

        public override IList<LedState> LedRow()
        {
            try
            {
                // The read-only wrapper is a view over the live list, so later ParseData calls
                // show through to callers holding it.
                return _ledRow.AsReadOnly();
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.LedRow " + ex.Message.ToString());
                return null;
            }
        }

        public override string getDisplay(int row)
        {
            try
            {
                // Only rows 0 and 1 exist. Any other index throws and returns an empty string, and
                // a row not yet parsed returns null.
                return _lcdDisplay[row];
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.getDisplay " + ex.Message.ToString());
                return string.Empty;
            }
        }

        public override void Refresh()
        {
            try
            {
                // A failed poll skips parsing, so the previous display and LEDs remain.
                if (_sigNETController.GetRKDDisplay())
                {
                    ParseData(_sigNETController.getControllerData());
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.Refresh " + ex.Message.ToString());
            }
        }

        public override string LocalUnicodeChar(int offset)
        {
            try
            {
                return _sigNETController.GetLanguageSpecificMapChar(offset);
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "LCDStruct.LocalUnicodeChar " + ex.Message.ToString());
                return new String('?', 1);
            }
        }

        public enum EditState
        {
            EDIT_STATE_OFF = 0,
            EDIT_STATE_ACTIVE = 1,
            EDIT_STATE_COMPLETE = 2
        };

        public void SetPassword(string password)
        {
            // Unlike the other members, this does not catch, so controller exceptions reach the
            // caller.
            _sigNETController.SetPassword(password);
        }
    }
}
