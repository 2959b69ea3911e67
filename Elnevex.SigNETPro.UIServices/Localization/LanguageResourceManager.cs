/*
 * Loads UI strings from resources embedded in UIServices.dll and reads the allowed culture names
 * from Languages.xml, both found beside the executing assembly. One shared instance is created on
 * first access and runs Init; SetCulture runs Init again before checking the requested name
 * against that list. GetString turns a key into text and falls back to the key itself. The
 * Localize and Localise methods build keys from a prefix plus a control name, menu item name or
 * column text, and write the results into WinForms controls.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using System.Collections.Generic;

using Elnevex.SigNETPro.Business;

namespace Elnevex.SigNETPro.UIServices.Localization
{
    public class LanguageResourceManager
    {
        /// <summary>
        /// Null if Init failed before creating it; GetString then throws inside its try and ends up
        /// returning the key.
        /// </summary>
        public ResourceManager _resourceManager;
        /// <summary>
        /// Stays null until SetCulture succeeds, and while it is null lookups use the thread's
        /// current UI culture.
        /// </summary>
        private CultureInfo _cultureInfo;
        /// <summary>
        /// Holds the culture names SetCulture accepts. Init appends to it without clearing, so each
        /// Init call adds the names again.
        /// </summary>
        private List<String> _cultureList = new List<String>();
        private static object _syncLock = new object(); //object for sync lock
        private static volatile LanguageResourceManager _instance; //only one LanguageResourceManager in the system

        //constructor
        private LanguageResourceManager()
        {
            Init();
        } //LanguageResourceManager()

        //read-only property to expose the instance
        public static LanguageResourceManager Instance
        {
            get
            {
                //if this is the first call then create a LanguageResourceManager
                if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        // This second check inside the lock stops two threads that both saw null
                        // from each creating an instance.
                        if (_instance == null)
                        {
                            _instance = new LanguageResourceManager();
                        }
                    }
                }
                return _instance;
            }//get
        }//Instance

        public static LanguageResourceManager GetLanguageResourceManager()
        {
            return Instance;
        } //GetLanguageResourceManager()

        // Methods
        private void Init()
        {
            XmlReader xmlReader = null;
            // Any failure, such as a missing DLL or XML file, is swallowed and keeps whatever was
            // loaded up to that point.
            try
            {
                // Files are found relative to the folder of the executing assembly's first module,
                // not the working directory.
                String executableFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                _resourceManager = new ResourceManager("UIServices.UIServices", Assembly.LoadFile(executableFolder + "\\UIServices.dll"));
                XmlReaderSettings settings = new XmlReaderSettings();
                // With CloseInput set, closing the reader in finally also closes the file stream
                // opened below.
                settings.CloseInput = true;
                xmlReader = XmlReader.Create(File.OpenRead(executableFolder + "\\Languages.xml"), settings);
                while (xmlReader.Read())
                {
                    // Only the first attribute of each Language element is read, whatever its
                    // name.
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name.Equals("Language") && (xmlReader.AttributeCount > 0)))
                    {
                        xmlReader.MoveToFirstAttribute();
                        _cultureList.Add(xmlReader.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
        }

        public bool SetCulture(String newCulture)
        {
            try 
	        {
                // Each call reloads the resource manager and re-reads the language list before the
                // name is checked.
                Init();
                if (_cultureList.Contains(newCulture))
                {
                    // An unknown culture name can make this throw; the catch then returns false
                    // and the previous culture stays in effect.
                    _cultureInfo = new CultureInfo(newCulture);
                    return true;
                }
                else
                    return false;
	        }
	        catch (Exception)
	        {
                return false;
	        }
        }

        public String GetString(String lookUp)
        {
            String text;
            try
            {
                text = String.Empty;
                if (_cultureInfo == null)
                {
                    text = _resourceManager.GetString(lookUp);
                    if (text != null && text.Length > 0)
                    {
                        return text;
                    }
                    // A missing or empty resource yields the key itself, e.g. "Login_btnOk" comes
                    // back unchanged when no entry exists.
                    return lookUp;
                }
                text = _resourceManager.GetString(lookUp, _cultureInfo);
                if (text != null && text.Length > 0)
                {
                    return text;
                }
                return lookUp;
            }//try
            catch (Exception)
            {
                // Retries without the chosen culture, then falls back to the key, so no path
                // returns null.
                try
                {
                    text = _resourceManager.GetString(lookUp);
                    if (text != null && text.Length > 0)
                    {
                        return text;
                    }
                    return lookUp;
                }//try
                catch (Exception)
                {
                    return lookUp;
                }//catch
            }//catch
        }

        public void LocalizeStrings(Control control, String headKey)
        {
            try
            {
                // Input and picture controls keep their text, and the method returns before
                // visiting their children.
                if (!(control is ComboBox) && !(control is PictureBox) && !(control is TextBox) && !(control is DateTimePicker) && !(control is MaskedTextBox))
                {
                    // The key is the prefix joined directly to the control name, e.g. "Login_" and
                    // "btnOk" give "Login_btnOk".
                    control.Text = GetString(headKey + control.Name);
                }
                else
                {
                    return;
                }

                if (control.HasChildren)
                {
                    foreach (Control childControl in control.Controls)
                    {
                        this.LocalizeStrings(childControl, headKey);
                    }
                }
            }
            catch { }          
        } //LocalizeStrings()

        public void LocaliseTopMenu(String parentForm, MenuStrip menuStrip)
        {
            try
            {
                // Each top-level item is cast to ToolStripMenuItem; any other item type throws,
                // and the catch ends localisation of the rest of the menu.
                foreach (ToolStripMenuItem topItem in menuStrip.Items)
                {
                    // Keys at all three depths have the form parentForm + "_Menu" + item name.
                    topItem.Text = GetString(parentForm + "_Menu" + topItem.Name);

                    for (int i = 0; i < topItem.DropDownItems.Count; i++)
                    {
                        // Separators are skipped only at the second level; every third-level item
                        // gets text.
                        if (!(topItem.DropDownItems[i] is ToolStripSeparator))
                        {
                            ((ToolStripDropDownItem)topItem.DropDownItems[i]).Text = GetString(parentForm + "_Menu" + ((ToolStripDropDownItem)topItem.DropDownItems[i]).Name);

                            int childCount = ((ToolStripDropDownItem)topItem.DropDownItems[i]).DropDownItems.Count;
                            if (childCount > 0)
                            {
                                for (int j = 0; j < childCount; j++)
                                {
                                    ((ToolStripDropDownItem)topItem.DropDownItems[i]).DropDownItems[j].Text = GetString(parentForm + "_Menu" + ((ToolStripDropDownItem)topItem.DropDownItems[i]).DropDownItems[j].Name);
                                } //for j
                            } //childCount
                        } //if (!(topItem.DropDownItems[i] is ToolStripSeparator))
                    } // for i
                } // foreach
            }//try
            catch { }
        }

        public void LocaliseListView(String parentForm, ListView listView)
        {
            foreach (ColumnHeader column in listView.Columns)
            {
                // The key is built from the header's current text rather than a name, so the
                // result depends on what the column shows at call time.
                column.Text = GetString(parentForm + "_Table" + column.Text);
            }
        } //LocaliseListView
    }//class LanguageResourceManager
}
