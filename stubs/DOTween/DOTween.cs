// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and the transform shortcuts the game calls,
// interpolated over scaled game time by one hidden updater behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<T>();
	public delegate void DOSetter<T>(T pNewValue);
	public delegate void TweenCallback();

	public enum Ease { Linear, InSine, OutSine, OutQuad, InQuart, InQuint, OutQuint, InExpo, OutExpo, OutBack }

	public abstract class Tween
	{
		internal bool autoKill = true, playing = true, completed, killed;
		internal float delay, delayLeft, position;
		internal Sequence parent;
		internal TweenCallback onComplete;

		internal abstract float Duration { get; }
		// renders the tween at position p (0..Duration), firing what it reaches
		internal abstract void Goto(float p);

		internal virtual void Rewind()
		{
			position = 0;
			completed = false;
			delayLeft = delay;
		}

		internal void Complete()
		{
			completed = true;
			if (onComplete != null) onComplete();
		}

		internal void Update(float dt)
		{
			if (delayLeft > 0)
			{
				delayLeft -= dt;
				if (delayLeft > 0) return;
				dt = -delayLeft;
				delayLeft = 0;
			}
			Goto(Math.Min(position + dt, Duration));
			if (position >= Duration && !completed && !killed)
			{
				Complete();
				if (autoKill) this.Kill();
			}
		}
	}

	public sealed class Tweener : Tween
	{
		readonly float _duration;
		readonly Func<Action<float>> _startup;
		Action<float> _apply;
		internal Ease ease = Ease.OutQuad;

		// startup reads the start value when the tween first runs and returns what applies an eased 0..1
		internal Tweener(float duration, Func<Action<float>> startup)
		{
			_duration = duration;
			_startup = startup;
		}

		internal override float Duration => _duration;

		internal override void Goto(float p)
		{
			if (_apply == null) _apply = _startup();
			position = p;
			_apply(_duration > 0 ? Evaluate(ease, p / _duration) : 1f);
		}

		static float Evaluate(Ease e, float k)
		{
			const float s = 1.70158f;
			switch (e)
			{
				case Ease.InSine: return 1 - MathF.Cos(k * MathF.PI / 2);
				case Ease.OutSine: return MathF.Sin(k * MathF.PI / 2);
				case Ease.OutQuad: return k * (2 - k);
				case Ease.InQuart: return k * k * k * k;
				case Ease.InQuint: return k * k * k * k * k;
				case Ease.OutQuint: return 1 - MathF.Pow(1 - k, 5);
				case Ease.InExpo: return k <= 0 ? 0 : MathF.Pow(2, 10 * (k - 1));
				case Ease.OutExpo: return k >= 1 ? 1 : 1 - MathF.Pow(2, -10 * k);
				case Ease.OutBack: k -= 1; return k * k * ((s + 1) * k + s) + 1;
				default: return k;
			}
		}
	}

	public sealed class Sequence : Tween
	{
		class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }

		readonly List<Item> _items = new List<Item>();
		float _duration, _lastAt;

		internal override float Duration => _duration;

		public Sequence Append(Tween t) => Insert(_duration, t);
		public Sequence Join(Tween t) => Insert(_lastAt, t);

		public Sequence Insert(float atPosition, Tween t)
		{
			t.parent = this;
			DOTween.tweens.Remove(t);
			Add(new Item { at = atPosition, tween = t });
			_lastAt = atPosition;
			_duration = Math.Max(_duration, atPosition + t.delay + t.Duration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			_duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			Add(new Item { at = _duration, callback = callback });
			return this;
		}

		// keeps the items in time order, those at the same time in the order they were added
		void Add(Item item)
		{
			int i = _items.Count;
			while (i > 0 && _items[i - 1].at > item.at) i--;
			_items.Insert(i, item);
		}

		internal override void Goto(float p)
		{
			position = p;
			foreach (Item item in _items)
			{
				if (killed) return;
				if (item.done || p < item.at) continue;
				if (item.callback != null)
				{
					item.done = true;
					item.callback();
					continue;
				}
				Tween t = item.tween;
				float local = p - item.at - t.delay;
				if (local < 0) continue;
				t.Goto(Math.Min(local, t.Duration));
				if (local >= t.Duration)
				{
					item.done = true;
					t.Complete();
				}
			}
		}

		internal override void Rewind()
		{
			base.Rewind();
			foreach (Item item in _items)
			{
				item.done = false;
				if (item.tween != null) item.tween.Rewind();
			}
		}

		internal void KillNested()
		{
			foreach (Item item in _items)
				if (item.tween != null) item.tween.Kill();
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent _updater;

		static T Add<T>(T t) where T : Tween
		{
			if (_updater == null)
			{
				var go = new GameObject("[DOTween]");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				_updater = go.AddComponent<DOTweenComponent>();
				tweens.Clear();
			}
			tweens.Add(t);
			return t;
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed || t.parent != null || !t.playing || t.completed) continue;
				try
				{
					t.Update(dt);
				}
				catch (Exception e)
				{
					// as DOTween's safe mode: a tween whose target fails is killed, the others go on
					Debug.LogWarning("DOTween: tween killed after an error in its target or callback: " + e);
					t.Kill();
				}
			}
		}

		public static Sequence Sequence() => Add(new Sequence());

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
			Add(new Tweener(duration, () => { float s = getter(); return k => setter(s + (endValue - s) * k); }));

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
			Add(new Tweener(duration, () => { Vector3 s = getter(); return k => setter(Vector3.LerpUnclamped(s, endValue, k)); }));

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
			Add(new Tweener(duration, () => { Color s = getter(); return k => setter(Color.LerpUnclamped(s, endValue, k)); }));

		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
			Add(new Tweener(duration, () =>
			{
				float s = getter().a;
				return k => { Color c = getter(); c.a = s + (endValue - s) * k; setter(c); };
			}));
	}

	// the hidden updater: ticks every tween once a frame with scaled game time
	class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}

	public static class TweenExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			// Setting an ease on a Sequence does nothing in this stub, unlike DOTween, where a
			// Sequence eases its whole timeline.
			if (t is Tweener tweener) tweener.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = t.delayLeft = delay;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null) t.playing = false;
			return t;
		}

		public static void Restart(this Tween t)
		{
			if (t == null || t.killed) return;
			// Restarting only resets time here, so the target keeps its current values until the
			// next frame's update moves it; DOTween's Restart puts the target back at its start
			// values at once.
			t.Rewind();
			t.playing = true;
		}

		public static void Kill(this Tween t)
		{
			if (t == null || t.killed) return;
			t.killed = true;
			DOTween.tweens.Remove(t);
			if (t is Sequence s) s.KillNested();
		}
	}

	public static class ShortcutExtensions
	{
		static float Snap(float v, bool snapping) => snapping ? MathF.Round(v) : v;

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			DOTween.To(() => target.localPosition, p => target.localPosition = new Vector3(Snap(p.x, snapping), Snap(p.y, snapping), Snap(p.z, snapping)),
				endValue, duration);

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
			DOTween.To(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p; }, endValue, duration);

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			DOTween.To(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; }, endValue, duration);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			DOTween.To(() => target.localScale, s => target.localScale = s, endValue, duration);

		public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
			DOTween.To(() => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
	}
}
