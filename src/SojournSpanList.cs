/*
 * An asset that wraps a list of SojournSpan entries so they can be edited together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN {
  [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/SojournSpanList")]
  public class SojournSpanList : ScriptableObject {
    public List<SojournSpan> list;
  }
}
