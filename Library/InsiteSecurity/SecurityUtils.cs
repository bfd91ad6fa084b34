/*
 * Static helpers that save a DataSet as an encrypted XML file and load it back, going through a
 * plain temp file and one shared SecurityManager.
 */
using System;
using System.Data;
using System.IO;

namespace InsiteSecurity
{
    public class SecurityUtils
    {
        /// <summary>
        /// These instances are shared by every call, so the cipher state is reused between calls.
        /// The "xml" type always selects the XML-wrapped format, and decryption writes the found
        /// version into secInfo.
        /// </summary>
        private static SecurityManager secManager = new SecurityManager();
        private static SecurityInfo secInfo = new SecurityInfo("Admin", "xml");

        public SecurityUtils()
        {
        }

        public static bool DecryptFile(DataSet dataSet, String sFile)
        {
            var sFileDecrypt = "";
            try
            {
                // Path.GetTempFileName creates the file, so the manager's existence check passes;
                // the plaintext temp file is deleted in finally.
                sFileDecrypt = Path.GetTempFileName();
                secManager.DecryptFile(SecurityUtils.secInfo, sFile, sFileDecrypt);
                dataSet.ReadXml(sFileDecrypt);
            }
            catch (Exception)
            {
                // The manager's return value is not checked, so false here comes only from an
                // exception, for example from ReadXml.
                return false;
            }
            finally
            {
                try
                {
                    File.Delete(sFileDecrypt);
                }
                catch
                {
                }
            }
            return true;
        }

        public static bool EncryptFile(DataSet dataSet, String sFile)
        {
            var sFilePlain = "";
            try
            {
                sFilePlain = Path.GetTempFileName();
                dataSet.WriteXml(sFilePlain);
                secManager.EncryptFile(SecurityUtils.secInfo, sFilePlain, sFile);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                try
                {
                    File.Delete(sFilePlain);
                }
                catch
                {
                }
            }
            return true;
        }
    }
}
