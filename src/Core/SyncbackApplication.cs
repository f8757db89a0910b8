/*
 * Holds process-wide startup state in static fields: the data folder, two persisted flags, the
 * shared Outlook manager and the main form. LoadManagers must run first. It picks the data folder,
 * either from the running location or from a USB drive the user selects. It then loads or creates
 * the XML settings file there and creates the Outlook manager for that folder. Each toggle method
 * flips a flag and rewrites the settings file at once, so the file mirrors the in-memory flags.
 */
using System;
using System.IO;
using System.Xml;
using OutlookSyncback.Forms;

namespace OutlookSyncback.Core
{
    internal class SyncbackApplication
    {
        private const string _settingsFile = "OutlookSyncbackSettings.xml";

        private static OutlookManager _outlookManager;
        private static ApplicationForm _applicationForm;
        private static string _pathToData;
        private static bool _autoStart;
        private static bool _encrypt;

        public static OutlookManager OutlookManager 
        { 
            get { return _outlookManager; }
        }

        public static ApplicationForm ApplicationForm 
        { 
            get 
            {
                // The form is created on first access, so it and its child controls are built only
                // when something asks for it.
                if (_applicationForm == null)
                {
                    _applicationForm = new ApplicationForm();
                }
                return _applicationForm;
            }
        }

        public static bool LoadManagers()
        {
            // The && chain short-circuits: settings are read only once a data folder is set, and
            // the Outlook manager is created only after settings load. The first false ends
            // startup.
            return SelectDrive() && LoadSettings() && LoadOutlookManager();
        }

        private static bool SelectDrive()
        {
            // err records the last step reached, so the failure message shows where an exception
            // was thrown.
            string err = "";
            try
            {
                err = " Error: 1";
                string[] drives = StartUpManager.GetLogicalUsbDisks();
                
                _pathToData = null;

                err = " Error: 2";
                if (! StartUpManager.CanLoadData(drives))
                {
                    err = " Error: 3";
                    string usbDrive = null;
                    var usbForm = new UsbSelectionForm(drives);
                    // The chosen drive is read from a static property of UsbSelectionForm after
                    // the form is disposed. Both an OK result and a non-empty drive are required,
                    // or startup stops.
                    bool selectionMade = usbForm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                    usbForm.Dispose();
                    bool validSelection = !String.IsNullOrEmpty(UsbSelectionForm.USBDrive);
                    err = " Error: 4";
                    if (selectionMade && validSelection)
                    {
                        usbDrive = UsbSelectionForm.USBDrive;
                    }
                    else
                    {
                        return false;
                    }
                    err = " Error: 5";
                    // For example, a selected drive of E: gives E:\BackupData as the data folder.
                    _pathToData = usbDrive + "\\BackupData";
                    err = " Error: 6";
                }
                else
                {
                    err = " Error: 7";
                    _pathToData = StartUpManager.GetCurrentPath();
                    err = " Error: 8";
                }
            }
            catch (Exception)
            {
                // Any exception during drive detection or selection is reported with the step code
                // appended, and startup is refused.
                System.Windows.Forms.MessageBox.Show(System.Windows.Forms.Application.ProductName + " was unable to access your USB devices and start in a normal way. " +
                    "Please contact your local system administrator." + err, System.Windows.Forms.Application.ProductName + " failed to start",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            
            return true;
        }

        private static bool LoadOutlookManager()
        {
            _outlookManager = OutlookManager.Create(_pathToData);
            return _outlookManager.CheckValidSystem();
        }

        private static bool LoadSettings()
        {
            // The flags are reset first, so an element missing from the file leaves its flag
            // false.
            _autoStart = false;
            _encrypt = false;

            string settingsFile = _pathToData;
            // A separator is appended so the file name can be joined on. For example,
            // E:\BackupData becomes E:\BackupData\OutlookSyncbackSettings.xml.
            if (!settingsFile.EndsWith("\\")) settingsFile += "\\";

            if (!Directory.Exists(settingsFile))
                Directory.CreateDirectory(settingsFile);

            settingsFile += _settingsFile;

            FileInfo fileInfo = new FileInfo(settingsFile);
            if (fileInfo.Exists)
            {

                XmlTextReader textReader = new XmlTextReader(settingsFile);
                textReader.XmlResolver = null;

                // Read until we get to the first node
                if (!textReader.Read()) return false;

                // Read until we get the into node
                if (!textReader.Read()) return false;

                // Settings is expected as the second node, straight after the declaration that
                // SaveSettings writes. With any other layout the flags stay false, but loading
                // still reports success.
                if (textReader.Name.Equals("Settings"))
                {
                    while (textReader.Read())
                    {
                        if (textReader.Name.Equals("AutoStart"))
                        {
                            // This steps onto the text node to take its value, then onto the end
                            // tag. Convert.ToBoolean accepts the True/False text written by
                            // bool.ToString and throws on anything else.
                            textReader.Read();
                            _autoStart = Convert.ToBoolean(textReader.Value);
                            textReader.Read();
                        }

                        if (textReader.Name.Equals("Encrypt"))
                        {
                            textReader.Read();
                            _encrypt = Convert.ToBoolean(textReader.Value);
                            textReader.Read();
                        }
                    }
                }

                textReader.Close();
            }
            else
            {
                // When there is no file yet, the default false/false values are written so later
                // loads find it.
                SaveSettings();
            }

            return true;
        }

        private static bool SaveSettings()
        {
            string settingsFile = _pathToData;
            if (!settingsFile.EndsWith("\\")) settingsFile += "\\";

            if (!Directory.Exists(settingsFile))
                Directory.CreateDirectory(settingsFile);

            settingsFile += _settingsFile;

            // A null encoding makes XmlTextWriter use UTF-8, and the file is created or
            // overwritten on every save.
            XmlTextWriter xmlTfile = new XmlTextWriter(settingsFile, null);

            xmlTfile.WriteStartDocument();
            xmlTfile.WriteStartElement("Settings");
            xmlTfile.WriteElementString("AutoStart", _autoStart.ToString());
            xmlTfile.WriteElementString("Encrypt", _encrypt.ToString());
            xmlTfile.WriteEndElement();
            xmlTfile.WriteEndDocument();

            xmlTfile.Close();
            return true;
        }

        public static bool Encrypt()
        {
            return _encrypt;
        }

        public static bool AutoStart()
        {
            return _autoStart;
        }

        public static void ToggleAutostart()
        {
            _autoStart = !_autoStart;
            SaveSettings();
        }

        public static void ToggleEncryption()
        {
            _encrypt = !_encrypt;
            SaveSettings();
        }
    }
}
