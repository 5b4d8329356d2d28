/*
 * Assigns occupiers to navigation points and releases them, keeping two records in step: the
 * point's condition from OccupiablePointConditionRepository and the occupier's own point.
 * TryOccupy refuses a point that has no condition or is already taken. Otherwise it frees the
 * occupier's previous point and then marks both sides. Unoccupy releases the occupier first and
 * then the condition of the point it held.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class OccupyService
    {
        static public bool TryOccupy(Occupier occupier, NpcNavigationPoint point)
        {
            var pointCondition = SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance.Find(point);
            if(pointCondition == null)
            {
                return false;
            }
            if (pointCondition.Occupied)
            {
                return false;
            }
            // Freeing the old point before taking the new one means an occupier never holds two
            // points at once.
            if (occupier.Occupied)
            {
                // 取る前に元いた位置を開放
                var oldPointCondition = SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance.Find(occupier.occupiablePoint);
                oldPointCondition.OnUnoccupy();
                occupier.occupiablePoint = null;
            }

            pointCondition.OnOccupy(occupier);
            occupier.OnOccupy(point);
            return true;
        }
        static public void Unoccupy(Occupier occupier)
        {
            if(occupier.Occupied == false)
            {
                return;
            }

            // The point is captured before the occupier is released, so its condition can still be
            // looked up afterwards.
            var occupiedPoint = occupier.occupiablePoint;

            occupier.OnUnoccupy();
            var occupiablePointCondition = SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance.Find(occupiedPoint);
            occupiablePointCondition.OnUnoccupy();

        }
    }
}
