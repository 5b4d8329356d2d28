/*
 * Level table asset that maps experience or a level number to a StaffStatusByLevel row, with rows
 * expected in rising threshold order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/StaffLevel")]
    public class StaffLevel : ScriptableObject
    {
        public List<StaffStatusByLevel> list;

        /// <summary>
        /// Returns the row whose threshold range holds the experience; with thresholds 0, 100 and
        /// 250, a value of 120 returns the second row. Values below the first threshold, or at or
        /// above the last, fall through to the last row.
        /// </summary>
        public StaffStatusByLevel Find(int experiencePoint)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                StaffStatusByLevel nowStatus = list[i];
                StaffStatusByLevel nextStatus = list[i + 1];

                if ((nowStatus.requirementExperiences <= experiencePoint) && (experiencePoint < nextStatus.requirementExperiences))
                {
                    return nowStatus;
                }
            }

            return list[list.Count - 1];
        }

        public StaffStatusByLevel FindLevelStatus(int level)
        {
            if (level <= 0)
            {
                return list[0];
            }

            for (int i = 0; i < list.Count - 1; i++)
            {
                StaffStatusByLevel nowStatus = list[i];

                if (nowStatus.level == level)
                {
                    return nowStatus;
                }
            }

            return list[list.Count - 1];
        }

        /// <summary>
        /// Level of the final row, used as the upper clamp for debug level edits.
        /// </summary>
        public int MaxLevel
        {
            get { return list[list.Count - 1].level; }
        }
    }
}
