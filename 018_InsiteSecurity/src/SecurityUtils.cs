using System;
using System.Data;
using System.IO;

namespace InsiteSecurity
{
    public class SecurityUtils
    {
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
                sFileDecrypt = Path.GetTempFileName();
                secManager.DecryptFile(SecurityUtils.secInfo, sFile, sFileDecrypt);
                dataSet.ReadXml(sFileDecrypt);
            }
            catch (Exception)
            {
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
            try
            {
                dataSet.WriteXml(sFile);
                secManager.EncryptFile(SecurityUtils.secInfo, sFile, sFile);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
