using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 座る姿勢の高さと椅子のオフセットを保持する
    /// </summary>
    [CreateAssetMenu(fileName = "SeatOffset",menuName = "BRIMELIN/SeatOffset")]
    public class SeatOffset : ScriptableObject
    {
        /// <summary>
        /// 座る姿勢のオフセットの高さ
        /// </summary>
        public float height;
        /// <summary>
        /// 椅子のオフセット情報のアセット
        /// </summary>
        public ChairOffset chairOffset;
    }
}
