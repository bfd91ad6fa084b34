using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace TemplateEditor
{
	/// <summary>
	/// Summary description for FileHeader.
	/// </summary>
	// IND-8650 If you made a change to the template file format, please update TEMPLATEFILEHEADER_T 
	// structure really defined in CPP.  TEMPLATEFILEHEADER_T is used for creating and loading template
	// files.

	public class FileHeader
	{
		public byte[] m_ID;
		private const int NEW_780_VALID_HEADER_SIZE		= 177;
		private const int OLD_780_VALID_HEADER_SIZE		= 149;
		private const int NEW_560_VALID_HEADER_SIZE		= 137;
		private const int OLD_560_VALID_HEADER_SIZE		= 109;
		public int   m_ValidHeadersize;
		public char[] m_CompanyName;
		public char[] m_Version;
		public long m_CreationDate;
		public long m_ModifyDate;
		public int[] m_TemplateOffset;
		public int[] m_TemplateSize;
		public TEMPLATE_STATUS[] m_TemplateStatus;

		// Reserve 512 bytes in the header for future use
		public char[] m_szInfo;

		// New fields added to file header
		public char[] m_szProduct;
		
		private int m_nMaxTemplates;

		public ArrayList Templates;

		// From resource file
		private const int MSG_INVALID_TEMPLATE_FILE			= 20125;
		private const int MSG_CAPTION = 20080;
		private const int MSG_PRODUCT_MISMATCH				= 20195;	
		public DgGetMessage GetMessage = null;

		public delegate string DgGetMessage(int MsgID);

		public FileHeader(int MaxTemplates)
		{
			m_nMaxTemplates		= MaxTemplates;
			m_ID				= new byte[2];
			m_CompanyName		= new char[40];
			m_Version			= new char[7];
			m_TemplateOffset	= new int[m_nMaxTemplates];
			m_TemplateSize		= new int[m_nMaxTemplates];
			m_szInfo			= new char[512];
			m_TemplateStatus	= new TEMPLATE_STATUS[m_nMaxTemplates];
			m_szProduct			= new char[20];		// config product string

			Templates = new ArrayList(m_nMaxTemplates);
			for (int i=0;i<m_nMaxTemplates;i++)
			{
				Templates.Add(new char[1000]);
				m_TemplateStatus[i] = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
			}

			// Each char is counted as one byte, which holds while the strings are single-byte
			// characters. This gives 97 + 8 per template: 10 templates give 177 and 5 give 137,
			// matching the two new-format sizes.
			m_ValidHeadersize = 2 + sizeof(Int32) + 40 + 
				7 + sizeof(long) * 2 + 20 + sizeof(Int32) * 2 + (int)(m_nMaxTemplates) * 4 * 2;

			DateTime dt		= DateTime.Now;
			m_CreationDate	= dt.Ticks;
			m_ModifyDate	= dt.Ticks;
		}

		public bool WriteTemplate(string szFilePath)
		{
			// Initialize
			FileStream filestream = null;
			try
			{
				// A reader accepts the file only if these two bytes match the ones it checks
				// first.
				m_ID[0] = 10;
				m_ID[1] = 55;
				string szSYNEREX = "Synerex Alnolor";
				szSYNEREX.CopyTo(0, m_CompanyName, 0, szSYNEREX.Length);
				string szVersion = "v1.04";
				szVersion.CopyTo(0, m_Version, 0, szVersion.Length);

				// This overwrites any existing file. Field order below must match the order
				// ReadTemplate reads in.
				filestream = new FileStream(szFilePath, FileMode.Create);

				BinaryWriter binaryWriter = new BinaryWriter(filestream);

				binaryWriter.Write(m_ID);
				binaryWriter.Write(m_ValidHeadersize);
				// The char arrays go through the writer's encoding, so a non-single-byte character
				// would make the header longer than m_ValidHeadersize.
				binaryWriter.Write(m_CompanyName);
				binaryWriter.Write(m_Version);
				binaryWriter.Write(m_CreationDate);
				binaryWriter.Write(m_ModifyDate);

				// WRITE NEW PRODUCT HEADER STRING
				binaryWriter.Write(m_szProduct);
				binaryWriter.Write(m_nMaxTemplates);
				// This is the per-template stanza length. The reader skips it, and the stanza
				// loops use 1000 directly.
				binaryWriter.Write(1000);

				// write offset and length field for one stanza
				for (int i=0;i<m_nMaxTemplates;i++)
				{
					binaryWriter.Write(m_TemplateOffset[i]);
					binaryWriter.Write(m_TemplateSize[i]);
				}

				// initialize reserved bytes to zero
				byte[] szRemainingReservedBytes = new byte[512 - m_ValidHeadersize];
				binaryWriter.Write(szRemainingReservedBytes);

				// Reserve 512 bytes in the header for future use
				binaryWriter.Write(m_szInfo, 0, 512);

				for (int i=0;i<m_nMaxTemplates;i++)
				{
					// Every slot is written as a full 1000-char stanza, so stanza i starts at a
					// fixed position regardless of m_TemplateSize.
					binaryWriter.Write((char[])Templates[i], 0, 1000);
				}

				binaryWriter.Close();
				filestream.Close();
			}
			catch(Exception)	// Catch all. May be file read only or file in use
			{
				return false;
			}
			finally
			{
				if (filestream != null)
					filestream.Close();
			}
			return true;
		}

		public bool ReadTemplate(string szFilePath)
		{
			FileStream filestream = null;
			try
			{
				filestream = new FileStream(szFilePath, FileMode.Open);
				BinaryReader binaryReader = new BinaryReader(filestream);
				// Old-format files carry no template count, so the count passed to the constructor
				// is used for them.
				int nMaximumTemplates = m_nMaxTemplates;

				byte[] szID = new byte[2];
				szID = binaryReader.ReadBytes(2);
				if (szID[0] != 10 || szID[1] != 55)
				{
					MessageBox.Show(GetMessage(MSG_INVALID_TEMPLATE_FILE), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				m_ID = szID;

				// The stored header size identifies both the layout and the product family. Only
				// the four known sizes are accepted.
				int nValidHeader = binaryReader.ReadInt32();

				// HEADER FOR NEW FILE FORMAT (STORES PRODUCT STRING)
				// New file format is bigger by 20 bytes
				m_CompanyName	= binaryReader.ReadChars(40);
				m_Version		= binaryReader.ReadChars(7);
				m_CreationDate	= binaryReader.ReadInt64();
				m_ModifyDate	= binaryReader.ReadInt64();

				// NEW 780/560 FORMAT
				if (nValidHeader == NEW_780_VALID_HEADER_SIZE ||
					nValidHeader == NEW_560_VALID_HEADER_SIZE)
				{
					// Check for a match in the new file format.
					// if config file doesn't match then abort load
					// the stored product name must match the config product name
					char[] szProductHeader = new char[20];
					szProductHeader = binaryReader.ReadChars(20);
					// Both sides are compared over 20 chars with case ignored, so padding must
					// match as well as the name.
					if (0 != String.Compare(new string(m_szProduct), 0, new string(szProductHeader), 0, 20, true))
					{
						MessageBox.Show(GetMessage(MSG_PRODUCT_MISMATCH), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;					
					}

					// The count comes from the file, but the arrays were sized by the constructor.
					// A larger count overruns them, and the catch turns that into a false return.
					nMaximumTemplates = binaryReader.ReadInt32();	// Nunmber of templates
					binaryReader.ReadInt32();	// TEMPLATE_DATA_SIZE - not used

					// fall through to load the template locations and data
				}
				// OLD 780/560 FORMAT
				else if (nValidHeader == OLD_780_VALID_HEADER_SIZE ||
						 nValidHeader == OLD_560_VALID_HEADER_SIZE)
				{
					// NOTE: Skip the 780 vs. 560 id string because we can't 
					// uniquely determine which one this is.

					string szProduct = "IND780";
					// Old files hold no product string, so the product is inferred from the header
					// size alone.
					if (nValidHeader == OLD_560_VALID_HEADER_SIZE)
					{
						szProduct = "IND560";
					}

					// Compare stops at the end of the shorter string, so the configured string
					// must contain nothing beyond the inferred name.
					if (0 != String.Compare(new string(m_szProduct), 0, szProduct, 0, 20, true))
					{
						MessageBox.Show(GetMessage(MSG_PRODUCT_MISMATCH), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

					// fall through to load the template locations and data
				}
				else	// bad header format
				{
					MessageBox.Show(GetMessage(MSG_INVALID_TEMPLATE_FILE), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				// read offset and length field for one stanza
				for (int i=0;i<nMaximumTemplates;i++)
				{
					m_TemplateOffset[i] = binaryReader.ReadInt32();
					m_TemplateSize[i]	= binaryReader.ReadInt32();
					m_TemplateStatus[i] = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
				}

				// read the remainder of the reserved bytes
				binaryReader.ReadBytes(512 - nValidHeader);

				// Reserve last 512 bytes in the header for future use
				m_szInfo = binaryReader.ReadChars(512);

				// read stanzas
				for (int i=0;i<nMaximumTemplates;i++)
				{
					// Slots beyond the count read from the file keep their previous contents.
					Templates[i] = binaryReader.ReadChars(1000);
				}

				// On the early returns above, the stream is closed in the finally block.
				binaryReader.Close();
				filestream.Close();
			}
			catch(Exception)	// Catch all. May be file doesnt exist or a virus has changed it.
			{
				return false;
			}
			finally
			{
				if (filestream != null)
					filestream.Close();
			}
			return true;
		}
	}
}
