/*
 * Builds a looping monster Spine from SpineFactory's pool, wraps it in a GoWrapper scaled by 30
 * and mounts it in a GGraph, returning both the object and the wrapper.
 */
using FairyGUI;
using UnityEngine;

using PelbeRio;
using Spine.Unity;
using DG.Tweening;
using Table;

public class AnimateMgr
{

    //创建对象的Spine
    public static GameObject AddMonsterSpine(GGraph parent, string name, out GoWrapper wrapper, string aniName = "loading")
    {
        var spineObj = SpineFactory.I.GetSpineObject(City.RES_SPINE_MONSTER + name);
        var animation = spineObj.GetComponent<SkeletonAnimation>();
        animation.state.SetAnimation(0, aniName, true);
        wrapper = new GoWrapper(spineObj);
        wrapper.SetScale(30, 30);
        parent.SetNativeObject(wrapper);
        return spineObj;
    }

}
