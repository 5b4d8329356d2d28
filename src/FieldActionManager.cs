/*
 * Picks, each frame, one FieldAction out of those registered and marks only that one active, so
 * the player interacts with a single target at a time. Start registers a small IMGUI window and
 * creates the on-screen guide. Update then runs CheckAction before UpdateGuide, so the guide
 * follows the action just chosen. Registered actions live in two sets: one that removals shrink,
 * and one that only grows so OnDestroy can switch off every action ever added. While the chosen
 * action reports IsRunning, the selection is frozen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class FieldActionManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject guidePrefab = null;

        /// <summary>
        /// Candidates for selection; RemoveConnectedFieldAction and RemoveAllConnectedFieldAction
        /// take entries out of this set.
        /// </summary>
        private HashSet<FieldAction> actions = new HashSet<FieldAction>();
        /// <summary>
        /// Never shrinks before OnDestroy, so actions already removed from the candidate set are
        /// still deactivated when the manager is destroyed.
        /// </summary>
        private HashSet<FieldAction> actionsAddOnly = new HashSet<FieldAction>();
        private FieldAction connectedAction = null;
        private GameObject player = null;
        private GameObject guide = null;
        private FieldActionGuideController guideController = null;
        private CanvasScaler canvasScaler = null;
        private PlayerController playerController = null;

        private void Start()
        {
            IMGUIWindowOwner owner = IMGUIWindowOwner.Instance;
            if (owner)
            {
                Vector2 screenSize = owner.GuiScreenSize;
                Vector2 size = new Vector2(200f, 48f);
                // Centres a 200x48 window on the bottom edge of the GUI area; with a 1920x1080
                // area it sits at x 860, y 1032.
                Rect window = new Rect((screenSize.x - size.x) / 2f, screenSize.y - size.y, size.x, size.y);
                var entry = new IMGUIWindowOwner.Entry(window, "Field Action", WindowCallback);
                owner.AddEntry(entry);
            }

            // Start needs an object tagged Player that carries a PlayerController, because
            // CheckAction reads both every frame.
            player = GameObject.FindGameObjectWithTag("Player");
            playerController = player.GetComponent<PlayerController>();

            CreateGuide();
        }

        private void WindowCallback(int windowID)
        {
            Color ccol = GUI.contentColor;
            // GetConnectedFieldAction reruns CheckAction, so drawing the window also re-evaluates
            // the selection.
            FieldAction action = GetConnectedFieldAction();
            if (action == null)
            {
                GUI.contentColor = new Color(1f, 1f, 1f, 0.5f);
                GUILayout.Label("Not connected");
            }
            else
            {
                GUI.contentColor = Color.green;
                GUILayout.Label(action.name);
            }
            GUI.contentColor = ccol;
            // Lets the window be moved by dragging anywhere on it.
            GUI.DragWindow();
        }

        private void OnDestroy()
        {
            // Iterates the add-only set so that actions already removed from the candidate set are
            // also switched off.
            foreach (var action in actionsAddOnly)
            {
                action.IsActive = false;
            }
            actions.Clear();
            actions = null;
            actionsAddOnly.Clear();
            actionsAddOnly = null;
            connectedAction = null;
            player = null;
            playerController = null;
            guide = null;
            guideController = null;
        }

        private void Update()
        {
            CheckAction();
            UpdateGuide();
        }

        private void CheckAction()
        {
            // Unity's bool check also treats a destroyed action as absent; a running action keeps
            // the selection until it stops.
            if (connectedAction && connectedAction.IsRunning)
            {
                return;
            }

            FieldAction before = connectedAction;
            bool isPlayerControll = true;
            // With player control disabled the selection is dropped, unless the player is riding
            // the dragon, in which case selection goes ahead as usual.
            if (!playerController.IsEnableControll && 
                !SingletonMonoBehaviour<DragonStatus>.Instance.IsRide)
            {
                isPlayerControll = false;
                connectedAction = null;
            }
            if (isPlayerControll)
            {
                if (actions.Count == 0)
                {
                    connectedAction = null;
                }
                else
                {
                    FieldAction select = null;
                    foreach (var elem in actions)
                    {
                        if(!elem.IsLocalEnable)
                        {
                            continue;
                        }

                        // While riding, only actions flagged for dragon riding are eligible.
                        if (!elem.IsDragonRideAction &&
                            SingletonMonoBehaviour<DragonStatus>.Instance.IsRide)
                        {
                            continue;
                        }

                        if (!select)
                        {
                            select = elem;
                            continue;
                        }
                        
                        // Higher Priority wins outright, whatever the distance. On a tie the
                        // action nearer the player wins: two priority 0 actions at 5 and 3 units
                        // resolve to the one at 3.
                        if (select.Priority < elem.Priority)
                        {
                            select = elem;
                            continue;
                        }
                        else if (select.Priority == elem.Priority)
                        {
                            var distSelect = Vector3.Distance(select.transform.position, player.transform.position);
                            var distElem = Vector3.Distance(elem.transform.position, player.transform.position);
                            if (distSelect > distElem)
                            {
                                select = elem;
                                continue;
                            }

                        }
                    }

                    connectedAction = select;
                }
            }

            // The previous action is cleared before the new one is set, so when the choice is
            // unchanged the same action ends up active again.
            if (before)
            {
                before.IsActive = false;
            }
            if (connectedAction)
            {
                connectedAction.IsActive = true;
            }
        }

        private void UpdateGuide()
        {
            if (guide == null)
            {
                return;
            }

            // The guide is shown only when the selected action carries a FieldActionGuide, and
            // then its visibility follows that component's IsActive.
            if (connectedAction)
            {
                FieldActionGuide guideInfo = connectedAction.GetComponent<FieldActionGuide>();
                if (guideInfo != null)
                {
                    guideController.SetupUIFollowTarget(guideInfo.transform, guideInfo.Offset, canvasScaler);
                    guideController.SetTextReference(guideInfo.TextReference);
                    guide.SetActive(guideInfo.IsActive);
                }
                else
                {
                    guide.SetActive(false);
                }
            }
            else
            {
                guide.SetActive(false);
            }
        }

        public void AddConnectedFieldAction(FieldAction action)
        {
            // HashSet ignores duplicates, so adding an action twice keeps a single entry in each
            // set.
            actions.Add(action);
            actionsAddOnly.Add(action);
        }

        public void RemoveConnectedFieldAction(FieldAction action)
        {
            // Only the candidate set loses the action and it is not deactivated here. CheckAction
            // switches it off on its next run unless it is the running selection.
            actions.Remove(action);
        }

        public void RemoveAllConnectedFieldAction()
        {
            // Deactivates only the current candidates. connectedAction keeps its reference until
            // CheckAction runs again.
            foreach (var action in actions)
            {
                action.IsActive = false;
            }
            actions.Clear();
        }

        public FieldAction GetConnectedFieldAction()
        {
            CheckAction();
            return connectedAction;
        }

        private void CreateGuide()
        {
            // If no object named FieldActionGuideCanvas exists, guide stays null and UpdateGuide
            // does nothing for the manager's lifetime.
            if (guide != null)
            {
                return;
            }

            var guideCanvas = GameObject.Find("FieldActionGuideCanvas");
            if(guideCanvas == null)
            {
                return;
            }

            canvasScaler = guideCanvas.GetComponent<CanvasScaler>();
            guide = Instantiate(guidePrefab, guideCanvas.transform);
            // Forces a unit local scale under the canvas, whatever scale the prefab has.
            guide.transform.localScale = Vector3.one;
            guide.SetActive(false);
            guideController = guide.GetComponent<FieldActionGuideController>();
        }
    }
}
