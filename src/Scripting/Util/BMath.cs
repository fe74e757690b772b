/*
 * Intersection tests in the XY plane with z ignored. LineCrossRectangle first checks whether
 * either endpoint lies inside the rectangle using PointInRectangle. It then tests the segment
 * against each of the four edges with LineCross.
 */
using UnityEngine;

namespace PelbeRio
{
	public static class BMath
	{
        #region 线段切割判定（用于点击是否碰中某个物体）
        /// <summary>
        /// y=x 的直线对线段x1x2,x3x4进行判定
        /// </summary>
        public static bool LineCross(Vector3 x1, Vector3 x2, Vector3 x3, Vector3 x4)
        {
            // Quick rejection: if the bounding boxes of the two segments do not overlap, the
            // segments cannot meet, so the cross-product test is skipped.
            if (System.Math.Min(x1.x, x2.x) <= System.Math.Max(x3.x, x4.x) &&
                System.Math.Min(x1.y, x2.y) <= System.Math.Max(x3.y, x4.y) &&
                System.Math.Min(x3.x, x4.x) <= System.Math.Max(x1.x, x2.x) &&
                System.Math.Min(x3.y, x4.y) <= System.Math.Max(x1.y, x2.y))
            {
                float c1, c2, c3, c4;
                // c1 and c2 give which side of line x1x2 the points x3 and x4 lie on, and c3 and
                // c4 do the same for x1 and x2 against line x3x4. For x1=(0,0), x2=(2,2),
                // x3=(0,2), x4=(2,0), c1=-4 and c2=4, and c3=4 and c4=-4. Both products are -16,
                // so the segments cross.
                c1 = (x1.x - x2.x) * (x3.y - x1.y) - (x1.y - x2.y) * (x3.x - x1.x);
                c2 = (x1.x - x2.x) * (x4.y - x1.y) - (x1.y - x2.y) * (x4.x - x1.x);
                c3 = (x3.x - x4.x) * (x1.y - x3.y) - (x3.y - x4.y) * (x1.x - x3.x);
                c4 = (x3.x - x4.x) * (x2.y - x3.y) - (x3.y - x4.y) * (x2.x - x3.x);
                // Using <= means segments that only touch at an endpoint, or lie on the same line,
                // count as crossing.
                return c1 * c2 <= 0 && c3 * c4 <= 0;
            }
            else
            {
                return false;
            }
        }

        public static bool PointInRectangle(Vector3 pt, Vector3[] rect)
        {
            // A corner array with fewer than 4 points never contains a point.
            if (rect.Length < 4) {
                return false;
            }
            //两角不在同一属性轴，为短边
            float xMin = System.Math.Min(rect[0].x, rect[2].x);
            float xMax = System.Math.Max(rect[0].x, rect[2].x);
            float yMax = System.Math.Max(rect[0].y, rect[2].y);
            float yMin = System.Math.Min(rect[0].y, rect[2].y);
            if (pt.x >= xMin && pt.x <= xMax &&
                pt.y >= yMin && pt.y <= yMax)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 直线x1x2与矩形rect判定 rect有4个顶点，在平面内，且首位相连。
        /// </summary>
        public static bool LineCrossRectangle(Vector3 x1, Vector3 x2, Vector3[] rect)
        {
            if (rect.Length < 4) {
                return false;
            }
            // The containment check catches a segment lying wholly inside the rectangle, which
            // would cross no edge.
            if (PointInRectangle(x1, rect) || PointInRectangle(x2, rect))
            {
                return true;
            }
            // The edges run 0-1, 1-2, 2-3 and 3-0, so the corners must be listed in order around
            // the rectangle.
            if(LineCross(x1,x2,rect[0],rect[1]) ||
            LineCross(x1, x2, rect[1], rect[2]) ||
            LineCross(x1, x2, rect[2], rect[3]) ||
            LineCross(x1, x2, rect[3], rect[0])){
                return true;
            }
            return false;
        }
        #endregion
	}
}
