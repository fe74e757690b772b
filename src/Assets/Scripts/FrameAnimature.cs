/*
 * Plays a sprite frame animation on a SpriteRenderer, timed by DateTime.Now, so Unity's timeScale
 * does not affect it. InitFrameData loads the frames, and Play starts or restarts them. Update
 * then shows one new frame each time frameRate seconds have passed, invokes the callback after the
 * last frame, and either loops or stops. RemoveSelf resets the state and hands the object to
 * FrameAnimateFactory's pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PelbeRio;

public class FrameAnimature : MonoBehaviour
{
    // 是否正在播放动画
    public bool isPlaying = false;

    // 是否循环播放
    private bool isLoop = false;

    // 是否自动移除
    private bool autoRemove = false;

    // 帧动画图片组
    private List<Sprite> animationSprites = new List<Sprite>();

    // 帧动画帧率
    private float frameRate = 1f / 24;

    // 当前帧
    private int frameIndex = 0;

    // 最后切换时间
    private DateTime lastChangeTime;

    // 渲染组件
    public SpriteRenderer render;

    private object userData;

    // 回调方法
    private FrameAnimatureCallBack callBack;


    // 初始化帧数据
    public void InitFrameData(string resPath, int num)
    {
        isLoop = false;

        isPlaying = false;

        autoRemove = false;

        frameIndex = 0;

        if (render == null)
        {
            render = gameObject.AddComponent<SpriteRenderer>();
        }

        // 获取帧动画资源
        Sprite sprite = null;
        
        animationSprites.Clear();
        for (int i = 0; i < num; i++)
        {
            // Frames are named resPath plus 1 to num, so "run" with num 3 tries run1, run2 and
            // run3. Missing sprites are skipped, which can leave fewer than num frames.
            sprite = Utils.GetSpriteByName(resPath + (i + 1));
            if (sprite != null)
            {
                animationSprites.Add(sprite);
            }
        }
    }

    public void SetCompleteCallBack(FrameAnimatureCallBack back)
    {
        callBack = back;
    }

    public void SetUserData(object data)
    {
        userData = data;
    }

    /// <summary>
    /// Takes seconds per frame, not frames per second, so 0.1 gives ten frames each second.
    /// </summary>
    public void SetFrameRate(float rate)
    {
        this.frameRate = rate;
    }

    public void SetAutoRemove(bool auto)
    {
        this.autoRemove = auto;
    }

    // 逻辑帧
    void Update()
    {
        if (!isPlaying || animationSprites.Count <= 0)
        {
            return;
        }

        // At most one frame advances per Update, so a long hitch delays the animation rather than
        // skipping frames.
        if ((DateTime.Now - lastChangeTime).TotalSeconds >= frameRate)
        {
            lastChangeTime = DateTime.Now;
            frameIndex++;
            // 判断是否需要进行下一组动画
            if (frameIndex >= animationSprites.Count)
            {
                // The callback fires at the end of every pass, including each lap of a loop,
                // before the loop-or-stop decision.
                callBack?.Invoke(userData);

                if (isLoop)
                {
                    frameIndex = 0;
                }
                else
                {
                    isPlaying = false;
                    if (autoRemove)
                    {
                        RemoveSelf();
                    }
                    // Returning here keeps the last frame on screen and avoids indexing past the
                    // end of the list.
                    return;
                }
            }
            render.sprite = animationSprites[frameIndex];
        }
    }

    // 开始执行帧动画
    public void Play(bool loop = true, bool fromFirstFrame = true)
    {
        isPlaying = true;

        isLoop = loop;

        if (fromFirstFrame)
        {
            frameIndex = 0;
        }

        if (animationSprites.Count > 0)
        {
            // render must already exist here, as created by InitFrameData, whenever frames are
            // present.
            render.sprite = animationSprites[frameIndex];
        }
        lastChangeTime = DateTime.Now;

    }

    // 暂时播放当前帧动画
    public void Pause()
    {
        isPlaying = false;
    }

    public void ResetData()
    {
        frameIndex = 0;
        frameRate = 1f / 24;
        autoRemove = false;
        lastChangeTime = DateTime.Now;
        callBack = null;
        userData = null;
    }

    public void RemoveSelf()
    {
        ResetData();
        FrameAnimateFactory.I.RecoveryToPool(this.gameObject);
    }
}
