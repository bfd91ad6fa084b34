using System;
using System.IO;
using System.Net;

namespace Blade
{
	/// <summary>
	/// FTP session to a terminal over the framework's FtpWebRequest: login checks the account,
	/// the folder chosen with FTPChangeDir is kept for the transfers, and FTPClose ends the session.
	/// Remote names may use '\' (e.g. "gen:\Maint.csv"); they are sent with '/'.
	/// </summary>
	public class FTPClient
	{
		private string m_sServer = "";
		private string m_sUsername = "";
		private string m_sPassword = "";
		private int m_nTimeout = 10;
		private int m_nPort = 21;
		private string m_sRemoteDir = "";
		private string m_sGroup = Guid.NewGuid().ToString();

		public string FTPServer
		{
			get { return m_sServer; }
			set { m_sServer = value; }
		}

		public string FTPUsername
		{
			get { return m_sUsername; }
			set { m_sUsername = value; }
		}

		public string FTPPassword
		{
			get { return m_sPassword; }
			set { m_sPassword = value; }
		}

		/// <summary>Seconds.</summary>
		public int FTPTimeout
		{
			get { return m_nTimeout; }
			set { m_nTimeout = value; }
		}

		public int FTPPort
		{
			get { return m_nPort; }
			set { m_nPort = value; }
		}

		/// <summary>
		/// Connects and lists the login folder; false with the server's answer in strError when the
		/// server refuses the account or cannot be reached.
		/// </summary>
		public bool FTPLogin(out string strError)
		{
			strError = "";
			m_sRemoteDir = "";
			try
			{
				using (WebResponse response = Request("", WebRequestMethods.Ftp.ListDirectory).GetResponse())
				{
				}
				return true;
			}
			catch (WebException e)
			{
				strError = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Selects the remote folder for the next transfers; throws when the server has no such
		/// folder.
		/// </summary>
		public void FTPChangeDir(string sDir)
		{
			string sNewDir = RemotePath(sDir);
			using (WebResponse response = Request(sNewDir + "/", WebRequestMethods.Ftp.ListDirectory).GetResponse())
			{
			}
			m_sRemoteDir = sNewDir;
		}

		public void FTPDownload(string sRemoteFile, string sLocalFile)
		{
			using (WebResponse response = Request(RemotePath(sRemoteFile), WebRequestMethods.Ftp.DownloadFile).GetResponse())
			using (Stream remote = response.GetResponseStream())
			using (Stream local = File.Create(sLocalFile))
			{
				remote.CopyTo(local);
			}
		}

		public void FTPUpload(string sLocalFile, string sRemoteFile)
		{
			FtpWebRequest request = Request(RemotePath(sRemoteFile), WebRequestMethods.Ftp.UploadFile);
			using (Stream local = File.OpenRead(sLocalFile))
			using (Stream remote = request.GetRequestStream())
			{
				local.CopyTo(remote);
			}
			using (WebResponse response = request.GetResponse())
			{
			}
		}

		/// <summary>Ends the session: the kept connection is closed and the folder forgotten.</summary>
		public void FTPClose()
		{
			m_sRemoteDir = "";
			try
			{
				ServicePointManager.FindServicePoint(new Uri(BaseUri())).CloseConnectionGroup(m_sGroup);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>A name relative to the current folder, or from the root when it starts with a slash.</summary>
		private string RemotePath(string sName)
		{
			string sPath = sName.Replace('\\', '/');
			if (sPath.StartsWith("/") || m_sRemoteDir.Length == 0)
				return sPath.TrimStart('/');
			return m_sRemoteDir + "/" + sPath;
		}

		private string BaseUri()
		{
			return "ftp://" + m_sServer + ":" + m_nPort + "/";
		}

		private FtpWebRequest Request(string sPath, string sMethod)
		{
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(BaseUri() + Uri.EscapeUriString(sPath)));
			request.Method = sMethod;
			request.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
			request.Timeout = m_nTimeout * 1000;
			request.ReadWriteTimeout = m_nTimeout * 1000;
			request.UseBinary = true;
			request.UsePassive = true;
			request.KeepAlive = true;
			request.ConnectionGroupName = m_sGroup;
			return request;
		}
	}
}
