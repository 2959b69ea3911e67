/*
 * Groups the readings of one bus device as private strings, from identity, version and type fields
 * through input, alert, inhibit and isolate values to power supply outputs and battery readings.
 * No value is converted to a number, and the constructor sets no field, so each starts as null.
 */
namespace Elnevex.SigNETPro.Business.PanelStatus
{
    class EBusStatus
    {
        private string _ID;
        private string _version;
        private string _input;
        private string _alert;
        private string _inhibit;
        private string _isolate;
        private string _voltage;
        private string _current;
        private string _battVolt;
        private string sDescription;
        private string _type;
        private string _typeText;
        private string _serialNum;
        private string _iCount;
        private string _oCount;
        private string _state;
        private string _status;
        private string _hardwareID;
        private string _position1;
        private string _position2;
        private string _rFtype;
        private string _rFVersion;
        private string _ReaderType;
        private string _PSUType;
        private string _psuFwVersion;
        /// <summary>
        /// Each of the three power supply outputs has its own voltage and current field, numbered 1
        /// to 3.
        /// </summary>
        private string _psuOut1Volt;
        private string _psuOut1Current;
        private string _psuOut2Volt;
        private string _psuOut2Current;
        private string _psuOut3Volt;
        private string _psuOut3Current;
        private string _psuBattVoltage;
        private string _psuBattCurrent;
        private string _psuMode;
        public EBusStatus()
        {
        }
    }
}
