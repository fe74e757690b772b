// Stand-in for UnityEngine (the Unity engine): the player loop (frames, lifecycle messages, coroutines, destruction) and Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = 1f / 30;
		public static float unscaledDeltaTime { get; internal set; } = 1f / 30;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	// The driver: runs the frames of the scene. The player program and the tests call it.
	public static class EngineLoop
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> s_destroys = new List<(Object, float)>();
		static bool s_quit;

		public static bool QuitRequested => s_quit;

		public static void Steps(int n) { for (int i = 0; i < n; i++) Step(); }

		public static void Step()
		{
			// Each frame lasts a fixed 1/targetFrameRate seconds (30 fps when that is not above
			// 0), not the real elapsed time as in Unity; e.g. targetFrameRate 60 with timeScale
			// 0.5 gives unscaledDeltaTime 1/60 and deltaTime 0.5/60.
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			Time.unscaledDeltaTime = 1f / fps;
			Time.deltaTime = Time.timeScale / fps;
			Time.time += Time.deltaTime;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.frameCount++;
			Input.BeginFrame();

			// No FixedUpdate is ever sent, unlike Unity. Start runs first for every behaviour that
			// is active and enabled; the second StartIfNeeded below catches one that an earlier
			// Update of this frame enabled.
			for (int i = 0; i < s_behaviours.Count; i++) StartIfNeeded(s_behaviours[i]);
			foreach (var b in s_behaviours.ToArray())
			{
				if (b.m_destroyed || !b.isActiveAndEnabled) continue;
				StartIfNeeded(b);
				if (!b.m_destroyed && b.isActiveAndEnabled) Life.Call(b, "Update");
			}
			ResumeCoroutines(false);
			foreach (var b in s_behaviours.ToArray())
				if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled) Life.Call(b, "LateUpdate");
			foreach (var b in s_behaviours.ToArray())
			{
				if (b.m_destroyed || !b.isActiveAndEnabled || !Life.Has(b, "OnPostRender")) continue;
				var cam = b.m_go.GetComponent<Camera>();
				if (cam != null && cam.isActiveAndEnabled) Life.Call(b, "OnPostRender");
			}
			ResumeCoroutines(true);
			// Objects destroyed with no delay go only here, after LateUpdate, OnPostRender and
			// end-of-frame coroutines, whereas Unity destroys them before rendering.
			RunDestroys();
			Input.EndFrame();
		}

		public static void SendPause(bool paused)
		{
			foreach (var b in s_behaviours.ToArray())
			{
				if (b.m_destroyed) continue;
				Life.Call(b, "OnApplicationPause", paused);
				Life.Call(b, "OnApplicationFocus", !paused);
			}
		}

		public static void Reset()
		{
			foreach (var go in s_objects)
			{
				foreach (var c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_quit = false;
			Time.time = Time.unscaledTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.deltaTime = Time.unscaledDeltaTime = 1f / 30;
			Application.targetFrameRate = -1;
			PlayerPrefs.Forget();
			Resources.Forget();
			Camera.Forget();
			Input.Reset();
		}

		internal static void Quit()
		{
			foreach (var b in s_behaviours.ToArray())
				if (!b.m_destroyed) Life.Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			// Unlike Unity's Application.Quit, nothing stops here: only QuitRequested turns true,
			// and the driver decides what to do with it.
			s_quit = true;
		}

		// ---- scene bookkeeping ----
		internal static void Register(GameObject go) => s_objects.Add(go);

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (var go in s_objects.ToArray())
				if (!go.m_destroyed) yield return go;
		}

		// AddComponent: Awake and OnEnable at once when the object is active.
		internal static void Added(MonoBehaviour b, bool active)
		{
			s_behaviours.Add(b);
			if (active) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Life.Call(b, "Awake");
			}
			if (!b.m_destroyed && b.enabled && !b.m_onEnabled && b.m_go.activeInHierarchy)
			{
				b.m_onEnabled = true;
				Life.Call(b, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if (b.m_onEnabled)
			{
				b.m_onEnabled = false;
				Life.Call(b, "OnDisable");
			}
		}

		static void StartIfNeeded(MonoBehaviour b)
		{
			if (b.m_started || b.m_destroyed || !b.isActiveAndEnabled) return;
			b.m_started = true;
			var m = Life.Find(b.GetType(), "Start", 0);
			if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				var routine = Life.Call(b, "Start") as IEnumerator;
				if (routine != null) StartCoroutine(b, routine);
			}
			else Life.Call(b, "Start");
		}

		// the whole tree under go (its own objects that are active below it) became active or inactive
		internal static void ActiveChanged(GameObject go, bool now)
		{
			var behaviours = new List<MonoBehaviour>();
			Gather(go, behaviours, true);
			foreach (var b in behaviours)
			{
				if (b.m_destroyed) continue;
				if (now) Wake(b);
				else { Sleep(b); StopCoroutines(b); }
			}
		}

		static void Gather(GameObject go, List<MonoBehaviour> into, bool top)
		{
			if (!top && !go.m_activeSelf) return;
			foreach (var c in go.m_components)
				if (c is MonoBehaviour b) into.Add(b);
			foreach (var child in go.m_transform.m_children)
				Gather(child.m_go, into, false);
		}

		// a prefab was built (all fields set): Awake and OnEnable on its components
		internal static void WakeTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			var behaviours = new List<MonoBehaviour>();
			Gather(go, behaviours, true);
			foreach (var b in behaviours)
				if (!b.m_destroyed) Wake(b);
		}

		internal static void EnabledChanged(MonoBehaviour b, bool value)
		{
			if (value) Wake(b); else Sleep(b);
		}

		// ---- destruction ----
		internal static void DestroyLater(Object obj, float t)
		{
			if (Object.IsNull(obj)) return;
			s_destroys.Add((obj, t <= 0 ? float.NegativeInfinity : Time.time + t));
		}

		static void RunDestroys()
		{
			while (true)
			{
				var due = new List<Object>();
				for (int i = s_destroys.Count - 1; i >= 0; i--)
					if (s_destroys[i].at <= Time.time) { due.Add(s_destroys[i].obj); s_destroys.RemoveAt(i); }
				if (due.Count == 0) break;
				due.Reverse();
				foreach (var o in due) DestroyNow(o);
			}
			s_objects.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			switch (obj)
			{
				case GameObject go: DestroyObject(go); break;
				case Transform _: Debug.LogError("Destroying the transform component is not permitted."); break;
				case Component c: DestroyComponent(c); break;
				default: obj.m_destroyed = true; break;
			}
		}

		static void DestroyObject(GameObject go)
		{
			if (go.activeInHierarchy && !go.m_isAsset)
			{
				var active = new List<MonoBehaviour>();
				Gather(go, active, true);
				foreach (var b in active) Sleep(b);
			}
			var all = new List<GameObject>();
			Subtree(go, all);
			foreach (var o in all)
				foreach (var c in o.m_components.ToArray())
					if (c is MonoBehaviour b && !b.m_destroyed)
					{
						StopCoroutines(b);
						if (b.m_awoken) Life.Call(b, "OnDestroy");
					}
			foreach (var o in all)
			{
				foreach (var c in o.m_components) c.m_destroyed = true;
				o.m_destroyed = true;
			}
			go.m_transform.m_parent?.m_children.Remove(go.m_transform);
		}

		static void Subtree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (var c in go.m_transform.m_children.ToArray()) Subtree(c.m_go, into);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (!c.m_go.m_isAsset && c.m_go.activeInHierarchy) Sleep(b);
				StopCoroutines(b);
				if (b.m_awoken) Life.Call(b, "OnDestroy");
			}
			c.m_destroyed = true;
			c.m_go.m_components.Remove(c);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.m_go.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = owner, m_routine = routine };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine c, IEnumerator routine)
		{
			foreach (var co in s_coroutines)
				if (co.m_owner == owner && !co.m_done && (co == c || (routine != null && co.m_routine == routine)))
					co.m_done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var co in s_coroutines)
				if (ReferenceEquals(co.m_owner, owner)) co.m_done = true;
		}

		// steps the coroutine until it yields something to wait for, or ends
		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				var top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					c.m_done = true;
					return;
				}
				if (c.m_done) return;
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					c.m_stack.Push(nested);
					continue;
				}
				c.m_wait = y;
				c.m_yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.m_until = Time.time + w.m_Seconds;
				return;
			}
		}

		// a coroutine that waits for this one goes on at once, as in Unity
		static void Finish(Coroutine c)
		{
			c.m_done = true;
			foreach (var co in s_coroutines.ToArray())
				if (!co.m_done && co.m_wait == c && !co.m_owner.m_destroyed) Advance(co);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			switch (c.m_wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.frameCount > c.m_yieldFrame && Time.time >= c.m_until;
				case Coroutine other: return !endOfFrame && other.m_done;
				case CustomYieldInstruction cy: return !endOfFrame && !cy.keepWaiting;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				default: return !endOfFrame && Time.frameCount > c.m_yieldFrame;
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.m_destroyed) { c.m_done = true; continue; }
				if (Ready(c, endOfFrame)) Advance(c);
			}
		}
	}
}
