/*
 * Draws a trap building with a looping Spine animation. The base sprite is kept but made fully
 * transparent. The animation sits half the texture height below the object origin, and Damage
 * succeeds only once.
 */
using UnityEngine;
using Spine.Unity;

public class AccelerateBuild : BuildingBase
{
    private static readonly string ANI_IDLE = "animation";
    private SkeletonAnimation _spine;

    public AccelerateBuild() : base(BuildingType.ACCELERATE)
    {
        _explodeAble = false;
    }

    public override void UpdatePicture(string resName)
    {
        base.UpdatePicture(resName);

        // 骨骼动画 ==============
        if (_spine == null)
        {
            // Created on the first picture update and reused afterwards.
            _spine = SpineFactory.I.GetSpineAnimation(City.RES_BUILDING_ACCELERATE, _obj);
        }

        if (_sp.sprite != null)
        {
            Color color = _sp.color;
            color.a = 0;
            _sp.color = color;
        }

        SetAnimation(ANI_IDLE, true);
    }

    public override void UpdatePosition()
    {
        base.UpdatePosition();

        if (_spine != null)
        {
            Vector3 pos = _spine.gameObject.transform.localPosition;
            pos.y = -_texHeight / 2;
            _spine.gameObject.transform.localPosition = pos;
        }
    }

    public override void SetBuildingData(Table.TableBuild cfg)
    {
        base.SetBuildingData(cfg);
        _obj.name = "trap_accelerate";
    }

    /// <summary>
    /// The first call marks the building damaged and returns true; later calls return false.
    /// </summary>
    public override bool Damage()
    {
        if (_damaged)
            return false;

        _damaged = true;
        return true;
    }

    /// <summary>
    /// Clears the pose and tracks first so the new animation starts from the setup pose.
    /// </summary>
    public void SetAnimation(string aniName, bool loop)
    {
        _spine.skeleton.SetToSetupPose();
        _spine.state.ClearTracks();
        _spine.state.SetAnimation(0, aniName, loop);
    }
}
