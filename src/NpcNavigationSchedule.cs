/*
 * Time-based schedule asset. ChoiceNavigetionPoint finds the first slot whose time slot contains
 * the game time and lets that slot pick a point and state, keeping the current position when no
 * slot matches. FindTimeSlot goes the other way, from a state to its slot's time slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ナビゲーションスケジュールデータ
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNavigationSchedule")]
    public class NpcNavigationSchedule : ScriptableObject
    {
        /// <summary>
        /// スロットのリスト
        /// </summary>
        public List<NpcNavigationScheduleSlot> slots;

        public NpcNavigationScheduleResult ChoiceNavigetionPoint(TimeSpan gameTime, NpcNavigationPoint currentPosition)
        {
            NpcNavigationScheduleResult result = new NpcNavigationScheduleResult();
            // The current position is the default, kept when no slot matches or when the slot
            // finds no free point.
            result.navigationPoint = currentPosition;

            var slot = Find(gameTime);
            if(slot == null) { return result; }

            slot.ChoicePoint(ref result);
            return result;
        }

        /// <summary>
        /// 時間に対応するスロットを検索
        /// </summary>
        /// <param name="gameTime">ゲームの時間</param>
        /// <returns>スロット</returns>
        public NpcNavigationScheduleSlot Find(TimeSpan gameTime)
        {
            foreach(var slot in slots)
            {
                if(slot == null) { continue; }
                // A slot without a time slot matches any time, so later slots in the list are
                // never reached once it comes up.
                if(slot.timeSlot == null) { return slot; }

                // 現在の時間が範囲内かどうか調べる
                if(slot.timeSlot.Within(gameTime)) { return slot; }
            }
            return null;
        }

        /// <summary>
        /// 条件から時間を割り出す
        /// </summary>
        /// <param name="state">条件</param>
        /// <returns>時間指定</returns>
        public TimeSlot FindTimeSlot(NpcState state)
        {
            foreach(var slot in slots)
            {
                if(slot == null) { continue; }
                // The first slot with the state wins; null is returned when none has it.
                if(slot.state == state)
                {
                    return slot.timeSlot;
                }
            }
            return null;
        }
    }
}
