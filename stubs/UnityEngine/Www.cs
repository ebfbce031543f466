// Stand-in for Unity's WWW and WWWForm (UnityEngine engine): real HTTP(S) through one HttpClient (honours http_proxy and https_proxy), file:// from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	// The request starts on construction and finishes in the background; coroutines wait on isDone.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(Handler());
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] data;
		string m_Error;
		volatile bool done;
		AssetBundle bundle;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			Task.Run(delegate { return Fetch(url, form); });
		}

		// The device's trusted roots: those of the file that SSL_CERT_FILE names, as OpenSSL reads it, else the system's.
		static SocketsHttpHandler Handler()
		{
			SocketsHttpHandler handler = new SocketsHttpHandler();
			string roots = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
			if (!string.IsNullOrEmpty(roots) && File.Exists(roots))
			{
				X509ChainPolicy policy = new X509ChainPolicy();
				policy.TrustMode = X509ChainTrustMode.CustomRootTrust;
				policy.CustomTrustStore.ImportFromPemFile(roots);
				handler.SslOptions.CertificateChainPolicy = policy;
			}
			return handler;
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					data = await File.ReadAllBytesAsync(url.Substring(7), cancel.Token);
				}
				else
				{
					HttpResponseMessage response;
					if (form != null)
					{
						response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
					}
					else
					{
						response = await client.GetAsync(url, cancel.Token);
					}
					using (response)
					{
						data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
						if (!response.IsSuccessStatusCode)
						{
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				data = new byte[0];
			}
			done = true;
		}

		public bool isDone
		{
			get { return done; }
		}

		public string error
		{
			get { return done ? m_Error : null; }
		}

		public string text
		{
			get { return done ? Encoding.UTF8.GetString(data) : string.Empty; }
		}

		// A new texture on each call, as in Unity; data that is no image gives an 8x8 texture.
		public Texture2D texture
		{
			get
			{
				if (!done)
				{
					return null;
				}
				Texture2D tex = Texture2D.Decode(data);
				return tex != null ? tex : new Texture2D(8, 8);
			}
		}

		// The stand-in bundle holds no assets.
		public AssetBundle assetBundle
		{
			get
			{
				if (done && m_Error == null && bundle == null)
				{
					bundle = new AssetBundle();
				}
				return bundle;
			}
		}

		public void Dispose()
		{
			if (!done)
			{
				cancel.Cancel();
			}
			data = new byte[0];
			bundle = null;
		}
	}
}
