/*
 * Moves single files between a local folder and an FTP server for the main Blade form. Each
 * download or upload call configures a shared FTPClient with the address set through FTPServer and
 * with credentials from the parent's communication control. It then logs in, optionally changes
 * the remote directory, transfers the file and closes the connection. SetParent must be called
 * before either transfer, because both methods use the parent form for the wait cursor, message
 * text and dialogs. Failures return false, show a message box unless suppressed, and restore the
 * default cursor on every exit path.
 */
using System;
using System.Windows.Forms;

namespace Blade
{
    public class FTPFileHandler
    {
        /// <summary>
        /// One client object is reused by every transfer. Its connection settings are overwritten
        /// at the start of each call, so a changed FTPServer takes effect on the next transfer.
        /// </summary>
        private FTPClient m_clFTPClient;
        /// <summary>
        /// Null until SetParent is called, and both transfer methods dereference it on their first
        /// line.
        /// </summary>
        private frmBladeMain m_fParent;
        private string m_sUserName = "admin";
        private string m_sPassword = "PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Standard FTP control port, copied into the client on each transfer.
        /// </summary>
        private int m_nPortNo = 21;
        private int m_nTimeOut = 10;
        private string m_sIPAddress = "";

        public FTPFileHandler()
        {
            m_clFTPClient = new FTPClient();
        }

        public void SetParent(frmBladeMain parent)
        {
            m_fParent = parent;
        }


        /// <summary>
        /// Host address used for the next login; it is empty by default and is not validated here
        /// before login.
        /// </summary>
        public string FTPServer
        {
            get { return m_sIPAddress; }
            set { m_sIPAddress = value; }
        }

