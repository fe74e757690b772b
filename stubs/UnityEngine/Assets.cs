// Stand-in for UnityEngine (the Unity engine): the asset types (Sprite, Texture, Texture2D, RenderTexture, Material, Shader,
// MaterialPropertyBlock, AudioClip). Nothing is drawn: they keep their values; loaded art is a blank placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal const int PlaceholderSize = 100; // placeholders are 100 x 100 pixels (one unit at 100 pixels per unit)
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture(int width, int height) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		internal static Sprite Placeholder()
		{
			var tex = new Texture2D(Texture.PlaceholderSize, Texture.PlaceholderSize);
			return Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { texture = texture, rect = rect };
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
			return id;
		}
	}

	// the named values of a material or a renderer
	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
		public void SetColor(int id, Color value) => m_values[id] = value;
		public Color GetColor(int id) => m_values.TryGetValue(id, out var v) && v is Color c ? c : default;
		public void SetFloat(int id, float value) => m_values[id] = value;
		public float GetFloat(int id) => m_values.TryGetValue(id, out var v) && v is float f ? f : 0f;
	}

	public class Material : Object { }

	public class AudioClip : Object { }
}
