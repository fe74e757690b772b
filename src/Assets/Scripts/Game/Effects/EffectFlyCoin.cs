/*
 * A coin that first bursts from a small origin offset up to a random point, then flies to a target
 * through repeated FlyToTarget calls. _aniStep marks the phase: 0 while the burst sequence plays,
 * 1 after OnShowOutOver, and above 1 once the target is reached. At that point the next
 * FlyToTarget call invokes OnAnimationOver. The burst path is computed once in the constructor, so
 * one instance repeats the same path on every Play.
 */
using System;
using PelbeRio;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 飞币特效
/// </summary>
public class EffectFlyCoin : GameEffectBase
{
	public SpriteRenderer _sp;
	public Sequence _ani;
	public float _aniStep;
	public Vector3 _originPos;
	public Vector3 _startPos;

	public EffectFlyCoin(int id)
		: base(id, GameEffectType.FLYCOIN)
	{
		_obj = new GameObject();
		_obj.name = "coin" + id;

		var go = Utils.NewSpriteObject(_obj, City.RES_COIN, 0);
		_sp = go.GetComponent<SpriteRenderer>();
		_sp.sortingOrder = City.Z_EFFECT;

		float gridSize = City.GRID_SIZE * 0.01f;
		Util.RandomFloat(0f, 0.1f);
		// Chooses at random whether the burst goes left or right.
		int signOfX = Util.RandomInt(0, 100) > 50 ? 1 : -1;

		// The origin offset lies within one grid cell centred on zero.
		float originOffX = Util.RandomFloatSimple(0, gridSize) - gridSize / 2f;
		float originOffY = Util.RandomFloatSimple(0, gridSize) - gridSize / 2f;

		float w = gridSize * City.GRID_COL * 0.1f;
		float offX = originOffX + Util.RandomFloatSimple(0, w * 2) * signOfX;

		w = gridSize * City.GRID_LINE * 0.75f;
		float offY = originOffY + Util.RandomFloatSimple(w, w * 2);

		// Duration is distance divided by COIN_OUT_SPEED, so the burst speed is the same whatever
		// the distance.
		float t = (float) Math.Sqrt(offX * offX + offY * offY) / City.COIN_OUT_SPEED;

		Vector3 pos = Vector3.zero;
		pos.x = offX;
		pos.y = offY;

		Vector3 key = Vector3.zero;
		key.x = offX;
		key.y = offY - 0.3f;

		Color c = _sp.color;
		c.a = 1;

		_ani = DOTween.Sequence();
		_ani.Append(DOTween.To(() => _sp.transform.localPosition, p => _sp.transform.localPosition = p, pos, t).SetEase(Ease.OutSine));
		_ani.Join(DOTween.To(() => _sp.transform.localScale, (p) => _sp.transform.localScale = p, Vector3.one, t));
		_ani.Join(DOTween.To(() => _sp.color, (p) => _sp.color = p, c, t));
		// After the rise, the coin drops 0.3 in 0.05s before the flight phase is unlocked.
		_ani.Append(DOTween.To(() => _sp.transform.localPosition, p => _sp.transform.localPosition = p, key, 0.05f).SetEase(Ease.InSine));
		_ani.AppendCallback(OnShowOutOver);

		_ani.SetAutoKill(false);
		_ani.Pause();

		_originPos = Vector3.zero;
		_originPos.x = originOffX;
		_originPos.y = originOffY;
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

	public void OnShowOutOver()
	{
		_aniStep++;
	}

	public override void Play()
	{
		_aniStep = 0;
		_isPlaying = true;
		_obj.SetActive(true);
		_startPos = _obj.transform.localPosition;
		_sp.transform.localPosition = _originPos;
		Color c = _sp.color;
		c.a = 0;
		_sp.color = c;
		Vector3 s = _sp.transform.localScale;
		s.x = 0.01f;
		s.y = 0.01f;
		_sp.transform.localScale = s;
		_ani.Restart();
	}

	public void FlyToTarget(float x, float y)
	{

		// Does nothing until the burst sequence has finished.
		if (!_isPlaying || _aniStep == 0)
		{
			return;
		}
		if (_aniStep > 1)
		{
			OnAnimationOver();
			return;
		}

		Vector3 originPos = _sp.transform.localPosition;
		Vector3 curPos = _obj.transform.localPosition;
		// The sprite sits at an offset inside the root. Subtracting that offset moves the root so
		// that the sprite itself lands on the target.
		x = x - originPos.x;
		y = y - originPos.y;
		float nowX = curPos.x;
		float nowY = curPos.y;

		float offX = x - nowX;
		float offY = y - nowY;
		float len = (float) Math.Sqrt(offX * offX + offY * offY);

		if (len < 0.049999997f)
		{
			_aniStep += 1;
		}
		float t = City.DELTA_TIME;
		float speed = City.COIN_SPEED;
		float d = len / speed;
		// If the remaining distance takes less than one frame, t is clamped to d. That makes
		// current equal 1, snaps the coin onto the target and advances the phase.
		if (t > d)
		{
			t = d;
			_aniStep += 1;
		}

		// Otherwise the coin covers the fraction t/d of the remaining gap, which is COIN_SPEED ×
		// t.
		float current = t / d;
		curPos.x += (x - curPos.x) * current;
		curPos.y += (y - curPos.y) * current;
		_obj.transform.localPosition = curPos;

		offX = x - _startPos.x;
		offY = y - _startPos.y;
		float oriLen = (float) Math.Sqrt(offX * offX + offY * offY);
		if (oriLen == 0)
		{
			oriLen = 1;
		}
		// Shrinks as the coin nears the target, clamped to 0.5–1. For example, len 2 with oriLen 4
		// gives 0.5, and len 1 gives 0.25, which is raised to 0.5.
		float scale = len / oriLen;
		if (scale > 1)
		{
			scale = 1;
		}
		scale = scale > 1 ? 1 : scale;
		scale = scale < 0.5f ? 0.5f : scale;
		Vector3 ep = _sp.transform.localScale;
		ep.x = scale;
		ep.y = scale;
		_sp.transform.localScale = ep;
	}
}
