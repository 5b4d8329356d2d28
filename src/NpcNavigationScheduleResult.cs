namespace BRIMELIN
{
	/// <summary>
	/// Where an NPC following a navigation schedule goes next and in which state.
	/// </summary>
	public struct NpcNavigationScheduleResult
	{
		public NpcNavigationPoint navigationPoint;
		public NpcState state;
	}
}
