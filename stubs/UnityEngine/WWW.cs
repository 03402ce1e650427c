// Stand-in for the Unity engine's WWW: real HTTP with HttpClient (GET, form POST, raw body with headers), file:// reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		internal static int inFlight;
		internal static bool madeThisFrame;  // a request answered within its frame still leaves its caller something to do
		internal static readonly object gate = new object();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] m_bytes = new byte[0];

		public string url { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public Texture2D texture
		{
			// As Unity: bytes that are not a picture still give a (blank) texture.
			get { Texture2D t = new Texture2D(8, 8); t.LoadImage(m_bytes); return m_bytes.Length == 0 ? null : t; }
		}

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref inFlight);
			madeThisFrame = true;
			Task.Run(() => Run(postData, headers));
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					string path = Uri.UnescapeDataString(url.Substring(7));
					if (File.Exists(path)) m_bytes = File.ReadAllBytes(path); else error = "Couldn't open file " + path;
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage res = await http.SendAsync(req, cancel.Token))
				{
					m_bytes = await res.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> rh = new Dictionary<string, string>();
					rh["STATUS"] = "HTTP/" + res.Version.ToString(2) + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (var h in res.Headers.Concat(res.Content.Headers)) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					responseHeaders = rh;
					if ((int)res.StatusCode >= 400) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { error = "aborted"; }
			catch (Exception ex) { error = ex.InnerException?.Message ?? ex.Message; }
			finally
			{
				lock (gate) { done = true; Interlocked.Decrement(ref inFlight); Monitor.PulseAll(gate); }
			}
		}

		public void Dispose() { if (!done) cancel.Cancel(); }
		/// <summary>While a request is out, a frame lasts as long as a real one (or until an answer comes), so timeouts keep real time.</summary>
		internal static void WaitFrame()
		{
			lock (gate) if (inFlight > 0) Monitor.Wait(gate, TimeSpan.FromSeconds(Time.FrameTime));
		}
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
