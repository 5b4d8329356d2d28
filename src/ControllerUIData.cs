/*
 * Maps each ControllerUIData.Key to an input action name by indexing actionNameArray with the
 * enum's integer value, so the array order must match the enum order. RBRight and RBDown map to
 * InputAlias.None.
 */
using System;

namespace BRIMELIN
{
	public class ControllerUIData
	{
		public enum Key
		{
			Sort,
			RBRight,
			RBDown,
			InfoAndRemove,
			Decide,
			Cancel,
			ResetDefault,
			Escpae
		}

		public static string[] actionNameArray = new string[8]
		{
			InputAlias.Sort,
			InputAlias.None,
			InputAlias.None,
			InputAlias.InfoAndRemove,
			InputAlias.Decide,
			InputAlias.Cancel,
			InputAlias.ResetDefault,
			InputAlias.Escape
		};

		public static string KeyToActionName(Key key)
		{
			return actionNameArray[(int)key];
		}
	}
}
