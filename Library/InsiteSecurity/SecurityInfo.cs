/*
 * Holds the author, file type, password and version for one file. SecurityManager reads FileType
 * to choose raw or XML handling, and on decryption it overwrites Version with the version found in
 * the file.
 */
using System;

namespace InsiteSecurity
{
	/// <summary>
	/// Summary description for SecurityInfo.
	/// </summary>
	public class SecurityInfo
	{
        private string author;
        private string fileType;
        private string password;
        private string version;

        /// <summary>
        /// Password and Version stay null until they are set.
        /// </summary>
        public SecurityInfo(string author, string fileType)
        {
            this.author = author;
            this.fileType = fileType;
        }

        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        public string FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }    
	}
}
