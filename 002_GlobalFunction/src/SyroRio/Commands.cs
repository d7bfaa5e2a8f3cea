/*
 * Registers two AutoCAD commands, UpdateData and RetriveData, which take the same path. Each calls
 * checkLayOutname to confirm the drawing has a layout whose name contains "Key", and then opens
 * the UpdateDatainGrid dialog modally unless IsFormOpen finds a form with that name already open.
 * checkLayOutname also switches the active document to paper space. Config is a lazily created
 * shared instance. It reads a Password element from an XML file in a Configuration folder beside
 * the assembly, decrypts it through Encryptor and caches the result. Encryptor derives an AES key
 * from a built-in passphrase and salt and turns Base64 ciphertext back into UTF-8 text.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Security.Cryptography;
using GlobalFunction;
using GlobalFunction.SS;
using System.Reflection;
using Autodesk.AutoCAD.PlottingServices;

namespace SyroRio
{
    public class Commands
    {
        /// <summary>
        /// Double clicking on the block to show the update ADCS Data window in Grid
        /// </summary>
        [CommandMethod("UpdateData", CommandFlags.Session)] 
        public void InsertStampInDwg()
        {
            // checkLayOutname runs first and switches to paper space whether or not the dialog is
            // shown afterwards.
            bool result=checkLayOutname();
            bool isOpen = IsFormOpen();
            if (result)
            {
                // ShowDialog blocks until the grid closes, and the name check stops a second copy
                // from opening.
                if (!isOpen)
                {
                    UpdateDatainGrid opt = new UpdateDatainGrid();
                    opt.ShowDialog();
                }
            }
            else
            {
                MessageBox.Show("Valvanix Template not found", "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Clicking on the Valvanix Toolbar icon to show ADCS data in Grid
        /// </summary>
        [CommandMethod("RetriveData", CommandFlags.Session)]
        public void RetriveDataFromDwg()
        {
            // RetriveData follows exactly the same checks and dialog as UpdateData.
            bool result = checkLayOutname();
            bool isOpen = IsFormOpen();
            if (result)
            {
                if (!isOpen)
                {
                    UpdateDatainGrid opt = new UpdateDatainGrid();
                    opt.ShowDialog();
                }
            }
            else
            {
                MessageBox.Show("Valvanix Template not found", "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Checks if the ADCS drawing templated is applied or not
        /// </summary>
        /// <returns></returns>
        public static bool checkLayOutname()
        {
            bool result = false;
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // Session commands run in application context, so the document must be locked
                // before its database or system variables are changed.
                using (doc.LockDocument())
                {
                    using (Transaction tr = doc.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        BlockTable acBlkTbl;
                        acBlkTbl = tr.GetObject(doc.Database.BlockTableId,
                            OpenMode.ForRead) as BlockTable;
                        // Open the Block table record Paper space for write 
                        BlockTableRecord acBlkTblRec;
                        acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.PaperSpace],
                            OpenMode.ForWrite) as BlockTableRecord;
                        // Setting TILEMODE to 0 makes a layout tab current, and SwitchToPaperSpace
                        // then leaves the editor in paper space rather than inside a viewport.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TILEMODE", 0);
                        doc.Editor.SwitchToPaperSpace();
                        DBDictionary dict = tr.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                        string keyLayoutName = "";
                        // Every layout entry is scanned, and only whether any name matched affects
                        // the result. Contains is case-sensitive: layouts "Model" and "Key Plan"
                        // give true, while "key plan" alone gives false.
                        foreach (DBDictionaryEntry item in dict)
                        {
                            string layoutName = item.Key;
                            if (layoutName.Contains("Key"))
                            {
                                keyLayoutName = item.Key;
                            }
                        }
                        if (keyLayoutName != "")
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // After an error the result stays false, so the calling command also shows its
                // template-not-found message.
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            return result;
        }

        /// <summary>
        /// Check if the ADCS grid window is already open
        /// </summary>
        /// <returns></returns>
        public static bool IsFormOpen()
        {
            // Forms are matched by their Name property, not by type or caption; with no open forms
            // the method returns false.
            foreach (Form form in System.Windows.Forms.Application.OpenForms)
                if (form.Name == "UpdateDatainGrid")
                    return true;
            return false;
        }
    }


    internal class Config
    {
        /// <summary>
        /// Gets the instance of the configuration of the appliation.
        /// </summary>
        /// <returns></returns>
        public static Config config = null;
        /// <summary>
        /// The instance is created on the first call, and every later call returns that same
        /// object.
        /// </summary>
        public static Config Instance()
        {
            if (config == null)
            {
                config = new Config();
                return config;
            }
            return config;
        }
        /// <summary>
        /// Gets the Configuration of AppSetting from the AppConfig file of the .dll
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static string AppSetting(string keyName)
        {
            try
            {
                string path = null;
                path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path = path + "\\Configuration\\VALVANIXConfig.xml";
                if (path != null)
                {
                    if (File.Exists(path))
                    {

                        XDocument doc = XDocument.Load(path);
                        // Returns the first element with this name anywhere in the file. A missing
                        // element makes Value throw, and that lands in the catch, which returns ""
                        // just as a missing file does.
                        return doc.Descendants(keyName).FirstOrDefault().Value;
                    }
                }
                return "";
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Gets the Login Password from the AppConfig file of the .dll
        /// </summary>
        /// <returns></returns>
        public string Password
        {
            get
            {
                try
                {
                    // A value is cached only once decryption gives a non-empty string, so an empty
                    // result is retried on the next access.
                    if (string.IsNullOrEmpty(_Password))
                    {
                        _Password = Encryptor.Decrypt(AppSetting("Password"));
                    }
                    return _Password;
                }
                catch (System.Exception)
                {
                    return "";
                }
            }
        }
        private string _Password = "";
    }



    /// <summary>
    /// Class to encrypt and decrypt
    /// </summary>
    public class Encryptor
    {
        /// <summary>
        /// Gets hash code for the password
        /// </summary>
        /// <param name="hashKey"></param>
        /// <returns></returns>
        private static byte[] GetHashKey(string hashKey)
        {
            UTF8Encoding encoder = new UTF8Encoding();

            string _salt = "YOUR_SALT_HERE";
            byte[] saltBytes = encoder.GetBytes(_salt);

            // Uses the PBKDF2 constructor defaults (1000 iterations, HMAC-SHA1), and 16 bytes give
            // a 128-bit AES key.
            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(hashKey, saltBytes);

            return rfc.GetBytes(16);
        }
        /// <summary>
        /// Decrypt the Password
        /// </summary>
        /// <param name="key"></param>
        /// <param name="encryptedString"></param>
        /// <returns></returns>
        private static string Decrypt(byte[] key, string encryptedString)
        {
            AesManaged decryptor = new AesManaged();

            // Input that is not valid Base64 throws here, and the Password getter turns that into
            // "".
            byte[] encryptedData = Convert.FromBase64String(encryptedString);


            decryptor.Key = key;
            // this isn't very good!
            decryptor.IV = key;
            // The decryptor runs in write mode: ciphertext is pushed into the CryptoStream and the
            // plaintext collects in the MemoryStream.
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, decryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {

                    cs.Write(encryptedData, 0, encryptedData.Length);
                    cs.Flush();
                    // Closing flushes the final block and strips padding; reading ms before this
                    // would miss the last block, and ToArray still works after the MemoryStream is
                    // closed.
                    cs.Close();

                    byte[] decryptedData = ms.ToArray();

                    return UTF8Encoding.UTF8.GetString(decryptedData, 0, decryptedData.Length);
                }
            }
        }
        /// <summary>
        /// Decrypt the Password
        /// </summary>
        /// <param name="encryptedString"></param>
        /// <returns></returns>
        internal static string Decrypt(string encryptedString)
        {
            // The key is derived again on each call, so the stored password must have been
            // encrypted with the same passphrase and salt.
            byte[] key = GetHashKey("YOUR_PASSPHRASE_HERE");

            return Decrypt(key, encryptedString);
        }
    }
}
