/*
 * Fits the main orthographic camera to a number of grid columns and scrolls it vertically, either
 * snapping or tweening each change with DOTween. SetCameraColumn turns the column count and the
 * screen aspect ratio into a view width and height, and sets the orthographic size from the
 * height. Move shifts the camera's y and records the step. Reset snaps to a column count and puts
 * the camera back at y = 0.
 */
using DG.Tweening;
using UnityEngine;

/***********************************************
 * 摄像机适配管理
 ***********************************************/
public class CameraCtrl
{
    public float _width;
    public float _height;
    /// <summary>
    /// Compared against an int column count, so the stored value is always a whole number.
    /// </summary>
    public float _curColNum;
    public float _lastDeltaY;   //最后一次移动摄像机的距离

    public CameraCtrl()
    {
        _width = 0f;
        _height = 0f;
        _curColNum = 0f;
        _lastDeltaY = 0f;
    }

    //按照实际格子数量设定摄像机
    public void SetCameraColumn(int col, float aniTime = 0f)
    {
        // Skipping an unchanged column count also skips the tween, so _width and _height keep
        // their earlier values.
        if (_curColNum == col) {
            return;
        }

        _curColNum = col;
        float width = col * City.GRID_SIZE;
        float ratio = (float)Screen.width / Screen.height;

        // Example: if col * GRID_SIZE were 720, _width is 7.2. On a 9:16 screen (ratio 0.5625),
        // _height is 12.8 and the orthographic size is 6.4.
        _width = width / 100;
        _height = _width / ratio;

        float newOrth = _height / 2f;

        //渐变
        if (aniTime > 0f) {
            // The call returns at once, and the size reaches newOrth only after aniTime seconds.
            DOTween.To(() => {
                return Camera.main.orthographicSize;
            }, x => {
                Camera.main.orthographicSize = x;
            }, newOrth, aniTime);
            return;
        }

        Camera.main.orthographicSize = newOrth;
    }

    //移动摄像机位置
    //可做一段时间的移动
    public void Move(float distance, float time = 0f)
    {
        var newPos = Camera.main.transform.position;
        newPos.y += distance;

        // Recorded immediately, even when the move is tweened over time.
        _lastDeltaY = distance;

        if (time > 0f) {
            // The target comes from the position at call time, and only y differs from it.
            DOTween.To(() => {
                return Camera.main.transform.position;
            }, x => {
                Camera.main.transform.position = x;
            }, newPos, time);
            return;
        }

        Camera.main.transform.position = newPos;
    }

    //游戏开始摄像机重新设置
    public void Reset(int col)
    {
        // If col already equals _curColNum, the size is left untouched and only the y reset below
        // applies.
        SetCameraColumn(col, 0);
        var newPos = Camera.main.transform.position;
        newPos.y = 0f;
        Camera.main.transform.position = newPos;
        _lastDeltaY = 0;
    }
}
