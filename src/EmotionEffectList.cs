/*
 * Asset list of EmotionEffect entries, with all of its behavior coming from ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/EmotionEffectList")]
    public class EmotionEffectList : ImportableObjectList<EmotionEffect>
    {
    }
}
