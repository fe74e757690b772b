/*
 * Plays a one-shot Spine animation named "animation" at its spawn position. When that track
 * completes, the tracks are cleared and OnAnimationOver is called. Reset clears the tracks and
 * hides the object if the effect was playing.
 */
using PelbeRio;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 地震特效
/// </summary>
public class EffectImpact : GameEffectBase
{
	public SpriteRenderer _sp;
	public Vector3 _startPos;
	private SkeletonAnimation _spineImpact;
	public SkeletonAnimation _skeleton;

	public EffectImpact(int id)
		: base(id, GameEffectType.IMPACT)
	{
		_obj = BSingleton<SpineFactory>.I.GetSpineObject(City.RES_SPINE_IMPACT);
		_obj.name = "animation" + id;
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

	public void OnSpineOver(TrackEntry trackEntry)
	{
		// Ignores completions of any other track name, so only the impact animation ends the
		// effect.
		if (trackEntry.Animation.Name == "animation")
		{
			_skeleton.state.ClearTracks();
			OnAnimationOver();
		}
	}

	public override void Play()
	{
		_isPlaying = true;
		_obj.SetActive(true);
		// Returns the bones to their setup pose so each replay starts cleanly.
		_skeleton.skeleton.SetToSetupPose();
		_skeleton.state.SetAnimation(0, "animation", false);
	}
}
