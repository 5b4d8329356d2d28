/*
 * Asset describing an emotion effect prefab and how to place it on a character. InstantiateEffect
 * spawns the prefab beside the target and chooses what the effect follows and at what offset. It
 * makes sure the copy has an EffectFollower and attaches an EmotionEffectEntity referring to the
 * target. It returns the new object, or null when the prefab is missing.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/EmotionEffect")]
    public class EmotionEffect : ImportableObjectBase
    {
        public GameObject prefab;
        public string attachTarget;

        public GameObject InstantiateEffect(GameObject target)
        {
            // Shorthand with no extra offset.
            return InstantiateEffect(target, Vector3.zero);
        }

        public GameObject InstantiateEffect(GameObject target, Vector3 offset)
        {
            // 生成時に存在した敵対象の頭以外の位置に発生させたい要望を想定
            if (prefab == null)
            {
                Debug.LogError("prefab is null.");
                return null;
            }
            // The copy becomes a sibling of the target under the same parent, not its child;
            // EffectFollower is what keeps it in place.
            var obj = Object.Instantiate(prefab, target.transform.parent);
            if (obj == null)
            {
                Debug.LogError("prefab instantiate failed.");
                return null;
            }

            Transform tf = null;
            var effectOffset = Vector3.zero;
            // When attachTarget is found, the effect follows the target's root and only the attach
            // point's world height becomes its offset, ignoring the offset argument; when it is
            // not found the fallback below applies.
            if (!string.IsNullOrEmpty(attachTarget))
            {
                var attachTransform = Utility.FindDeepChild(target.transform, attachTarget, false);
                if (attachTransform)
                {
                    tf = target.transform;

                    // Effectの高さだけセット
                    effectOffset.y = attachTransform.transform.position.y;
                }
            }
            else
            {
                // Inactive children are included; a HeadTop found here becomes the follow point
                // with the caller's offset.
                var topAnchor = target.GetComponentInChildren<HeadTop>(true);
                if (topAnchor)
                {
                    tf = topAnchor.transform;
                    effectOffset = offset;
                }
            }
            // No anchor found, so follow the target itself with zero offset and place the effect
            // on it at once.
            if (tf == null)
            {
                tf = target.transform;
                obj.transform.position = tf.position;
            }

            // EffectをScfreenSpaceにするのは大変だったので他で代用
            var effectFollower = obj.GetComponent<EffectFollower>();
            // A newly added follower gets no forward push; a follower already on the prefab keeps
            // its own setting.
            if (effectFollower == null)
            {
                effectFollower = obj.AddComponent<EffectFollower>();
                effectFollower.ForwardOffset = 0.0f;
            }
            if (effectFollower)
            {
                effectFollower.Target = tf;
                effectFollower.Offset = effectOffset;
            }

            var entity = obj.AddComponent<EmotionEffectEntity>();
            entity.ReferenceObj = target;
            return obj;
        }
    }
}
