using System.Collections.Generic;

namespace BRIMELIN
{
	/// <summary>
	/// KeyBindConditionRepository.KeybindDictionary(アクション名→キー名)の保存用
	/// </summary>
	[System.Serializable]
	public class KeybindDictionarySavedata
	{
		public List<KeybindPair> list = new List<KeybindPair>();

		// OptionInfoSavedata.Equals compares the saved key binds by value (pair by pair)
		public override bool Equals(object otherObj)
		{
			var other = otherObj as KeybindDictionarySavedata;
			if (other == null || other.list.Count != list.Count)
			{
				return false;
			}
			for (int i = 0; i < list.Count; i++)
			{
				if (!list[i].Equals(other.list[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return list.Count;
		}
	}
}
