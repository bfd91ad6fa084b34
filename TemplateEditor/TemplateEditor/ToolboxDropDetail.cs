/*
 * Pairs a RECORD_TYPE value with an integer child index in a mutable holder, set through either
 * constructor or the two read-write properties.
 */
namespace TemplateEditor
{
    public class ToolboxDropDetail
    {

        RECORD_TYPE m_nRecordType;
        int m_nChildIndex;

        public ToolboxDropDetail()
        {
            // Literal zero converts implicitly to any enum, so the default record type is
            // RECORD_TYPE's zero value, whether or not a named member has it.
            m_nRecordType = 0;
            m_nChildIndex = 0;
        }
        public ToolboxDropDetail(RECORD_TYPE RecordType,
                                int nChildIndex)
        {
            m_nRecordType = RecordType;
            m_nChildIndex = nChildIndex;
        }

        public RECORD_TYPE RecType
        {
            get
            {
                return m_nRecordType;
            }
            set
            {
                m_nRecordType = value;
            }
        }
        public int ChildIndex
        {
            get
            {
                return m_nChildIndex;
            }
            set
            {
                m_nChildIndex = value;
            }
        }
    }
}
