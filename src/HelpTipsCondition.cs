/*
 * Pairs one help tip with a flag recording whether it has been shown, and saves or restores both
 * through HelpTipsConditionSavedata.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// HelpTipsの達成状況.
    /// </summary>
    [Serializable]
    public class HelpTipsCondition : ISavedataSerializer
    {
        [SerializeField]
        HelpTips tips;
        public HelpTips Tips { get { return tips; } set { tips = value; } }

        [SerializeField]
        bool isDisplayed = false;
        public bool IsDisplayed { get { return isDisplayed; } set { isDisplayed = value; } }

        public Savedata OnSave()
        {
            var save = new HelpTipsConditionSavedata();
            save.tips = Savedata.SaveReference( tips );
            save.isDisplayed = isDisplayed;
            return save;
        }

        public void OnLoad( Savedata ld )
        {
            var load = ld as HelpTipsConditionSavedata;
            // The tip is resolved through Savedata.LoadReference;
            // HelpTipsConditionRepository.OnLoad skips saved entries whose tip comes back null.
            Savedata.LoadReference( out tips, load.tips );
            isDisplayed = load.isDisplayed;
        }

        public Type GetSavedataType()
        {
            return typeof( HelpTipsConditionSavedata );
        }
    }
}
