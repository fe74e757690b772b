// Stand-in for UnityEngine (the Unity engine): WWW. File paths and file:// URLs read the file; http(s) goes through HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_http = new HttpClient();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url)
		{
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				Task.Run(() => Download(url));
			else
			{
				string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
				if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = "Couldn't open file " + path;
				m_done = true;
			}
		}

		async Task Download(string url)
		{
			try
			{
				using var response = await s_http.GetAsync(url);
				m_bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) m_error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
			}
			catch (Exception e) { m_error = e.Message; }
			m_done = true;
		}

		public bool isDone => m_done;
		/// <summary>
		/// Progress jumps from 0 to 1 here, unlike Unity, which reports fractions while
		/// downloading.
		/// </summary>
		public float progress => m_done ? 1f : 0f;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes : new byte[0];
		public int bytesDownloaded => bytes.Length;
		public string text => m_done ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : "";
		public override bool keepWaiting => !m_done;
		/// <summary>
		/// Disposing does nothing here, while Unity's aborts the request.
		/// </summary>
		public void Dispose() { }
	}
}
