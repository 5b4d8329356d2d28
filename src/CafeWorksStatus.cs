/*
 * Counts work done during cafe play and raises two notification dialogs. Player counts (order,
 * serve, clean) are set from outside through the properties; staff counts (order, serve, cook) are
 * fed by AddStaffOperation. Each frame, Update runs down the shortage timer that throttles
 * CreateShortageNotification and checks whether the staff condition changed. Both notifications go
 * through CreateDialog, which builds a localized notification element. InitCount resets every
 * counter whenever a saved game is loaded, through the event hooked in Start.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class CafeWorksStatus : SingletonMonoBehaviour<CafeWorksStatus>
    {
        /// <summary>
        /// Minimum gap between shortage dialogs, in seconds, since the timer is reduced by
        /// Time.deltaTime.
        /// </summary>
        [SerializeField]
        private float noteShortageInterval = 300;

        private readonly string NoteConditionID = "MenuNotification_Pinch";
        private readonly string NoteShortageID = "MenuNotification_Shortage";

        [SerializeField]
        LocalizedTextReference textReference;

        [SerializeField]
        Sprite icon;

        [SerializeField]
        MenuStaffConditionDataList conditionDataList;

        [Header("Debug")]
        [SerializeField]
        int playerOrderCount = 0;
        [SerializeField]
        int playerServeCount = 0;
        [SerializeField]
        int playerCleanCount = 0;

        [SerializeField]
        int staffOrderCount = 0;
        [SerializeField]
        int staffServeCount = 0;
        [SerializeField]
        int staffCookCount = 0;

        /// <summary>
        /// Condition seen on the previous frame. A dialog is only considered when the newly
        /// evaluated condition differs from this value.
        /// </summary>
        private MenuStaffWorksStatus.StaffWorkCondition staffConditionOld = MenuStaffWorksStatus.StaffWorkCondition.None;
        /// <summary>
        /// Starts at 0, so the first shortage notifies at once. It keeps falling below zero while
        /// nothing is shown.
        /// </summary>
        private float shortageIntervalTimer = 0;

        public int PlayerOrderCount
        {
            get { return playerOrderCount; }
            set { playerOrderCount = value; }
        }

        public int PlayerServeCount
        {
            get { return playerServeCount; }
            set { playerServeCount = value; }
        }

        public int PlayerCleanCount
        {
            get { return playerCleanCount; }
            set { playerCleanCount = value; }
        }

        public int StaffOrderCount
        {
            get { return staffOrderCount; }
        }

        public int StaffServeCount
        {
            get { return staffServeCount; }
        }

        public int StaffCookCount
        {
            get { return staffCookCount; }
        }

        public void InitCount()
        {
            playerOrderCount = 0;
            playerServeCount = 0;
            playerCleanCount = 0;

            staffOrderCount = 0;
            staffServeCount = 0;
            staffCookCount = 0;
        }

        /// <summary>
        /// Failed operations are not counted, and a category with no case below is ignored.
        /// </summary>
        public void AddStaffOperation(StaffOperation operation)
        {
            if(!operation.success)
            {
                return;
            }

            switch (operation.category)
            {
                case StaffOperation.Category.Order:
                    staffOrderCount++;
                    break;

                case StaffOperation.Category.Serve:
                    staffServeCount++;
                    break;

                case StaffOperation.Category.Cook:
                    staffCookCount++;
                    break;
            }
        }

        /// <summary>
        /// Example with the default 300: a shortage at time 0 shows a dialog, and further calls
        /// over the next 300 seconds are silent. The first call after that shows another dialog.
        /// </summary>
        public void CreateShortageNotification(CookingService.StockLevel stockLevel)
        {
            if (stockLevel == CookingService.StockLevel.Enough)
            {
                return;
            }

            if (shortageIntervalTimer <= 0f)
            {
                CreateDialog(NoteShortageID);
                shortageIntervalTimer = noteShortageInterval;
            }
        }

        private void CreateConditionNotification()
        {
            var conditionData = conditionDataList.StaffConditionDataList;
            var conditionNew = MenuStaffWorksStatus.EvaluateStaffCondition(conditionData);
            if (staffConditionOld == conditionNew)
            {
                return;
            }

            // The pinch dialog shows only outside the cafe, and only for the change from None to
            // Impatient. Other changes just update the stored state.
            if (!SceneSequencer.IsInCafe())
            { 
                bool isPinch = staffConditionOld == MenuStaffWorksStatus.StaffWorkCondition.None && conditionNew == MenuStaffWorksStatus.StaffWorkCondition.Impatient;
                if (isPinch)
                {
                    CreateDialog(NoteConditionID);
                }
            }
            
            // Stored even when no dialog was shown, so a change that happened inside the cafe is
            // not reported later after leaving it.
            staffConditionOld = conditionNew;
        }

        private void CreateDialog(string id)
        {
            if (DialogueManager.IsNullInstance)
            {
                return;
            }

            DialogueNotificationElement element = new DialogueNotificationElement();

            // The single serialized reference is reused, with its TextID overwritten for each
            // dialog before the lookup.
            textReference.TextID = id;
            string message = LocalizedTextRepository.Find(textReference);
            element.MessageText = message;
            element.textRect = new Vector2(360, 100);
            element.icon = icon;

            DialogueManager.Instance.CreateNotificationDialog(element,DialogueManager.Timing.NoWait);
        }

        private void Start()
        {
            SceneSequencer.OnLoadSavedGame += InitCount;
        }

        private void OnDestroy()
        {
            SceneSequencer.OnLoadSavedGame -= InitCount;
        }

        void Update()
        {
            shortageIntervalTimer -= Time.deltaTime;
            CreateConditionNotification();
        }
    }
}
