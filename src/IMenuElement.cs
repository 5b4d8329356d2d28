namespace BRIMELIN
{
	/// <summary>
	/// A main-menu page that can ask for a notification mark on its entry.
	/// </summary>
	public interface IMenuElement
	{
		bool IsShowNotification();
	}
}
