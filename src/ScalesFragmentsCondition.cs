/*
 * Stores which scale fragments are unlocked as bits of one integer, with fragments 0 to 4 in the
 * low five bits. Only that integer is saved.
 */
using System;
using UnityEngine;
namespace BRIMELIN
{
	[Serializable]
	public class ScalesFragmentsCondition : ISavedataSerializer
	{
		private static readonly int BitNum = 5;
		/// <summary>
		/// 31 is binary 11111, covering the five fragment bits.
		/// </summary>
		private static readonly int BitFill = 31;

		[SerializeField]
		private int fragments;

		public void SetFragment(int fragmentNo, bool unlocked)
		{
			if (unlocked)
			{
				this.fragments |= 1 << fragmentNo;
			}
			else
			{
				this.fragments &= ~(1 << fragmentNo);
			}
		}
		public void LockAllFragment()
		{
			this.fragments = 0;
		}
		public void UnlockAllFragment()
		{
			this.fragments = ScalesFragmentsCondition.BitFill;
		}
		public bool AllFragmentUnlocked { get { return (this.fragments & ScalesFragmentsCondition.BitFill) == ScalesFragmentsCondition.BitFill; } }
		public bool FragmentUnlocked(int fragmentNo)
		{
			// Fragment number 5 stands for the complete set. With bits 01011, fragments 0, 1 and 3
			// read as unlocked, while 2, 4 and 5 do not.
			if (fragmentNo == ScalesFragmentsCondition.BitNum)
			{
				return this.AllFragmentUnlocked;
			}
			return 0 != (this.fragments & (1 << fragmentNo));
		}
		public Savedata OnSave(){ var sd = new ScalesFragmentsConditionSavedata(); sd.fragments = this.fragments; return sd; }
		public void OnLoad(Savedata savedata){ var sd = savedata as ScalesFragmentsConditionSavedata; this.fragments = sd.fragments; }
		public Type GetSavedataType(){ return typeof(ScalesFragmentsConditionSavedata); }
	}
}
