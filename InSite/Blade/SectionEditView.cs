/*
 * A rich text box for one report section that accepts a custom "InsiteReportTag" clipboard format,
 * pasting that tag's picture as a bitmap and keeping its file path. It also keeps a default
 * alignment, applied when set and restored when the text is emptied.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;


namespace Blade
{
	public class SectionEditView : System.Windows.Forms.RichTextBox
	{
		public SectionEditView()
		{
			m_TagObject = new StringCollection();
		}

		/// <summary>
		/// The tag format counts as pasteable even though the base control does not know it.
		/// </summary>
		public bool CanPaste( DataFormats.Format DisplayFormat )
		{
			if("InsiteReportTag".CompareTo (DisplayFormat.Name) == 0)
			{
				return(true);
			}
			return (base.CanPaste(DisplayFormat));
		}

		public void Paste( DataFormats.Format DisplayFormat )
		{
			DataFormats.Format Format = DisplayFormat;
			if("InsiteReportTag".CompareTo (DisplayFormat.Name) == 0)
			{
				// Get the picture
				IDataObject DataObject = Clipboard.GetDataObject();
				if(DataObject.GetDataPresent(DisplayFormat.Name))
				{
					BitmapTag Tag = (BitmapTag)DataObject.GetData(DisplayFormat.Name);
					if(Tag ==  null)
					{
						return;
					}
					m_TagObject.Add(Tag.FilePath);
					// Replaces the clipboard contents with the tag's picture so the base paste,
					// switched to Bitmap, inserts the image; the clipboard keeps that picture
					// afterwards.
					Clipboard.SetDataObject(Tag.Picture);
					Format = DataFormats.GetFormat(DataFormats.Bitmap);
				}
			}
			base.Paste(Format );
		}

		/// <summary>
		/// Event handler for the OnKeyUp event
		/// </summary>
		/// <param name="e">Event arguments </param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Call the base class
			base.OnKeyUp(e);

			// When the text isnt there anymore, reset the alignment back to the section alignment
			if(this.Text.Length <= 0 )
			{
				base.SelectionAlignment = m_SectionType;
			}

		}

		public System.Windows.Forms.HorizontalAlignment DefJustification
		{
			get{return(m_SectionType);}
			set
			{
				m_SectionType = value;
				base.SelectionAlignment = m_SectionType;
			}
		}


		/// <summary>
		/// File paths of pasted tags in paste order; repeated pastes add duplicates.
		/// </summary>
		private StringCollection m_TagObject = null;

		private System.Windows.Forms.HorizontalAlignment m_SectionType = System.Windows.Forms.HorizontalAlignment.Left;

	}
}
