// Stand-in for UnityEngine (the Unity engine): Behaviour, MonoBehaviour, coroutines and the yield instructions;
// also the hidden behaviour on which the outside services' stand-ins (Ads, Sms) answer later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && m_go != null && !m_go.m_isAsset && m_go.activeInHierarchy) EngineLoop.EnabledChanged(mb, value);
			}
		}
		public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, routine, null);
		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, null, routine);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_wait;
		internal int m_yieldFrame;
		internal float m_until;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		/// <summary>
		/// Unlike Unity, where CustomYieldInstruction is itself an IEnumerator, this one only has
		/// keepWaiting, and the frame loop polls it directly.
		/// </summary>
		public abstract bool keepWaiting { get; }
	}

	// Runs an outside service's answer after a delay in game time (0: on the next frame), on one hidden behaviour.
	internal class ServiceRunner : MonoBehaviour
	{
		static ServiceRunner s_runner;

		internal static void After(float seconds, Action answer)
		{
			if (s_runner == null)
			{
				var go = new GameObject("[Services]");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				s_runner = go.AddComponent<ServiceRunner>();
			}
			s_runner.StartCoroutine(Run(seconds, answer));
		}

		static IEnumerator Run(float seconds, Action answer)
		{
			if (seconds > 0) yield return new WaitForSeconds(seconds);
			else yield return null;
			answer();
		}
	}

	// Finds Unity's messages (Awake, Start, Update, ...) by reflection, private or public, declared or inherited.
	internal static class Life
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (s_cache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters) { found = m; break; }
				if (found != null) break;
			}
			s_cache[key] = found;
			return found;
		}

		internal static bool Has(Object o, string name, int argc = 0) => Find(o.GetType(), name, argc) != null;

		internal static object Call(MonoBehaviour b, string name, params object[] args) => CallOnObject(b, name, args);

		internal static object CallOnObject(Object o, string name, params object[] args)
		{
			var m = Find(o.GetType(), name, args?.Length ?? 0);
			if (m == null) return null;
			try { return m.Invoke(o, args != null && args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
	}
}
