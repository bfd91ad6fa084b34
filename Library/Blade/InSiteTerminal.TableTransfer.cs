// This applet exposes Table API of IND560
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.Globalization;
namespace Blade
{


public partial class InSiteTerminal
{

    /// <summary>
    /// Builds a DataTable for one numeric table ID from data stored on the terminal and caches it
    /// in a per-table field. Each builder first fetches the table as a file into WorkingDir, and
    /// the fetch path depends on the link. Over serial, a 1024-byte-block transfer with a 16-bit
    /// CRC runs through shared flags, the 1029-byte m_bTableBuff and m_bActualData, and
    /// m_fsTableStream. Over Ethernet, productTalkHandler command 31 does the fetch. The builder
    /// then parses the fetched CSV lines or fixed-size binary records into rows and deletes the
    /// file. Serial transfers follow a fixed order: InitTableValues, an "fget" or "fput" command,
    /// binary mode, the block exchange, and finally a return to text mode.
    /// </summary>
    public DataTable GetDataTable(int nTableId, string sFileName)
    {
        // Only the default branch uses sFileName; the numbered cases ignore it.
        switch (nTableId)
        {
            // Every numbered case returns the cached field when its builder reports true. A false
            // result breaks out of the switch and the method returns null.
            case 5:
                if (CreateTareTableList())
                {
                    return (m_dtTareTable);
                }
                break;
            case 6:
                if (CreateTargetTableList())
                {
                    return (m_dtTargetTable);
                }
                break;
            case 12:
                if (CreateMaintenanceTableList())
                {
                    return (m_dtMaintenanceTable);
                }
                break;
            case 18:
                if (CreateChangeTableList())
                {
                    return (m_dtChangeTable);
                }
                break;
            case 13:
                if (CreateErrorTableList())
                {
                    return (m_dtErrorTable);
                }
                break;
            case 11:
                if (CreateAlibiTableList())
                {
                    return (m_dtAlibiTable);
                }
                break;
            // IDs 19 and 20 both call CreateDiscreteIOList. They differ only in which of the two
            // tables that call fills is returned, and each result is passed through
            // RemoveEmptyRows with argument 0.
            case 19:
                if (CreateDiscreteIOList())
                {
                    return RemoveEmptyRows(m_dtDIOInputTable, 0);
                }
                break;
            case 20:
                if (CreateDiscreteIOList())
                {
                    return RemoveEmptyRows(m_dtDIOOutputTable, 0);
                }
                break;
            // IDs with no case are handed to CreateSharedVarDataTable, which fills a new local
            // table through the ref argument. Unlike the numbered tables, this result is not kept
            // in a field by this method.
            default:
                DataTable dataTable = null;
                if (CreateSharedVarDataTable(sFileName, ref dataTable, true))
                    return dataTable;
                break;
        }
        // Reached only when the chosen builder returned false.
        return null;
    }

