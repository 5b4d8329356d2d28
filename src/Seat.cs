/*
 * Navigation point option for a seat, naming the points used for conversation and for dishes, and
 * a seat offset.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/Navigation/Seat")]
    public class Seat : NpcNavigationPointOption
    {
        public NpcNavigationPoint conversationPoint;
        public NpcNavigationPoint dishPoint;
        public SeatOffset offset;
    }

}
