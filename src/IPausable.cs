namespace BRIMELIN
{
	/// <summary>
	/// PauseManagerに登録してポーズ・再開の通知を受け取る
	/// </summary>
	public interface IPausable
	{
		void OnPause();
		void OnResume();
	}
}
