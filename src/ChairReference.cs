using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 三倍モードでも異なるカメラを使用せず、プレハブインスタンス化時の指定位置へのオフセットもつけないと想定。
	/// 座標と回転をそのまま参照する。
	/// </summary>
	public class ChairReference : MonoBehaviour { }
}
