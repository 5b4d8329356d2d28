/*
 * Saveable ScriptableObject asset for meal system state, holding one conversation block string.
 */
using UnityEngine;

namespace BRIMELIN {
  /// <summary>
  /// 料理システムの状態を表現するクラス
  /// </summary>
  [CreateAssetMenu( menuName = "BRIMELIN/MealState" ) ]
  public class MealState : SaveableReferenceScriptableObject {

    public string conversationBlock;
  }
}
