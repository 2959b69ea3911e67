using System;
using System.Xml.Serialization;

namespace Elnevex.SigNETPro.Business.Entity
{
    /// <summary>
    /// Panel Object, sub class of Entity
    /// </summary>
    /// <code language="cs">
    ///     Panel anEntity = new Panel();
    ///     anEntity.PanelType = 1;
    ///     Console.WriteLine(anEntity.PanelType);
    /// </code>
    /// <remarks>
    /// Model class.
    /// </remarks>
    public class Panel : Entity
    {
        #region class variables
        /// <summary>
        /// Key of the panel record itself; SetSuperUid and GetSuperUid read and write this field,
        /// so it is the value the base class sees as the subtype's own uid.
        /// </summary>
        private int _panelUid;
        private int _installationID;
        private int _clientID;
        private int _panelType;
        private int _firmwareVersion;
        private string _ipAddress;
        private int _port;
        private string _phoneNumber1;
        private string _phoneNumber2;
        private string _name;
        private string _address1;
        private string _address2;
        private string _address3;
        private string _town;
        private string _postCode;
        private string _country;
        private string _onSiteLocation;
        private int _currentConfigurationID;
        private int _timeZone;
        private string _notes;
        /// <summary>
        /// LastEventLogEntry, StartWindow and EndWindow are DateTime structs, so a Panel built with
        /// the default constructor holds DateTime.MinValue in each rather than null.
        /// </summary>
        private DateTime _lastEventLogEntry;
        private DateTime _startWindow;
        private DateTime _endWindow;
        private int _entityUid;
        /// <summary>
        /// Held and returned as given, with no masking or encoding in this class.
        /// </summary>
        private string _password;
        private bool _inSyncWithPanel;
        private bool _timeSync;
        private string _serialNumber;
        /// <summary>
        /// Protected rather than private, so subclasses of Panel can set the service company
        /// directly as well as through ServiceCompanyID.
        /// </summary>
        protected int _serviceCompanyID;
        #endregion

        #region variable accessors

        /// <summary>Modified SerialNumber</summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        /// <summary>Modified ServiceCompanyID</summary>
        public int ServiceCompanyID
        {
            get { return _serviceCompanyID; }
            set { _serviceCompanyID = value; }
        }

        /// <summary>Modified TimeSync</summary>
        public bool TimeSync
        {
            get { return _timeSync; }
            set { _timeSync = value; }
        }

        /// <summary>Modified InSyncWithPanel</summary>
        public bool InSyncWithPanel
        {
            get { return _inSyncWithPanel; }
            set { _inSyncWithPanel = value; }
        }

        /// <summary>Modified Password</summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        #endregion

        /// <summary>
        ///     Default Constructor for the Panel Object, assigns a default type of
        ///     Panel for use when passing the entity to a function by input/output
        ///     parameters, better than checking for a null.
        /// </summary>
        public Panel()
        {
            // The base Type is set here so that an empty Panel, used as an out or ref placeholder,
            // can still be told apart by type without a null check.
            Type = entityType.PANEL;
        }

        /// <summary>
        ///     Constructor for the Panel Object, assigns a default type of
        ///     Panel for use when passing the entity to a function by input/output
        ///     parameters, better than checking for a null.
        /// </summary>
        /// <param name="uid">Uid of entity being added</param>
        /// <param name="parentUid">Uid of the entities parent</param>
        /// <param name="id">Id of the entity being added [STRING]</param>
        /// <param name="description">Description of the entity being added [STRING]</param>
        /// <param name="icon">Filename of the icon of the entity being added [STRING]</param>
        /// <param name="background">Filename of the background icon of the entity being added [STRING]</param>
        /// <param name="iconX">X coordinate of the top left corner of the entity in the tree being added</param>
        /// <param name="iconY">Y coordinate of the top left corner of the entity in the tree being added</param>
        /// <param name="iconHeight">Height of the entity being added</param>
        /// <param name="iconWidth">Width of the entity being added</param>
        /// <param name="type">Type of entity, account/installation/panel being added</param>
        /// <param name="deleted">Bool value indicating wether the entity is to be deleted or is already deleted</param>
		/// <param name="serviceCompanyID">ID of service company to which the entity belongs</param> 
		/// <param name="panelUid">Panel Id</param>
		/// <param name="installationID">Installation ID</param> 
		/// <param name="serialNumber">Panel serial number</param> 
		/// <param name="clientID">Client ID</param> 
		/// <param name="panelType">Panel type</param> 
		/// <param name="firmwareVersion">Firmware version</param> 
		/// <param name="ipAddress">IP address of the panel if it's IP</param> 
		/// <param name="port">Panel port</param> 
		/// <param name="phoneNumber1">Panel phone numbers if the panel is dialler</param> 
		/// <param name="phoneNumber2">Second panel phone number</param> 
        /// <param name="name">Panel Name</param> 
		/// <param name="address1">Address</param> 
		/// <param name="address2">Address</param> 
		/// <param name="address3">Address</param> 
		/// <param name="town">Address</param> 
		/// <param name="postCode">Address</param> 
		/// <param name="country">Address</param> 
		/// <param name="onSiteLocation">On site location</param> 
		/// <param name="currentConfigurationID">Current configuration ID</param> 
		/// <param name="timeZone">Panel time zone</param> 
		/// <param name="notes">Notes</param> 
		/// <param name="lastEventLogEntry">Last event log entry</param> 
		/// <param name="startWindow">Communication window start time</param> 
		/// <param name="endWindow">Communication window end time</param> 
        /// <param name="entityUid">Entity Id</param> 
        /// <param name="password">Panel password</param> 
        public Panel(
            int uid,
            int parentUid,
            string id,
            string description,
            string icon,
            string background,
            int iconX,
            int iconY,
            int iconWidth,
            int iconHeight,
            entityType type,
            bool deleted,
            int serviceCompanyID,
            int panelUid,
            string installationID,
            int serialNumber,
            int clientID,
            int panelType,
            int firmwareVersion,
            string ipAddress,
            int port,
            string phoneNumber1,
            string phoneNumber2,
            string name,
            string address1,
            string address2,
            string address3,
            string town,
            string postCode,
            string country,
            string onSiteLocation,
            int currentConfigurationID,
            int timeZone,
            string notes,
            DateTime lastEventLogEntry,
            DateTime startWindow,
            DateTime endWindow,
            int entityUid,
            string password)
            : base(uid, parentUid, id, description, icon, background, iconX, iconY, iconWidth, iconHeight, type, deleted)
        {
            // This runs after the base constructor, so whatever type argument the caller passed, a
            // Panel always ends up typed as PANEL.
            Type = entityType.PANEL;
            // Each remaining field is copied from its argument; anything not assigned here keeps
            // its default of 0 or null.
            _panelUid = panelUid;
            _installationID = Convert.ToInt32(installationID);
            _serialNumber = serialNumber.ToString();
            _clientID = clientID;
            _panelType = panelType;
            _firmwareVersion = firmwareVersion;
            _ipAddress = ipAddress;
            _port = port;
            _phoneNumber1 = phoneNumber1;
            _phoneNumber2 = phoneNumber2;
            _name = name;
            _address1 = address1;
            _address2 = address2;
            _address3 = address3;
            _town = town;
            _postCode = postCode;
            _country = country;
            _onSiteLocation = onSiteLocation;
            _currentConfigurationID = currentConfigurationID;
            _timeZone = timeZone;
            _notes = notes;
            _lastEventLogEntry = lastEventLogEntry;
            _startWindow = startWindow;
            _endWindow = endWindow;
            _entityUid = entityUid;
            _password = password;
            // The service company is kept on Panel in its own protected field and is not passed to
            // the base constructor.
            _serviceCompanyID = serviceCompanyID;
        }

