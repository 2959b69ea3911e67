/*
 * Converts user records between a flat XML form and User objects, logging and returning a failure
 * value instead of throwing. GetUserFromXml walks a string of XML, builds a User from the
 * attributes of each User element and passes it to ClientUserManager to add or update.
 * GetXmlFromUser writes one User back as a single self-closing element, using the attribute names
 * and value formats the reader accepts. Dates travel as tick counts and the user type as its
 * integer value, so the two methods read back what the other writes. Both are reached through the
 * shared Instance.
 */
using System;
using System.IO;
using System.Security;
using System.Xml;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.UIServices.ClientUserManager
{
    public class XmlParser
    {
        /// <summary>
        /// Declared volatile so that a thread which sees a non-null reference under double-checked
        /// locking also sees the fully constructed object.
        /// </summary>
        private static volatile XmlParser _instance;
        private static object _syncLock = new object();

        /// <summary>
        /// Creates the shared parser on first access. The second null check inside the lock stops
        /// two threads that both passed the first check from each building their own instance.
        /// </summary>
        public static XmlParser Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        if (_instance == null)
                            _instance = new XmlParser();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns true when the whole string was read, even if it held no User element. Returns
        /// false, after logging, when reading fails or Active or UserID cannot be parsed. Users
        /// completed before such a failure have already been passed on and stay added or updated.
        /// Null or empty input makes the reader throw, and the outer catch turns that into false.
        /// </summary>
        public bool GetUserFromXml(string xml, bool newUser)
        {
            XmlReader xmlReader = null;
            StringReader strReader = null;
            try
            {
                strReader = new StringReader(xml);

                xmlReader = XmlReader.Create(strReader);

                User user = null;

                // Every User element at any depth yields one User, and these are handled in
                // document order.
                while (xmlReader.Read())
                {
                    if ((xmlReader.NodeType == XmlNodeType.Element) &&
                        (xmlReader.Name.Equals("User"))
                        )
                    {
                        user = new User();

                        // An element with no attributes is skipped entirely and never reaches
                        // addUser or updateUser.
                        if (xmlReader.AttributeCount > 0)
                        {
                            for (int i = 0; i < xmlReader.AttributeCount; i++)
                            {
                                // Steps onto each attribute in turn. After the loop the reader
                                // sits on the last attribute, and the next Read continues with the
                                // node after the element.
                                if (xmlReader.MoveToNextAttribute())
                                {
                                    try
                                    {
                                        // Attribute names that are not listed fall to default and
                                        // are ignored, so extra attributes do no harm.
                                        switch (xmlReader.Name)
                                        {
                                            case "Active":
                                                // Boolean.Parse accepts "True" or "false" in any
                                                // letter case. Any other text throws and ends the
                                                // whole call through the catch below.
                                                user.Active = Boolean.Parse(xmlReader.Value);
                                                break;
                                            case "ContactNo":
                                                user.ContactNo = xmlReader.Value;
                                                break;
                                            case "Department":
                                                user.Department = xmlReader.Value;
                                                break;
                                            case "Email":
                                                user.Email = xmlReader.Value;
                                                break;
                                            case "Type":
                                                // A non-numeric Type falls back to userTypes.User
                                                // instead of failing. A number outside the enum is
                                                // still cast without a check.
                                                try
                                                {
                                                    user.Type = (User.userTypes)Int32.Parse(xmlReader.Value);
                                                }
                                                catch (Exception) { user.Type = User.userTypes.User; }
                                                break;
                                            case "FullName":
                                                user.FullName = xmlReader.Value;
                                                break;
                                            case "Notes":
                                                user.Notes = xmlReader.Value;
                                                break;
                                            case "Password":
                                                user.Password = xmlReader.Value;
                                                break;
                                            case "PasswordChangeDate":
                                                // The value is a tick count as written by
                                                // GetXmlFromUser, so "0" gives DateTime.MinValue.
                                                // Bad or out-of-range text is ignored, and the field
                                                // keeps whatever value the new User started with.
                                                try
                                                {
                                                    user.PasswordChangeDate = new DateTime(Int64.Parse(xmlReader.Value));
                                                }
                                                catch (Exception) { }
                                                break;
                                            case "Title":
                                                user.Title = xmlReader.Value;
                                                break;
                                            case "UserID":
                                                // As with Active, a UserID that is not an integer
                                                // ends the call and returns false.
                                                user.UserID = Int32.Parse(xmlReader.Value);
                                                break;
                                            case "UserName":
                                                user.UserName = xmlReader.Value;
                                                break;
                                            case "ValidFrom":
                                                try
                                                {
                                                    user.ValidFrom = new DateTime(Int64.Parse(xmlReader.Value));
                                                }
                                                catch (Exception) { }
                                                break;
                                            case "ValidTo":
                                                try
                                                {
                                                    user.ValidTo = new DateTime(Int64.Parse(xmlReader.Value));
                                                }
                                                catch (Exception) { }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "XmlParser.GetUserFromXml, error parsing xml values " + ex.ToString());
                                        return false;
                                    }
                                }
                            }
                            // newUser chooses between the two manager calls; both pass false as
                            // their second argument.
                            if (newUser)
                                ClientUserManager.Instance.addUser(user, false);
                            else
                                ClientUserManager.Instance.updateUser(user, false);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "XmlParser.GetClientFromXml, error parsing xml vlaues " + e.ToString());
                return false;
            }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
                if (strReader != null)
                    strReader.Close();
            }
        }

        /// <summary>
        /// Returns null after logging if anything throws, for instance when user is null. For
        /// example, an active user with ID 5 yields text that starts &lt;User Active = "True",
        /// contains UserID = "5" and ends with "/&gt;".
        /// </summary>
        public string GetXmlFromUser(User user)
        {
            try
            {
                string xml = string.Empty;
                xml += "<User Active = \"";
                xml += user.Active.ToString();
                xml += "\" ContactNo = \"";
                // SecurityElement.Escape turns &, <, >, " and ' into entities, so a value cannot
                // end the quoted attribute early.
                xml += SecurityElement.Escape(user.ContactNo);
                xml += "\" Department = \"";
                xml += SecurityElement.Escape(user.Department);
                xml += "\" Email = \"";
                xml += SecurityElement.Escape(user.Email);
                xml += "\" FullName = \"";
                xml += SecurityElement.Escape(user.FullName);
                xml += "\" Notes = \"";
                xml += SecurityElement.Escape(user.Notes);
                xml += "\" Password = \"";
                xml += SecurityElement.Escape(user.Password);
                xml += "\" PasswordChangeDate = \"";
                // Written as Ticks rather than a formatted date, so the reader's new
                // DateTime(Int64.Parse(...)) restores the exact value.
                xml += user.PasswordChangeDate.Ticks.ToString();
                xml += "\" Title = \"";
                xml += SecurityElement.Escape(user.Title);
                xml += "\" Type = \"";
                // Type is written as its integer value, to match the Int32.Parse and cast on the
                // reading side.
                xml += ((int)user.Type).ToString();
                xml += "\" UserID = \"";
                xml += user.UserID.ToString();
                xml += "\" UserName = \"";
                xml += SecurityElement.Escape(user.UserName);
                xml += "\" ValidFrom = \"";
                xml += user.ValidFrom.Ticks.ToString();
                xml += "\" ValidTo = \"";
                xml += user.ValidTo.Ticks.ToString();
                xml += "\"/>";
                return xml;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "XmlParser.GetXmlFromUser: " + e.ToString());
                return null;
            }
        }
    }
}
