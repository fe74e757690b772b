/*
 * Unity and FairyGUI helpers. They load sprites from Resources and attach them as new child
 * objects. They convert a UI object's top-left corner to GRoot coordinates, measure 2D distance
 * and sample a quadratic Bézier curve into a queue of points.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace PelbeRio
{
    public static class Utils
    {
        /// <summary>
        /// 从Resources加载图片（Resources 自己缓存已加载的资源）
        /// </summary>
        public static Sprite GetSpriteByName(string path)
        {
            // The path is relative to a Resources folder without extension; a missing asset gives
            // null.
            return Resources.Load<Sprite>(path);
        }

        /// <summary>
        /// 创建显示图片的子节点
        /// </summary>
        public static GameObject NewSpriteObject(GameObject parent, string spritePath, int sortingOrder, string name = "")
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the new object's local transform, so it sits at the parent's
            // origin.
            go.transform.SetParent(parent.transform, false);
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = GetSpriteByName(spritePath);
            sr.sortingOrder = sortingOrder;
            return go;
        }

        /// <summary>
        /// 组件左上角在GRoot中的坐标
        /// </summary>
        public static Vector2 LocalToGRoot(this GObject obj)
        {
            // Going through global space accounts for nested parents and their offsets and
            // scaling.
            return GRoot.inst.GlobalToLocal(obj.LocalToGlobal(Vector2.zero));
        }

        public static float GetDis(float x1, float y1, float x2, float y2)
        {
            return Mathf.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }

        /// <summary>
        /// 二次贝塞尔曲线上的 count 个点，最后一个是 p2
        /// </summary>
        public static Queue<Vector2> GetBezierQueue(Vector2 p0, Vector2 p1, Vector2 p2, int count)
        {
            Queue<Vector2> queue = new Queue<Vector2>();
            for (int i = 1; i <= count; i++)
            {
                // i starts at 1, so p0 is left out and the last point (t = 1) is p2; count 4 gives
                // t = 0.25, 0.5, 0.75, 1, and count 0 gives an empty queue.
                float t = (float)i / count;
                float u = 1 - t;
                queue.Enqueue(u * u * p0 + 2 * u * t * p1 + t * t * p2);
            }
            return queue;
        }
    }
}
