/*
 * QuestTask is data for one step of a quest: its progress number, the trigger and conditions
 * QuestExecuter checks, the scenes it plays, and what happens on completion. GetCompletionTime
 * works out where the game clock moves when the task ends. NeedStoryConversationAfterResetNpc
 * reports whether completion moves the clock at all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/QuestTask")]
    public class QuestTask : ImportableObjectBase
    {
        /// <summary>
        /// StartQuest sets the condition's progress to this value plus 1.
        /// </summary>
        public int progress;            //!< 進捗

        public bool gameTimeStop;       //!< ゲーム時間を止める
        public bool disableMoveToField; //!< 停止中は、カフェから移動出来ないようにする
        /// <summary>
        /// Compared in whole game days against the condition's storyConvesationFinishedTime.
        /// </summary>
        public int waitDays;            //!< 前回のストーリー会話終了から必要な経過日数
        [ImportableObjectReference]
        public TimeSlot timeSlot;       //!< このタスクに入れる時間帯、タスクの次に進むことが出来る時間帯

        public enum TriggrType
        {
            None,
            IntoCafe,               //!< カフェシーンに入る
            PlayerSleep,            //!< カフェでプレイヤーが寝る
            IntoCustomerRoom,       //!< お客様の部屋に入る
            Auto,                   //!< ストーリー会話終了時に自動で判定する
            IntoBed,                //!< ベッドに入る
            IntoField,              //!< 畑のシーンに入る
            DailyConversation,      //!< DailyConversationでインタラクトコンディションボタンが押された時
            CookEnd,                //!< 料理終了
            GiveDragonDish,         //!< ドラゴン料理を提供
            OrderingEnd,            //!< 注文終了
            ServingEnd,             //!< 配膳終了
            CleaningEnd,            //!< 掃除終了
        }

        public TriggrType triggerType;  //!< このタスクに入事が出来る指定シーンタイミング

        /// <summary>
        /// Checked on every evaluation, so 0 passes unless reputation is negative.
        /// </summary>
        public float reputation;		// カフェ評判がこの値以上
        [ImportableObjectReference]
        public Character character;		// 満足度を参照するキャラクター
        /// <summary>
        /// Only checked when a character is set and this value is above 0.
        /// </summary>
        public float satisfaction;		// キャラクターの満足度がこの値以上

        /// <summary>
        /// A negative value turns the fragment check off.
        /// </summary>
        public int scalesFragmentsNo;   //!< 解放が必要な鱗欠片の番号
        [ImportableObjectReference]
        public Recipe recipe;           //!< 解放が必要なレシピ
        [ImportableObjectReference]
        public Recipe recipeFragments;  //!< 料理の料理の欠片
        public int recipeFragmentsNo;   //!< 欠片番号

        [ImportableObjectReference]
        public Foodstuff food;          //!< 現在ストックしている食材
        public int foodNum;             //!< 最低限必要な食材ストック数
        [ImportableObjectReference]
        public Recipe dish;             //!< 現在ストックしている料理
        public int dishNum;             //!< 最低限必要な料理ストック数

        [ImportableObjectReference]
        public Recipe recentDishes;     //!< 直近の料理
        public bool isRemoveRecentDish; //!< 直近の料理を削除する

        /// <summary>
        /// A null entry after index 0 ends the task at that point, and any later entries are not
        /// played.
        /// </summary>
        public List<SceneList> scenes;  //!< 発動シーン 0番目から順に再生される。0番目が無効の場合、何も行わずに次へ進む

        public List<RecipeAndFragment> presentRecipes = new List<RecipeAndFragment>();
                                        //!< 完了後のフェードイン終了時にプレゼントするレシピ

        public GameTime elapsedTime;    //!< タスクを完了するまでにかかる時間。最低値はここの値となる
        /// <summary>
        /// When designated time is enabled, completion lands on the first designatedTime hour and
        /// minute at or after the end of elapsedTime.
        /// </summary>
        public bool enableDesignatedTime;       //<! 完了時に設定指定時間,経過時間優先
        public GameTime designatedTime;         //<! 完了時に設定指定時間
        public SceneList nextScene;     //!< 完了後に移行するシーンの指定
        public string playerStartPointName; //!< nextSceneに移行する時のプレイヤー開始位置

        public string[] dailyConversationBlocks = null;     //!< 日常会話にロードするブロック名リスト
        [ImportableObjectReference]
        public Character conversationCharacter;     //!< DailyConversationでのキャラクター

        public bool forceResetNpc;                  //!< フェードアウト時に強制的にNPCをリセット並びに配置する
        public bool invisibleStoryMenu;         //!< ストーリーメニューを表示しない
        public bool autoSave;                       //!< このタスク終了をロード箇所としてセーブする

        public System.TimeSpan GetCompletionTime(System.TimeSpan gameTime)
        {
            // The base end time is the current game time plus elapsedTime.
            var endTime = new System.TimeSpan(gameTime.Ticks + elapsedTime.Ticks);

            if (!enableDesignatedTime)
            {
                return endTime;
            }

            int hours = designatedTime.Hours;
            int min = designatedTime.Minutes;
            int days = endTime.Days;
            // For example, day 3 20:00 plus 2h gives day 3 22:00. A designated time of 08:00 falls
            // earlier on that day, so day 4 08:00 is returned. A designated time of 23:30 returns
            // day 3 23:30. Seconds are dropped.
            var dtime = new System.TimeSpan(days, hours, min, 0);
            if (dtime.Ticks < endTime.Ticks)
            {
                return new System.TimeSpan(days + 1, hours, min, 0);
            }
            return dtime;
        }

        public bool NeedStoryConversationAfterResetNpc()
        {
            // True whenever completion moves the clock: designated time is on, or elapsedTime is
            // positive.
            return enableDesignatedTime || 0 < elapsedTime.Ticks;
        }
    }
}
