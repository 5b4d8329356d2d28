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
	}
}