        /// <summary>
        /// Returns true only when the login, the optional directory change and the download all
        /// succeed. SourceDir may be empty, in which case the file is fetched from the server's
        /// current directory after login. DestinationDir, SourceFile and DestFile must not be
        /// empty. bHideMsg suppresses the message boxes but not the console output.
        /// </summary>
        public bool DownloadFile(string SourceDir, string SourceFile, string DestinationDir, string DestFile,
                                 bool bHideMsg)
        {
            m_fParent.Cursor = Cursors.WaitCursor;
            // A null argument is not equal to an empty string and passes this check; a null
            // SourceDir then throws at Trim and ends in the outer catch.
            if ((DestinationDir == "") || (SourceFile == "") || (DestFile == ""))
            {
                Console.WriteLine("Locations are invalid");
                m_fParent.Cursor = Cursors.Default;
                return false;
            }
            else
            {
                try
                {
                    m_clFTPClient.FTPServer = FTPServer;
                    m_clFTPClient.FTPUsername = m_fParent.m_clCommCtrl.FTPUserName;
                    m_clFTPClient.FTPPassword = m_fParent.m_clCommCtrl.FTPPassword;
                    m_clFTPClient.FTPTimeout = m_nTimeOut;
                    m_clFTPClient.FTPPort = m_nPortNo;

                    //Login to the FTP Server
                    string strError;
                    try
                    {
                        // A false result and a thrown exception are handled the same way: the same
                        // message is shown, the default cursor is restored and false is returned.
                        bool retval = m_clFTPClient.FTPLogin(out strError);
                        if (!retval)
                        {
                            if (!bHideMsg)
                                MessageBox.Show(m_fParent, m_fParent.GetMessageString(1941),
                                                AppGlobals.APPTITLE, MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                            m_fParent.Cursor = Cursors.Default;
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        if (!bHideMsg)
                            MessageBox.Show(m_fParent, m_fParent.GetMessageString(1941),
                                            AppGlobals.APPTITLE, MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                        m_fParent.Cursor = Cursors.Default;
                        return false;
                    }
                    if (SourceDir.Trim().Length > 0)
                    {
                        try
                        {
                            // Changing directory makes SourceFile below resolve relative to
                            // SourceDir on the server.
                            m_clFTPClient.FTPChangeDir(SourceDir);
                        }
                        catch (Exception e)
                        {
                            string msg = m_fParent.GetMessageString(1941);
                            if (!bHideMsg)
                                MessageBox.Show(string.Format(msg, SourceDir), AppGlobals.APPTITLE,
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                            Console.WriteLine(e.Message);
                            // Close the session opened by the login before returning.
                            m_clFTPClient.FTPClose();
                            m_fParent.Cursor = Cursors.Default;
                            return false;
                        }
                    }

                    //This function downloads the file from FTP Server
                    try
                    {
                        // The local path is built with a backslash separator: DestinationDir
                        // "C:\Temp" and DestFile "log.txt" give "C:\Temp\log.txt". A trailing
                        // backslash in DestinationDir would produce a doubled separator.
                        m_clFTPClient.FTPDownload(SourceFile, DestinationDir + @"\" + DestFile);
                    }
                    catch (Exception e)
                    {
                        string msg = m_fParent.GetMessageString(1831);
                        if (!bHideMsg)
                            MessageBox.Show(string.Format(msg, SourceFile), AppGlobals.APPTITLE,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                        Console.WriteLine(e.Message);
                        m_clFTPClient.FTPClose();
                        m_fParent.Cursor = Cursors.Default;
                        return false;
                    }
                    m_fParent.Cursor = Cursors.Default;
                    m_clFTPClient.FTPClose(); //Close the connection to the FTP server

                }

                catch (Exception e1)
                {
                    // Catches failures outside the inner blocks, such as a missing parent control,
                    // a null SourceDir or an error thrown by FTPClose.
                    Console.WriteLine("FTPFileHandler DownloadFile " + e1.Message);
                    m_fParent.Cursor = Cursors.Default;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Mirror of DownloadFile in the other direction. SourceDir, SourceFile and DestFile are
        /// required local parts, DestinationDir is an optional remote folder, and true is returned
        /// only after a successful upload.
        /// </summary>
        public bool UploadFile(string SourceDir, string SourceFile, string DestinationDir, string DestFile,
                               bool bHideMsg)
        {
            m_fParent.Cursor = Cursors.WaitCursor;
            if ((SourceDir == "") || (SourceFile == "") || (DestFile == ""))
            {
                Console.WriteLine("Locations are invalid");
                m_fParent.Cursor = Cursors.Default;
                return false;
            }
            else
            {
                try
                {
                    m_clFTPClient.FTPServer = FTPServer;
                    m_clFTPClient.FTPUsername = m_fParent.m_clCommCtrl.FTPUserName;
                    m_clFTPClient.FTPPassword = m_fParent.m_clCommCtrl.FTPPassword;
                    m_clFTPClient.FTPTimeout = m_nTimeOut;
                    m_clFTPClient.FTPPort = m_nPortNo;

                    //Login to the FTP Server
                    string strError;
                    try
                    {
                        bool retval = m_clFTPClient.FTPLogin(out strError);
                        if (!retval)
                        {
                            if (!bHideMsg)
                                MessageBox.Show(m_fParent, m_fParent.GetMessageString(1941),
                                                AppGlobals.APPTITLE, MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                            m_fParent.Cursor = Cursors.Default;
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        if (!bHideMsg)
                            MessageBox.Show(m_fParent, m_fParent.GetMessageString(1941),
                                            AppGlobals.APPTITLE, MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                        m_fParent.Cursor = Cursors.Default;
                        return false;
                    }

                    // A null DestinationDir throws here and is handled by the outer catch.
                    if (DestinationDir.Trim().Length > 0)
                    {
                        try
                        {
                            m_clFTPClient.FTPChangeDir(DestinationDir);
                        }
                        catch (Exception e)
                        {
                            string msg = m_fParent.GetMessageString(1941);
                            if (!bHideMsg)
                                MessageBox.Show(string.Format(msg, SourceDir), AppGlobals.APPTITLE,
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                            Console.WriteLine(e.Message);
                            m_clFTPClient.FTPClose();
                            m_fParent.Cursor = Cursors.Default;
                            return false;
                        }
                    }

                    try
                    {
                        // The local path joins SourceDir and SourceFile with a backslash, so
                        // "C:\Data" and "cfg.xml" give "C:\Data\cfg.xml". DestFile is the name
                        // used in the current remote directory.
                        m_clFTPClient.FTPUpload(SourceDir + @"\" + SourceFile, DestFile);
                    }
                    catch (Exception e)
                    {
                        string msg = m_fParent.GetMessageString(1831);
                        if (!bHideMsg)
                            MessageBox.Show(string.Format(msg, SourceFile), AppGlobals.APPTITLE,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                        Console.WriteLine(e.Message);
                        m_clFTPClient.FTPClose();
                        m_fParent.Cursor = Cursors.Default;
                        return false;
                    }
                    // The cursor is reset before closing, so if FTPClose throws, false is still
                    // returned through the outer catch.
                    m_fParent.Cursor = Cursors.Default;
                    m_clFTPClient.FTPClose(); //Close the connection to the FTP server

                }

                catch (Exception e1)
                {
                    Console.WriteLine("FTPFileHandler UploadFile " + e1.Message);
                    m_fParent.Cursor = Cursors.Default;
                    return false;
                }
                return true;
            }
        }
    }
}
