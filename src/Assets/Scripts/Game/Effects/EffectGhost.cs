/*
 * An afterimage sprite. Play shows it at _originAlpha and unit sprite scale. Over _aniTime it
 * fades to zero while the child sprite grows or shrinks to SKILL_GHOST_SCALE_FINAL, and then
 * OnAnimationOver fires. The root keeps SKILL_GHOST_SCALE, so the size on screen is the product of
 * the two scales. ChangeTexture swaps the sprite, so one instance can echo different monsters.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 重影特效，魔神技能时播放
/// </summary>
public class EffectGhost : GameEffectBase
{
	public SpriteRenderer _sp;
	public Sequence _ani;
	public float _originAlpha = City.SKILL_GHOST_INITFADE;
	public float _aniTime = City.SKILL_GHOST_FADETIME;

	public EffectGhost(int id)
		: base(id, GameEffectType.GHOST)
	{
		_obj = new GameObject();
		_obj.name = "monster_ghost" + id;
		var go = PelbeRio.Utils.NewSpriteObject(_obj, City.RES_RUSH, 0);
		go.name = "sprite";
		_sp = go.GetComponent<SpriteRenderer>();
		_sp.sortingOrder = City.Z_MONSTER - 1;
		// This zero-alpha colour is also used as the fade tween's end value.
		Color c = _sp.color;
		c.a = 0;
		_sp.color = c;
		Vector3 s = Vector3.one;
		s.x = City.SKILL_GHOST_SCALE;
		s.y = City.SKILL_GHOST_SCALE;
		_obj.transform.localScale = s;

		var f = Vector3.one;
		f.x = City.SKILL_GHOST_SCALE_FINAL;
		f.y = City.SKILL_GHOST_SCALE_FINAL;
		_ani = DOTween.Sequence();
		_ani.Append(DOTween.To(() => _sp.color, x => _sp.color = x, c, _aniTime));
		_ani.Join(DOTween.To(() => _sp.gameObject.transform.localScale, x => _sp.gameObject.transform.localScale = x, f, _aniTime));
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
		_isPlaying = true;
		_obj.SetActive(true);
		Color c = _sp.color;
		c.a = _originAlpha;
		_sp.color = c;
		// Resetting the child scale means each run starts from the same size before tweening to
		// the final scale.
		_sp.gameObject.transform.localScale = Vector3.one;
		_ani.Restart();
	}

	public void ChangeTexture(string res)
	{
		_sp.sprite = PelbeRio.Utils.GetSpriteByName(res);
	}
}
