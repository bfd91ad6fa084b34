/*
 * Holds the editor's shared size limits and the enums for clipboard actions, field kinds,
 * justification, record types, template status, undo actions and interface languages. These are
 * plain constants and types with no behaviour, and their numeric values matter wherever they are
 * cast to or from integers.
 */
namespace TemplateEditor
{
    public class FileHeaderGlobals
    {

        /// <summary>
        /// This is the same limit as the 1000 named in the TEMPLATE_SIZE_EXCEEDS_MAX_SIZE comment
        /// below.
        /// </summary>
        public const int MAX_TEMPLATE_SIZE = 1000;
        public const int MAX_HEADER_SIZE = 512;
        public const int MAX_INFO_SIZE = 512;
        public const int MAX_VERSION_NAME_SIZE = 7;
        public const int MAX_COMPANY_NAME_SIZE = 40;
        public const int MAX_PRODUCT_NAME_SIZE = 20;
    }
    /// <summary>
    /// Without explicit values, ACTION_CODE_NONE is 0, which is also the default of an
    /// uninitialised field of this type.
    /// </summary>
    public enum ACTION_CODE
    {
        ACTION_CODE_NONE,
        ACTION_CODE_CUT,
        ACTION_CODE_COPY
    };
    public enum FIELD_TYPE
    {
        FIELD_TYPE_NONE,
        FIELD_TYPE_ALIGNMENT,
        FIELD_TYPE_RECORD_LEN,
        FIELD_TYPE_REPEAT,
        FIELD_TYPE_TEXT,
        FIELD_TYPE_REMOTE_EXCAL
    };
    public enum JUSTIFICATION_TYPE
    {
        JUSTIFICATION_DEFAULT,
        JUSTIFICATION_LEFT,
        JUSTIFICATION_CENTER,
        JUSTIFICATION_RIGHT
    };
    public enum RECORD_TYPE
    {
        /// <summary>
        /// Values 0 to 3 are sequential and numbering then jumps to 258; 270 is not assigned, so
        /// casting 270 to this enum gives a value with no name.
        /// </summary>
        RECORD_TYPE_NONE = 0,
        RECORD_TYPE_LINE = 1,
        RECORD_TYPE_LAST_USED = 2,
        RECORD_TYPE_CLIPBOARD = 3,
        RECORD_TYPE_REPEAT_CHAR = 258,
        RECORD_TYPE_END_OF_TEMPLATE = 259,
        RECORD_TYPE_SPECIAL_CHAR = 260,
        RECORD_TYPE_REPEAT_LITERAL_STRING = 261,
        RECORD_TYPE_NEW_LINE = 262,
        RECORD_TYPE_LOCAL_SHARED_DATA = 263,
        RECORD_TYPE_REMOTE_SHARED_DATA = 264,
        RECORD_TYPE_LOCAL_TEMPLATE = 265,
        RECORD_TYPE_REMOTE_TEMPLATE = 266,
        RECORD_TYPE_LOCAL_FORMAT = 267,
        RECORD_TYPE_REMOTE_FORMAT = 268,
        RECORD_TYPE_LITERAL_STRING = 269,
        REPEAT_SPECIAL_CHARACTER_TOKEN = 271,
        RECORD_TYPE_ERROR = 272,
        RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING = 273
    };
    /// <summary>
    /// Backed by short, so conversions to and from integers go through short rather than the
    /// default int.
    /// </summary>
    public enum TEMPLATE_STATUS : short
    {
        TEMPLATE_OPERATION_SUCCESSFUL = 0,   /* no errors */
        INVALID_TEMPLATE_FORMAT = 1,  /* bad template format specifier */
        INVALID_SHARED_DATA_NAME = 2,  /* bad shared data id specifier */
        INVALID_SCALE_NUMBER = 3,  /* bad logo/barcode scale number */
        INVALID_NESTING = 4,  /* bad line template nesting */
        TEMPLATE_PRINT_PENDING = 5,  /* TPL processing halted for print */
        INVALID_INPUT_NUMBER = 6,  /* bad NUMBER specifier */
        INVALID_TEMPLATE_INDEX = 7,  /* bad index into a user defined tpl */
        EMPTY_TEMPLATE = 8,  /* no template specified */
        INVALID_FORMAT_SPECIFIER = 9,  /* bad format specifier */
        TEMPLATE_ALREADY_EXPANDED = 10, /* template already expanded */
        TEMPLATE_SIZE_EXCEEDS_MAX_SIZE = 11, /* the length of template is greater than 1000 */
        TEMPLATE_HAS_ERROR_RECORD = 12,
        TEMPLATE_RECORD_TYPE_NOTSPECIFIED = 13
    };
    public enum UNDO_ACTION_CODE
    {
        UNDO_ACTION_CODE_NONE,
        UNDO_ACTION_CODE_EDIT,
        UNDO_ACTION_CODE_DELETE,
        UNDO_ACTION_CODE_INSERT,
        UNDO_ACTION_CODE_PASTE
    };
    /// <summary>
    /// Members take default sequential values starting at zero, so LNG_ENGLISH is 0 and LNG_SPANISH
    /// is 4.
    /// </summary>
    public enum enumLanguages
    {
        LNG_ENGLISH,
        LNG_FRENCH,
        LNG_GERMAN,
        LNG_ITALIAN,
        LNG_SPANISH
    };
}
