/*
 * Draws debug lines every frame: two blue lines from start to the control point to end, and the
 * curve from FieldAnimalBase.CalcBezierCurve sampled in pointNum segments.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class BezieTest : MonoBehaviour
    {
        [SerializeField]
        private Vector3 startPos;
        [SerializeField]
        private Vector3 endPos;
        [SerializeField]
        private Vector3 pointPos;
        [SerializeField]
        private int pointNum = 50;

        public static void DrawLine( Vector3 start, Vector3 end, Vector3 point, int count )
        {
            Debug.DrawLine( start, point, Color.blue );
            Debug.DrawLine( point, end, Color.blue );

            Vector3 prev = start;
            for ( int i = 1; i <= count; i++ )
            {
                // r runs from 1/count up to exactly 1, so with count 50 it steps 0.02, 0.04, and
                // so on to 1.0. prev starts at start, and a count of 0 draws only the blue lines.
                float r = ((float)i / (float)count);
                Vector3 pos = FieldAnimalBase.CalcBezierCurve( start, end, point, r );

                Debug.DrawLine( prev, pos );
                prev = pos;
            }
        }

        private void Update()
        {
            DrawLine( this.startPos, this.endPos, this.pointPos, this.pointNum );
        }
    }
}
