/*
 * Encrypts a file into a byte stream keyed by eight random bytes and decrypts it back, either as
 * raw bytes or wrapped in an XML document with a header and a checksum. EncryptFile and
 * DecryptFile first reset the cipher state; the FileType of the SecurityInfo then picks the path.
 * "bas" streams ciphertext straight to the output file, and any other type goes through the XML
 * wrapper, with the data bin-hex encoded. encryptChar and decryptChar rotate each byte, XOR it
 * with a cycling key byte and chain it to the previous ciphertext byte through Z, so both sides
 * must process bytes in the same order from the same starting state. The cipher fields and
 * byteCount belong to the instance and change on every call, so one instance works on one file at
 * a time. Failures mostly become message boxes or console output plus a false return.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Windows.Forms;

namespace InsiteSecurity
{
    /// <summary>
    /// Summary description for SecurityManager.
    /// </summary>
    public class SecurityManager
    {
        // Size of the key block at the start of the encrypted data
        private const Int32 MINLENGTH = 1024;

        // Indices for encryption
        private Int32 X = 0, Y = 0;
        /// <summary>
        /// X steps through 1 to 7 (the rotation amount) and Y through 1 to 8 (the KeyCode index)
        /// once per byte. Z holds the previous ciphertext byte. EncryptFile and DecryptFile reset
        /// them to 0, 0 and 0xAA so both directions start in step.
        /// </summary>
        private Byte Z = 0xAA;

        // Key to be added to data
        private Byte[] KeyCode = new Byte[8];

        // End of text marker
        private const Byte ETX = 0x03;

        // Count of bytes already written
        private Int32 byteCount = 0;

        /// <summary>
        /// Written into the CompanyName element of every XML header, both when the document is
        /// built and when CalculateCheckSum rewrites it.
        /// </summary>
        private String companyName;
        /// <summary>
        /// Written as the Version element; decryption picks its decoding branch from that element.
        /// </summary>
        private String securityVersion;

        public SecurityManager()
        {
            // Encryption always writes this version, so its output is read back by the 1.00b
            // branches of OpenXmlFileForReading and DecryptTextFile.
            securityVersion = "1.00b";
            CompanyName = "Example Instruments";
        }

        public String CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        public String SecurityVersion
        {
            get { return securityVersion; }
        }

        /// <summary>
        /// Returns true if a file is of type text and the file can be accessed. Otherwise
        /// a return value of false results
        /// </summary>
        private Boolean OpenTextFileForReading(String fileName)
        {
            // This only checks that the file can be opened: the reader is closed again at once and
            // nothing is read.
            StreamReader readTextFs = null;

            try
            {
                readTextFs = new StreamReader(fileName);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                if (readTextFs != null) readTextFs.Close();
            }

            return true;
        }

        /// <summary>
        /// This method reads the header of the file and copies the secured data into tempFile.
        /// Returns the version found, an empty string if the file has no data tag,
        /// or null if the file could not be read
        /// </summary>
        private String OpenXmlFileForReading(String fileName, String tempFile, out Byte checkSum, out Boolean checkSumEmpty)
        {
            XmlTextReader readTextFs = null;
            FileStream writeFs = null;
            StreamWriter writeTextFs = null;
            XmlDocument readXmlFs = new XmlDocument();
            String version = null;
            checkSum = 0;
            checkSumEmpty = false;

            try
            {
                readTextFs = new XmlTextReader(fileName);
                // A null resolver stops the reader from fetching external DTDs or entities named
                // in the file.
                readTextFs.XmlResolver = null;
                // Scans node by node, picking up the Version and Checksum text, and stops when the
                // reader lands on InsiteData, leaving it positioned there for the copy below.
                while (readTextFs.Read())
                {
                    if ("Version".Equals(readTextFs.Name))
                    {
                        version = readTextFs.ReadInnerXml();
                    }

                    if ("Checksum".Equals(readTextFs.Name))
                    {
                        // Captured before ReadInnerXml moves the reader past the element;
                        // DecryptTextFile skips checksum verification when the element is empty.
                        checkSumEmpty = readTextFs.IsEmptyElement;

                        readTextFs.MoveToContent();
                        String checkSumStr = readTextFs.ReadInnerXml();

                        // The checksum is stored as decimal text, e.g. "65". Non-numeric text or a
                        // value above 255 makes Convert.ToByte throw, which lands in the catch and
                        // returns null.
                        if (checkSumStr != null && !checkSumStr.ToString().Equals(""))
                        {
                            checkSum = Convert.ToByte(checkSumStr);
                        }
                    }
                    else if ("InsiteData".Equals(readTextFs.Name))
                    {
                        break;
                    }
                }

                // If the loop ran to the end without meeting InsiteData, the reader's Name is no
                // longer that element, so the file is treated as having no data tag.
                if (readTextFs != null && readTextFs.Name != null && readTextFs.Name == "InsiteData")
                {
                }
                else
                {
                    return "";
                }

                // Any version other than the two below writes nothing to tempFile and is simply
                // returned.
                switch (version)
                {
                    case "1.00a":
                        // Version 1.00a kept the payload as plain inner XML, which is copied
                        // unchanged.
                        String content = readTextFs.ReadInnerXml();
                        writeTextFs = new StreamWriter(tempFile);
                        writeTextFs.Write(content);
                        writeTextFs.Close();
                        break;

                    case "1.00b":
                        Byte[] inStream;
                        Int32 bytesRead;
                        // tempFile is the empty file created by Path.GetTempFileName, so appending
                        // starts at its beginning.
                        writeFs = File.Open(tempFile, FileMode.Append, FileAccess.Write);
                        inStream = new Byte[1000];

                        // ReadBinHex decodes up to 1000 bytes per call; the loop keeps calling
                        // while the reader's Name is still InsiteData and stops once it has moved
                        // on.
                        bytesRead = readTextFs.ReadBinHex(inStream, 0, 1000);
                        writeFs.Write(inStream, 0, bytesRead);

                        while (true)
                        {
                            if ("InsiteData".Equals(readTextFs.Name))
                            {
                                bytesRead = readTextFs.ReadBinHex(inStream, 0, 1000);
                                writeFs.Write(inStream, 0, bytesRead);
                            }
                            else
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                // Null tells DecryptTextFile the file could not be parsed, and it then copies the
                // input through unchanged.
                return null;
            }
            finally
            {
                if (readTextFs != null) readTextFs.Close();
                if (writeFs != null) writeFs.Close();
                if (writeTextFs != null) writeTextFs.Close();
            }

            return version;
        }

        private Boolean FileCreationFailed(String path)
        {
            // An existing file counts as success with no write check; otherwise an empty file is
            // created and closed. The later FileMode.Truncate and FileMode.Open calls need this,
            // because both require the file to exist.
            if (File.Exists(path)) return false;

            FileStream fs = null;

            try
            {
                fs = File.Create(path);
            }
            catch (Exception e)
            {
                MessageBox.Show("File creation failed", "Insite",
                    MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,                    
                    MessageBoxOptions.DefaultDesktopOnly);

                Console.WriteLine(e.Message);
                return true;
            }
            finally
            {
                if (fs != null) fs.Close();
            }

            return false;
        }

        /// <summary>
        /// Returns false after a message box when the input is missing or the output cannot be
        /// created; otherwise returns the result of DecryptTextFile.
        /// </summary>
        public Boolean DecryptFile(SecurityInfo info, String inFile, String outFile)
        {
            if (inFile == null || !File.Exists(inFile))
            {
                MessageBox.Show("Could not open / read file : " + inFile,
                    "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
            if (outFile == null || FileCreationFailed(outFile))
            {
                MessageBox.Show("Could not create / write to file : " + outFile,
                    "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }

            // Resets the chaining state so decryption starts where encryption started; the key
            // itself is read from the file later.
            X = Y = 0;
            Z = 0xAA;

            return DecryptTextFile(info, inFile, outFile);
        }

        private Boolean DecryptTextFile(SecurityInfo info, String inFile, String outFile)
        {
            // "bas" files are raw ciphertext with no XML wrapper; every other type goes through
            // the XML path below.
            switch (info.FileType.ToLower())
            {
                case "bas":
                    // Decrypt the raw file directly into outFile
                    FileStream outFs = File.Open(outFile, FileMode.Truncate, FileAccess.Write);
                    if (!DecryptContent(inFile, outFs))
                    {
                        MessageBox.Show("Could not decrypt file : " + inFile,
                            "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.DefaultDesktopOnly);
                        return false;
                    }
                    outFs.Close();
                    return true;
                default:
                    break;
            }
            XmlTextWriter writeTextFs = null;
            
            if (!OpenTextFileForReading(inFile))
            {
                MessageBox.Show("Could not open file : " + inFile,
                    "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
            // Path.GetTempFileName creates an empty file, which OpenXmlFileForReading fills with
            // the decoded payload.
            String tempCopyFile = Path.GetTempFileName();
            Byte fileCheckSum;
            Boolean checkSumEmpty;

            String version = OpenXmlFileForReading(inFile, tempCopyFile, out fileCheckSum, out checkSumEmpty);
            // Unreadable or malformed input is passed through as it is. Full paths are compared
            // case-insensitively so that a file is not copied onto itself when inFile and outFile
            // name the same file.
            if (version == null)
            {
                if(!Path.GetFullPath(inFile).ToLower().Equals(Path.GetFullPath(outFile).ToLower()))
                {
                    File.Copy(inFile, outFile, true);
                }
                return true;
            }

            try
            {
                // Stores the found version on the caller's info object. An empty version means
                // there was no data element, and it falls to the default branch.
                info.Version = version;

                switch (version)
                {
                    case "1.00a":
                        File.Copy(tempCopyFile, outFile, true);
                        break;
                    case "1.00b":
                        // Verification is skipped when the Checksum element is empty. On a
                        // mismatch, the still-encrypted input is copied to outFile and false is
                        // returned.
                        if (!checkSumEmpty && !ReadCheckSum(inFile, fileCheckSum))
                        {
                            MessageBox.Show("Check sum is invalid : " + inFile,
                                "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                                MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly);

                            if (!Path.GetFullPath(inFile).ToLower().Equals(Path.GetFullPath(outFile).ToLower()))
                            {
                                File.Copy(inFile, outFile, true);
                            }
                            return false;
                        }
                        // FileMode.Truncate works here only because DecryptFile's
                        // FileCreationFailed check made sure outFile exists.
                        FileStream tempFs = File.Open(outFile, FileMode.Truncate, FileAccess.Write);
                        // Read the contents from temp file and decrypt it
                        if (!DecryptContent(tempCopyFile, tempFs))
                        {
                            MessageBox.Show("Could not decrypt file : " + inFile,
                            "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                            MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly);
                            return false;
                        }
                        tempFs.Close();
                        break;
                    default:
                        // Unknown versions and plain files with no data element are copied
                        // unchanged, so an already-decrypted file passes through.
                        if (!Path.GetFullPath(inFile).ToLower().Equals(Path.GetFullPath(outFile).ToLower()))
                        {
                            File.Copy(inFile, outFile, true);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Insite Security", MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);

                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                if (writeTextFs != null) writeTextFs.Close();
                // The temp copy is removed on every path that reached the try; a failed delete is
                // ignored.
                try
                {
                    File.Delete(tempCopyFile);
                }
                catch
                {
                }
            }

            return true;
        }

        /// <summary>
        /// This method reads the file contents from inFile and writes the decrypted
        /// bytes into tempFs
        /// Returns true if the decryption is successful, false otherwise
        /// </summary>
        private Boolean DecryptContent(String inFile, FileStream tempFs)
        {
            byteCount = 0;
            Byte[] keyArray = new Byte[MINLENGTH];

            FileStream readFs = File.Open(inFile, FileMode.Open, FileAccess.Read);
            try
            {
                // The first MINLENGTH bytes hold the first 300 ciphertext bytes, then the 8-byte
                // key at offsets 300 to 307, then more ciphertext or random padding.
                readFs.Read(keyArray, 0, MINLENGTH);

                Int32 loop;
                for (loop = 0; loop < 8; loop++)
                {
                    KeyCode[loop] = keyArray[300 + loop];
                }

                // Shifts offsets 0 to 299 up by 8 into 8 to 307, overwriting the key copy, so
                // keyArray from index 8 on is one unbroken ciphertext run. The loop runs downward
                // because source and destination overlap, and an upward copy would read bytes it
                // had already overwritten.
                for (loop = 307; loop >= 8; loop--)
                {
                    keyArray[loop] = keyArray[loop - 8];
                }

                Byte inValue;

                // Starting at 8 skips the slots left behind by the shift. Once index reaches
                // MINLENGTH, reading moves from keyArray to the file stream, which is already
                // positioned after the block.
                Int32 index = 8;
                while (true)
                {
                    if (index < MINLENGTH)
                    {
                        inValue = keyArray[index++];
                    }
                    else
                    {
                        Int32 data = readFs.ReadByte();
                        if (data == -1)
                        {
                            break;
                        }
                        inValue = Convert.ToByte(data);
                        index++;
                    }

                    // The key bytes never pass through decryptChar, just as encryption never
                    // passed them through encryptChar, so X, Y and Z stay in step.
                    inValue = decryptChar(inValue);

                    // The first byte that decrypts to ETX ends the output; the random padding
                    // after it is never decrypted.
                    if (inValue != ETX)
                    {
                        tempFs.WriteByte(inValue);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch
            {
                // Read or conversion errors become false, which DecryptTextFile turns into a
                // message box.
                return false;
            }
            finally
            {
                if (readFs != null) readFs.Close();
            }

            return true;
        }

        /// <summary>
        /// Reverses encryptChar in the opposite order. It removes the Z chaining with the incoming
        /// ciphertext byte, removes the KeyCode XOR, then rotates right by X. Z must take the
        /// ciphertext, not the result, because encryptChar chained on its output.
        /// </summary>
        private Byte decryptChar(Byte c)
        {
            X = ((X + 1) >= 0x08) ? 0x01 : X + 1;
            Y = ((Y + 1) >= 0x09) ? 0x01 : Y + 1;

            Byte lRotation;
            Byte rRotation = Convert.ToByte(c ^ Z);

            Z = c;

            lRotation = Convert.ToByte(rRotation ^ KeyCode[Y - 1]);

            // Operator precedence makes this lRotation & (0xff >> (8 - X)), the low X bits, which
            // move to the top. For example, with X = 1 and 0x03 the result is (0x03 >> 1) | (0x01
            // << 7) = 0x81.
            rRotation = Convert.ToByte(lRotation & 0xff >> (0x08 - X));
            lRotation = Convert.ToByte(lRotation >> X);
            lRotation = Convert.ToByte(lRotation | rRotation << (0x08 - X));

            return lRotation;
        }

        /// <summary>
        /// Unlike DecryptFile, this returns false without its own message box; only
        /// FileCreationFailed shows one.
        /// </summary>
        public Boolean EncryptFile(SecurityInfo info, String inFile, String outFile)
        {
            if (inFile == null || !File.Exists(inFile)) return false;
            if (outFile == null || FileCreationFailed(outFile)) return false;

            // Same reset as in DecryptFile; encryption must start from the state decryption will
            // assume.
            X = Y = 0;
            Z = 0xAA;

            return EncryptTextFile(info, inFile, outFile);
        }

        private Boolean EncryptTextFile(SecurityInfo info, String inFile, String outFile)
        {
            Boolean retValue = true;
            var tempFile = Path.GetTempFileName();
            var keyFile = Path.GetTempFileName();
            XmlTextWriter writeTextFs = null;
            FileStream tempFs = null;

            if (!OpenTextFileForReading(inFile)) return false;
            
            try
            {
                // "bas" writes ciphertext straight into outFile. Every other type is wrapped in
                // XML built in a temp file, which is copied over outFile only after the checksum
                // has been filled in.
                switch (info.FileType.ToLower())
                {
                    case "bas":
                        // Encrypt the raw file directly into outFile
                        tempFs = File.Open(outFile, FileMode.Open, FileAccess.Write);
                        EncryptContent(inFile, tempFs);
                        tempFs.Close();
                        retValue = true;
                        break;
                    default:
                        // Create the temporary file & write unencrypted portions into it
                        writeTextFs = new XmlTextWriter(tempFile, System.Text.Encoding.UTF8);
                        writeTextFs.Formatting = Formatting.Indented;
                        writeTextFs.WriteStartDocument();
                        // This header layout must match what OpenXmlFileForReading and
                        // CalculateCheckSum expect: Version, CompanyName, an empty InsiteTag and
                        // Checksum, all inside InsiteHeader.
                        writeTextFs.WriteStartElement("", "Insite", "");
                        writeTextFs.WriteStartElement("", "InsiteHeader", "");
                        writeTextFs.WriteStartElement("", "Version", "");
                        writeTextFs.WriteString(securityVersion);
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteStartElement("", "CompanyName", "");
                        writeTextFs.WriteString(companyName);
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteStartElement("", "InsiteTag", "");
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteStartElement("", "Checksum", "");
                        // A single space is the placeholder CalculateCheckSum replaces.
                        // ReadCheckSum XORs a space back in to undo that swap, so the two must
                        // stay in step.
                        writeTextFs.WriteString(" ");
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteEndElement();
                        // EncryptXmlContent writes the ciphertext as bin-hex text inside this
                        // element.
                        writeTextFs.WriteStartElement("", "InsiteData", "");
                        writeTextFs.WriteRaw("");
                        EncryptXmlContent(inFile, writeTextFs);
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteEndElement();
                        writeTextFs.Close();

                        // Rewrites tempFile in place, putting the XOR checksum of the whole
                        // document into the Checksum element.
                        CalculateCheckSum(tempFile);

                        File.Copy(tempFile, outFile, true);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from EncryptContent in the "bas" path, becomes a
                // false return.
                Console.WriteLine(e.Message);
                retValue = false;
            }
            finally
            {
                if (writeTextFs != null) writeTextFs.Close();
                if (tempFs != null) tempFs.Close();
                try
                {
                    if (tempFile != null && File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
                catch
                {
                }
            }

            return retValue;
        }

        /// <summary>
        /// This method Continues writing the secured information into the file where
        /// the Insite Tag was put. The content to appended is derived from the inFile
        /// </summary>
        private void EncryptXmlContent(String inFile, XmlTextWriter writeFs)
        {
            // A fresh random key for each file. It is embedded in the output, so decryption needs
            // nothing beyond the file.
            InitKeys();

            byteCount = 0;

            FileStream readFs = File.Open(inFile, FileMode.Open, FileAccess.Read);
            try
            {
                Int32 inValue;
                Byte outValue;
                // Each plaintext byte is encrypted in order. byteCount tracks output bytes written
                // so far, the key included.
                while (readFs.CanRead)
                {
                    inValue = readFs.ReadByte();
                    if (inValue == -1)
                    {
                        break;
                    }
                    outValue = Convert.ToByte(inValue);

                    outValue = encryptChar(outValue);
                    byteCount++;

                    // When the 301st data byte arrives, the key is written first, so the key sits
                    // at output offsets 300 to 307 and that byte lands at 308.
                    if (byteCount == 301)
                    {
                        writeFs.WriteBinHex(KeyCode, 0, 8);
                        byteCount += 8;
                    }

                    writeFs.WriteBinHex(new Byte[] { outValue }, 0, 1);
                }

                // ETX is encrypted after the data so that DecryptContent knows where the real
                // content ends.
                Byte left = encryptChar(ETX);

                bool addLeft = false;

                // byteCount is exactly 300 only when the input had 300 bytes; the key has not been
                // written yet and must go before the ETX byte.
                if (byteCount != 300)
                {
                    writeFs.WriteBinHex(new Byte[] { left }, 0, 1);
                    byteCount++;
                }
                else
                {
                    writeFs.WriteBinHex(KeyCode, 0, 8);
                    byteCount += 8;

                    writeFs.WriteBinHex(new Byte[] { left }, 0, 1);
                    byteCount++;
                    addLeft = true;
                }

                Random randomGenerator = new Random();

                // Short input is filled with random bytes up to offset 300, followed by the key.
                // For example, 10 data bytes plus ETX make 11 written; 289 random bytes bring this
                // to 300, the key to 308, and the final loop adds 716 for 1024 in all.
                if (byteCount < 301)
                {
                    for (int loop = 1; loop <= (301 - byteCount - 1); loop++)
                    {
                        // Random.Next(255) yields values from 0 to 254.
                        writeFs.WriteBinHex(new Byte[] { Convert.ToByte(randomGenerator.Next(255)) }, 0, 1);
                    }
                    byteCount = 301;
                    writeFs.WriteBinHex(KeyCode, 0, 8);
                    byteCount += 8;
                }

                if (addLeft)
                {
                    writeFs.WriteBinHex(new Byte[] { left }, 0, 1);
                    byteCount++;
                }

                // Random padding keeps the output at least MINLENGTH long, which DecryptContent
                // reads as one block. The loop runs no times once byteCount passes MINLENGTH.
                for (int loop = 1; loop <= MINLENGTH - byteCount + 1; loop++)
                {
                    writeFs.WriteBinHex(new Byte[] { Convert.ToByte(randomGenerator.Next(255)) }, 0, 1);
                }
            }
            finally
            {
                if (readFs != null) readFs.Close();
            }
        }
        
        /// <summary>
        /// This method Continues writing the secured information into the file where
        /// the Insite Tag was put. The content to appended is derived from the inFile
        /// </summary>
        private void EncryptContent(String inFile, FileStream writeFs)
        {
            // Same layout as EncryptXmlContent, but the bytes are written raw. DecryptContent
            // reads both layouts the same way, so any change must be made in both methods.
            InitKeys();

            byteCount = 0;

            FileStream readFs = File.Open(inFile, FileMode.Open, FileAccess.Read);
            try
            {
                Int32 inValue;
                Byte outValue;
                while (readFs.CanRead)
                {
                    inValue = readFs.ReadByte();
                    if (inValue == -1)
                    {
                        break;
                    }
                    outValue = Convert.ToByte(inValue);

                    outValue = encryptChar(outValue);
                    byteCount++;

                    if (byteCount == 301)
                    {
                        writeFs.Write(KeyCode, 0, 8);
                        byteCount += 8;
                    }
                    writeFs.WriteByte(outValue);
                }

                Byte left = encryptChar(ETX);

                bool addLeft = false;

                if (byteCount != 300)
                {
                    writeFs.Write(new Byte[] { left }, 0, 1);
                    byteCount++;
                }
                else
                {
                    writeFs.Write(KeyCode, 0, 8);
                    byteCount += 8;

                    writeFs.Write(new Byte[] { left }, 0, 1);
                    byteCount++;
                    addLeft = true;
                }

                Random randomGenerator = new Random();

                // As in EncryptXmlContent, this pads short input so that the key lands at offset
                // 300.
                if (byteCount < 301)
                {
                    for (int loop = 1; loop <= (301 - byteCount - 1); loop++)
                    {
                        writeFs.Write(new Byte[] { Convert.ToByte(randomGenerator.Next(255)) }, 0, 1);
                    }
                    byteCount = 301;
                    writeFs.Write(KeyCode, 0, 8);
                    byteCount += 8;
                }

                if (addLeft)
                {
                    writeFs.Write(new Byte[] { left }, 0, 1);
                    byteCount++;
                }

                for (int loop = 1; loop <= MINLENGTH - byteCount + 1; loop++)
                {
                    writeFs.Write(new Byte[] { Convert.ToByte(randomGenerator.Next(255)) }, 0, 1);
                }
            }
            finally
            {
                if (readFs != null) readFs.Close();
            }
        }

        /// <summary>
        /// Encrypts the given character into the byte got in return :-)
        /// </summary>
        private Byte encryptChar(Byte c)
        {
            // X cycles through 1 to 7 and Y through 1 to 8, so each pairing of rotation amount and
            // key byte comes round again every 56 bytes.
            X = ((X + 1) >= 0x08) ? 0x01 : X + 1;
            Y = ((Y + 1) >= 0x09) ? 0x01 : Y + 1;

            // Precedence makes this c & (0xff << (8 - X)), the top X bits of c, which wrap to the
            // bottom. With X = 1 and c = 0x81 that gives 0x80; c <<= 1 then gives 0x02 after the
            // byte cast, and 0x02 | (0x80 >> 7) = 0x03, a left rotation by 1.
            Byte rRotation = Convert.ToByte(c & 0xff << (0x08 - X));
            Byte lRotation;

            // A compound shift on a byte truncates to 8 bits, dropping the bits already saved in
            // rRotation.
            c <<= X;

            lRotation = Convert.ToByte(c | rRotation >> (0x08 - X));

            lRotation = Convert.ToByte(lRotation ^ KeyCode[Y - 1]);
            // Chaining on the previous ciphertext byte means the same plaintext byte encrypts
            // differently at different positions.
            lRotation = Convert.ToByte(lRotation ^ Z);

            Z = lRotation;

            return lRotation;
        }

        private void InitKeys()
        {
            // A cryptographic random source fills all 8 KeyCode bytes; this must run before the
            // first encryptChar of a file.
            using (var randomGenerator = new RNGCryptoServiceProvider())
            {
                randomGenerator.GetBytes(KeyCode);
            }
        }

        public void CalculateCheckSum(String tempFile)
        {
            FileStream tempFileFs = null;
            FileStream tempFileWriterFs = null;
            XmlTextReader readTextFs = null;
            XmlTextWriter writeTextFs = null;
            // The checksum is the XOR of every byte in the file, seeded with 0xFF.
            Byte checkSum = 0xFF;
            String tempFileCopy = Path.GetTempFileName();

            try
            {
                // tempFile is copied to a second temp file while the checksum is computed, so that
                // tempFile can then be rewritten from the copy.
                tempFileFs = new FileStream(tempFile, FileMode.Open, FileAccess.Read);

                tempFileWriterFs = new FileStream(tempFileCopy, FileMode.Open, FileAccess.Write);

                Int32 inValue;
                Byte inByte;
                while(true)
                {
                    inValue = tempFileFs.ReadByte();
                    if (inValue == -1)
                    {
                        break;
                    }
                    inByte = Convert.ToByte(inValue);
                    tempFileWriterFs.WriteByte(inByte);

                    checkSum = (Byte)(checkSum ^ inByte);
                }

                tempFileFs.Close();
                tempFileWriterFs.Close();

                readTextFs = new XmlTextReader(tempFileCopy);
                readTextFs.XmlResolver = null;
                XmlDocument xmldoc = new XmlDocument();
                
                readTextFs.MoveToContent();
                // ReadNode loads the root element. Its children are then re-emitted into tempFile:
                // the header with the checksum in place of the space, and the data element with
                // its text unchanged.
                XmlNode node = xmldoc.ReadNode(readTextFs);

                writeTextFs = new XmlTextWriter(tempFile, System.Text.Encoding.UTF8);
                writeTextFs.Formatting = Formatting.Indented;

                foreach(XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "InsiteData")
                    {
                        writeTextFs.WriteStartElement("", "InsiteData", "");
                        // The InnerXml of the data element is the bin-hex text, written back as a
                        // string.
                        writeTextFs.WriteString(childNode.InnerXml);
                        writeTextFs.WriteEndElement();
                    }
                    else if (childNode.Name == "InsiteHeader")
                    {
                        writeTextFs.WriteStartDocument();
                        writeTextFs.WriteStartElement("", "Insite", "");
                        writeTextFs.WriteStartElement("", "InsiteHeader", "");
                        writeTextFs.WriteStartElement("", "Version", "");
                        writeTextFs.WriteString(securityVersion);
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteStartElement("", "CompanyName", "");
                        writeTextFs.WriteString(companyName);
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteStartElement("", "InsiteTag", "");
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteStartElement("", "Checksum", "");
                        // Decimal text, e.g. 65 becomes "65"; ReadCheckSum depends on exactly this
                        // form.
                        writeTextFs.WriteRaw(checkSum.ToString().Trim());
                        writeTextFs.WriteEndElement();
                        writeTextFs.WriteEndElement();
                    }
                }
                readTextFs.Close();
                writeTextFs.Close();
            }
            catch
            {
            }
            finally
            {
                if (tempFileFs != null) tempFileFs.Close();
                if (readTextFs != null) readTextFs.Close();
                if (writeTextFs != null) writeTextFs.Close();
                if (tempFileWriterFs != null) tempFileWriterFs.Close();

                try
                {
                    File.Delete(tempFileCopy);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Recomputes the XOR over the finished file and reverses the placeholder swap, so it
        /// matches the value CalculateCheckSum took before the swap. DecryptTextFile passes the
        /// whole encrypted input file here.
        /// </summary>
        public Boolean ReadCheckSum(String tempFile, Byte fileCheckSum)
        {
            FileStream tempFileFs = null;
            // Same 0xFF seed as CalculateCheckSum.
            Byte checkSum = 0xFF;

            try
            {
                tempFileFs = new FileStream(tempFile, FileMode.Open, FileAccess.Read);

                Int32 inValue;
                Byte inByte;
                while (true)
                {
                    inValue = tempFileFs.ReadByte();
                    if (inValue == -1)
                    {
                        break;
                    }

                    inByte = Convert.ToByte(inValue);
                    checkSum = (Byte)(checkSum ^ inByte);
                }
                // XORing in the space and each stored digit cancels the digits and restores the
                // placeholder, because XOR is its own inverse. For a stored 65, the extra terms
                // are 0x20, 0x36 and 0x35; the result matches only if every other byte equals what
                // CalculateCheckSum hashed.
                checkSum = (Byte)(checkSum ^ Convert.ToByte(' '));

                String fileCheckSumStr = fileCheckSum.ToString();

                foreach (char c in fileCheckSumStr.ToCharArray())
                {
                    checkSum = (Byte)(checkSum ^ Convert.ToByte(c));
                }

                return checkSum == fileCheckSum;

            }
            catch
            {
                // Any read error counts as a mismatch.
                return false;
            }
            finally
            {
                if (tempFileFs != null) tempFileFs.Close();
            }
        }
    }
}
