/*
 * Test component with two values that ObjectValueTest compares after a prefab loads.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class AssetBundleTestMonoBehaviour : MonoBehaviour
	{
		public string stringParam;
		public int intParam;
	}
}
