// Stand-in for FairyGUI (the UI toolkit): GTween, Transition and Timers, ticked by one hidden updater
// behaviour (as the real toolkit ticks them from its stage), on the engine's Time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
	public delegate void GTweenCallback();
	public delegate void PlayCompleteCallback();
	public delegate void TimerCallback(object param);

	public enum TweenPropType { None, Position, Scale, Alpha }

	/// <summary>The hidden behaviour that ticks timers, tweens and transitions each frame.</summary>
	public class UIUpdater : MonoBehaviour
	{
		static GameObject _go;

		internal static void Ensure()
		{
			if (_go != null)
				return;
			_go = new GameObject("[FairyGUI.Updater]");
			_go.AddComponent<UIUpdater>();
			UnityEngine.Object.DontDestroyOnLoad(_go);
		}

		void Update()
		{
			Timers.inst.Tick(Time.unscaledDeltaTime);
			GTween.Tick(Time.deltaTime);
			Transition.TickAll(Time.deltaTime, Time.unscaledDeltaTime);
		}
	}

	public static class GTween
	{
		static readonly List<GTweener> _active = new List<GTweener>();

		public static GTweener To(float startValue, float endValue, float duration)
		{
			return Start(new Vector4(startValue, 0, 0, 0), new Vector4(endValue, 0, 0, 0), duration);
		}

		public static GTweener To(Vector2 startValue, Vector2 endValue, float duration) { return Start(startValue, endValue, duration); }

		/// <summary>Shakes around startValue, the offset fading from amplitude to 0.</summary>
		public static GTweener Shake(Vector3 startValue, float amplitude, float duration)
		{
			GTweener t = Start(startValue, startValue, duration);
			t._shakeAmplitude = amplitude;
			return t;
		}

		static GTweener Start(Vector4 start, Vector4 end, float duration)
		{
			UIUpdater.Ensure();
			var t = new GTweener { _start = start, _end = end, _duration = duration };
			_active.Add(t);
			return t;
		}

		internal static void Tick(float dt)
		{
			foreach (GTweener t in _active.ToArray())
				if (t.Update(dt))
					_active.Remove(t);
		}
	}

	public class GTweener
	{
		internal Vector4 _start, _end;
		internal float _duration, _elapsed, _shakeAmplitude;
		object _target;
		TweenPropType _propType;
		GTweenCallback _onComplete;

		public GTweener SetTarget(object value) { return SetTarget(value, TweenPropType.None); }
		public GTweener SetTarget(object value, TweenPropType propType) { _target = value; _propType = propType; return this; }
		public GTweener OnComplete(GTweenCallback callback) { _onComplete = callback; return this; }

		internal Vector4 value { get; private set; }

		// QuadOut, the toolkit's default ease; true when done
		internal bool Update(float dt)
		{
			_elapsed += dt;
			float t = _duration > 0 ? Mathf.Clamp01(_elapsed / _duration) : 1;
			if (_shakeAmplitude > 0)
			{
				float a = _shakeAmplitude * (1 - t);
				value = t < 1 ? _start + new Vector4(UnityEngine.Random.Range(-a, a), UnityEngine.Random.Range(-a, a), 0, 0) : _start;
			}
			else
			{
				float e = -t * (t - 2);
				value = _start + (_end - _start) * e;
			}
			if (_target is GObject g)
			{
				if (_propType == TweenPropType.Position)
					g.SetXY(value.x, value.y);
				else if (_propType == TweenPropType.Scale)
					g.SetScale(value.x, value.y);
				else if (_propType == TweenPropType.Alpha)
					g.alpha = value.x;
			}
			if (t < 1)
				return false;
			_onComplete?.Invoke();
			return true;
		}
	}

	/// <summary>An animation of a component made in the editor: nothing moves, it lasts its time and calls back.</summary>
	public class Transition
	{
		static readonly List<Transition> _playing = new List<Transition>();

		public string name;
		public float time;
		public bool ignoreEngineTimeScale = true;
		public bool playing { get; private set; }

		float _elapsed, _end;
		PlayCompleteCallback _onComplete;

		internal Transition(string name, float time)
		{
			this.name = name;
			this.time = time;
		}

		public void Play() { Play(1, 0, null); }
		public void Play(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }
		public void PlayReverse() { Play(1, 0, null); } // nothing moves, so backwards lasts as long

		/// <summary>Plays times (-1: loops until Stop) after delay, then calls onComplete.</summary>
		public void Play(int times, float delay, PlayCompleteCallback onComplete)
		{
			Stop();
			_onComplete = onComplete;
			_elapsed = 0;
			_end = times < 0 ? float.PositiveInfinity : delay + time * times;
			playing = true;
			if (_end <= 0)
			{
				End(true);
				return;
			}
			UIUpdater.Ensure();
			_playing.Add(this);
		}

		public void Stop() { End(false); }

		// stops playing; calls onComplete when it played to the end
		void End(bool completed)
		{
			if (!playing)
				return;
			playing = false;
			_playing.Remove(this);
			PlayCompleteCallback cb = _onComplete;
			_onComplete = null;
			if (completed)
				cb?.Invoke();
		}

		internal static void TickAll(float dt, float unscaledDt)
		{
			foreach (Transition t in _playing.ToArray())
			{
				if (!t.playing)
					continue;
				t._elapsed += t.ignoreEngineTimeScale ? unscaledDt : dt;
				if (t._elapsed >= t._end)
					t.End(true);
			}
		}
	}

	public class Timers
	{
		static Timers _inst;
		public static Timers inst
		{
			get
			{
				UIUpdater.Ensure();
				return _inst ?? (_inst = new Timers());
			}
		}

		class Item
		{
			public float interval, elapsed;
			public int repeat;
			public TimerCallback callback;
			public object param;
		}

		readonly List<Item> _items = new List<Item>();

		/// <summary>Calls back every interval seconds (unscaled), repeat times (0: until removed).</summary>
		public void Add(float interval, int repeat, TimerCallback callback, object callbackParam = null)
		{
			_items.RemoveAll(i => i.callback == callback);
			_items.Add(new Item { interval = interval, repeat = repeat, callback = callback, param = callbackParam });
		}

		internal void Tick(float dt)
		{
			foreach (Item i in _items.ToArray())
			{
				if (!_items.Contains(i))
					continue;
				i.elapsed += dt;
				if (i.elapsed < i.interval)
					continue;
				i.elapsed -= i.interval;
				if (i.repeat > 0 && --i.repeat == 0)
					_items.Remove(i);
				i.callback(i.param);
			}
		}
	}
}
