namespace TemplateEditor
{
	/// <summary>
	/// The toolbox groups in the order the editor adds them; a group's value is its node ID.
	/// </summary>
	public enum enumToolboxGroups
	{
		enumGrpText = 0,
		enumGrpSharedData = 1,
		enumGrpMyData = 2
	};

	/// <summary>
	/// The items of the Text group in the order they are listed.
	/// </summary>
	public enum enumToolboxGroupText
	{
		enumTextString = 0,
		enumTextRepeatedString,
		enumTextCharacter,
		enumTextSpecialCharacter,
		enumTextLine,
		enumTextNewLine
	};

	/// <summary>
	/// The fixed item of the Shared Data group; the last-used items follow it.
	/// </summary>
	public enum enumSharedDataItems
	{
		enumDataNewSharedItem = 0
	};

	/// <summary>
	/// Toolbox node IDs of the groups that the editor fills at run time, passed as int.
	/// </summary>
	public class TreeHead
	{
		public const int LASTUSED = (int)enumToolboxGroups.enumGrpSharedData;
		public const int MULTISELECT = (int)enumToolboxGroups.enumGrpMyData;
	}
}
