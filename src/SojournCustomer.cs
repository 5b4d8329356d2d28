using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 居候カスタマー
    /// </summary>
    public class SojournCustomer : MonoBehaviour
    {
    }
}
