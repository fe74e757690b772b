/*
 * Giant energy building drawn with a looping Spine animation in place of its sprite. UpdatePicture
 * fetches the skeleton under _obj once, hides the base sprite by zeroing its alpha and restarts
 * the idle loop. UpdatePosition shifts the skeleton down by half the texture height. Damage counts
 * only the first hit and hides the whole object.
 */
using PelbeRio;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 巨人
/// </summary>
public class EnergyGiant : BuildingBase
{
    private static readonly string ANI_IDLE = "animation";

    private SkeletonAnimation _spine;

    public EnergyGiant()
        :base(BuildingType.GIANT_ENERGY)
    {
        _explodeAble = false;
    }

    public override void UpdatePicture(string resName)
    {
        base.UpdatePicture(resName);

        if (_spine == null)
        {
            _spine = BSingleton<SpineFactory>.I.GetSpineAnimation(City.RES_BUILDING_ENERGY_GIANT, _obj);
        }
        if (_sp.sprite != null)
        {
            Color newColor = _sp.color;
            newColor.a = 0;
            _sp.color = newColor;
        }

        SetAnimation(ANI_IDLE, true);
    }
    public override void UpdatePosition()
    {
        base.UpdatePosition();

        if (_spine != null)
        {
            Vector3 pos = _spine.gameObject.transform.localPosition;
            // For example, a texture height of 100 puts the skeleton at local y = -50.
            pos.y = -_texHeight / 2;
            _spine.gameObject.transform.localPosition = pos;
        }
    }
    public override void SetBuildingData(Table.TableBuild cfg)
    {
        base.SetBuildingData(cfg);
        _obj.name = "energy_giant";
    }
    public override bool Damage()
    {
        if(_damaged)
        {
            return false;
        }
        // Later calls return false, so a second hit has no effect.
        _damaged = true;

        _obj.SetActive(false);
        return true;
    }

    public void SetAnimation(string aniName, bool loop)
    {
        // The pose is reset and tracks are cleared first, so the previous animation leaves nothing
        // on track 0. UpdatePicture must have run first, or _spine is null.
        _spine.skeleton.SetToSetupPose();
        _spine.state.ClearTracks();
        _spine.state.SetAnimation(0, aniName, loop);
    }


}
