using System;

namespace Elnevex.SigNETPro.Business.Entity
{
	/// <summary>
	///     Client Object, sub class of Entity
	/// </summary>
    /// <code language="cs">
    ///     Client anEntity = new Client();
    ///     anEntity.ClientUid = 1;
    ///     Console.WriteLine(anEntity.ClientUid);
    /// </code>
	/// <remarks>
	///     Model class.
	/// </remarks>
    public class Client : Entity
    {
        /// <summary>
        /// Key of the client record; SetSuperUid and GetSuperUid map the base class's subtype uid
        /// onto this field.
        /// </summary>
        private int _clientUid;
        /// <summary>
        /// Stored as an int, so any leading zeros in an account number are not kept.
        /// </summary>
        private int _accountNumber;
        private string _name;
        private string _address1;
        private string _address2;
        private string _address3;
        private string _town;
        private string _postCode;
        private string _country;
        /// <summary>
        /// The remaining contact and address fields are stored exactly as given. A client built
        /// with the default constructor holds null in each of them.
        /// </summary>
        private string _fax;
        private string _email;
        private string _contactName;
        private string _contactPhoneNumber1;
        private string _contactPhoneNumber2;
        private string _contactEmail;
        private string _notes;
        /// <summary>
        /// Stored separately from the base uid and only assigned through the full constructor or
        /// the EntityUid setter.
        /// </summary>
        private int _entityUid;

        /// <summary>
        ///     Default Constructor for the client Object, assigns a default type 
        ///     of client for use when passing the entity to a function by input/
        ///     output parameters, better than checking for a null.
        /// </summary>
        public Client()
        {
            // The base Type is set here so that an empty Client, used as an out or ref
            // placeholder, is already recognisable by type.
            Type = entityType.CLIENT;
        }

        /// <summary>
        ///     Constructor for the Client Object, assigns a default type of
        ///     Client for use when passing the entity to a function by input/output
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
        /// <param name="clientUid">Uid of client</param>
        /// <param name="accountNumber">account number for table ACCOUNT field ACCOUNT_NUMBER</param>
        /// <param name="name">Name of client for table ACCOUNT field NAME</param>
        /// <param name="address1">"" for table ACCOUNT field ADDRESS_1</param>
        /// <param name="address2">"" for table ACCOUNT field ADDRESS_2</param>
        /// <param name="address3">"" for table ACCOUNT field ADDRESS_3</param>
        /// <param name="town">"" for table ACCOUNT field TOWN</param>
        /// <param name="postCode">"" for table ACCOUNT field POST_CODE</param>
        /// <param name="country">"" for table ACCOUNT field COUNTRY</param>
        /// <param name="fax">"" for table ACCOUNT field FAX</param>
        /// <param name="email">"" for table ACCOUNT field EMAIL</param>
        /// <param name="contactName">"" for table ACCOUNT field CONTACT_NAME</param>
        /// <param name="contactPhoneNumber1">"" for table ACCOUNT field CONTACT_PHONE_NUMBER_1</param>
        /// <param name="contactPhoneNumber2">"" for table ACCOUNT field CONTACT_PHONE_NUMBER_2</param>
        /// <param name="contactEmail">Contact email for table ACCOUNT field CONTACT_EMAIL</param>
        /// <param name="notes">Notes</param>
        /// <param name="entityUid">Entity Id</param>
        public Client(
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
            int clientUid,
            int accountNumber,
            string name,
            string address1,
            string address2,
            string address3,
            string town,
            string postCode,
            string country,
            string fax,
            string email,
            string contactName,
            string contactPhoneNumber1,
            string contactPhoneNumber2,
            string contactEmail,
            string notes,
            int entityUid)
            : base(uid, parentUid, id, description, icon, background, iconX, iconY, iconWidth, iconHeight, type, deleted)
        {
            // This runs after the base constructor, so a Client is always typed CLIENT, whatever
            // type argument was passed.
            Type = entityType.CLIENT;
            // The serviceCompanyID argument is accepted but not stored anywhere in Client.
            _clientUid = clientUid;
            _accountNumber = accountNumber;
            _name = name;
            _address1 = address1;
            _address2 = address2;
            _address3 = address3;
            _town = town;
            _postCode = postCode;
            _country = country;
            _fax = fax;
            _email = email;
            _contactName = contactName;
            _contactPhoneNumber1 = contactPhoneNumber1;
            _contactPhoneNumber2 = contactPhoneNumber2;
            _contactEmail = contactEmail;
            _notes = notes;
            _entityUid = entityUid;
        }

        /// <summary>AccountNumber</summary>
        public int AccountNumber
        {
            get { return _accountNumber; }
            set { _accountNumber = value; }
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

        /// <summary>ContactEmail</summary>
        public string ContactEmail
        {
            get { return _contactEmail; }
            set { _contactEmail = value; }
        }

        /// <summary>ContactName</summary>
        public string ContactName
        {
            get { return _contactName; }
            set { _contactName = value; }
        }

        /// <summary>ContactPhoneNumber1</summary>
        public string ContactPhoneNumber1
        {
            get { return _contactPhoneNumber1; }
            set { _contactPhoneNumber1 = value; }
        }

        /// <summary>ContactPhoneNumber2</summary>
        public string ContactPhoneNumber2
        {
            get { return _contactPhoneNumber2; }
            set { _contactPhoneNumber2 = value; }
        }

        /// <summary>Country</summary>
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        /// <summary>EntityUid</summary>
        public int EntityUid
        {
            get { return _entityUid; }
            set { _entityUid = value; }
        }

        /// <summary>Fax</summary>
        public string Fax
        {
            get { return _fax; }
            set { _fax = value; }
        }

        /// <summary>Email</summary>
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>Name</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Notes</summary>
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>PostCode</summary>
        public string PostCode
        {
            get { return _postCode; }
            set { _postCode = value; }
        }

        /// <summary>Town</summary>
        public string Town
        {
            get { return _town; }
            set { _town = value; }
        }

        /// <summary>ClientUid</summary>
        public int ClientUid
        {
            get { return _clientUid; }
            set { _clientUid = value; }
        }

        /// <summary>
        /// The base class stores the subtype key through this method; for a client that key is
        /// ClientUid, so the two are always the same field.
        /// </summary>
        public override void SetSuperUid(int val)
        {
            _clientUid = val;
        }

        /// <summary>
        /// Returns ClientUid, the same field SetSuperUid writes.
        /// </summary>
        public override int GetSuperUid()
        {
            return _clientUid;
        }
    }
}
