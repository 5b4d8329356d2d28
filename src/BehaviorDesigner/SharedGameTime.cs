/*
 * Holds a GameTime in a Behavior Designer shared variable that tasks can read and write.
 */
namespace BRIMELIN.BehaviorDesigner
{
	using System;
	using global::BehaviorDesigner.Runtime;

	[Serializable]
	public class SharedGameTime : SharedVariable<GameTime>
	{
    	/// <summary>
    	/// Each conversion builds a new wrapper and sets mValue directly.
    	/// </summary>
    	public static implicit operator SharedGameTime(GameTime value) { return new SharedGameTime { mValue = value }; }
    }
}
