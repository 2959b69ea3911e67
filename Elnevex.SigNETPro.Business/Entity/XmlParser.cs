/*
 * Converts business entities (generic, panel, client and service company) and users to and from
 * single self-closing XML elements whose attributes hold the field values. The writer methods
 * build the element text by hand with a StringBuilder. They escape free-text values with
 * SecurityElement.Escape, write DateTime values as tick counts, and write most flags as "1" or
 * "0". GetEntityFromXml reads base attributes until the Type attribute has created the matching
 * subclass. It then hands the reader, still on the first attribute it does not recognise, to
 * GetSuperEntityFromXml, which dispatches on the entity type to an overload that reads every
 * remaining attribute. Every public method catches its own exceptions, logs them through
 * LogManager and returns null instead of throwing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Security;
using System.Xml;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.Business.Entity
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls; each parsing method creates
    /// its own readers and closes them in a finally block.
    /// </summary>
    class XmlParser
    {

        /// <summary>
        /// Writes the base fields shared by every entity as an &lt;Entity&gt; element. Type is
        /// written as the enum's integer value and Deleted as 1 or 0. For example, an entity with
        /// Uid 5, Type value 1 and Deleted true gives &lt;Entity Uid = "5" Type = "1" ... Deleted =
        /// "1" .../&gt;. Spaces around '=' are legal XML. Only string fields are escaped, because
        /// numbers cannot contain markup characters.
        /// </summary>
        public string GetXmlFromEntity(Entity entity)
        {
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("<Entity Uid = \"");
                strBuilder.Append(entity.Uid);
                strBuilder.Append("\" Type = \"");
                strBuilder.Append((int)entity.Type);
                strBuilder.Append("\" ParentUID = \"");
                strBuilder.Append(entity.ParentID);
                strBuilder.Append("\" ID = \"");
                // Escape turns <, >, &, " and ' into entity references, so a value such as Smith
                // "A" & Co cannot end the double-quoted attribute early or break the element.
                strBuilder.Append(SecurityElement.Escape(entity.ID));
                strBuilder.Append("\" Description = \"");
                strBuilder.Append(SecurityElement.Escape(entity.Description));
                strBuilder.Append("\" IconX = \"");
                strBuilder.Append(entity.IconX);
                strBuilder.Append("\" IconY = \"");
                strBuilder.Append(entity.IconY);
                strBuilder.Append("\" IconWidth = \"");
                strBuilder.Append(entity.IconWidth);
                strBuilder.Append("\" IconHeight = \"");
                strBuilder.Append(entity.IconHeight);
                strBuilder.Append("\" Deleted = \"");
                // The flag is written as "1" or "0" rather than the "True" or "False" that
                // appending a bool would give.
                if (entity.Deleted)
                {
                    strBuilder.Append("1");
                }
                else
                {
                    strBuilder.Append("0");
                }
                strBuilder.Append("\" Icon = \"");
                strBuilder.Append(SecurityElement.Escape(entity.Icon));
                strBuilder.Append("\" Background = \"");
                strBuilder.Append(SecurityElement.Escape(entity.Background));
                strBuilder.Append("\"/>");

                // The result is one element with no children and no XML declaration, ready to be
                // embedded in a larger document or passed to a parser.
                return strBuilder.ToString();
            }
            catch (Exception e)
            {
                // Any exception, for instance from a null entity, is logged and turned into a null
                // result, so callers must check for null instead of catching.
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetXmlFromEntity-Entity: " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Writes a panel as a &lt;Panel&gt; element. Uid carries PanelUid, the id the panel reader
        /// stores back into PanelUid, while EntityUid carries the panel's link to its base entity.
        /// Integer fields are appended as plain numbers and free text is escaped.
        /// </summary>
        public string GetXmlFromEntity(Panel panel)
        {

            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("<Panel EntityUid = \"");
                strBuilder.Append(panel.EntityUid);
                strBuilder.Append("\" Uid = \"");
                strBuilder.Append(panel.PanelUid);
                strBuilder.Append("\" InstallationID = \"");
                strBuilder.Append(panel.InstallationID);
                strBuilder.Append("\" ClientID = \"");
                strBuilder.Append(panel.ClientID);
                strBuilder.Append("\" PanelType = \"");
                strBuilder.Append(panel.PanelType);
                strBuilder.Append("\" FirmwareVersion = \"");
                strBuilder.Append(panel.FirmwareVersion);
                strBuilder.Append("\" IPAddress = \"");
                strBuilder.Append(SecurityElement.Escape(panel.IPAddress));
                strBuilder.Append("\" Port = \"");
                strBuilder.Append(panel.Port);
                strBuilder.Append("\" PhoneNumber1 = \"");
                strBuilder.Append(SecurityElement.Escape(panel.PhoneNumber1));
                strBuilder.Append("\" PhoneNumber2 = \"");
                strBuilder.Append(SecurityElement.Escape(panel.PhoneNumber2));
                strBuilder.Append("\" Name = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Name));
                strBuilder.Append("\" Address1 = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Address1));
                strBuilder.Append("\" Address2 = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Address2));
                strBuilder.Append("\" Address3 = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Address3));
                strBuilder.Append("\" Town = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Town));
                strBuilder.Append("\" PostCode = \"");
                strBuilder.Append(SecurityElement.Escape(panel.PostCode));
                strBuilder.Append("\" Country = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Country));
                strBuilder.Append("\" OnSiteLocation = \"");
                strBuilder.Append(SecurityElement.Escape(panel.OnSiteLocation));
                strBuilder.Append("\" CurrentConfigurationID = \"");
                strBuilder.Append(panel.CurrentConfigurationID);
                strBuilder.Append("\" TimeZone = \"");
                strBuilder.Append(panel.TimeZone);
                strBuilder.Append("\" Notes = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Notes));
                strBuilder.Append("\" LastEventLogEntry = \"");
                // DateTime values are written as Ticks, the count of 100-nanosecond intervals
                // since DateTime.MinValue, so DateTime.MinValue becomes "0". The panel reader
                // rebuilds them with new DateTime(long). The DateTimeKind is not written, so it is
                // not carried over.
                strBuilder.Append(panel.LastEventLogEntry.Ticks);
                strBuilder.Append("\" StartWindow = \"");
                strBuilder.Append(panel.StartWindow.Ticks);
                strBuilder.Append("\" EndWindow = \"");
                strBuilder.Append(panel.EndWindow.Ticks);
                strBuilder.Append("\" Password = \"");
                strBuilder.Append(SecurityElement.Escape(panel.Password));
                strBuilder.Append("\" InSyncWithPanel = \"");
                // Both panel flags are written as 1 or 0. The panel reader parses them as
                // integers, where 0 means false.
                if (panel.InSyncWithPanel)
                {
                    strBuilder.Append("1");
                }
                else
                {
                    strBuilder.Append("0");
                }
                strBuilder.Append("\" TimeSync = \"");
                if (panel.TimeSync)
                {
                    strBuilder.Append("1");
                }
                else
                {
                    strBuilder.Append("0");
                }
                strBuilder.Append("\" ServiceCompany = \"");
                // The service company link is written from ServiceCompanyID under the attribute
                // name ServiceCompany, the name the panel reader matches.
                strBuilder.Append(panel.ServiceCompanyID);
                strBuilder.Append("\"/>");

                return strBuilder.ToString();
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetXmlFromEntity-Panel: " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Writes a client as a &lt;Client&gt; element. Uid carries ClientUid, which the client
        /// reader stores back into ClientUid. Every text field, including contact details and
        /// notes, is escaped.
        /// </summary>
        public string GetXmlFromEntity(Client client)
        {

            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("<Client EntityUid = \"");
                strBuilder.Append(client.EntityUid);
                strBuilder.Append("\" Uid = \"");
                strBuilder.Append(client.ClientUid);
                strBuilder.Append("\" AccountNumber = \"");
                // AccountNumber is appended as a number and read back with Int32.Parse, so it
                // needs no escaping.
                strBuilder.Append(client.AccountNumber);
                strBuilder.Append("\" Name = \"");
                strBuilder.Append(SecurityElement.Escape(client.Name));
                strBuilder.Append("\" Address1 = \"");
                strBuilder.Append(SecurityElement.Escape(client.Address1));
                strBuilder.Append("\" Address2 = \"");
                strBuilder.Append(SecurityElement.Escape(client.Address2));
                strBuilder.Append("\" Address3 = \"");
                strBuilder.Append(SecurityElement.Escape(client.Address3));
                strBuilder.Append("\" Town = \"");
                strBuilder.Append(SecurityElement.Escape(client.Town));
                strBuilder.Append("\" PostCode = \"");
                strBuilder.Append(SecurityElement.Escape(client.PostCode));
                strBuilder.Append("\" Country = \"");
                strBuilder.Append(SecurityElement.Escape(client.Country));
                strBuilder.Append("\" Fax = \"");
                strBuilder.Append(SecurityElement.Escape(client.Fax));
                strBuilder.Append("\" Email = \"");
                strBuilder.Append(SecurityElement.Escape(client.Email));
                strBuilder.Append("\" ContactName = \"");
                strBuilder.Append(SecurityElement.Escape(client.ContactName));
                strBuilder.Append("\" ContactPhoneNumber1 = \"");
                strBuilder.Append(SecurityElement.Escape(client.ContactPhoneNumber1));
                strBuilder.Append("\" ContactPhoneNumber2 = \"");
                strBuilder.Append(SecurityElement.Escape(client.ContactPhoneNumber2));
                strBuilder.Append("\" ContactEmail = \"");
                strBuilder.Append(SecurityElement.Escape(client.ContactEmail));
                strBuilder.Append("\" Notes = \"");
                strBuilder.Append(SecurityElement.Escape(client.Notes));
                strBuilder.Append("\"/>");

                return strBuilder.ToString();
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetXmlFromEntity-Client: " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Writes a service company as a &lt;ServiceCompany&gt; element. Uid carries
        /// ServiceCompanyUid and CompanyID is written as a plain number.
        /// </summary>
        public string GetXmlFromEntity(ServiceCompany serviceCompany)
        {

            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("<ServiceCompany EntityUid = \"");
                strBuilder.Append(serviceCompany.EntityUid);
                strBuilder.Append("\" Uid = \"");
                strBuilder.Append(serviceCompany.ServiceCompanyUid);
                strBuilder.Append("\" CompanyID = \"");
                strBuilder.Append(serviceCompany.CompanyID);
                strBuilder.Append("\" CompanyName = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.CompanyName));
                strBuilder.Append("\" Address1 = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Address1));
                strBuilder.Append("\" Address2 = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Address2));
                strBuilder.Append("\" Address3 = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Address3));
                strBuilder.Append("\" Town = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Town));
                strBuilder.Append("\" PostCode = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.PostCode));
                strBuilder.Append("\" Country = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Country));
                strBuilder.Append("\" Phone = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Phone));
                strBuilder.Append("\" Fax = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Fax));
                strBuilder.Append("\" Email = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Email));
                strBuilder.Append("\" Notes = \"");
                strBuilder.Append(SecurityElement.Escape(serviceCompany.Notes));
                strBuilder.Append("\" CompanyLogo = \"");
                // CompanyLogo is written as escaped text like the other string fields, so the
                // whole logo string ends up inside one attribute value.
                strBuilder.Append(SecurityElement.Escape(serviceCompany.CompanyLogo));
                strBuilder.Append("\"/>");

                return strBuilder.ToString();
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetXmlFromEntity-ServiceCompany: " + e.ToString());
                return null;
            }
        }
        /// <summary>
        /// Every element named Entity is read in document order, and a later element's Type
        /// attribute replaces the entity built so far, so with several elements the last one wins.
        /// Returns null when an Entity element has no attributes, when no Entity element is found,
        /// or when any value in the base attributes fails to parse.
        /// </summary>
        public Entity GetEntityFromXml(string xml)
        {
            XmlReader reader = null;
            StringReader stringReader = null;
            int uid;
            Entity entity = null;

            try
            {
                // uid holds the EntityUid value until Type creates the object. An EntityUid that
                // comes after Type is never copied into the entity.
                uid = 0;
                // Bare ampersands are turned into "&amp;" before XmlReader sees them, because the
                // reader rejects a lone "&". Ampersands that already start an entity or character
                // reference are left as they are. For example, "A & B" becomes "A &amp; B", while
                // "&lt;" and "&#38;" are unchanged.
                xml = Regex.Replace(xml, "&(?!(?:amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)", "&amp;");
                // Both readers are closed in the finally block on every path, including the early
                // return of null.
                stringReader = new StringReader(xml);
                reader = XmlReader.Create(stringReader);

                // Read walks every node in the document; only start or empty elements named Entity
                // are handled and all other nodes are passed over.
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.Element) && reader.Name.Equals("Entity"))
                    {
                        // An Entity element with no attributes ends the parse at once with null,
                        // even if an earlier element had already built an entity.
                        if (reader.AttributeCount > 0)
                        {
                            // The first MoveToNextAttribute moves from the element onto its first
                            // attribute and each later call moves one attribute on, so i only
                            // counts steps while reader.Name gives the current attribute.
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                if (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "EntityUid":
                                            uid = Int32.Parse(reader.Value);
                                            break;
                                        case "Type":
                                            // Int32.Parse throws on a non-numeric Type, which
                                            // reaches the outer catch. A value that matches none
                                            // of the four cases leaves entity null if no earlier
                                            // element created one, so the assignment to entity.Uid
                                            // throws and null is returned.
                                            int type = Int32.Parse(reader.Value);
                                            switch (type)
                                            {
                                                case (int)Entity.entityType.GENERIC:
                                                    entity = new Elnevex.SigNETPro.Business.Entity.Generic();
                                                    break;
                                                case (int)Entity.entityType.PANEL:
                                                    entity = new Panel();
                                                    break;
                                                case (int)Entity.entityType.CLIENT:
                                                    entity = new Client();
                                                    break;
                                                case (int)Entity.entityType.SERVICECOMPANY:
                                                    entity = new ServiceCompany();
                                                    break;
                                            }
                                            // The uid captured from an earlier EntityUid attribute
                                            // is applied here; for example, EntityUid = "7"
                                            // followed by Type = "2" gives Uid 7. If there was no
                                            // EntityUid attribute, Uid is 0.
                                            entity.Uid = uid;
                                            break;
                                        case "ParentUID":
                                            // ParentUID, ID, Description and Deleted all need the
                                            // entity to exist, so Type must come before them.
                                            // Otherwise entity is null, the NullReferenceException
                                            // reaches the outer catch, and the parse returns null.
                                            entity.ParentID = Int32.Parse(reader.Value);
                                            break;
                                        case "ID":
                                            entity.ID = reader.Value;
                                            break;
                                        case "Description":
                                            entity.Description = reader.Value;
                                            break;
                                        case "Deleted":
                                            // Boolean.Parse accepts only true or false, in any
                                            // letter case and with surrounding white space. Any
                                            // other text throws, and the whole parse returns null.
                                            entity.Deleted = Boolean.Parse(reader.Value);
                                            break;
                                        default:
                                            // Any other attribute name hands the rest of the
                                            // element to the type-specific reader, with the reader
                                            // still on this attribute so that it is read there
                                            // too. The bool result is not checked here: a failed
                                            // sub-parse leaves the entity partly filled, and the
                                            // entity is still returned.
                                            this.GetSuperEntityFromXml(reader, entity);
                                            i = reader.AttributeCount; // work around to exit loop parsing worked xml (assumes we are being fed the accurate xml)                                           
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                // place blank bytes - There is no entry for these yet
                entity.Background = string.Empty;
                entity.Icon = string.Empty;

                // Reaching here needs an entity. When the xml had no Entity element, entity is
                // still null, so the Background assignment above throws and the catch returns null
                // instead.
                return entity;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ParameterServer.GetEntityFromXml parsing xml to entity " + e.ToString());
                return null;
            }
            finally
            {
                // Closing happens in finally, so the readers are released whether the method
                // returns an entity, returns null early, or lands in the catch.
                if (reader != null) { reader.Close(); }
                if (stringReader != null) { stringReader.Close(); }
            }
        }
        /// <summary>
        /// Dispatches on entity.Type to the overload for the concrete class; the cast picks the
        /// overload at compile time. A cast that does not fit the object's class throws and the
        /// catch returns false, as does a null entity. A GENERIC entity has no extra fields, so its
        /// remaining attributes are skipped. Returns true even when the chosen overload returns
        /// false.
        /// </summary>
        private bool GetSuperEntityFromXml(XmlReader xmlReader, Entity entity)
        {
            try
            {
                switch (entity.Type)
                {
                    case Entity.entityType.PANEL:
                        this.GetSuperEntityFromXml(xmlReader, (Panel)entity);
                        break;
                    case Entity.entityType.CLIENT:
                        this.GetSuperEntityFromXml(xmlReader, (Client)entity);
                        break;
                    case Entity.entityType.SERVICECOMPANY:
                        this.GetSuperEntityFromXml(xmlReader, (ServiceCompany)entity);
                        break;
                    case Entity.entityType.GENERIC:
                        break;
                }
                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ParameterServer.GetSuperEntityFromXml parsing xml to entity " + e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Reads attributes starting with the one the reader is already on, which is why a do-while
        /// is used. A while loop would call MoveToNextAttribute first and skip that attribute. The
        /// loop stops after the last attribute, when MoveToNextAttribute returns false and leaves
        /// the reader where it was.
        /// </summary>
        private bool GetSuperEntityFromXml(XmlReader xmlReader, Client client)
        {
            try
            {
                do
                {
                    // The first value that fails to parse, such as an AccountNumber of "12a", logs
                    // an error and returns false. Attributes after it are not read, and fields
                    // already set keep their new values.
                    try
                    {
                        switch (xmlReader.Name)
                        {
                            case "AccountNumber":
                                client.AccountNumber = Int32.Parse(xmlReader.Value);
                                break;
                            case "Name":
                                client.Name = xmlReader.Value;
                                break;
                            case "Address1":
                                client.Address1 = xmlReader.Value;
                                break;
                            case "Address2":
                                client.Address2 = xmlReader.Value;
                                break;
                            case "Address3":
                                client.Address3 = xmlReader.Value;
                                break;
                            case "Town":
                                client.Town = xmlReader.Value;
                                break;
                            case "PostCode":
                                client.PostCode = xmlReader.Value;
                                break;
                            case "Country":
                                client.Country = xmlReader.Value;
                                break;
                            case "Fax":
                                client.Fax = xmlReader.Value;
                                break;
                            case "Email":
                                client.Email = xmlReader.Value;
                                break;
                            case "ContactName":
                                client.ContactName = xmlReader.Value;
                                break;
                            case "ContactPhoneNumber1":
                                client.ContactPhoneNumber1 = xmlReader.Value;
                                break;                            
                            case "ContactPhoneNumber2":
                                client.ContactPhoneNumber2 = xmlReader.Value;
                                break;
                            case "ContactEmail":
                                client.ContactEmail = xmlReader.Value;
                                break;
                            case "Notes":
                                client.Notes = xmlReader.Value;
                                break;
                            // Uid here is the client's own id and goes into ClientUid, not into
                            // the base Uid set from EntityUid.
                            case "Uid":
                                client.ClientUid = Int32.Parse(xmlReader.Value);
                                break;
                            // Unknown names are logged as warnings and skipped, so parsing
                            // continues. An attribute the writer emits without a matching case
                            // here is dropped on the way back in.
                            default:
                                LogManager.Instance.log(abLogger.typeLog.WARNING, 1u, "XmlParser.GetSuperEntityFromXml:Client - unrecognised field for client " + xmlReader.Name);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetSuperEntityFromXml:Client parsing xml to client " + e.ToString());
                        return false;
                    }
                } while (xmlReader.MoveToNextAttribute());
                // After all attributes are read, the base Uid, which GetEntityFromXml set from
                // EntityUid, is copied into EntityUid.
                client.EntityUid = client.Uid;
                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetSuperEntityFromXml:Client parsing xml to client " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same read pattern as the client overload. Integer fields use Int32.Parse, date fields
        /// parse a tick count with long.Parse, and only the two flags fall back to a value instead
        /// of failing the parse.
        /// </summary>
        private bool GetSuperEntityFromXml(XmlReader xmlReader, Panel panel)
        {
            try
            {
                do
                {
                    try
                    {
                        switch (xmlReader.Name)
                        {
                            case "Uid":
                                // Uid here is the panel's own id and goes into PanelUid; the base
                                // Uid is kept separately.
                                panel.PanelUid = Int32.Parse(xmlReader.Value);
                                break;
                            case "ClientID":
                                panel.ClientID = Int32.Parse(xmlReader.Value);
                                break;
                            case "PanelType":
                                panel.PanelType = Int32.Parse(xmlReader.Value);
                                break;
                            case "FirmwareVersion":
                                panel.FirmwareVersion = Int32.Parse(xmlReader.Value);
                                break;
                            case "IPAddress":
                                panel.IPAddress = xmlReader.Value;
                                break;
                            case "Port":
                                panel.Port = Int32.Parse(xmlReader.Value);
                                break;
                            case "PhoneNumber1":
                                panel.PhoneNumber1 = xmlReader.Value;
                                break;
                            case "PhoneNumber2":
                                panel.PhoneNumber2 = xmlReader.Value;
                                break;
                            case "Name":
                                panel.Name = xmlReader.Value;
                                break;
                            case "Address1":
                                panel.Address1 = xmlReader.Value;
                                break;
                            case "Address2":
                                panel.Address2 = xmlReader.Value;
                                break;
                            case "Address3":
                                panel.Address3 = xmlReader.Value;
                                break;
                            case "Town":
                                panel.Town = xmlReader.Value;
                                break;
                            case "PostCode":
                                panel.PostCode = xmlReader.Value;
                                break;
                            case "Country":
                                panel.Country = xmlReader.Value;
                                break;
                            case "OnSiteLocation":
                                panel.OnSiteLocation = xmlReader.Value;
                                break;
                            case "CurrentConfigurationID":
                                panel.CurrentConfigurationID = Int32.Parse(xmlReader.Value);
                                break;
                            case "TimeZone":
                                panel.TimeZone = Int32.Parse(xmlReader.Value);
                                break;
                            case "Notes":
                                panel.Notes = xmlReader.Value;
                                break;
                            case "LastEventLogEntry":
                                // The value is a tick count, so "0" gives DateTime.MinValue. A
                                // negative or too-large count makes the DateTime constructor throw
                                // ArgumentOutOfRangeException, which the inner catch turns into a
                                // false result.
                                panel.LastEventLogEntry = new DateTime(long.Parse(xmlReader.Value));
                                break;
                            case "StartWindow":
                                panel.StartWindow = new DateTime(long.Parse(xmlReader.Value));
                                break;
                            case "EndWindow":
                                panel.EndWindow = new DateTime(long.Parse(xmlReader.Value));
                                break;
                            // EntityUID, spelled with capital ID, sets EntityUid, but the
                            // assignment after the loop replaces it with the base Uid.
                            case "EntityUID":
                                panel.EntityUid = Int32.Parse(xmlReader.Value);
                                break;
                            case "Password":
                                panel.Password = xmlReader.Value;
                                break;
                            case "InSyncWithPanel":
                                // A value of 0 gives false and any other integer gives true, so
                                // "2" gives true. Text that is not an integer, such as "True",
                                // gives false rather than failing the whole parse.
                                try
                                {
                                    if (Int32.Parse(xmlReader.Value) == 0)
                                    {
                                        panel.InSyncWithPanel = false;
                                    }
                                    else
                                    {
                                        panel.InSyncWithPanel = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    panel.InSyncWithPanel = false;
                                }
                                break;
                            case "TimeSync":
                                try
                                {
                                    if (Int32.Parse(xmlReader.Value) == 0)
                                    {
                                        panel.TimeSync = false;
                                    }
                                    else
                                    {
                                        panel.TimeSync = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    panel.TimeSync = false;
                                }
                                break;
                            case "InstallationID":
                                panel.InstallationID = Int32.Parse(xmlReader.Value);
                                break;
                            case "ServiceCompany":
                                // The ServiceCompany attribute holds the numeric id of the linked
                                // service company and is stored as ServiceCompanyID.
                                panel.ServiceCompanyID = Int32.Parse(xmlReader.Value);
                                break;
                            default:
                                // Unknown names are logged as warnings and skipped so the
                                // remaining attributes are still read.
                                LogManager.Instance.log(abLogger.typeLog.WARNING, 1u, "XmlParser.GetSuperEntityFromXml:Panel - unrecognised field for client " + xmlReader.Name);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetSuperEntityFromXml:Panel parsing xml to client " + e.ToString());
                        return false;
                    }
                } while (xmlReader.MoveToNextAttribute());
                // After the loop the base Uid overwrites EntityUid, whatever an EntityUID
                // attribute had set.
                panel.EntityUid = panel.Uid;
                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetSuperEntityFromXml:Panel parsing xml to client " + e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Same read pattern as the client and panel overloads: it starts at the current attribute,
        /// a parse failure stops the loop with false, and unknown names are only logged.
        /// </summary>
        private bool GetSuperEntityFromXml(XmlReader xmlReader, ServiceCompany serviceCompany)
        {
            try
            {
                do
                {
                    try
                    {
                        switch (xmlReader.Name)
                        {
                            case "Uid":
                                // Uid here is the company's own id and goes into
                                // ServiceCompanyUid.
                                serviceCompany.ServiceCompanyUid = Int32.Parse(xmlReader.Value);
                                break;
                            case "CompanyID":
                                serviceCompany.CompanyID = Int32.Parse(xmlReader.Value);
                                break;
                            case "CompanyName":
                                serviceCompany.CompanyName = xmlReader.Value;
                                break;
                            case "Address1":
                                serviceCompany.Address1 = xmlReader.Value;
                                break;
                            case "Address2":
                                serviceCompany.Address2 = xmlReader.Value;
                                break;
                            case "Address3":
                                serviceCompany.Address3 = xmlReader.Value;
                                break;
                            case "Town":
                                serviceCompany.Town = xmlReader.Value;
                                break;
                            case "PostCode":
                                serviceCompany.PostCode = xmlReader.Value;
                                break;
                            case "Country":
                                serviceCompany.Country = xmlReader.Value;
                                break;
                            case "Phone":
                                serviceCompany.Phone = xmlReader.Value;
                                break;
                            case "Fax":
                                serviceCompany.Fax = xmlReader.Value;
                                break;
                            case "Email":
                                serviceCompany.Email = xmlReader.Value;
                                break;
                            case "Notes":
                                serviceCompany.Notes = xmlReader.Value;
                                break;
                            case "EntityUID":
                                serviceCompany.EntityUid = Int32.Parse(xmlReader.Value);
                                break;
                            case "CompanyLogo":
                                serviceCompany.CompanyLogo = xmlReader.Value;
                                break;
                            default:
                                LogManager.Instance.log(abLogger.typeLog.WARNING, 1u, "XmlParser.GetSuperEntityFromXml:ServiceCompany - unrecognised field for client " + xmlReader.Name);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetSuperEntityFromXml:ServiceCompany parsing xml to client " + e.ToString());
                        return false;
                    }
                } while (xmlReader.MoveToNextAttribute());
                // After the loop the base Uid overwrites EntityUid, whatever an EntityUID
                // attribute had set.
                serviceCompany.EntityUid = serviceCompany.Uid;
                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetSuperEntityFromXml:ServiceCompany parsing xml to client " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes a user as a &lt;User&gt; element. Dates are written as tick counts and Type as
        /// the enum's integer value, matching what GetUserFromXml parses back.
        /// </summary>
        public string GetXmlFromUser(Elnevex.SigNETPro.TechnicalServices.UserManagement.User user)
        {
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("<User Active = \"");
                // Appending a bool writes "True" or "False", which is the form Boolean.Parse in
                // GetUserFromXml accepts.
                strBuilder.Append(user.Active);
                strBuilder.Append("\" ContactNo = \"");
                strBuilder.Append(SecurityElement.Escape(user.ContactNo));
                strBuilder.Append("\" Department = \"");
                strBuilder.Append(SecurityElement.Escape(user.Department));
                strBuilder.Append("\" Email = \"");
                strBuilder.Append(SecurityElement.Escape(user.Email));
                strBuilder.Append("\" FullName = \"");
                strBuilder.Append(SecurityElement.Escape(user.FullName));
                strBuilder.Append("\" Notes = \"");
                strBuilder.Append(SecurityElement.Escape(user.Notes));
                strBuilder.Append("\" Password = \"");
                strBuilder.Append(SecurityElement.Escape(user.Password));
                strBuilder.Append("\" PasswordChangeDate = \"");
                strBuilder.Append(user.PasswordChangeDate.Ticks);
                strBuilder.Append("\" Title = \"");
                strBuilder.Append(SecurityElement.Escape(user.Title));
                strBuilder.Append("\" Type = \"");
                // The enum is cast to int, so the attribute holds a number such as "0" rather than
                // the member name.
                strBuilder.Append((int)user.Type);
                strBuilder.Append("\" UserID = \"");
                strBuilder.Append(user.UserID);
                strBuilder.Append("\" UserName = \"");
                strBuilder.Append(SecurityElement.Escape(user.UserName));
                strBuilder.Append("\" ValidFrom = \"");
                strBuilder.Append(user.ValidFrom.Ticks);
                strBuilder.Append("\" ValidTo = \"");
                strBuilder.Append(user.ValidTo.Ticks);
                strBuilder.Append("\"/>");

                return strBuilder.ToString();
            }
            catch (Exception e)
            {
                // Any exception is logged and the method returns null instead of a partial
                // element.
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetXmlFromUser: " + e.ToString());
                return null;
            }
        }
        /// <summary>
        /// Each &lt;User&gt; element creates a new User, so with several elements the last one is
        /// returned, and with none the result is null. Attribute names without a case are ignored
        /// without any log entry.
        /// </summary>
        public Elnevex.SigNETPro.TechnicalServices.UserManagement.User GetUserFromXml(string xml)
        {
            XmlReader reader = null;
            StringReader stringReader = null;

            try
            {                
                stringReader = new StringReader(xml);
                reader = XmlReader.Create(stringReader);
                Elnevex.SigNETPro.TechnicalServices.UserManagement.User user = null;
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.Element) && reader.Name.Equals("User"))
                    {
                        // A User element with no attributes still yields a User, holding whatever
                        // defaults its constructor sets.
                        user = new Elnevex.SigNETPro.TechnicalServices.UserManagement.User();
                        if (reader.AttributeCount > 0)
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                if (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "Active":
                                            // Boolean.Parse throws on anything but true or false,
                                            // and the outer catch then returns null for the whole
                                            // user.
                                            user.Active = Boolean.Parse(reader.Value);
                                            break;
                                        case "ContactNo":
                                            user.ContactNo = reader.Value;
                                            break;
                                        case "Department":
                                            user.Department = reader.Value;
                                            break;
                                        case "Email":
                                            user.Email = reader.Value;
                                            break;
                                        case "Type":
                                            // Casting an int to an enum never throws, so any
                                            // integer is stored even if it names no member. Only
                                            // non-numeric text falls back to the default value,
                                            // which is 0.
                                            try
                                            {
                                                user.Type = (Elnevex.SigNETPro.TechnicalServices.UserManagement.User.userTypes)Int32.Parse(reader.Value);
                                            }
                                            catch (Exception)
                                            {
                                                user.Type = default(Elnevex.SigNETPro.TechnicalServices.UserManagement.User.userTypes);
                                            }
                                            break;
                                        case "FullName":
                                            user.FullName = reader.Value;
                                            break;
                                        case "Notes":
                                            user.Notes = reader.Value;
                                            break;
                                        case "Password":
                                            user.Password = reader.Value;
                                            break;
                                        case "PasswordChangeDate":
                                            // A value that is not a number, or a tick count
                                            // outside DateTime's range, is swallowed, and the User
                                            // keeps whatever date it already had.
                                            try
                                            {
                                                user.PasswordChangeDate = new DateTime( long.Parse(reader.Value));
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            break;
                                        case "Title":
                                            user.Title = reader.Value;
                                            break;
                                        case "UserID":
                                            // UserID has no local catch, so a bad value makes the
                                            // whole method return null.
                                            user.UserID = Int32.Parse(reader.Value);
                                            break;
                                        case "UserName":
                                            user.UserName = reader.Value;
                                            break;
                                        case "ValidFrom":
                                           try
                                            {
                                                user.ValidFrom =  new DateTime( long.Parse(reader.Value));
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            break;
                                        case "ValidTo":
                                            try
                                            {
                                                user.ValidTo = new DateTime( long.Parse(reader.Value));
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // user is still null here when no User element was found.
                return user;
            }
            catch (Exception e)
            {
                // Parse failures that reach here end with a logged error and a null result, even
                // if a user was partly built.
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "XmlParser.GetUserFromXml, error parsing xml vlaues " + e.ToString());
                return null;
            }
            finally
            {
                // Both readers are closed on every path, whether the method returns a user or
                // null.
                if (reader != null) { reader.Close(); }
                if (stringReader != null) { stringReader.Close(); }
            }
        }

    }
}
