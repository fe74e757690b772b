// Stand-in for UnityEngine (the Unity engine): Resources (files under Resources/ beside the program), TextAsset, AsyncOperation and ResourceRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int m_doneFrame;
		public bool isDone => Time.frameCount >= m_doneFrame;
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset => m_asset;
	}

	public static class Resources
	{
		static readonly Dictionary<(Type, string), Object> s_cache = new Dictionary<(Type, string), Object>();

		internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Forget() => s_cache.Clear();

		// the file under Resources/ named path plus any extension (or exactly path)
		internal static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (var f in files)
				if (Path.GetFileName(f) == file) return f;
			foreach (var f in files)
				if (Path.GetFileNameWithoutExtension(f) == file) return f;
			return null;
		}

		static bool IsPrefab(string path)
		{
			string f = Path.Combine(Root, path + ".json");
			if (!File.Exists(f)) return false;
			foreach (char c in File.ReadAllText(f))
				if (!char.IsWhiteSpace(c) && c != '\uFEFF') return c == '{';
			return false;
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			// no type: the prefab, else the file; else art, which never ships: the code loads only music that way
			if (type == typeof(Object)) type = IsPrefab(path) ? typeof(GameObject) : FindFile(path) != null ? typeof(TextAsset) : typeof(AudioClip);
			if (s_cache.TryGetValue((type, path), out var hit) && hit != null) return hit;
			Object asset = null;
			// Sprites, textures, render textures, audio clips and materials come back as
			// placeholders whatever the path, so here they are never null, unlike Unity, which
			// returns null when no asset lies at the path.
			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				string f = FindFile(path);
				if (f != null) asset = new TextAsset(File.ReadAllBytes(f));
			}
			else if (type == typeof(GameObject))
			{
				if (IsPrefab(path)) asset = PrefabLoader.Build(path, true);
			}
			else if (type == typeof(Sprite)) asset = Sprite.Placeholder();
			else if (type == typeof(Texture) || type == typeof(Texture2D)) asset = new Texture2D(Texture.PlaceholderSize, Texture.PlaceholderSize);
			else if (type == typeof(RenderTexture)) asset = new RenderTexture(Texture.PlaceholderSize, Texture.PlaceholderSize);
			else if (type == typeof(AudioClip)) asset = new AudioClip();
			else if (type == typeof(Material)) asset = new Material();
			if (asset == null) return null;
			if (!(asset is GameObject)) asset.name = path;
			s_cache[(type, path)] = asset;
			return asset;
		}

		// done on the next frame
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { m_asset = Load(path), m_doneFrame = Time.frameCount + 1 };

		/// <summary>
		/// Nothing is unloaded and the cache keeps every asset, unlike Unity, which frees assets
		/// that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_doneFrame = Time.frameCount + 1 };
	}
}
