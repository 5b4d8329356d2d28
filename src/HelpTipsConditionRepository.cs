/*
 * Keeps the shown or not-shown state of every help tip in a HelpTipsList and picks the next tip to
 * show for a trigger and progress value. NewGame builds one HelpTipsCondition per tip, held both
 * in a list that fixes search order and in a dictionary keyed by tip; a separate list records
 * shown tips in registration order and feeds the help menu. The Find methods change nothing, so
 * callers mark a found condition displayed and register it themselves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BRIMELIN
{
    /// <summary>
    /// Tipsの実行状況を管理.
    /// </summary>
    public class HelpTipsConditionRepository : SingletonMonoBehaviour<HelpTipsConditionRepository>, ISavedataSerializer
    {
        [SerializeField]
        HelpTipsList tipsList;

        [SerializeField]
        List<HelpTipsCondition> tipsConditions = new List<HelpTipsCondition>();

        /// <summary>表示リストに追加された順 = tips説明見た順.</summary>
        List<HelpTipsCondition> displayedTipsList = new List<HelpTipsCondition>();

        // -- 内部データ
        Dictionary<HelpTips, HelpTipsCondition> tipsConditionDictionary = new Dictionary<HelpTips, HelpTipsCondition>();

        protected override void Awake()
        {
            // NewGame runs on Awake so lookups work before any save is loaded.
            base.Awake();
            NewGame();
        }

        /// <summary>リストを初期化しなおす.</summary>
        public void NewGame()
        {
            // All three collections are cleared together so the list, the dictionary and the shown
            // order stay in step; a tip listed twice in tipsList makes Dictionary.Add throw.
            tipsConditions.Clear();
            tipsConditionDictionary.Clear();
            displayedTipsList.Clear();

            foreach ( var tips in tipsList.list ) {
                var condition = new HelpTipsCondition();
                condition.Tips = tips;
                tipsConditions.Add( condition );
                tipsConditionDictionary.Add( tips, condition );
            }
        }

        /// <summary>指定TIPSの達成状況を検索.</summary>
        public HelpTipsCondition Find( HelpTips tips )
        {
            HelpTipsCondition condition;
            // A tip that is not in tipsList gives a logged warning and null.
            if ( tipsConditionDictionary.TryGetValue( tips, out condition ) ) {
                return condition;
            }

            Debug.LogWarning( "Not found HelpTipsCondition. Tips = " + tips.importName );
            return null;
        }

        /// <summary>
        /// 条件が一致するTIPSを探す.
        /// </summary>
        /// <param name="trigger">表示実行できるトリガーの種類.</param>
        /// <param name="progress">ゲーム進行度のスコア.システム毎の方式はここでは無視する.</param>
        /// <returns>TIPS or null.</returns>
        public HelpTipsCondition FindMatchTips( HelpTips.TriggerType trigger, int progress )
        {
            // Returns the first undisplayed match in tipsList order, so list order sets priority
            // between tips sharing a trigger. The window is half-open: start 3, end 5 matches
            // progress 3 and 4 but not 5.
            for ( int i = 0; i < tipsConditions.Count; ++i ) {
                var condition = tipsConditions[ i ];
                if ( condition.IsDisplayed == true ) {
                    continue;   // 表示済は無視する.
                }

                // TRIGGERの条件をチェック.
                if ( condition.Tips.trigger != trigger ) {
                    continue;
                }

                // 進行度の条件をチェック.
                if ( ( condition.Tips.startProgress <= progress ) && ( progress < condition.Tips.endProgress ) ) {
                    return condition;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as FindMatchTips restricted to TipsClosed tips, with the extra rule that
        /// closedTargetID must equal the ID of the tip just closed.
        /// </summary>
        public HelpTipsCondition FindMatchTipsOnClosed( string tipsID, int progress )
        {
            for ( int i = 0; i < tipsConditions.Count; ++i ) {
                var condition = tipsConditions[ i ];
                if ( condition.IsDisplayed == true ) {
                    continue;   // 表示済は無視する.
                }

                // TRIGGERの条件をチェック.
                if ( condition.Tips.trigger != HelpTips.TriggerType.TipsClosed ) {
                    continue;
                }

                // 進行度の条件をチェック.
                if ( ( condition.Tips.startProgress > progress ) || ( progress >= condition.Tips.endProgress ) ) {
                    continue;
                }

                // 閉じたTIPSの条件も確認する.
                if ( condition.Tips.closedTargetID == tipsID ) {
                    return condition;
                }
            }

            return null;
        }

        /// <summary>
        /// ヘルプメニューに表示できるTIPSの一覧を取得.
        /// </summary>
        public List<HelpTips> GetVisibleTips()
        {
            List<HelpTips> list = new List<HelpTips>();
            // Keeps registration order and drops tips flagged isInvisibleHelpMenu; a condition
            // registered twice appears twice.
            foreach ( var item in displayedTipsList ) {
                if ( item.Tips.isInvisibleHelpMenu ) {
                    continue;
                }

                list.Add( item.Tips );
            }

            return list;
        }

        /// <summary>表示リストに登録.</summary>
        public void RegisterDisplayedTips( HelpTipsCondition condition )
        {
            // Each call appends without a duplicate check, and IsDisplayed is not set here.
            displayedTipsList.Add( condition );
        }

        public List<HelpTipsCondition> GetList()
        {
            // Returns the live list, so changes made by the caller alter the repository's state.
            return this.tipsConditions;
        }

        /// <summary>DEBUG. アンロックしてしまう.</summary>
        [Conditional( "UNITY_EDITOR" )]
        [Conditional( "DEVELOPMENT_BUILD" )]
        public void DebugHelpTipsAllUnlocked()
        {
            // Calls to this method are dropped unless UNITY_EDITOR or DEVELOPMENT_BUILD is
            // defined. Every tip is marked shown and appended again, even if already registered.
            for ( int i = 0; i < tipsConditions.Count; ++i ) {
                tipsConditions[ i ].IsDisplayed = true;
                RegisterDisplayedTips( tipsConditions[ i ] );
            }

            Debug.Log( "DebugHelpTipsUnlocked" );
        }

        public Savedata OnSave()
        {
            var save = new HelpTipsConditionRepositorySavedata();
            Savedata.SaveDataList( out save.tipsConditions, tipsConditions );
            Savedata.SaveDataList( out save.displayedTips, displayedTipsList );
            return save;
        }

        public void OnLoad( Savedata ld )
        {
            // Resetting first means tips absent from the save start undisplayed, and a save
            // without condition data leaves a fresh state.
            NewGame();
            var load = ld as HelpTipsConditionRepositorySavedata;
            if ( load.tipsConditions == null ) {
                return;
            }

            // Saved entries whose tip no longer resolves are skipped; the rest are loaded into the
            // freshly built condition for that tip in place, so the list and dictionary keep
            // sharing one object.
            foreach ( var data in load.tipsConditions ) {
                HelpTips tip;
                Savedata.LoadReference( out tip, data.tips );

                if ( tip == null ) {
                    // ファイルにあってデータベースにない
                    continue;
                }

                var condition = Find( tip );
                Savedata.LoadDirect( condition, data );
            }

            // Shown order is rebuilt from the saved sequence, so the help menu lists tips in the
            // order they were registered.
            foreach ( var data in load.displayedTips ) {
                HelpTips tip;
                Savedata.LoadReference( out tip, data.tips );

                if ( tip == null ) {
                    // ファイルにあってデータベースにない
                    continue;
                }

                var condition = Find( tip );
                RegisterDisplayedTips( condition );
            }
        }

        public Type GetSavedataType()
        {
            return typeof( HelpTipsConditionRepositorySavedata );
        }
    }
}
