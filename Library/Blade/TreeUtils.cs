/*
 * Loads and saves a DataSet as XML held in an encrypted file, with one shared SecurityManager and
 * SecurityInfo for both directions. Each method passes the plain XML through a temp file, returns
 * false instead of throwing, and tries to delete the temp file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using InsiteSecurity;

namespace Blade
{
	public class TreeUtils
	{
		private static SecurityManager secManager = new SecurityManager();
		private static  SecurityInfo secInfo = new SecurityInfo("Admin","xml");
		
		public TreeUtils()
		{		
		}		
		
		public static bool DecryptFile(DataSet dataSet , string sFile)
		{			
			string sNitTempFile="";

			try
			{
				sNitTempFile = Path.GetTempFileName();
				secManager.DecryptFile(secInfo,sFile,sNitTempFile);
				dataSet.ReadXml(sNitTempFile);
			}
			catch (System.Exception)
			{
				return false ;
			}
			finally
			{
				try
				{
					// The attributes are reset to Normal first so that a read-only temp file can
					// still be deleted. Cleanup errors are swallowed so they do not change the
					// result.
					File.SetAttributes(sNitTempFile ,   FileAttributes.Normal);
					File.Delete(sNitTempFile);																									
				}
				catch{}
			}

			return true ;
		}

		public static bool EncryptFile(DataSet dataSet , string sFile)
		{			
			string sFilePlain = "";
			try
			{
				// The plain XML is written to a temp file first, then encrypted onto the target path.
				sFilePlain = Path.GetTempFileName();
				dataSet.WriteXml(sFilePlain);								
				secManager.EncryptFile(secInfo,sFilePlain,sFile);
			}
			catch (System.Exception)
			{
				return false ;
			}		
			finally
			{
				try
				{
					File.Delete(sFilePlain);
				}
				catch{}
			}
			return true ;
		}
	}
}
