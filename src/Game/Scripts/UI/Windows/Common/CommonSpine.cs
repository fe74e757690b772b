/*
 * Hosts one pooled Spine object inside a FairyGUI graph node. ShowSpine fetches the object from
 * SpineFactory, wraps it in a GoWrapper with the requested scale and stencil setting, and replaces
 * any previous object; it does nothing when that name is already shown. Play must follow ShowSpine
 * to start an animation, and it hooks the Complete event so an optional callback fires once when
 * that animation ends. Hide, or showing a new name, returns the object to the pool and disposes
 * the wrapper.
 */
using PelbeRio;
using Game.Action.IAction;
using FairyGUI;
using FairyGUI.Utils;
using Spine.Unity;
using UnityEngine;

//通用Spine动画节点
public class CommonSpine : GComponent
{
    private GGraph node;
    private string spineName;
    private GameObject spineObj;
    private GoWrapper wrapper;
    /// <summary>
    /// Holds the name given to the last Play; OnAnimationEnd reacts only to that animation.
    /// </summary>
    private string animationName="";
    private bool _loop;
    private float _scale;
    private bool _stencil;
    private UICallBack0 _callback;
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        node = GetChild("node").asGraph;
        spineName = string.Empty;
        _loop = true;
        _scale = 1;
        _stencil = false;
    }


    public void ShowSpine(string name, float scale = 1f, UICallBack0 callback = null, bool stencil = false)
    {
        if (Compare(name))
        {
            return;
        }
        RemoveSpine();
        spineName = name;
        _scale = scale;
        _loop = true;
        _stencil = stencil;
        _callback = callback;
        InitSpine();
    }

    public void ShowSpine(string name, bool loop, UICallBack0 callback = null, bool stencil = false)
    {
        if (Compare(name))
        {
            return;
        }
        RemoveSpine();
        spineName = name;
        // This overload takes no scale and always uses a wrapper scale of 100.
        _scale = 100;
        _loop = loop;
        _stencil = stencil;
        _callback = callback;
        InitSpine();
    }


    public void SetUnscaledByGlobalTimeScale(bool state) {
        // Does nothing until ShowSpine has created the object; unscaledTime makes the animation
        // ignore Time.timeScale.
        if (spineObj == null)
        {
            return;
        }
        SkeletonAnimation anim = spineObj.GetComponent<SkeletonAnimation>();
        if (anim == null)
        {
            return;
        }
        anim.unscaledTime = state;
    }

    private void InitSpine()
    {
        spineObj = BSingleton<SpineFactory>.I.GetSpineObject(spineName);
        // Resets the pooled object's own scale so earlier use does not carry over; sizing is
        // applied on the wrapper instead.
        spineObj.transform.localScale = new Vector3(1, 1, 1);
        wrapper = new GoWrapper(spineObj, _stencil);
        wrapper.SetScale(_scale, _scale);
        wrapper.supportStencil = _stencil;
        node.SetNativeObject(wrapper);
    }

    void OnAnimationEnd(Spine.TrackEntry trackEntry)
    {
        // The callback is cleared after one call, so a looping animation triggers it only on its
        // first completion.
        if (trackEntry.Animation.Name == animationName&&_callback!=null)// check which animation finished
        {
            _callback();
            _callback = null;
        }
    }
    public void Play(string animation= "animation")
    {
        animationName = animation;
        var anim = spineObj.GetComponent<SkeletonAnimation>();
        // Resetting the pose and clearing the tracks makes the new animation start from the setup
        // pose rather than from the previous animation's state.
        anim.skeleton.SetToSetupPose();
        anim.state.ClearTracks();
        anim.state.SetAnimation(0,animation, _loop);
        // Removing the handler before adding it keeps a single subscription when Play is called
        // repeatedly.
        anim.state.Complete -= OnAnimationEnd;
        anim.state.Complete += OnAnimationEnd;
    }

    private bool Compare(string name)
    {
        // An empty current name never matches, so after Hide the same name is created again.
        return !string.IsNullOrEmpty(spineName) && spineName.CompareTo(name) == 0;
    }

    private void RemoveSpine()
    {
        spineName = string.Empty;
        animationName = string.Empty;
        if (spineObj != null)
        {
            // The handler is unhooked before pooling, so a later user of the object cannot trigger
            // this component's callback.
            spineObj.GetComponent<SkeletonAnimation>().state.Complete -= OnAnimationEnd;
            BSingleton<SpineFactory>.I.RecoveryToPool(spineObj);
            spineObj = null;
        }
        if (wrapper != null)
        {
            // The wrapper lets go of the object, which now belongs to the pool, before it is
            // disposed.
            wrapper.SetWrapTarget(null, false);
            wrapper.Dispose();
            wrapper = null;
        }
    }
    public void Hide()
    {
        RemoveSpine();
    }
}
