/*
 * Turns flower layers on and off as a level value rises and falls, and swaps bud sprites for one
 * exact level. Start first gathers the direct children of every configured parent into each flower
 * layer's list. SetFlowerEffect then compares each layer's SortLayer with the requested level and
 * touches only layers whose active state must change. Those layers' children either grow into a
 * looping iTween pulse or shrink to zero. SetBudSprite works separately, on bud layers only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class EffectFlowerController : MonoBehaviour
    {
        /// <summary>
        /// Flower layer whose animated objects are the direct children of parents, collected once
        /// at Start.
        /// </summary>
        [Serializable]
        public class FlowerLayer : CookActionEffectLayer
        {
            public GameObject[] parents;
            /// <summary>
            /// Filled only by InitFlowerChild, so until Start has run it is empty and enabling a
            /// layer flips IsActive without animating anything.
            /// </summary>
            private List<GameObject> childList = new List<GameObject>();
            public List<GameObject> ChildList { get { return childList; } }
        }

        /// <summary>
        /// Every image in budImages receives budSprite when SetBudSprite names this layer's
        /// SortLayer.
        /// </summary>
        [Serializable]
        public class BudLayer : CookActionEffectLayer
        {
            public Image[] budImages;
            public Sprite budSprite;
        }

        [SerializeField]
        private FlowerLayer[] flowerLayers;
        [SerializeField]
        private BudLayer[] budLayers;

        /// <summary>
        /// Every layer whose SortLayer is at or below layerIndex ends up active and every other
        /// layer inactive. With layers sorted 0, 1 and 2 and layerIndex 1, layers 0 and 1 turn on
        /// and layer 2 turns off; calling again with 1 changes nothing because IsActive already
        /// matches.
        /// </summary>
        public void SetFlowerEffect(int layerIndex)
        {
            foreach (var layer in flowerLayers)
            {
                var active = layer.IsActive;
                var isTarget = layer.SortLayer <= layerIndex;

                if (active)
                {
                    // Already on and still in range, so skip it and leave its running pulse alone.
                    if (isTarget) { continue; }

                    layer.IsActive = false;
                    SetFlowerLayerEnable(layer, false);
                }
                else
                {
                    if (!isTarget) { continue; }

                    layer.IsActive = true;
                    SetFlowerLayerEnable(layer, true);
                }
            }
        }

        void Start()
        {
            InitFlowerChild();
        }

        /// <summary>
        /// Enabling activates each child, resets its scale to 1 and starts an endless ping-pong to
        /// 1.5. Disabling shrinks each child to zero over one second with a back-ease, leaving the
        /// object active at zero scale.
        /// </summary>
        private void SetFlowerLayerEnable(FlowerLayer layer, bool isEnable)
        {
            var nextScale = new Vector3(1, 1, 1);
            foreach (var obj in layer.ChildList)
            {
                iTween.Stop(obj);

                if (isEnable)
                {
                    obj.SetActive(isEnable);
                    obj.transform.localScale = nextScale;//めっちゃスケールあるObjくる
                }

                float next = isEnable ? 1.5f : 0f;
                iTween.LoopType type = isEnable ? iTween.LoopType.pingPong : iTween.LoopType.none;
                // Each child gets its own random period between 0.8 and 1.2 seconds, so the pulses
                // drift out of step.
                float time = isEnable ? UnityEngine.Random.Range(0.8f, 1.2f) : 1;
                iTween.EaseType easeType = isEnable ? iTween.EaseType.easeInOutSine : iTween.EaseType.easeInBack;

                // The pause flag is read once when the tween starts: a tween begun while paused
                // runs on real time, one begun otherwise follows the time scale.
                iTween.ScaleTo(obj, iTween.Hash(
                    "x", next,
                    "y", next,
                    "time", time,
                    "looptype", type,
                    "easetype", easeType,
                    "islocal", true,
                    "ignoretimescale", PauseManager.IsPaused));
            }
        }

        /// <summary>
        /// Unlike SetFlowerEffect this matches SortLayer exactly, so only the buds of that one
        /// level change.
        /// </summary>
        public void SetBudSprite(int sortLayer)
        {
            foreach (var layer in budLayers)
            {
                if (layer.SortLayer == sortLayer)
                {
                    SetBud(layer);
                }
            }
        }

        private void SetBud(BudLayer budlayer)
        {
            foreach (var img in budlayer.budImages)
            {
                img.sprite = budlayer.budSprite;
            }
        }

        private void InitFlowerChild()
        {
            foreach (var layer in flowerLayers)
            {
                for (int i = 0; i < layer.parents.Length; i++)
                {
                    var parent = layer.parents[i];
                    // GetComponentInChildren returns the parent's own transform, so iterating it
                    // yields only the parent's direct children, not grandchildren.
                    var child = parent.GetComponentInChildren<Transform>();
                    foreach (Transform trans in child)
                    {
                        layer.ChildList.Add(trans.gameObject);
                    }
                }
            }
        }
    }
}
