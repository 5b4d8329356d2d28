/*
 * An asset that groups RewardStock assets into one array.
 */
using UnityEngine;

namespace BRIMELIN {
  [CreateAssetMenu(menuName = "BRIMELIN/Data/RewardStockList")]
  public class RewardStockList : ScriptableObject {
    public RewardStock[] list;
  }
}
