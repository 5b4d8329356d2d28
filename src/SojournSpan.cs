/*
 * Serializable data for one stay span: the quest main progress and character that start it, and an
 * NPC navigation schedule.
 */
using UnityEngine;
using System;

namespace BRIMELIN {
  //滞在のスパン
  [System.Serializable]
  public class SojournSpan {
    public int questMainProgress;//このスパンの開始条件
    [ImportableObjectReference]
    public Character character;//このスパンの開始条件
    public NpcNavigationSchedule navigationSchedule; //character.physicalBodyStateを除くNPCの行動予定
  }
}
