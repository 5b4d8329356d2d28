namespace BRIMELIN
{
	/// <summary>
	/// A result view that animates in and can be skipped to its end.
	/// </summary>
	public interface IMenuAnimator
	{
		void StartAnim();
		void SkipAnim();
		bool IsAnimationFinished();
	}
}