        /// <summary>Panel Uid</summary>
        public int PanelUid
        {
            get { return _panelUid; }
            set { _panelUid = value; }
        }

        /// <summary>InstallationID</summary>
        public int InstallationID
        {
            get { return _installationID; }
            set { _installationID = value; }
        }

        /// <summary>ClientID</summary>
        public int ClientID
        {
            get { return _clientID; }
            set { _clientID = value; }
        }

        /// <summary>PanelType</summary>
        public int PanelType
        {
            get { return _panelType; }
            set { _panelType = value; }
        }

        /// <summary>FirmwareVersion</summary>
        public int FirmwareVersion
        {
            get { return _firmwareVersion; }
            set { _firmwareVersion = value; }
        }

        /// <summary>IPAddress</summary>
        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        /// <summary>Port</summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>PhoneNumber1</summary>
        public string PhoneNumber1
        {
            get { return _phoneNumber1; }
            set { _phoneNumber1 = value; }
        }

        /// <summary>PhoneNumber2</summary>
        public string PhoneNumber2
        {
            get { return _phoneNumber2; }
            set { _phoneNumber2 = value; }
        }

        /// <summary>Name</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Address1</summary>
        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; }
        }

        /// <summary>Address2</summary>
        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; }
        }

        /// <summary>Address3</summary>
        public string Address3
        {
            get { return _address3; }
            set { _address3 = value; }
        }

        /// <summary>Town</summary>
        public string Town
        {
            get { return _town; }
            set { _town = value; }
        }

        /// <summary>PostCode</summary>
        public string PostCode
        {
            get { return _postCode; }
            set { _postCode = value; }
        }

        /// <summary>Country</summary>
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        /// <summary>OnSiteLocation</summary>
        public string OnSiteLocation
        {
            get { return _onSiteLocation; }
            set { _onSiteLocation = value; }
        }

        /// <summary>CurrentConfigurationID</summary>
        public int CurrentConfigurationID
        {
            get { return _currentConfigurationID; }
            set { _currentConfigurationID = value; }
        }

        /// <summary>TimeZone</summary>
        public int TimeZone
        {
            get { return _timeZone; }
            set { _timeZone = value; }
        }

        /// <summary>Notes</summary>
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>LastEventLogEntry</summary>
        public DateTime LastEventLogEntry
        {
            get { return _lastEventLogEntry; }
            set { _lastEventLogEntry = value; }
        }

        /// <summary>StartWindow</summary>
        public DateTime StartWindow
        {
            get { return _startWindow; }
            set { _startWindow = value; }
        }

        /// <summary>EndWindow</summary>
        public DateTime EndWindow
        {
            get { return _endWindow; }
            set { _endWindow = value; }
        }

        /// <summary>EntityUid</summary>
        public int EntityUid
        {
            get { return _entityUid; }
            set { _entityUid = value; }
        }

        /// <summary>
        /// The base class calls this to store the subtype's own key; for a panel that key is
        /// PanelUid, so the two always stay the same value.
        /// </summary>
        public override void SetSuperUid(int val)
        {
            _panelUid = val;
        }

        /// <summary>
        /// Returns PanelUid, the same field SetSuperUid writes, so a value set through either route
        /// reads back the same.
        /// </summary>
        public override int GetSuperUid()
        {
            return _panelUid;
        }
    }
}
