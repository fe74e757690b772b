/*
 * Holds one touch's finger id, current and start positions, and per-frame movement. reset sets
 * fingerId to -1 and zeroes every coordinate.
 */
using UnityEngine;

public class TouchStruct
{
    public int fingerId;
    public float x;
    public float y;
    public float startX;
    public float startY;
    /// <summary>
    /// 上一帧到这一帧移动的长度
    /// </summary>
    public float deltaX;
    public float deltaY;

    public void reset()
    {
        fingerId = -1;
        x = 0;
        y = 0;
        startX = 0;
        startY = 0;
        deltaX = 0;
        deltaY = 0;
    }
}
