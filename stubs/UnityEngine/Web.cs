// Stand-in of the Unity engine: WWW (a real HTTP GET or multipart POST on a background task, or a
// file:// read) and WWWForm. WWW.hosts maps named hosts to this machine; any other destination that
// is not a loopback address fails at once, as with no network: no request leaves the machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>Host name → replacement base such as "http://127.0.0.1:8080" (scheme, host and port replaced; path and query kept).</summary>
		public static Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Requests not yet done.</summary>
		public static int inFlight;
		/// <summary>Requests made since the start.</summary>
		public static int started;

		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false })
		{ Timeout = TimeSpan.FromSeconds(30) };

		volatile bool done;
		byte[] body;
		string failure;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			started++;
			byte[] postData = form?.data;
			string target = Map(url);
			if (target == null)
			{
				Finish(null, "Cannot resolve destination host");
				return;
			}
			Interlocked.Increment(ref inFlight);
			Task.Run(async () =>
			{
				try
				{
					if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) ReadFile(target.Substring(7));
					else await Fetch(target, postData, form?.contentType);
				}
				catch (Exception e)
				{
					Finish(null, e is TaskCanceledException ? "Request timeout" : e is HttpRequestException ? "Cannot connect to destination host" : e.Message);
				}
				finally
				{
					Interlocked.Decrement(ref inFlight);
				}
			});
		}

		// The URL to use: scheme added, named host mapped; null when it would leave the machine.
		static string Map(string url)
		{
			if (!Regex.IsMatch(url, "^[A-Za-z][A-Za-z0-9+.-]*://")) url = "http://" + url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return url;
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https")) return null;
			if (hosts.TryGetValue(u.Host, out string replacement))
			{
				url = replacement.TrimEnd('/') + u.PathAndQuery;
				if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return null;
			}
			bool loopback = u.IsLoopback || (IPAddress.TryParse(u.Host.Trim('[', ']'), out IPAddress ip) && IPAddress.IsLoopback(ip));
			return loopback ? url : null;
		}

		void ReadFile(string path)
		{
			if (path.StartsWith("localhost/")) path = path.Substring(9);
			if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
			if (File.Exists(path)) Finish(File.ReadAllBytes(path), null);
			else Finish(null, "Couldn't open file " + path);
		}

		// A redirect is followed (up to 5) only where the mapping allows.
		async Task Fetch(string target, byte[] postData, string contentType)
		{
			for (int hop = 0; ; hop++)
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using HttpResponseMessage response = await client.SendAsync(request);
				int code = (int)response.StatusCode;
				if (code >= 300 && code < 400 && response.Headers.Location != null && hop < 5)
				{
					target = Map(new Uri(new Uri(target), response.Headers.Location).ToString());
					if (target == null) { Finish(null, "Cannot resolve destination host"); return; }
					if (code == 303) postData = null;
					continue;
				}
				byte[] data = await response.Content.ReadAsByteArrayAsync();
				Finish(data, code >= 400 ? code + " " + response.ReasonPhrase : null);
				return;
			}
		}

		void Finish(byte[] data, string error)
		{
			body = data ?? new byte[0];
			failure = error;
			done = true;
		}

		public bool isDone => done;
		public override bool keepWaiting => !done;
		public string error => done ? failure : null;
		public byte[] bytes => done ? body : new byte[0];
		public string text
		{
			get
			{
				if (!done) return "";
				string s = Encoding.UTF8.GetString(body);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public float uploadProgress => done ? 1 : 0;
		/// <summary>A new texture of the downloaded image each time; bytes that are no image give Unity's 8×8 "?" texture.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (!t.LoadImage(bytes)) t = Texture2D.QuestionMark();
				return t;
			}
		}
		public void Dispose() { }

		public static string EscapeURL(string s) => s == null ? null : HttpUtility.UrlEncode(s, Encoding.UTF8);
		public static string UnEscapeURL(string s) => s == null ? null : HttpUtility.UrlDecode(s, Encoding.UTF8);
	}

	// Always sent as multipart/form-data.
	public class WWWForm
	{
		readonly string boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");
		readonly MemoryStream body = new MemoryStream();

		internal string contentType => "multipart/form-data; boundary=" + boundary;

		public void AddField(string fieldName, string value) =>
			Part("Content-Disposition: form-data; name=\"" + fieldName + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"", Encoding.UTF8.GetBytes(value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
			Part("Content-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + (fileName ?? fieldName + ".dat") + "\"\r\nContent-Type: "
				+ (mimeType ?? "application/octet-stream"), contents ?? new byte[0]);

		void Part(string head, byte[] content)
		{
			Write("--" + boundary + "\r\n" + head + "\r\n\r\n");
			body.Write(content, 0, content.Length);
			Write("\r\n");
		}
		void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }

		public byte[] data
		{
			get
			{
				MemoryStream all = new MemoryStream();
				body.WriteTo(all);
				byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
				all.Write(end, 0, end.Length);
				return all.ToArray();
			}
		}
	}
}
