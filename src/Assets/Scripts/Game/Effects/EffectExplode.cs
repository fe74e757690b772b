/*
 * Plays a one-shot Spine explosion with a random scale, jitter and rotation. The Complete handler
 * is attached once in the constructor and finishes the effect through OnAnimationOver. Reset
 * clears the tracks and hides the object.
 */
using PelbeRio;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 爆裂特效，放置爆时播放
/// </summary>
public class EffectExplode : GameEffectBase
{
	public SkeletonAnimation _skeleton;
	public readonly string ANI_NAME = "baodian";

	public EffectExplode(int id)
		: base(id, GameEffectType.EXPLODE)
	{
		_obj = PelbeRio.BSingleton<SpineFactory>.I.GetSpineObject(City.RES_EFFECT_EXPLODE);
		_obj.name = "explode" + id;
		_skeleton = _obj.GetComponent<SkeletonAnimation>();

		_skeleton.transform.localPosition = Vector3.zero;
		_skeleton.state.Complete += OnSpineOver;

		_obj.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER - 100;
	}

	public override void Reset()
	{
		if (_isPlaying)
		{
			_isPlaying = false;
			_skeleton.state.ClearTracks();
			_obj.SetActive(false);
		}
	}

	public override void Play()
	{
		_isPlaying = true;
		_obj.SetActive(true);

		Vector3 s = _obj.transform.localScale;
		// X and y get the same random factor between 0.2 and 0.5, so the explosion keeps its
		// proportions.
		float scale = Util.RandomFloat(0.2f, 0.5f);
		s.x = scale;
		s.y = scale;
		_obj.transform.localScale = s;
		Vector3 p = _obj.transform.localPosition;
		// Each offset falls between about -0.4 and +0.5. It is added to the current position, so
		// the caller's placement is only nudged.
		p.x += Util.RandomFloat(0.1f, 1f) - 0.5f;
		p.y += Util.RandomFloat(0.1f, 1f) - 0.5f;
		_obj.transform.localPosition = p;
		Vector3 e = _obj.transform.localEulerAngles;
		e.z = Util.RandomInt(1, 360);
		_obj.transform.localEulerAngles = e;

		// Returns the bones to their setup pose so a reused skeleton does not start from the
		// previous run's last frame.
		_skeleton.skeleton.SetToSetupPose();
		_skeleton.state.SetAnimation(0, ANI_NAME, false);
	}

	public void OnSpineOver(TrackEntry trackEntry)
	{
		// Only completion of the explosion track ends the effect.
		if (trackEntry.Animation.Name == ANI_NAME)
		{
			_skeleton.state.ClearTracks();

			OnAnimationOver();
		}
	}
}