    /// <summary>
    /// Builds the maintenance table from a CSV file fetched from the terminal. Each line after the
    /// first goes through ReplaceSpecialCharacters and then UpdateMaintenanceTable. Returns false
    /// only when the fetch fails or the local file is missing afterwards. Exceptions are logged and
    /// still yield true.
    /// </summary>
    private bool CreateMaintenanceTableList()
    {
       
      
        try
        {
            // The table field is assigned before any download, so once it exists every later call
            // returns true here without fetching again, even if the first call returned false.
            if (m_dtMaintenanceTable != null)
                return true;

            m_dtMaintenanceTable = new DataTable(MAINT_TABLE);
            m_dtMaintenanceTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add("Username", Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add(MAINT_DEVICE, Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add(MAINT_EVENT, Type.GetType("System.Int32"));
            m_dtMaintenanceTable.Columns.Add(MAINT_STATUS, Type.GetType("System.String"));

            // When the terminal is not connected, or a write-all is running, the method returns
            // true with an empty table holding only the columns.
            if (TerminalConnected && (!m_bWriteAllInProgress))
            {

                string sRawCavanDatasets;
                // The serial path writes WorkingDir plus MAINT_TABLE_FILE. The read below uses the
                // literal "Maint.csv", so it finds the serial result only when that constant names
                // the same file.
                if (!IsEthernetConnection)
                {
                    bool bDownloaded = DownloadTableThroughSerial(MAINT_TABLE_FILE, DEVICE_MAINT_TABLE_FILE);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                else
                {

                    // The argument string has comma-separated fields in this order: an empty first
                    // field, the device-side path, the local directory, the local file name, and
                    // the read-all flag as "True" or "False".
                    sRawCavanDatasets = ",gen:\\Maint.csv," + WorkingDir + ",Maint.csv," + m_bReadAllInProgress.ToString();
                    bool bDownloaded = productTalkHandler.Invoke(31, sRawCavanDatasets);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                string filename = WorkingDir + "\\Maint.csv";
                if (File.Exists(filename) != true)
                {
                    Console.WriteLine("{0} does not exist.", filename);
                    return false;
                }
                TextReader tr = new StreamReader(filename, InSiteEncoding);
                // The first line is read and dropped as a header. A file with no lines at all
                // yields no rows and still reaches the delete below.
                string input = tr.ReadLine();
                if (input != null)
                {

                    while ((input = tr.ReadLine()) != null)
                    {
                        // Each line is echoed to the console and handed on one at a time, so the
                        // row format is decided entirely by UpdateMaintenanceTable.
                        input = ReplaceSpecialCharacters(input);
                        Console.WriteLine(input);
                        UpdateMaintenanceTable(input);
                    }
                }
                Console.WriteLine("The end of the stream has been reached.");
                tr.Close();
                // The downloaded copy is removed once parsed, so a later fetch always starts
                // without an old file in place.
                File.Delete(filename);
            }
        }
        catch (Exception exp)
        {
            Console.WriteLine("IND560 CreateMaintTableList" + exp.Message);
        }

        return true;
    }

    /// <summary>
    /// Follows the same fetch, parse and delete sequence as the maintenance builder, but for the
    /// change log. It feeds lines to UpdateChangeTable and uses CHANGE_TABLE_FILE or "Change.csv".
    /// Its return rules are the same: false on a failed fetch or missing file, true otherwise.
    /// </summary>
    private bool CreateChangeTableList()
    {
       
        
        try
        {
            if (m_dtChangeTable != null)
                return true;

            m_dtChangeTable = new DataTable(CHANGE_TABLE);
            m_dtChangeTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtChangeTable.Columns.Add("Username", Type.GetType("System.String"));
            m_dtChangeTable.Columns.Add(CHANGE_SDNAME, Type.GetType("System.String"));
            m_dtChangeTable.Columns.Add(CHANGE_VALUE, Type.GetType("System.String"));

            if (TerminalConnected && (!m_bWriteAllInProgress))
            {
                string sRawCavanDatasets;
                if (!IsEthernetConnection)
                {
                    bool bDownloaded = DownloadTableThroughSerial(CHANGE_TABLE_FILE, DEVICE_CHANGE_TABLE_FILE);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                else
                {

                    // The same five-field argument layout as the maintenance fetch, with the
                    // device path and local name changed to the change file.
                    sRawCavanDatasets = ",gen:\\Change.csv," + WorkingDir + ",Change.csv," + m_bReadAllInProgress.ToString();
                    bool bDownloaded = productTalkHandler.Invoke(31, sRawCavanDatasets);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                string filename = WorkingDir + "\\Change.csv";
                if (File.Exists(filename) != true)
                {
                    Console.WriteLine("{0} does not exist.", filename);
                    return false;
                }
                TextReader tr = new StreamReader(filename, InSiteEncoding);
                string input = tr.ReadLine();
                if (input != null)
                {

                    while ((input = tr.ReadLine()) != null)
                    {
                        input = ReplaceSpecialCharacters(input);
                        Console.WriteLine(input);
                        UpdateChangeTable(input);
                    }
                }
                Console.WriteLine("The end of the stream has been reached.");
                tr.Close();
                File.Delete(filename);
            }
        }
        catch (Exception exp)
        {
            Console.WriteLine("IND560 CreateChangeTableList" + exp.Message);
        }
        return true;
    }

    /// <summary>
    /// Decodes the binary alibi file into rows holding date, transaction number, gross, tare and
    /// net. Each value is scaled by a resolution code and suffixed with a unit code. Returns false
    /// on a failed fetch or a file that cannot be opened, and true otherwise.
    /// </summary>
    private bool CreateAlibiTableList()
    {
       
       
        try
        {
            if (m_dtAlibiTable != null)
                return true;

            m_dtAlibiTable = new DataTable("alibi Table");
            m_dtAlibiTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add(ALIBI_TRANSACTION, Type.GetType("System.Int32"));
            m_dtAlibiTable.Columns.Add(ALIBI_BG, Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add("T", Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add("N", Type.GetType("System.String"));
            if (TerminalConnected && (!m_bWriteAllInProgress))
            {

                string sRawCavanDatasets;
                if (!IsEthernetConnection)
                {
                    bool bDownloaded = DownloadTableThroughSerial(ALIBI_TABLE_FILE, DEVICE_ALIBI_TABLE_FILE);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                else
                {
                    // The device path here uses the "flash:" prefix, unlike the "gen:" CSV
                    // fetches.
                    sRawCavanDatasets = ",flash:\\alibi.bin," + WorkingDir + ",alibi.bin," + m_bReadAllInProgress.ToString();
                    bool bDownloaded = productTalkHandler.Invoke(31, sRawCavanDatasets);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }

                string fileLocation = WorkingDir + "\\alibi.bin";
                if (File.Exists(fileLocation) != true)
                {
                    Console.WriteLine("{0} does not exist.", fileLocation);
                    return false;
                }

                FileStream fsFromFile = null;
                try
                {
                    fsFromFile = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
                }
                catch (Exception)
                {
                    Console.WriteLine("{0} does not exist.", fileLocation);
                    return false;
                }

                // The reader and stream opened here are closed only on the normal path after the
                // loop.
                BinaryReader brFromFile = new BinaryReader(fsFromFile);

                AlibiTable atTable = new AlibiTable(3);
                int temp1 = 0;
                Double TotalWeight = 0, dTare = 0, dNet = 0, dRes = 1.0;
                byte bDisplayDecials = 0, bTemp = 0;
                String sDispUnits = "";
                JulianCalendar jd = new JulianCalendar();
                DateTime TimdDate = new DateTime(1970, 1, 1, 0, 0, 0);

                // Each record is 16 bytes: a 4-byte little-endian timestamp, then 3-byte
                // transaction, net and tare fields, then composite A, composite B and a check
                // byte. The loop ends when a read throws at end of file or when a transaction
                // number of 0 appears.
                while (true)
                {
                    try
                    {
                        atTable.nTimeStamp = brFromFile.ReadInt32();
                        atTable.bTransaction = brFromFile.ReadBytes(3);
                        atTable.bNet = brFromFile.ReadBytes(3);
                        atTable.bTare = brFromFile.ReadBytes(3);
                        atTable.bCompositeA = brFromFile.ReadByte();
                        atTable.bCompositeB = brFromFile.ReadByte();
                        atTable.bCheckDigit = brFromFile.ReadByte();
                    }
                    catch (Exception)
                    {
                        // ReadInt32 and ReadByte throw once the stream runs out, so this catch is
                        // the normal end of a file whose records fill it completely.
                        Console.WriteLine("End of read alibi");
                        break;
                    }
                    // The base is reset for every record before nTimeStamp seconds are added. For
                    // example, a stamp of 86400 gives 2 January 1970 at midnight.
                    TimdDate = new DateTime(1970, 1, 1, 0, 0, 0);
                    TimdDate = jd.AddSeconds(TimdDate, atTable.nTimeStamp);
                    DataRow rowIngAlibi = m_dtAlibiTable.NewRow();
                    // The short date and time formats follow the current culture, so the text in
                    // this column varies with machine settings.
                    rowIngAlibi["Date"] = (TimdDate.ToShortDateString() + " " + TimdDate.ToShortTimeString());
                    // The 3 bytes are little-endian, so the largest value is 0xFFFFFF and a result
                    // of 0 or less can only be 0, which stops the loop without adding the row.
                    temp1 = Convert3ByteToInt(atTable.bTransaction);
                    if (temp1 <= 0)
                        break;
                    rowIngAlibi[ALIBI_TRANSACTION] = temp1;
                    temp1 = Convert3ByteToInt(atTable.bTare);
                    dTare = (Double)temp1;
                    temp1 = Convert3ByteToInt(atTable.bNet);
                    dNet = (Double)temp1;

                    // The low three bits of composite A select both the scale and the decimals.
                    // For example, code 4 gives 0.01 and 2 decimals, so raw net 12345 becomes
                    // 123.45 and raw tare 500 becomes 5.00. All eight values 0 to 7 are handled,
                    // so dRes is always set.
                    bTemp = (byte)(atTable.bCompositeA & 0x07);
                    switch (bTemp)
                    {
                        case 0: dRes = 100; bDisplayDecials = 0; break;
                        case 1: dRes = 10; bDisplayDecials = 0; break;
                        case 2: dRes = 1; bDisplayDecials = 0; break;
                        case 3: dRes = 0.1; bDisplayDecials = 1; break;
                        case 4: dRes = 0.01; bDisplayDecials = 2; break;
                        case 5: dRes = 0.001; bDisplayDecials = 3; break;
                        case 6: dRes = 0.0001; bDisplayDecials = 4; break;
                        case 7: dRes = 0.00001; bDisplayDecials = 5; break;
                    }
                    dNet *= dRes;
                    dTare *= dRes;
                    // The gross column is computed here as net plus tare, e.g. 123.45 + 5.00 =
                    // 128.45, and is not read from the file.
                    TotalWeight = dNet + dTare;

                    // The low four bits of composite B give the unit text. Codes 0 and 11 to 15
                    // match no case, so sDispUnits keeps the previous record's text, or "" for the
                    // first record.
                    bTemp = (byte)(atTable.bCompositeB & 0x0F);
                    switch (bTemp)
                    {
                        case 1: sDispUnits = "lb"; break;
                        case 2: sDispUnits = "kg"; break;
                        case 3: sDispUnits = "g"; break;
                        case 4: sDispUnits = "t"; break;
                        case 5: sDispUnits = "ton"; break;
                        case 6: sDispUnits = "lb-oz"; break;
                        case 7: sDispUnits = "ozt"; break;
                        case 8: sDispUnits = "dwt"; break;
                        case 9: sDispUnits = "oz"; break;
                        case 10: sDispUnits = "custom"; break;
                    }

                    // Builds a fixed-point format such as "F2", so every value in the row carries
                    // the same number of decimals, e.g. "128.45 kg".
                    String num = "F" + bDisplayDecials;
                    rowIngAlibi["T"] = (dTare.ToString(num) + " " + sDispUnits);
                    rowIngAlibi["N"] = (dNet.ToString(num) + " " + sDispUnits);
                    rowIngAlibi[ALIBI_BG] = (TotalWeight.ToString(num) + " " + sDispUnits);
                    m_dtAlibiTable.Rows.Add(rowIngAlibi);
                }
                brFromFile.Close();
                fsFromFile.Close();
                File.Delete(fileLocation);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("IND560 CreatealibiTableList" + ex.Message);
        }
        return true;
    }


    /// <summary>
    /// Adds the bytes as little-endian, with byte i shifted left by 8·i bits. For example, {0x10,
    /// 0x02, 0x00} gives 16 + 512 = 528. It works for any array length, so a short read of fewer
    /// than 3 bytes still yields a value from the bytes present.
    /// </summary>
    int Convert3ByteToInt(Byte[] bArray)
    {
        int bSize = bArray.Length;
        int Total = 0;
        int temp = 0;
        int nShift = 8;
        for (int i = 0; i < bSize; i++)
        {
            temp = bArray[i];
            if (i > 0)
            {
                temp = temp << (nShift * i);
            }
            Total += temp;
        }
        return Total;
    }

    /// <summary>
    /// Only defines the columns. Nothing is fetched or parsed here, so the table returned for this
    /// ID has no rows.
    /// </summary>
    private bool CreateErrorTableList()
    {
       
        try
        {
            if (m_dtErrorTable != null)
            {
                return true;
            }
            m_dtErrorTable = new DataTable("error Table");
            m_dtErrorTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtErrorTable.Columns.Add(ERROR_SOURCE, Type.GetType("System.String"));
            m_dtErrorTable.Columns.Add(ERROR_MESSAGE, Type.GetType("System.String"));
        }
        catch (Exception exp)
        {
            Console.WriteLine("IND560 CreateerrorTableList" + exp.Message);
        }
        return true;
    }

    /// <summary>
    /// Collects incoming serial bytes into m_bTableBuff until a full 1029-byte block is held: 3
    /// header bytes, 1024 data bytes and 2 CRC bytes. It then checks the block and replies with a
    /// single byte through handler command 21.
    /// </summary>
    private void UpdateTableData(byte[] byRxData)
    {
        // The count grows before the bounds test. For example, chunks of 512, 512 and 5 bytes give
        // 512, 1024 and 1029, completing one block. A chunk that would pass 1029 is not copied.
        m_nTableBuffCount = m_nTableBuffCount + byRxData.Length;
        if (m_nTableBuffCount <= 1029)
        {
            byRxData.CopyTo(m_bTableBuff, m_nTableBuffPos);
        }
        else return;   //Discard extra data or local buff overflow.

        // The next chunk is copied right after the bytes already held.
        m_nTableBuffPos = m_nTableBuffCount;
        // A block is handled only when the count lands exactly on 1029.
        if (m_nTableBuffCount == 1029)
        {
            Byte[] bRespMsg = new Byte[1];
            // On a bad block the reply is byte 21 and the counters are reset, so the
            // retransmitted block is collected from the start.
            if (CheckPacket(m_bTableBuff) != true)
            {
                bRespMsg[0] = 21;
                m_nTableBuffCount = 0;
                m_nTableBuffPos = 0;
                productTalkHandler.Invoke(21, InSiteEncoding.GetString(bRespMsg));
                return;
            }
            // A good block gets the reply byte 6. The counters are reset before the reply so the
            // next block starts at offset 0.
            bRespMsg[0] = 6;
            m_nTableBuffCount = 0;
            m_nTableBuffPos = 0;
            // Only the 1024 data bytes are written to the open download file, so the file grows by
            // a whole block each time, including any padding in the last block.
            RemoveXMODEMData();
            m_bwToFile.Write(m_bActualData);
            productTalkHandler.Invoke(21, InSiteEncoding.GetString(bRespMsg));
        }
    }

    /// <summary>
    /// Strips the 3-byte header by starting at offset 3 and takes exactly 1024 bytes, so the 2 CRC
    /// bytes at offsets 1027 and 1028 are left behind.
    /// </summary>
    private void RemoveXMODEMData()
    {
        Array.Copy(m_bTableBuff, 3, m_bActualData, 0, 1024);
    }

    /// <summary>
    /// Fetches the device file sDevLocation into WorkingDir\sFile over the serial link. The method
    /// blocks while keeping the message loop running. It returns true after the completion flag is
    /// set and text mode is restored. Failures report code "2012" through command 1, unless a
    /// read-all is running, and return false.
    /// </summary>
    private bool DownloadTableThroughSerial(string sFile, string sDevLocation)
    {
        // All transfer flags start cleared, so values left over from an earlier transfer do not
        // decide this one.
        InitTableValues();

        try
        {
            m_bInitSerTableDownload = true;
            // The command goes out in text mode. The flags tested below are set outside this
            // method while or after the reply is handled.
            string sADOCommand = "fget " + sDevLocation;
            SendDataAndWaitForResponse(sADOCommand);
            if (!m_bInitSerTableDldSuccess)
            {
                InitTableValues();
                if (!m_bReadAllInProgress)
                    productTalkHandler.Invoke(1, "2012");
                return false;
            }
            // The 10 ms pause runs before the error and completion flags are read.
            System.Threading.Thread.Sleep(10);
            if (m_bErrorOccuredInTableTransaction == true)
            {
                InitTableValues();
                if (!m_bReadAllInProgress)
                    productTalkHandler.Invoke(1, "2012");
                return false;
            }
            // The completion flag being set before any block has been requested is treated as a
            // failure.
            if (m_bTableDldComplete == true)
            {
                InitTableValues();
                if (!m_bReadAllInProgress)
                    productTalkHandler.Invoke(1, "2012");
                return false;
            }

            m_bTableSerDownloadInProgress = true;

            byte[] bSend = new byte[1];
            bSend[0] = (byte)'C';
            // The link must be in binary mode, and the file open, before the start byte 'C' is
            // sent. Blocks handled by UpdateTableData write into m_bwToFile as soon as they
            // arrive.
            m_nCOMMode = MODE_BINARY;
            productTalkHandler.Invoke(22, m_nCOMMode.ToString());
            m_fsTableStream = new FileStream(WorkingDir + "\\" + sFile, FileMode.Create);
            m_bwToFile = new BinaryWriter(m_fsTableStream);
            productTalkHandler.Invoke(21, InSiteEncoding.GetString(bSend));

            // The loop ends only when m_bTableDldComplete becomes true. DoEvents lets other queued
            // UI work run meanwhile.
            while (m_bTableDldComplete != true)
                Application.DoEvents();

            // The data is flushed and closed before the flags are reset, so the file is complete
            // when the caller opens it.
            m_bwToFile.Flush();
            m_bwToFile.Close();
            m_fsTableStream.Close();
            InitTableValues();
            // Text mode is restored here and on the catch path, which also closes the file.
            m_nCOMMode = MODE_TEXT;
            productTalkHandler.Invoke(22, m_nCOMMode.ToString());
            return true;
        }
        catch (Exception exp)
        {
            if (m_bwToFile != null)
                m_bwToFile.Close();
            if (m_fsTableStream != null)
                m_fsTableStream.Close();
            InitTableValues();
            m_nCOMMode = MODE_TEXT;
            productTalkHandler.Invoke(22, m_nCOMMode.ToString());
            Console.WriteLine("IND560 DownloadTableThroughSerial " + exp.Message);
            return false;
        }
    }

    /// <summary>
    /// Clears every flag shared by the serial download and upload paths. Both methods call it at
    /// the start, on each failure, and after finishing.
    /// </summary>
    private void InitTableValues()
    {
        m_bTableSerDownloadInProgress = false;
        m_bInitSerTableDownload = false;
        m_bInitSerTableDldSuccess = false;
        m_bTableDldComplete = false;
        m_bTableSerUploadInProgress = false;
        m_bTableUpld_C_Received = false;
        m_bErrorOccuredInTableTransaction = false;
    }


    /// <summary>
    /// Sends WorkingDir\sFile to sDevLocation over the serial link. After "fput" succeeds it
    /// switches to binary mode and waits for the start flag. It sends block 1 itself and then waits
    /// for the completion flag. Failures report code "2011" unless a write-all is running.
    /// </summary>
    private bool UpLoadTableThroughSerial(string sFile, string sDevLocation)
    {
        InitTableValues();

        try
        {
            // Upload reuses the download's start and success flags for the "fput" reply.
            m_bInitSerTableDownload = true;
            string sADOCommand = "fput " + sDevLocation;
            Console.WriteLine("UpLoadTableThroughSerial 1");
            SendDataAndWaitForResponse(sADOCommand);
            Console.WriteLine("UpLoadTableThroughSerial 2");
            if (!m_bInitSerTableDldSuccess)
            {
                Console.WriteLine("UpLoadTableThroughSerial E1");
                InitTableValues();
                if (!m_bWriteAllInProgress)
                    productTalkHandler.Invoke(1, "2011");
                return false;
            }
            Console.WriteLine("UpLoadTableThroughSerial 3");
            System.Threading.Thread.Sleep(10);
            if (m_bErrorOccuredInTableTransaction == true)
            {
                Console.WriteLine("UpLoadTableThroughSerial E2");
                InitTableValues();
                if (!m_bWriteAllInProgress)
                    productTalkHandler.Invoke(1, "2011");
                return false;
            }

            Console.WriteLine("UpLoadTableThroughSerial 4");
            if (m_bTableDldComplete == true)
            {
                Console.WriteLine("UpLoadTableThroughSerial E3");
                InitTableValues();
                if (!m_bWriteAllInProgress)
                    productTalkHandler.Invoke(1, "2011");
                return false;
            }
            Console.WriteLine("UpLoadTableThroughSerial 5");
            m_nCOMMode = MODE_BINARY;
            productTalkHandler.Invoke(22, m_nCOMMode.ToString());
            Console.WriteLine("UpLoadTableThroughSerial 6");

            // This flag must be set before any block is sent, because SendPacket returns false
            // without sending while it is clear.
            m_bTableSerUploadInProgress = true;
            Console.WriteLine("UpLoadTableThroughSerial 7");

            // FileMode.Open throws when the local file is missing; the catch below then restores
            // text mode and returns false.
            m_fsTableStream = new FileStream(WorkingDir + "\\" + sFile, FileMode.Open);
            m_brFromFile = new BinaryReader(m_fsTableStream);

            // Waits for m_bTableUpld_C_Received before block 1 goes out, so nothing is sent before
            // the receiver asks for it.
            while (m_bTableUpld_C_Received != true)
                Application.DoEvents();

            Console.WriteLine("UpLoadTableThroughSerial 8");
            // Only block 1 is sent here. The wait below ends only once m_bTableDldComplete is set
            // elsewhere.
            m_nPacketNumber = 1;
            SendPacket(m_nPacketNumber);
            Console.WriteLine("UpLoadTableThroughSerial 9");

            while (m_bTableDldComplete != true)
                Application.DoEvents();

            Console.WriteLine("UpLoadTableThroughSerial 10");
            m_brFromFile.Close();
            m_fsTableStream.Close();
            Console.WriteLine("UpLoadTableThroughSerial 11");
            InitTableValues();
            m_nCOMMode = MODE_TEXT;
            productTalkHandler.Invoke(22, m_nCOMMode.ToString());
            Console.WriteLine("UpLoadTableThroughSerial 12");
            return true;
        }
        catch (Exception exp)
        {
            if (m_brFromFile != null)
                m_brFromFile.Close();
            if (m_fsTableStream != null)
                m_fsTableStream.Close();
            InitTableValues();
            m_nCOMMode = MODE_TEXT;
            productTalkHandler.Invoke(22, m_nCOMMode.ToString());
            Console.WriteLine("IND560 DownloadTableThroughSerial " + exp.Message);
            return false;
        }
    }

    /// <summary>
    /// Reads the next 1024 bytes of the upload file into one 1029-byte block and sends it through
    /// sendBytesHandler. Returns false without sending a block when the upload flag is clear, when
    /// the file has no more bytes (it sends byte 4 instead), or on an exception.
    /// </summary>
    private bool SendPacket(short PacketNum)
    {
        try
        {
            if (!m_bTableSerUploadInProgress) //Xmodem transfer is Canceled
            {
                return false;
            }
            int nLen = 0;
            UInt16 wCRC = 0;
            // A read of 0 bytes means the file has been fully sent, so the end byte replaces a
            // data block.
            if ((nLen = m_brFromFile.Read(m_bActualData, 0, 1024))
            <= 0)
            {
                Byte[] bRespMsg = new Byte[1];
                bRespMsg[0] = 4;  //No More Data so send End Of Transfer
                productTalkHandler.Invoke(21, InSiteEncoding.GetString(bRespMsg));
                return false;
            }

            // A short final read is padded with zeros to 1024 bytes. The CRC always covers all
            // 1024 bytes, padding included.
            if (nLen < 1024)
            {
                for (int i = nLen; i < 1024; i++)
                {
                    m_bActualData[i] = 0x00;  //For Example last packet has only 10 bytes
                }
            }
            wCRC = CRC(m_bActualData, 1024);

            // The header is byte 2, then the block number, then 255 minus the number; block 1
            // sends 1 and 254. The casts keep only the low 8 bits, so block 257 sends 1 and 254
            // again.
            m_bTableBuff[0] = 2;
            m_bTableBuff[1] = (byte)PacketNum;
            m_bTableBuff[2] = (byte)(0xff - PacketNum);

            m_bActualData.CopyTo(m_bTableBuff, 3);

            // The CRC is stored high byte first at offsets 1027 and 1028. For example, 0x1021 is
            // stored as 0x10 then 0x21.
            m_bTableBuff[1024 + 3] = (byte)(((wCRC & 0xFF00) >> 8) & 0xff);
            m_bTableBuff[1024 + 3 + 1] = (byte)(wCRC & 0x00ff);

            sendBytesHandler.Invoke(m_bTableBuff, m_bTableBuff.Length);

            return true;
        }
        catch (Exception exp)
        {
            Console.WriteLine(exp.Message);
            return false;
        }
    }

    /// <summary>
    /// Computes a 16-bit CRC over the first nLength bytes, most significant bit first. It uses
    /// polynomial 0x1021, starts from 0 and applies no final XOR. For example, the single byte 0x01
    /// starts as 0x0100, shifts without XOR seven times to 0x8000, then shifts out and XORs to give
    /// 0x1021.
    /// </summary>
    static ushort CRC(byte[] message, int nLength)
    {
        ushort wCrc = 0;
        int i = 0;
        int j = 0;
        int temp;
        while (nLength-- > 0)
        {
            // Each byte enters the top 8 bits of the register, and the eight shifts below process
            // it one bit at a time.
            temp = (message[i++] << 8);
            wCrc = (ushort)(wCrc ^ temp);
            for (j = 0; j < 8; j++)
            {
                // When bit 15 is set before a shift, the polynomial is XORed in after the shift.
                if ((wCrc & 0x8000) == 0x8000)
                {
                    wCrc = (ushort)(wCrc << 1);
                    wCrc = (ushort)(wCrc ^ 0x1021);
                }
                else
                    wCrc = (ushort)(wCrc << 1);
            }
        }
        return wCrc;
    }

    /// <summary>
    /// Decodes the binary tare file into rows of ID, tare, unit text, description, N, total and
    /// unit code. Returns false on a failed fetch or a file that cannot be found or opened, and
    /// true otherwise.
    /// </summary>
    private bool CreateTareTableList()
    {
        
        try
        {
            if (m_dtTareTable != null)
            {
                return true;
            }

            m_dtTareTable = new DataTable("Tare Table");
            m_dtTareTable.Columns.Add("ID", Type.GetType("System.Int32"));
            m_dtTareTable.Columns.Add("Tare", Type.GetType("System.Decimal"));
            m_dtTareTable.Columns.Add("Units", Type.GetType("System.String"));
            m_dtTareTable.Columns.Add("Description", Type.GetType("System.String"));
            m_dtTareTable.Columns.Add("N", Type.GetType("System.Int32"));
            m_dtTareTable.Columns.Add("Total", Type.GetType("System.Decimal"));
            m_dtTareTable.Columns.Add("UnitsPos", Type.GetType("System.String"));

            if (TerminalConnected && (!m_bWriteAllInProgress))
            {

                string sRawCavanDatasets;
                if (!IsEthernetConnection)
                {
                    bool bDownloaded = DownloadTableThroughSerial(TARE_TABLE_FILE, DEVICE_TARE_TABLE_FILE);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                else
                {
                    sRawCavanDatasets = ",flash:\\Tare.bin," + WorkingDir + ",Tare.bin," + m_bReadAllInProgress.ToString();
                    bool bDownloaded = productTalkHandler.Invoke(31, sRawCavanDatasets);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                string fileLocation = WorkingDir + "\\Tare.bin";
                if (File.Exists(fileLocation) != true)
                {
                    Console.WriteLine("{0} does not exist.", fileLocation);
                    return false;
                }

                FileStream fsFromFile = null;
                try
                {
                    fsFromFile = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
                }
                catch (Exception)
                {
                    return false;
                }
                BinaryReader brFromFile = new BinaryReader(fsFromFile);

                TareTable ttTareTable = new TareTable(TAR_DESC_SIZE);
                string sTemp;
                char[] trimChars = { '\0' };

                // Each record is an int32 ID, an int32 unit code, a double tare, TAR_DESC_SIZE
                // description bytes, an int32 N and a double total. The loop stops on an ID of 0
                // or less, or when a read throws at end of file.
                while (true)
                {
                    try
                    {
                        ttTareTable.nTareID = brFromFile.ReadInt32();
                        if (ttTareTable.nTareID <= 0)
                            break;
                        ttTareTable.nUnit = brFromFile.ReadInt32();
                        ttTareTable.dTareWeight = brFromFile.ReadDouble();
                        ttTareTable.caDesctiption = brFromFile.ReadBytes(TAR_DESC_SIZE);
                        ttTareTable.nNValue = brFromFile.ReadInt32();
                        ttTareTable.dTotal = brFromFile.ReadDouble();
                    }
                    catch (Exception exep)
                    {
                        Console.WriteLine("IND560 CreateTareTableList" + exep.Message);
                        break;
                    }

                    DataRow rowIngTare = m_dtTareTable.NewRow();
                    // The values are stored as text, so the DataTable converts them to the Int32
                    // and Decimal column types on assignment.
                    rowIngTare["ID"] = ttTareTable.nTareID.ToString();
                    rowIngTare["Tare"] = ttTareTable.dTareWeight.ToString();
                    // The fixed-size description is decoded with InSiteEncoding and its '\0'
                    // padding is removed from both ends before ReplaceSpecialCharacters runs.
                    sTemp = InSiteEncoding.GetString(ttTareTable.caDesctiption);
                    sTemp = sTemp.Trim(trimChars);
                    sTemp = ReplaceSpecialCharacters(sTemp);
                    Console.WriteLine("ttTareTable.caDesctiption is " + sTemp);
                    rowIngTare["Description"] = sTemp;
                    rowIngTare["N"] = ttTareTable.nNValue.ToString();
                    rowIngTare["Total"] = ttTareTable.dTotal.ToString();
                    rowIngTare["UnitsPos"] = ttTareTable.nUnit.ToString();

                    // The "90Trun" values are fetched again for every row. The unit code is then
                    // used to look up the display text that goes into "Units", while the raw code
                    // is kept in "UnitsPos".
                    string allMessageParams = GetAllValues("90Trun");
                    rowIngTare["Units"] = GetShDataDisplayValue(allMessageParams, ttTareTable.nUnit.ToString());
                    m_dtTareTable.Rows.Add(rowIngTare);
                }
                brFromFile.Close();
                fsFromFile.Close();
                File.Delete(fileLocation);

            }
        }
        catch (Exception exp)
        {
            Console.WriteLine("IND560 CreateTareTableList" + exp.Message);
        }
        return true;
    }

    /// <summary>
    /// Builds the container table like the tare table, adding minimum and maximum weight columns.
    /// Unlike the other binary builders, it does not test for the file's existence first; a failed
    /// open returns false.
    /// </summary>
    private bool CreateContainerTableList()
    {
       
        try
        {
            if (m_dtContainerTable != null)
            {
                return true;
            }

            m_dtContainerTable = new DataTable("Container Table");
            m_dtContainerTable.Columns.Add("ID", Type.GetType("System.Int32"));
            m_dtContainerTable.Columns.Add("Tare", Type.GetType("System.Decimal"));
            m_dtContainerTable.Columns.Add("Units", Type.GetType("System.String"));
            m_dtContainerTable.Columns.Add(CONTAINER_MINWT, Type.GetType("System.Decimal"));
            m_dtContainerTable.Columns.Add(CONTAINER_MAXWT, Type.GetType("System.Decimal"));
            m_dtContainerTable.Columns.Add("Description", Type.GetType("System.String"));
            m_dtContainerTable.Columns.Add("N", Type.GetType("System.Int32"));
            m_dtContainerTable.Columns.Add("Total", Type.GetType("System.Decimal"));
            m_dtContainerTable.Columns.Add("UnitsPos", Type.GetType("System.String"));



            if (TerminalConnected && (!m_bWriteAllInProgress))
            {

                string sRawCavanDatasets;
                if (!IsEthernetConnection)
                {
                    bool bDownloaded = DownloadTableThroughSerial(CONTAINER_TABLE_FILE, DEVICE_CONTAINER_TABLE_FILE);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                else
                {
                    // The same five-field argument layout as the other fetches, for "Cont.bin".
                    sRawCavanDatasets = ",flash:\\Cont.bin," + WorkingDir + ",Cont.bin," + m_bReadAllInProgress.ToString();
                    bool bDownloaded = productTalkHandler.Invoke(31, sRawCavanDatasets);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                string fileLocation = WorkingDir + "\\Cont.bin";

                FileStream fsFromFile = null;
                try
                {
                    fsFromFile = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
                }
                catch (Exception)
                {
                    return false;
                }
                BinaryReader brFromFile = new BinaryReader(fsFromFile);

                ContainerTareTable ttTareTable = new ContainerTareTable(TAR_DESC_SIZE);
                char[] trimChars = { '\0' };
                String sTemp;


                // Each record holds an int32 ID, an int32 unit code, doubles for tare, minimum and
                // maximum, TAR_DESC_SIZE description bytes, an int32 N and a double total. The
                // loop stops on an ID of 0 or less, or when a read throws.
                while (true)
                {
                    try
                    {
                        ttTareTable.nTareID = brFromFile.ReadInt32();
                        if (ttTareTable.nTareID <= 0)
                            break;
                        ttTareTable.nUnit = brFromFile.ReadInt32();
                        ttTareTable.dTareWeight = brFromFile.ReadDouble();
                        ttTareTable.dMinTareWeight = brFromFile.ReadDouble();
                        ttTareTable.dMaxTareWeight = brFromFile.ReadDouble();
                        ttTareTable.caDesctiption = brFromFile.ReadBytes(TAR_DESC_SIZE);
                        ttTareTable.nNValue = brFromFile.ReadInt32();
                        ttTareTable.dTotal = brFromFile.ReadDouble();
                    }
                    catch (Exception exep)
                    {
                        Console.WriteLine("IND560 CreateTareTableList" + exep.Message);
                        break;
                    }

                    DataRow rowIng = m_dtContainerTable.NewRow();
                    rowIng["ID"] = ttTareTable.nTareID.ToString();
                    rowIng["Tare"] = ttTareTable.dTareWeight.ToString();
                    rowIng[CONTAINER_MINWT] = ttTareTable.dMinTareWeight.ToString();
                    rowIng[CONTAINER_MAXWT] = ttTareTable.dMaxTareWeight.ToString();
                    sTemp = InSiteEncoding.GetString(ttTareTable.caDesctiption);
                    sTemp = sTemp.Trim(trimChars);
                    sTemp = ReplaceSpecialCharacters(sTemp);
                    rowIng["Description"] = sTemp;
                    rowIng["N"] = ttTareTable.nNValue.ToString();
                    rowIng["Total"] = ttTareTable.dTotal.ToString();
                    rowIng["UnitsPos"] = ttTareTable.nUnit.ToString();

                    string allMessageParams = GetAllValues("90Trun");
                    rowIng["Units"] = GetShDataDisplayValue(allMessageParams, ttTareTable.nUnit.ToString());

                    m_dtContainerTable.Rows.Add(rowIng);
                }
                brFromFile.Close();
                fsFromFile.Close();
                File.Delete(fileLocation);
            }
        }
        catch (Exception exp)
        {
            Console.WriteLine("IND560 CreateContainerTableList" + exp.Message);
        }
        return true;
    }

    /// <summary>
    /// Decodes the binary target file into rows of target, spill, plus and minus tolerance, fine
    /// value, description and unit. Returns false on a failed fetch or a file that cannot be found
    /// or opened, and true otherwise.
    /// </summary>
    private bool CreateTargetTableList()
    {
       

        try
        {
            if (m_dtTargetTable != null)
            {
                return true;
            }

            // The upper and lower limit columns are defined but no value is assigned to them
            // below.
            m_dtTargetTable = new DataTable("Target Table");
            m_dtTargetTable.Columns.Add("ID", Type.GetType("System.Int32"));
            m_dtTargetTable.Columns.Add("Description", Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_TARGET, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add("Units", Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_SPILL, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add(TARGET_PTOL, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add(TARGET_MTOL, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add(TARGET_UPPERLIMIT, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add(TARGET_LOWERLIMIT, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add(TARGET_FINE, Type.GetType("System.Decimal"));
            m_dtTargetTable.Columns.Add("UnitsPos", Type.GetType("System.String"));

            if (TerminalConnected && (!m_bWriteAllInProgress))
            {

                string sRawCavanDatasets;
                if (!IsEthernetConnection)
                {
                    bool bDownloaded = DownloadTableThroughSerial(TARGET_TABLE_FILE, DEVICE_TARGET_TABLE_FILE);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                else
                {
                    sRawCavanDatasets = ",flash:\\Target.bin," + WorkingDir + ",Target.bin," + m_bReadAllInProgress.ToString();
                    bool bDownloaded = productTalkHandler.Invoke(31, sRawCavanDatasets);
                    if (!bDownloaded)
                    {
                        return false;
                    }
                }
                string fileLocation = WorkingDir + "\\Target.bin";
                if (File.Exists(fileLocation) != true)
                {
                    Console.WriteLine("{0} does not exist.", fileLocation);
                    return false;
                }

                FileStream fsFromFile = null;
                try
                {
                    fsFromFile = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
                }
                catch (Exception)
                {
                    return false;
                }
                BinaryReader brFromFile = new BinaryReader(fsFromFile);

                TargetTable ttTareTable = new TargetTable(TAR_DESC_SIZE);
                char[] trimChars = { '\0' };
                String sTemp;
                // Each record holds an int32 ID, an int32 unit code, doubles for target, spill,
                // plus tolerance, minus tolerance and fine, then TAR_DESC_SIZE description bytes,
                // with no N or total. The loop stops on an ID of 0 or less, or when a read throws.
                while (true)
                {
                    try
                    {
                        ttTareTable.nTareID = brFromFile.ReadInt32();
                        if (ttTareTable.nTareID <= 0)
                            break;
                        ttTareTable.nUnit = brFromFile.ReadInt32();
                        ttTareTable.dTareWeight = brFromFile.ReadDouble();
                        ttTareTable.dSpill = brFromFile.ReadDouble();
                        ttTareTable.dPlusTol = brFromFile.ReadDouble();
                        ttTareTable.dMinusTol = brFromFile.ReadDouble();
                        ttTareTable.dFine = brFromFile.ReadDouble();
                        ttTareTable.caDesctiption = brFromFile.ReadBytes(TAR_DESC_SIZE);
                    }
                    catch (Exception exep)
                    {
                        Console.WriteLine("IND560 CreateTareTableList" + exep.Message);
                        break;
                    }

                    DataRow rowIngTare = m_dtTargetTable.NewRow();
                    rowIngTare["ID"] = ttTareTable.nTareID.ToString();
                    // The field named dTareWeight holds the record's first double, which fills the
                    // target column.
                    rowIngTare[TARGET_TARGET] = ttTareTable.dTareWeight.ToString();
                    rowIngTare[TARGET_SPILL] = ttTareTable.dSpill.ToString();
                    rowIngTare[TARGET_PTOL] = ttTareTable.dPlusTol.ToString();
                    rowIngTare[TARGET_MTOL] = ttTareTable.dMinusTol.ToString();
                    rowIngTare[TARGET_FINE] = ttTareTable.dFine.ToString();
                    rowIngTare["UnitsPos"] = ttTareTable.nUnit.ToString();
                    sTemp = InSiteEncoding.GetString(ttTareTable.caDesctiption);
                    sTemp = sTemp.Trim(trimChars);
                    sTemp = ReplaceSpecialCharacters(sTemp);
                    rowIngTare["Description"] = sTemp;
                    string allMessageParams = GetAllValues("90Trun");
                    rowIngTare["Units"] = GetShDataDisplayValue(allMessageParams, ttTareTable.nUnit.ToString());
                    m_dtTargetTable.Rows.Add(rowIngTare);
                }
                brFromFile.Close();
                fsFromFile.Close();
                File.Delete(fileLocation);
            }
        }
        catch (Exception exp)
        {
            Console.WriteLine("IND560 CreateTargetTableList" + exp.Message);
        }
        return true;
    }
}
}
