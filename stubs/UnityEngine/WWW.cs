// Part of the stand-in for the Unity engine: a web request, sent for real with System.Net.Http and
// answered in the background: isDone turns true when it is done, so a coroutine yielding it waits.
// The scheme://host[:port] of every http(s) URL is replaced by GAME_SERVER (the server stand-in), path
// and query kept; nothing but the loopback address is ever contacted. file:// URLs read local files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWW : IDisposable {
		private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		private readonly string m_url;
		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		private volatile bool m_done;
		private byte[] m_bytes;
		private string m_error;
		private Dictionary<string, string> m_headers = new Dictionary<string, string>();
		private AssetBundle m_bundle;
		private bool m_bundleRead;

		public WWW(string url) : this(url, null, (Hashtable)null) {
		}

		public WWW(string url, byte[] postData, Hashtable headers) {
			m_url = url;
			Task.Run(() => Run(url, postData, headers));
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }

		// null when it went well; "404 Not Found" for an HTTP error; the failure otherwise.
		public string error { get { return m_done ? m_error : null; } }

		public byte[] bytes { get { return m_done && m_bytes != null ? m_bytes : new byte[0]; } }
		public int bytesDownloaded { get { return m_done && m_bytes != null ? m_bytes.Length : 0; } }

		public string text {
			get {
				if (!m_done || m_bytes == null) return string.Empty;
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		// Header names upper-cased, as Unity 4 gives them; "STATUS" holds the status line.
		public Dictionary<string, string> responseHeaders { get { return m_done ? new Dictionary<string, string>(m_headers) : new Dictionary<string, string>(); } }

		private string FileName {
			get {
				string path = m_url;
				int q = path.IndexOfAny(new[] { '?', '#' });
				if (q >= 0) path = path.Substring(0, q);
				return Path.GetFileNameWithoutExtension(path.TrimEnd('/'));
			}
		}

		// A new texture of the downloaded image's size (pixels are not decoded); 8x8 for bytes that are
		// no image, as Unity's "?" texture.
		public Texture2D texture {
			get {
				if (!m_done) return null;
				Texture2D t = new Texture2D(8, 8);
				LoadImageIntoTexture(t);
				t.name = FileName;
				return t;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public void LoadImageIntoTexture(Texture2D tex) {
			int w, h;
			if (m_done && ImageBytes.TryReadSize(m_bytes, out w, out h)) tex.LoadSize(w, h);
			else tex.LoadSize(8, 8);
		}

		// The bundle of the downloaded bytes (see AssetBundle: views, else blank); null after an error.
		public AssetBundle assetBundle {
			get {
				if (!m_done || m_error != null) return null;
				if (!m_bundleRead) {
					m_bundleRead = true;
					m_bundle = AssetBundle.FromBytes(m_bytes, FileName, m_url);
				}
				return m_bundle;
			}
		}

		public AudioClip audioClip { get { return GetAudioClip(true); } }

		public AudioClip GetAudioClip(bool threeD) {
			return m_done ? AudioClip.FromBytes(m_bytes, FileName) : null;
		}

		public AudioClip GetAudioClip(bool threeD, bool stream) {
			return GetAudioClip(threeD);
		}

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) {
			return GetAudioClip(threeD);
		}

		// Stops a request still running.
		public void Dispose() {
			if (!m_done) m_cancel.Cancel();
		}

		public static string EscapeURL(string s) {
			return WebUtility.UrlEncode(s);
		}

		// GAME_SERVER in place of scheme://host[:port]; null (and why) when the address is not the loopback.
		private static string MapUrl(string url, out string refusal) {
			refusal = null;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
				refusal = "Malformed URL";
				return null;
			}
			string server = EngineSettings.Server;
			Uri target = uri;
			if (!string.IsNullOrEmpty(server)) {
				Uri baseUri;
				if (!Uri.TryCreate(server.TrimEnd('/') + uri.PathAndQuery, UriKind.Absolute, out baseUri)) {
					refusal = "GAME_SERVER is no URL: " + server;
					return null;
				}
				target = baseUri;
			}
			IPAddress address;
			if (!IPAddress.TryParse(target.Host, out address) || !address.Equals(IPAddress.Loopback)) {
				refusal = "Couldn't resolve host '" + target.Host + "' (only 127.0.0.1 is contacted; set GAME_SERVER)";
				return null;
			}
			return target.AbsoluteUri;
		}

		private async Task Run(string url, byte[] postData, Hashtable headers) {
			try {
				if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
					string path = new Uri(url).LocalPath;
					if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
					else m_error = "Couldn't open file " + path;
					return;
				}
				if (url == null || !(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))) {
					m_error = "Unsupported protocol";
					return;
				}
				string refusal;
				string target = MapUrl(url, out refusal);
				if (target == null) {
					m_error = refusal;
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target)) {
					string contentType = "application/x-www-form-urlencoded";
					if (headers != null) {
						foreach (DictionaryEntry h in headers) {
							string name = h.Key.ToString();
							string value = h.Value != null ? h.Value.ToString() : string.Empty;
							if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = value; continue; }
							if (value.Length == 0) continue;
							request.Headers.TryAddWithoutValidation(name, value);
						}
					}
					if (postData != null) {
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false)) {
						m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Dictionary<string, string> hs = new Dictionary<string, string>();
						hs["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_headers = hs;
						if ((int)response.StatusCode >= 400) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (OperationCanceledException) {
				m_error = "Request aborted";
			} catch (Exception e) {
				m_error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
			} finally {
				m_done = true;
			}
		}
	}
}
