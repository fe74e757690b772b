// Stand-in for UnityEngine (the Unity engine): Camera (with the real projection math), Renderer, SpriteRenderer, MeshRenderer,
// AudioSource, Collision2D. Nothing is drawn or heard (what would be heard is printed); the components keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_cameras = new List<Camera>();

		public Camera() { s_cameras.Add(this); }
		internal static void Forget() => s_cameras.Clear();

		// the enabled camera whose GameObject is tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (var c in s_cameras)
					if (!c.m_destroyed && c.m_go != null && !c.m_go.m_isAsset && c.isActiveAndEnabled && c.m_go.tag == "MainCamera") return c;
				return null;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		float aspect => PixelRect.height > 0 ? PixelRect.width / PixelRect.height : 1f;

		Rect PixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		// half the view's width and height at distance z in front of the camera (a perspective one has Unity's default 60° field of view)
		Vector2 HalfSize(float z)
		{
			float h = orthographic ? orthographicSize : z * MathF.Tan(60f * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize(v.z);
			return new Vector3((v.x / half.x + 1f) * 0.5f, (v.y / half.y + 1f) * 0.5f, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 vp = WorldToViewportPoint(position);
			Rect r = PixelRect;
			return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = PixelRect;
			Vector2 half = HalfSize(position.z);
			var v = new Vector3(((position.x - r.x) / r.width * 2f - 1f) * half.x, ((position.y - r.y) / r.height * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * v;
		}
	}

	public class Renderer : Component
	{
		Dictionary<int, object> m_block = new Dictionary<int, object>();

		public int sortingOrder { get; set; }
		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			properties.m_values.Clear();
			foreach (var kv in m_block) properties.m_values[kv.Key] = kv.Value;
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties) =>
			m_block = properties == null ? new Dictionary<int, object>() : new Dictionary<int, object>(properties.m_values);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Nothing is heard: what would be heard is printed as "[audio] ..." lines.</summary>
	public class AudioSource : Behaviour
	{
		bool m_playing, m_paused, m_mute;
		public AudioClip clip { get; set; }
		/// <summary>
		/// The volume is only stored and nothing printed depends on it, while in Unity it scales
		/// how loud the source sounds.
		/// </summary>
		public float volume { get; set; } = 1f;
		public bool mute { get => m_mute; set { if (m_mute != value) Debug.Log("[audio] " + (value ? "mute " : "unmute ") + ClipName(clip)); m_mute = value; } }
		public bool loop { get; set; }
		public void Play() { m_playing = clip != null; m_paused = false; if (m_playing) Debug.Log("[audio] play " + ClipName(clip) + (loop ? " (loop)" : "")); }
		public void Stop() { if (m_playing) Debug.Log("[audio] stop " + ClipName(clip)); m_playing = m_paused = false; }
		public void Pause() { if (m_playing) Debug.Log("[audio] pause " + ClipName(clip)); m_paused |= m_playing; m_playing = false; }
		public void UnPause() { if (m_paused) Debug.Log("[audio] resume " + ClipName(clip)); m_playing |= m_paused; m_paused = false; }
		public void PlayOneShot(AudioClip clip) { if (clip != null && !m_mute) Debug.Log("[audio] sound " + ClipName(clip)); }
		static string ClipName(AudioClip c) => c == null ? "-" : c.name;
	}

	/// <summary>
	/// This class has no members in this stub, unlike Unity's Collision2D, which carries the
	/// contact details such as the other collider, its rigidbody and the contact points.
	/// </summary>
	public class Collision2D { }
}
