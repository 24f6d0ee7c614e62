// Stand-in for Unity's WWW and AssetBundle: a real HTTP GET in the background; images become blank textures of the right size, bundles are text manifests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseProxy = false });
		readonly string m_url;
		byte[] m_bytes = new byte[0];
		string m_error;
		volatile bool m_isDone;

		public WWW(string url)
		{
			m_url = url;
			Task t = Task.Run(Download);
			lock (s_inFlight) s_inFlight.Add(t);
		}

		static readonly List<Task> s_inFlight = new List<Task>();

		internal static bool WaitAll(int timeoutMs)
		{
			Task[] tasks;
			lock (s_inFlight) { s_inFlight.RemoveAll(t => t.IsCompleted); tasks = s_inFlight.ToArray(); }
			return Task.WaitAll(tasks, timeoutMs);
		}

		async Task Download()
		{
			try
			{
				using (HttpResponseMessage r = await s_http.GetAsync(m_url))
				{
					m_bytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e.Message; }
			m_isDone = true;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		// UTF-8 percent-encoding with spaces as '+'.
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }

		public bool isDone { get { return m_isDone; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public string text { get { return m_isDone ? Encoding.UTF8.GetString(m_bytes) : string.Empty; } }

		// A blank texture with the image's size (PNG IHDR or JPEG SOF), named after the URL's file name.
		public Texture2D texture
		{
			get
			{
				int w = 8, h = 8;
				ImageSize(m_isDone ? m_bytes : new byte[0], ref w, ref h);
				Texture2D t = new Texture2D(w, h);
				t.name = Path.GetFileNameWithoutExtension(new Uri(m_url).AbsolutePath);
				return t;
			}
		}

		static void ImageSize(byte[] b, ref int w, ref int h)
		{
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return;
			for (int i = 2; i + 9 < b.Length && b[i] == 0xFF;)
			{
				int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (b[i + 5] << 8) | b[i + 6];
					w = (b[i + 7] << 8) | b[i + 8];
					return;
				}
				i += 2 + len;
			}
		}

		public AssetBundle assetBundle { get { return m_isDone && m_error == null ? new AssetBundle(text) : null; } }

		public void Dispose() { }
	}

	// A text manifest, one asset a line: "name width height".
	public sealed class AssetBundle : Object
	{
		readonly string m_manifest;

		internal AssetBundle(string manifest) { m_manifest = manifest; }

		// One blank sprite per line, in order. One pixel per unit: the game lays out in pixels (1 unit = 1 pixel on the 1280x800 stage).
		public Object[] LoadAllAssets()
		{
			List<Object> assets = new List<Object>();
			foreach (string line in m_manifest.Split('\n'))
			{
				string[] f = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length < 3) continue;
				int w = int.Parse(f[1]), h = int.Parse(f[2]);
				Texture2D t = new Texture2D(w, h);
				t.name = f[0];
				assets.Add(Sprite.Create(t, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 1f));
			}
			return assets.ToArray();
		}

		// The game always keeps the loaded assets (Unload(false)).
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_destroyed = true;
		}
	}
}
