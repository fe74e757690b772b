/*
 * Builds a drifting cloud with a matching shadow sprite. Each sprite has its own paused DOTween
 * sequence that fades it in over 1.5s while sliding it sideways over 40s. A third sequence fades
 * both out and then calls OnAnimationOver. Everything is built once in the constructor, with
 * auto-kill off, so a pooled instance can be replayed. Play scatters the root and restarts the two
 * intro sequences. The HIDE_CLOUD event calls FadeOut, which only acts while playing. Reset pauses
 * all three sequences and puts positions and alpha back to their starting values.
 */
using PelbeRio;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 云朵特效
/// </summary>
public class EffectCloud : GameEffectBase
{
	private SpriteRenderer cloudSpr;
	private SpriteRenderer shaddowSpr;

	private Sequence cloudAni;
	private Sequence shaddowAni;
	private Sequence fadeOutAni;

	private int cloudIndex;

	public EffectCloud(int id)
		: base(id, GameEffectType.CLOUD)
	{
		cloudIndex = id;
		// One random variant number picks both the cloud sprite and its "_1" shadow sprite, so the
		// pair always match.
		int res = Util.RandomInt(1, 6);

		_obj = new GameObject("Cloud_" + id);

		GameObject cloudObj = new GameObject("cloud");
		GameObject shaddowObj = new GameObject("shaddow");
		cloudObj.transform.localPosition = Vector3.zero;
		shaddowObj.transform.localPosition = Vector3.zero;

		cloudObj.transform.SetParent(_obj.transform);
		shaddowObj.transform.SetParent(_obj.transform);

		cloudSpr = cloudObj.AddComponent<SpriteRenderer>();
		cloudSpr.sortingOrder = City.Z_TOP + 1;
		cloudSpr.transform.localPosition = new Vector3(0, 0.7f, 0);
		cloudSpr.sprite = Utils.GetSpriteByName(City.RES_WEATHER_CLOUD + "_" + (res));

		shaddowSpr = shaddowObj.AddComponent<SpriteRenderer>();
		shaddowSpr.sortingOrder = City.Z_MONSTER - 1;
		shaddowSpr.transform.localPosition = new Vector3(0, -0.7f, 0);
		shaddowSpr.sprite = Utils.GetSpriteByName(City.RES_WEATHER_CLOUD + "_" + res + "_1");

		// Starts fully transparent so the alpha tweens fade in from zero.
		SetAlpha(0);

		int xWay = 10;
		// Even ids drift to x = -10 and odd ids to x = +10, so neighbouring clouds move apart.
		if (cloudIndex % 2 == 0)
		{
			xWay = -xWay;
		}

		cloudAni = DOTween.Sequence();
		Tweener tween = DOTween.ToAlpha(() => cloudSpr.color, (c) => { cloudSpr.color = c; }, 1, 1.5f);
		Tweener moveTween = cloudObj.transform.DOLocalMoveX(xWay, 40, false);

		cloudAni.Append(tween);
		// Inserting at time 0 runs the move alongside the fade instead of after it.
		cloudAni.Insert(0, moveTween);

		// Keeping the sequence alive after it completes lets Restart reuse it on the next Play.
		cloudAni.SetAutoKill(false);
		cloudAni.Pause();


		shaddowAni = DOTween.Sequence();
		tween = DOTween.ToAlpha(() => shaddowSpr.color, (c) => { shaddowSpr.color = c; }, 1, 1.5f);
		moveTween = shaddowObj.transform.DOLocalMoveX(xWay, 40, false);

		shaddowAni.Append(tween);
		shaddowAni.Insert(0, moveTween);

		shaddowAni.SetAutoKill(false);
		shaddowAni.Pause();

		fadeOutAni = DOTween.Sequence();
		Tweener cloudTween = DOTween.ToAlpha(() => cloudSpr.color, (c) => { cloudSpr.color = c; }, 0, 1.5f);
		Tweener shaddowTween = DOTween.ToAlpha(() => shaddowSpr.color, (c) => { shaddowSpr.color = c; }, 0, 1.5f);


		fadeOutAni.Append(cloudTween);
		fadeOutAni.Insert(0, shaddowTween);

		fadeOutAni.AppendCallback(OnAnimationOver);

		fadeOutAni.SetAutoKill(false);
		fadeOutAni.Pause();

		//注册动画
		BSingleton<BEventMgr>.I.addEvent(GameEvent.HIDE_CLOUD, this, FadeOut);
	}

	private void SetAlpha(float alpha)
	{
		Color c = cloudSpr.color;
		c.a = alpha;
		cloudSpr.color = c;

		c = shaddowSpr.color;
		c.a = alpha;
		shaddowSpr.color = c;
	}

	public override void Reset()
	{
		if (_isPlaying)
		{
			SetAlpha(0);

			_isPlaying = false;
			cloudAni.Pause();
			shaddowAni.Pause();
			fadeOutAni.Pause();

			// Play adds a random offset to the current position, so zeroing it here keeps offsets
			// from building up across reuses.
			_obj.transform.localPosition = Vector3.zero;
			_obj.SetActive(false);

			cloudSpr.transform.localPosition = new Vector3(0, 0.7f, 0);
			shaddowSpr.transform.localPosition = new Vector3(0, -0.7f, 0);
		}
	}

	public override void Play()
	{
		// For example, x = 1 and y = 5 moves a root at (2, 0) to (3, 5).
		float x = Util.RandomFloat(-3f, 4f);
		float y = Util.RandomFloat(-2, 15f);

		Vector3 originPos = _obj.transform.localPosition;
		_obj.transform.localPosition = new Vector3(x + originPos.x, y + originPos.y, 0);

		_isPlaying = true;
		_obj.SetActive(true);

		cloudAni.Restart();
		shaddowAni.Restart();
	}

	public void FadeOut()
	{
		if (_isPlaying)
		{
			fadeOutAni.Restart();
		}
	}
}
