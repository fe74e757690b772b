/*
 * A short burst sprite drawn above monsters. Play shows it at alpha 0.6 and scale 1. Over 0.3s it
 * fades to zero and shrinks to 0.2, then OnAnimationOver fires. The sequence is built once and
 * kept alive for reuse by pooled instances.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 移动冲击特效
/// </summary>
public class EffectRush : GameEffectBase
{
	public SpriteRenderer _sp;
	public Sequence _ani;
	public float _originAlpha = 0.6f;
	public float _aniTime = 0.3f;

	public EffectRush(int id)
		: base(id, GameEffectType.RUSH)
	{
		_obj = new GameObject();
		_obj.name = "rush" + id;
		_sp = _obj.AddComponent<SpriteRenderer>();
		_sp.sprite = PelbeRio.Utils.GetSpriteByName(City.RES_RUSH);
		_sp.sortingOrder = City.Z_MONSTER + 10;

		// These zero-alpha and 0.2-scale values are only tween end values. They are never applied
		// directly, and the z scale is left as it was.
		Color c = _sp.color;
		c.a = 0;
		Vector3 s = _sp.transform.localScale;
		s.x = 0.2f;
		s.y = 0.2f;
		_ani = DOTween.Sequence();
		_ani.Append(DOTween.To(() => _sp.color, x => _sp.color = x, c, _aniTime));
		_ani.Join(DOTween.To(() => _sp.transform.localScale, x => _sp.transform.localScale = x, s, _aniTime));
		_ani.AppendCallback(OnAnimationOver);
		_ani.SetAutoKill(false);
		_ani.Pause();
	}


	public override void Reset()
	{
		if (_isPlaying)
		{
			_isPlaying = false;
			_ani.Pause();
			_obj.SetActive(false);
		}
	}

	public override void Play()
	{
		// Sets the start alpha and scale before restarting, so the sequence always fades and
		// shrinks from the same visible state.
		_isPlaying = true;
		_obj.SetActive(true);
		Color c = _sp.color;
		c.a = _originAlpha;
		_sp.color = c;
		Vector3 s = _sp.transform.localScale;
		s.x = 1;
		s.y = 1;
		_sp.transform.localScale = s;
		_ani.Restart();
	}
}
