namespace Blade
{
	/// <summary>
	/// The scale interface TerminalDataManager offers its host; it declares no members of its own.
	/// </summary>
	public interface IScaleInterface
	{
	}
}
