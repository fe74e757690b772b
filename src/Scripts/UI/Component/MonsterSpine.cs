/*
 * Shows a pooled monster Spine skeleton inside this component's node graph, mirrored by direction
 * and scaled together with its shadow. ShowSpine swaps skeletons through RemoveSpine and the
 * SpineFactory pool, then starts the looping idle animation. Run switches track 0 to the run loop
 * and schedules a return to Idle. IsRunning blocks repeat Run calls until Idle clears it, and a
 * null spineObj makes both animation calls do nothing.
 */
using Games.Data;
using PelbeRio;
using PelbeRio.Extend;
using FairyGUI;
using Game.Config;
using Table;
using Game.User;
using UnityEngine;
using System;
using FairyGUI.Utils;
using DG.Tweening;


/// <summary>
/// 怪物spine动画
/// </summary>
public class MonsterSpine : GComponent {
    readonly string ANI_IDLE = "loading";
    readonly string ANI_RUN = "run";
    private GImage shadow;
    private float shadowScaleX;
    private float shadowScaleY;
    private GGraph node;
    private GameObject spineObj;
    private GoWrapper wrapper;
    private string curSpineName;

    bool IsRunning
    {
        get;
        set;
    }

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        node = GetChild("node").asGraph;
        shadow = GetChild("img_shadow").asImage;
        // Base shadow scale from the layout; ShowSpine multiplies it, so repeated calls don't
        // compound (base 0.8 with scale 1.5 gives 1.2 every time).
        shadowScaleX = shadow.scaleX;
        shadowScaleY = shadow.scaleY;
        this.curSpineName = string.Empty;
    }

    public void OnTouchMonster()
    {
        Run();
    }

    // 进入待机状态
    public void Idle()
    {
        if(spineObj==null)return;
        IsRunning = false;
        spineObj.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, this.ANI_IDLE, true);
    }
    //进入跑动状态
    public void Run()
    {
        if(spineObj==null || IsRunning)
            return;
        IsRunning = true;
        spineObj.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, this.ANI_RUN, true);
        // Idle clears IsRunning when the delay fires, so touches during the run are ignored.
        ActUtil.Delay(3, ()=>
        {
            Idle();
        });
    }

    public void ShowSpine(string name, int dir = 1, float scale = 1f, bool stencil = false)
    {
        //curSpineName属性保存当前的Spine资源名name，避免重复切换spine
        if(!string.IsNullOrEmpty(curSpineName) && curSpineName.CompareTo(name) == 0)
            return;
        // A matching non-empty name has already returned above; any other name releases the
        // current skeleton and wrapper first.
        RemoveSpine();

        //用对象池工厂SpineFactory复用游戏对象spineObj
        spineObj = BSingleton<SpineFactory>.I.GetSpineObject(City.RES_SPINE_MONSTER + name);
        spineObj.transform.localScale = new Vector3(1f, 1f, 1f);
        //用wrapper包裹Spine动画,并且createStencilMask参数设为stencil
        wrapper = new GoWrapper(spineObj, stencil, stencil);
        // Negative X mirrors the skeleton: dir 1 with scale 1 gives (-30, 30), and dir -1 gives
        // (30, 30).
        wrapper.SetScale(-30 * dir * scale, 30f * scale);
        shadow.SetScale(shadowScaleX * scale, shadowScaleY * scale);
        //在当前组件(GComponent)中添加wrapper包裹的游戏对象
        this.node.SetNativeObject(wrapper);
        this.Idle();
        // Set last, because RemoveSpine cleared it; a later call with the same name is then
        // skipped.
        this.curSpineName = name;
    }
    //移除spine对象
    private void RemoveSpine()
    {
        this.curSpineName = string.Empty;
        if(spineObj!=null)
        {
            BSingleton<SpineFactory>.I.RecoveryToPool(spineObj);
            spineObj = null;
        }
        if(wrapper!=null)
        {
            // Detach the pooled object before Dispose so that disposing the wrapper does not
            // destroy it.
            wrapper.SetWrapTarget(null);
            wrapper.Dispose();
            wrapper = null;
        }
    }

    public void Hide()
    {
        RemoveSpine();
    }
}
