/*
 * An asset holding reward entries, each giving a foodstuff, its added value and a count, plus a
 * progress integer that starts at -1.
 */
using UnityEngine;

namespace BRIMELIN {
  [CreateAssetMenu(menuName = "BRIMELIN/Data/RewardStock")]
  public class RewardStock : ScriptableObject {
    [System.Serializable]
    public class Data {
      [ImportableObjectReference]
      public Foodstuff foodstuff;
      [ImportableObjectReference]
      public FoodstuffAddedValue addedValue;
      public int count;
    }

    public Data[] list;
    public int progress = -1;
  }
}
