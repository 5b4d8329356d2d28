/*
 * A data asset holding a start and end game time, whose Within checks test whether a time of day
 * lies in that slot. Every overload ends in the TimeSpan version, which compares times of day only
 * and handles slots that cross midnight.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/TimeSlot")]
    public class TimeSlot : ImportableObjectBase
    {
        public GameTime startTime;
        public GameTime endTime;

        public bool Within(System.TimeSpan time){
            return Within(time, startTime, endTime);
        }

        public static bool Within(GameTime time, GameTime startTime, GameTime endTime){
            return Within(new System.TimeSpan(time.Ticks), startTime, endTime);
        }

        /// <summary>
        /// Both ends are inclusive. Example: a slot from 22:00 to 2:00 has length -20 h + 24 = 4 h.
        /// 1:00 sits 3 h after the start and is within, while 12:00 sits 14 h after and is not.
        /// </summary>
        public static bool Within(System.TimeSpan time, GameTime startTime, GameTime endTime){
            
            // １日を越えないように刻み時間にする
            long angleStart = startTime.Ticks % System.TimeSpan.TicksPerDay;
            long angleEnd = endTime.Ticks % System.TimeSpan.TicksPerDay;
            long angle = time.Ticks % System.TimeSpan.TicksPerDay;

			// 時刻を角度算出できるようにする
			long angleSlot = angleEnd - angleStart;
            long angleCurrent = angle - angleStart;
            if(angleSlot < 0){
                // 日を跨ぐ時間帯の場合、１日分を加算して修正
                angleSlot += System.TimeSpan.TicksPerDay;
            }
            if(angleCurrent < 0) {
                // 開始時刻より前の時刻の場合、１日分を加算して修正
                angleCurrent += System.TimeSpan.TicksPerDay;
            }

            // 現在時刻が角度範囲内にあるか？
            if (angleCurrent <= angleSlot){ 
                return true; 
            }
            return false;
        }
    }
}
