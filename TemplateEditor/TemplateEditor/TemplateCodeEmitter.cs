/*
 * Builds a template as a string of text tokens, one row or record at a time. EmitTemplate
 * concatenates prebuilt tokens stored in a DataTable's TemplateToken column. GetTokenString builds
 * a single token from one record's fields, choosing the format by RECORD_TYPE and optionally
 * appending justification, zero-pad and end-of-line tokens. The class has no state beyond its
 * constants, so calls can come in any order.
 */
using System;
using System.Data;

namespace TemplateEditor
{
    public class TemplateCodeEmitter
    {
        /// <summary>
        /// Every control token begins with "!/" and a letter; numeric arguments that follow are
        /// closed with FS, for example "!/n002/" or "!/L12/".
        /// </summary>
        const string NEW_LINE_CHAR = "!/n";
        const string REPEAT_CHAR = "!/D";
        const string SPECIAL_CHAR = "!/A";
        const string REPEAT_STRING = "!/X";
        const string LEFT_JUSTIFY = "!/L";
        const string CENTER_JUSTIFY = "!/C";
        const string RIGHT_JUSTIFY = "!/R";
        const string ZERO_PAD = "!/Z";
        const string FS = @"/";
        public TemplateCodeEmitter()
        {
        }
        /// <summary>
        /// Returns false only when the table is null; otherwise it returns true with the
        /// concatenation of every non-empty TemplateToken value in row order.
        /// </summary>
        public bool EmitTemplate(DataTable dtTemplateRecords, out string szTemplateTokes)
        {
            szTemplateTokes = "";

            if (dtTemplateRecords == null)
                return false;

            int NoOfRows;
            NoOfRows = dtTemplateRecords.Rows.Count;
            string sTemplatString = "";
            string sTempStr = "";

            for (int IndexRow = 0; IndexRow < NoOfRows; IndexRow++)
            {
                // A row whose cell cannot be cast to string, such as DBNull or a missing column,
                // stops the loop. The tokens gathered so far are still returned with true, so a
                // partial template is not reported as a failure.
                try
                {
                    sTempStr = (string)dtTemplateRecords.Rows[IndexRow]["TemplateToken"];
                    if (sTempStr.Length > 0)
                    {
                        sTemplatString += sTempStr;
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
            szTemplateTokes = sTemplatString;
            return true;
        }
	    #region Conversion Methods
        /// <summary>
        /// Builds a justification token from the record width. For example, LEFT with RecordLength
        /// 12 gives "!/L12/", and CENTER with 8 gives "!/C8/".
        /// </summary>
        private string GetJustificationToken(JUSTIFICATION_TYPE JustificationType, int RecordLength)
        {
            string JustificationToken = "";
            // JUSTIFICATION_DEFAULT and any unlisted value give an empty string, which callers test by Length
            // before appending.
            switch (JustificationType)
            {
                case JUSTIFICATION_TYPE.JUSTIFICATION_LEFT:
                    JustificationToken = LEFT_JUSTIFY;
                    JustificationToken += RecordLength.ToString();
                    JustificationToken += FS;
                    break;
                case JUSTIFICATION_TYPE.JUSTIFICATION_CENTER:
                    JustificationToken = CENTER_JUSTIFY;
                    JustificationToken += RecordLength.ToString();
                    JustificationToken += FS;
                    break;
                case JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT:
                    JustificationToken = RIGHT_JUSTIFY;
                    JustificationToken += RecordLength.ToString();
                    JustificationToken += FS;
                    break;
            }
            return JustificationToken;
        }
        /// <summary>
        /// Returns the token text for one record, or "" when the record type produces nothing or
        /// any step throws. For example, a null sData for a type that reads it, or an empty sData
        /// for a special character above 31, ends in the catch below.
        /// </summary>
        public string GetTokenString(string sData, int DataLength, int RecordLength,
            JUSTIFICATION_TYPE JustificationType, RECORD_TYPE RecordType, 
            int SharePrefix, string szDisplayString, bool bEndofLine, int SplCharValue, bool bLeadZero)
        {
            try
            {
                string sTemplateString = "";
                string sJustification = "";
                switch (RecordType)
                {
                    case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
                        {
                            if (sData.Length > 0)
                            {
                                sTemplateString = "\"";
                                // With default justification and a record wider than the data, the
                                // literal is space-padded inside the quotes to RecordLength
                                // characters. For example, "AB" with DataLength 2 and RecordLength
                                // 5 gives "AB" followed by three spaces in quotes. Characters of
                                // sData past RecordLength are dropped.
                                if (RecordLength > DataLength && JustificationType == JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT)
                                {
                                    for (int i = 0; i < RecordLength; i++)
                                    {
                                        if (i < sData.Length)
                                        {
                                            // A double quote inside the data is written as "!/\"/"
                                            // so it does not close the literal.
                                            if (sData[i] == '\"')
                                                sTemplateString += "!/\"/";
                                            else
                                                sTemplateString += sData[i];
                                        }
                                        else
                                            sTemplateString += ' ';
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < sData.Length; i++)
                                    {
                                        if (sData[i] == '\"')
                                            sTemplateString += "!/\"/";
                                        else
                                            sTemplateString += sData[i];
                                    }
                                }
                                sTemplateString += "\"";
                                sJustification = GetJustificationToken(JustificationType, RecordLength);
                                // When justification applies, the literal is wrapped as a single
                                // repeat of itself so the justification has a field to act on. For
                                // example, "AB" left-justified in 5 gives "\"AB\"!/X1/!/L5/", with
                                // "!/Z/" added when bLeadZero is set.
                                if (sJustification.Length > 0)
                                {
                                    sTemplateString += REPEAT_STRING;
                                    sTemplateString += "1";
                                    sTemplateString += "/";
                                    sTemplateString += sJustification;
                                    if (bLeadZero)
                                        sTemplateString += ZERO_PAD + FS;
                                }
                            }
                        }
                        break;

                    // DataLength is the line count, padded to three digits. For example, 2 gives
                    // "!/n002/", while values of 1000 or more simply get more digits.
                    case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
                        {
                            sTemplateString = NEW_LINE_CHAR;
                            sTemplateString += String.Format("{0:D3}", DataLength);
                            sTemplateString += FS;
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
                    case RECORD_TYPE.RECORD_TYPE_LINE:
                    case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
                        {
                            sTemplateString = REPEAT_CHAR;
                            if (sData.Length > 0)
                            {
                                // Only characters from 33 to 127 are written directly. Space,
                                // control characters and anything above 127 are written as a
                                // special-character hex code instead, so 7 gives "!/D!/A7h/"
                                // before the count.
                                if (Convert.ToInt32(sData[0]) > 32 &&
                                        Convert.ToInt32(sData[0]) < 128)
                                {
                                    sTemplateString += String.Format("{0:C1}", sData);
                                }
                                else
                                {
                                    sTemplateString += SPECIAL_CHAR;
                                    sTemplateString += String.Format("{0:X}h/", Convert.ToInt32(sData[0]));
                                }
                            }
                            else
                            {
                                // An empty sData repeats a space.
                                sTemplateString += " ";
                            }
                            // DataLength is the repeat count. For example, "-" repeated 10 times
                            // ends in "10/".
                            sTemplateString += String.Format("{0:D}", DataLength);
                            sTemplateString += FS;
                            
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
                        {
                            sTemplateString = SPECIAL_CHAR;
                            // A control value from 0 to 31 takes precedence over sData. For
                            // example, 13 gives "!/ADh/". Otherwise the first character of sData
                            // is written in hex, so "A" gives "!/A41h/".
                            if (SplCharValue >= 0 && SplCharValue < 32)
                                sTemplateString += String.Format("{0:X}h", SplCharValue);
                            else
                                sTemplateString += String.Format("{0:X1}h", Convert.ToInt32(sData[0]));
                            sTemplateString += FS;
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
                        {
                            sTemplateString = "\"";
                            // An empty string is emitted as a quoted single space so the repeat
                            // always has content. For example, "ab" repeated 3 times gives
                            // "\"ab\"!/X3/".
                            if (sData.Length > 0)
                            {
                                for (int i = 0; i < sData.Length; i++)
                                {
                                    if (sData[i] == '\"')
                                        sTemplateString += "!/\"/";
                                    else
                                        sTemplateString += sData[i];
                                }
                            }
                            else
                                sTemplateString += " ";
                            sTemplateString += "\"";
                            sTemplateString += REPEAT_STRING;
                            sTemplateString += String.Format("{0:D}", DataLength);
                            sTemplateString += FS;
                            
                            // Justification Added
                            if (RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING)
                            {
                                sJustification = GetJustificationToken(JustificationType, RecordLength);
                                if (sJustification.Length > 0)
                                {
                                    sTemplateString += sJustification;
                                }
                            }
                            if (bLeadZero)
                                sTemplateString += ZERO_PAD + FS;
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
                        {
                            sTemplateString = "!/";
                            // A positive SharePrefix is written as at least two digits followed by
                            // "/". For example, prefix 5 with data NAME gives "!/05/NAME". Zero or
                            // a negative prefix leaves the prefix out.
                            if(SharePrefix > 0)
                                sTemplateString += (String.Format("{0:D2}", SharePrefix)) + "/";
                            sTemplateString += sData;
                            sJustification = GetJustificationToken(JustificationType, RecordLength);
                            if (sJustification.Length > 0)
                            {
                                sTemplateString += sJustification;
                            }
                            if (bLeadZero)
                                sTemplateString += ZERO_PAD + FS;
                        }
                        break;

                    // Template references take the same prefix form as shared data but never get
                    // justification or zero padding.
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
                        {
                            sTemplateString = "!/";
                            if (SharePrefix > 0)
                                sTemplateString += (String.Format("{0:D2}", SharePrefix)) + "/";
                            sTemplateString += sData;
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_ERROR:
                        {
                            // Error records pass their data through unchanged.
                            sTemplateString = sData;
                        }
                        break;
                    // These types emit nothing, but the end-of-line token below can still be
                    // appended to the empty string.
                    case RECORD_TYPE.RECORD_TYPE_NONE:
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LAST_USED:
                        break;
                    case RECORD_TYPE.RECORD_TYPE_CLIPBOARD:
                        break;
                }
                // End of line is a one-line new-line token, "!/n001/", appended after whatever the
                // record produced.
                if (bEndofLine)
                {
                    sTemplateString += NEW_LINE_CHAR;
                    sTemplateString += String.Format("{0:D3}", 1);
                    sTemplateString += FS;
                }
                return sTemplateString;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Converts one hex digit character code to its value. For example, '7' gives 7, and 'C'
        /// gives 67 - 65 + 10 = 12. Anything that is not a digit is treated as an uppercase letter.
        /// </summary>
        private int Conv2Bin(int hex)
        {
            if (hex >= (int)'0' && hex <= (int)'9')
                return hex - (int)'0';
            int ret = hex - (int)'A';
            ret += 10;
            return ret;
        }
        #endregion
    }
}
