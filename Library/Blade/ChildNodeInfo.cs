/*
 * Holds the settings for one child node: whether it may be edited, deleted or is disabled, plus
 * its tip text, each kept in a private field behind a read-write property.
 */
namespace Blade
{
    public class ChildNodeInfo
    {
        #region Member Variables
        private bool m_bEditable;
        private bool m_bDeletable;
        private string m_TipText;
		private bool m_bDisable;
        #endregion

        #region Properties
        public bool Editable
        {
            get { return m_bEditable; }
            set { m_bEditable = value; }
        }

        public bool Deletable
        {
            get { return m_bDeletable; }
            set { m_bDeletable = value; }
        }

		public bool Disable
		{
			get { return m_bDisable; }
			set { m_bDisable = value; }
		}

        public string TipText
        {
            get { return m_TipText; }
            set { m_TipText = value; }
        }
        #endregion;

        #region Public Methods
        /// <summary>
        /// Sets three of the four values; Disable is not taken here, so it keeps the bool default
        /// of false until its property is assigned.
        /// </summary>
        public ChildNodeInfo(bool Editable,bool Deletable,string szTipText)
        {
            m_bEditable = Editable;
            m_bDeletable = Deletable;
            m_TipText = szTipText;
        }
        #endregion
    }
}
