/*
 * Shows short text notices, each with an optional icon, as a stack of panels. AddLog spawns a
 * panel at an entry point and slides it into the top slot, pushing each older panel down one slot.
 * Slot positions are built once, from the first panel's local position. A panel pushed into the
 * last slot starts its removal animation, and any panel beyond that slot is destroyed. Update
 * counts unscaled time since the latest log, so notices still expire while time scale is zero;
 * after visibleTime seconds every panel starts removal at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{

    public class ActionLogWindow : SingletonMonoBehaviour<ActionLogWindow>
    {
        [SerializeField]
        GameObject ActionLogPanel;
        [SerializeField]
        ActionLogSprite actionLogSprite;

        /// <summary>
        /// Number of resting slots below the entry point. With 3, slots 1 to 3 hold panels, and
        /// slot 4 only holds a panel on its way out.
        /// </summary>
        [SerializeField]
        int logMax = 3;
        [SerializeField]
        float visibleTime = 5f;
        [SerializeField]
        float hightLength = 50f;

        List<ActionLogPanel> logPanels = new List<ActionLogPanel>();
        Vector3[] movePoint;

        float timer;
        /// <summary>
        /// True from the latest AddLog until the timed removal fires. UpdateLogObjects reads it
        /// before AddLog sets it again.
        /// </summary>
        bool isUpdatePanel;

        public ActionLogSprite ActionLogSprite { get { return actionLogSprite; } }
        public bool IsUpdatePanel { get { return isUpdatePanel; } }

        void Update()
        {
            if (!isUpdatePanel)
            {
                return;
            }

            timer += Time.unscaledDeltaTime;
            if (timer >= visibleTime)
            {
                foreach (var panel in logPanels)
                {
                    panel.StartRemoveAnimation();
                }
                timer = 0f;
                isUpdatePanel = false;
            }
        }

		public void AddLog(string log, Sprite icon = null)
        {
            if (string.IsNullOrEmpty(log))
            {
                return;
            }

            // Passing false keeps the prefab's local layout under this window.
            var obj = Instantiate(ActionLogPanel, transform, false);
            var panel = obj.GetComponent<ActionLogPanel>();
            logPanels.Add(panel);
            panel.ParentWindow = this;
            // Slots are built from the first spawned panel's local position and reused for every
            // later log.
            if(movePoint == null)
            {
                CreateMovePoint(obj.transform.localPosition);
            }
            // Placing the new panel at the entry point first lets MoveTo in UpdateLogObjects slide
            // it from there into slot 1.
            obj.transform.localPosition = movePoint[0];
            panel.SetText(log);
            if (icon != null)
            {
                panel.ItemIcon.sprite = icon;
            }
            else
            {
                // Without an icon, the image component is disabled rather than left as it was.
                panel.ItemIcon.enabled = false;
            }
            UpdateLogObjects();
            timer = 0f;
            isUpdatePanel = true;
        }

        public void RemovePanel(ActionLogPanel panel)
        {
            logPanels.Remove(panel);
        }

        void CreateMovePoint(Vector3 startPos)
        {
            // The array holds one entry point plus logMax+1 slots. With logMax 3 and hightLength
            // 50, index 0 is the start, index 1 is 65 units left of it, and indices 2 to 4 sit 50,
            // 100 and 150 below index 1.
            movePoint = new Vector3[1 + (logMax + 1)];
            int count = 0;
            for (int i = 0; i < movePoint.Length; i++)
            {
                if(i == 0)
                {
                    movePoint[i] = startPos;
                }
                else if(i == 1)
                {
                    movePoint[i] = startPos + Vector3.left * 65f;
                }
                else
                {
                    count++;
                    movePoint[i] = movePoint[1] + Vector3.down * hightLength * count;
                }
            }
        }

        void UpdateLogObjects()
        {
            int point = 0;
            // Walks from newest to oldest, so the newest panel gets slot 1 and each older panel
            // the next slot down.
            for (int i = logPanels.Count - 1; i >= 0; i--)
            {
                int index = point + 1;
                if (index >= movePoint.Length)
                {
                    logPanels[i].DestroyPanel();
                    continue;
                }

                if (point == 0)
                {
                    logPanels[i].StartShowAnimation();
                }
                else if (index == movePoint.Length - 1)
                {
                    logPanels[i].StartRemoveAnimation();
                }
                else if (!isUpdatePanel)
                {
                    logPanels[i].StartShowAnimation();
                }
                logPanels[i].MoveTo(movePoint[index]);
                point++;
            }
        }
    }

}
