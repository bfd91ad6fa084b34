using System.Windows.Forms;

namespace RenreVex.Windows.Forms
{
	/// <summary>
	/// The flat combo box of the Blade controls.
	/// </summary>
	public class BladeFlatComboBox : ComboBox
	{
		public BladeFlatComboBox()
		{
			FlatStyle = FlatStyle.Flat;
		}
	}
}
