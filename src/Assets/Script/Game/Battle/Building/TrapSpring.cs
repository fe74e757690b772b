/*
 * Spring trap building drawn with a Spine skeleton in place of its sprite. UpdatePicture fetches
 * the skeleton once, subscribes OnSpineOver to its completion event and starts the looping idle
 * animation. Damage plays the one-shot damage animation, and when it ends OnSpineOver returns the
 * trap to idle. The _damaged flag makes only the first Damage call return true, and the object
 * stays visible.
 */
using PelbeRio;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 弹簧绊脚
/// </summary>
public class TrapSpring : BuildingBase
{
    private static readonly string ANI_IDLE = "tangshe1";
    private static readonly string ANI_DAMAGE = "tangshe2";

    private SkeletonAnimation _spine;

    public TrapSpring()
        :base(BuildingType.SPRING)
    {
        _explodeAble = false;
    }

    public override void UpdatePicture(string resName)
    {
        base.UpdatePicture(resName);

        if(_spine == null)
        {
            _spine = BSingleton<SpineFactory>.I.GetSpineAnimation(City.RES_BUILDING_TRAPSPRING, _obj);
            // The handler is attached only when the skeleton is created, so repeated UpdatePicture
            // calls on a reused instance do not subscribe it twice.
            _spine.state.Complete += OnSpineOver;
        }
        if(_sp.sprite != null)
        {
            Color newColor = _sp.color;
            newColor.a = 0;
            _sp.color = newColor;
        }

        SetAnimation(ANI_IDLE,true);
    }
    public override void UpdatePosition()
    {
        base.UpdatePosition();

        if(_spine != null)
        {
            Vector3 pos = _spine.gameObject.transform.localPosition;
            pos.y = -_texHeight / 2;
            _spine.gameObject.transform.localPosition = pos;
        }
    }
    public override void SetBuildingData(Table.TableBuild cfg)
    {
        base.SetBuildingData(cfg);
        _obj.name = "trap_spring";
    }
    public override bool Damage()
    {
        if(_damaged)
        {
            return false;
        }
        _damaged = true;

        // The animation is non-looping, so it completes once and OnSpineOver then switches back to
        // idle.
        SetAnimation(ANI_DAMAGE, false);
        return true;
    }

    public void SetAnimation(string aniName, bool loop)
    {
        _spine.skeleton.SetToSetupPose();
        _spine.state.ClearTracks();
        _spine.state.SetAnimation(0, aniName, loop);
    }
    public void OnSpineOver(Spine.TrackEntry trackEntry)
    {
        // Completions are ignored while the object is hidden, for example while it sits under the
        // factory's inactive cache root.
        if (!_obj.activeInHierarchy)
        {
            return;
        }

        // Looping idle also raises Complete at the end of each cycle, so only the damage animation
        // triggers the return to idle.
        if(trackEntry.Animation.Name != ANI_DAMAGE)
        {
            return;
        }
        SetAnimation(ANI_IDLE, true);
    }


}
