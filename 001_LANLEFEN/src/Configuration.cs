/*
 * Lazily creates a single shared Configuration object that reads settings from an XML file in a
 * Configuration folder next to the executing assembly. Each property looks up its key through
 * AppSetting on first access, which returns the text of the first element with that name, and
 * caches the result in a backing field. Password is passed through Encryptor.Decrypt before it is
 * cached.
 */
#region Namespaces

using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Geometry;

using Microsoft.CSharp;
using System.Windows.Forms;
using System.Security.Cryptography;

#endregion

namespace LANLEFEN
{
    public class Configuration
    {
        /// <summary>
        /// initiate configuration
        /// </summary>
        /// <returns></returns>
        public static Configuration Instance()
        {
            // The object is created on the first call and returned unchanged afterwards; config is
            // public, so assigning it elsewhere changes what later calls return.
            if (config == null)
            {
                config = new Configuration();
                return config;
            }
            else
                return config;
        }

        public static Configuration config = null;

        /// <summary>
        /// Settings for the app can be looked up here
        /// </summary>
        /// <param name="keyName">Key to look up</param>
        /// <returns></returns>
        private static string AppSetting(string keyName)
        {
            try
            {
                string strSettings = null;
                // The path is built from the running assembly's folder, so the XML file must sit
                // in a Configuration subfolder beside the deployed DLL.
                strSettings = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                strSettings += @"\Configuration\VALVANIXConfig.xml";
                if (strSettings != null)
                {
                    if (File.Exists(strSettings))
                    {
                        XDocument doc = XDocument.Load(strSettings);
                        // If no element matches keyName, FirstOrDefault yields null and reading
                        // Value throws; the catch turns that, or a load failure, into an empty
                        // string.
                        return doc.Descendants(keyName).FirstOrDefault().Value;
                    }
                }
                // A missing file also yields an empty string.
                return "";
            }
            catch (Exception)
            {

                return "";
            }
        }

        private int _Tolerance = -1;
        public int Tolerance
        {
            get
            {
                try
                {
                    // -1 marks a value not yet read; a parse failure leaves it at -1, so each
                    // later read tries the file again and falls back to 2.
                    if (_Tolerance == -1)
                    {
                        _Tolerance = Int32.Parse(AppSetting("Tolerance"));
                    }
                    return _Tolerance;
                }
                catch (Exception)
                {
                    return 2;
                }
            }
           
        }

        private string _Password = "";
        public string Password
        {
            get
            {
                try
                {
                    // Caching depends on the value being non-empty, and any failure returns an
                    // empty string without caching it, so the next access reads and decrypts
                    // again.
                    if (string.IsNullOrEmpty(_Password))
                    {
                        _Password = Encryptor.Decrypt(AppSetting("Password"));
                    }
                    return _Password;
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
    }

}
