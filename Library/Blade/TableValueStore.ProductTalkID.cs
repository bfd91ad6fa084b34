/*
 * Declares numeric message codes as an enum nested in the partial TableValueStore class; the shown
 * code only defines these values and never sends or handles them.
 */
using System.IO.Ports;
using System.Windows.Forms;
using Blade;


//Lib

namespace Blade {
    public partial class TableValueStore {

        /// <summary>
        /// Each value is set explicitly and grouped by tens: status and error messages, port data
        /// and mode, file transfer and port open or close, then window enable or disable, leaving
        /// gaps for new codes.
        /// </summary>
        public enum enumProductTalkID {
            MSGID_ERR_OK = 1,
            MSGID_INFO_OK = 2,
            MSGID_ERR_YESNO = 3,
            MSGSTR_ERR_OK = 4,
            MSGSTR_STATUS = 11,
            MSGID_STATUS = 12,
            MSG_ID_CONTROL_STAT = 13,

            MSGSENDDATATOPORT = 21,
            CHANGEPORTMODE = 22,

            MSG_DLD_FILE = 31,
            MSG_UPLD_FILE = 32,
            MSG_OPENPORT = 33,
            MSG_CLOSEPORT = 34,

            WND_DISABLEFORMOPER = 41,
            WND_ENABLEFORMOPER = 42,
        }

    }
}
