using System;
using System.Configuration;
using System.IO;
using System.Net;

/// <summary>
/// One POST to the game's server over System.Net: the body is written to openOutputStream,
/// connect sends it and reads the whole reply, openInputStream gives the reply body.
/// The address is the app config key "server" (tests may set m_sServer).
/// </summary>
internal class HttpConnection {
	public static string m_sServer = readServer ();
	/// <summary>
	/// Milliseconds before a request that gets no answer fails.
	/// </summary>
	public static int m_iTimeout = 10000;
	public string m_sUrl;
	public MemoryStream m_msOut;
	public byte[] m_baIn;

	public HttpConnection () {
		m_sUrl = m_sServer;
		m_msOut = new MemoryStream ();
	}

	static string readServer () {
		try {
			return ConfigurationManager.AppSettings ["server"];
		} catch (Exception) {
			return null;
		}
	}

	public DataOutputStream openOutputStream () {
		return new DataOutputStream (m_msOut);
	}

	/// <summary>
	/// Sends the body and reads the reply; throws (WebException, InvalidOperationException when no
	/// address is set) when the server cannot be reached or does not answer 200.
	/// </summary>
	public void connect () {
		if (m_baIn != null) {
			return;
		}
		if (m_sUrl == null || m_sUrl.Length == 0) {
			throw new InvalidOperationException ("No server address (app config key 'server').");
		}
		Uri uri = new Uri (m_sUrl);
		HttpWebRequest req = (HttpWebRequest) WebRequest.Create (uri);
		if (uri.IsLoopback) {
			req.Proxy = null;
		}
		byte[] body = m_msOut.ToArray ();
		req.Method = "POST";
		req.ContentType = "application/octet-stream";
		req.ContentLength = body.Length;
		req.Timeout = m_iTimeout;
		req.ReadWriteTimeout = m_iTimeout;
		req.KeepAlive = false;
		using (Stream st = req.GetRequestStream ()) {
			st.Write (body, 0, body.Length);
		}
		using (HttpWebResponse res = (HttpWebResponse) req.GetResponse ()) {
			using (Stream st = res.GetResponseStream ()) {
				MemoryStream ms = new MemoryStream ();
				st.CopyTo (ms);
				m_baIn = ms.ToArray ();
			}
		}
	}

	/// <summary>
	/// The reply body (connects first when connect has not been called).
	/// </summary>
	public InputStream openInputStream () {
		connect ();
		return new InputStream (new MemoryStream (m_baIn));
	}

	public void close () {
		m_msOut = new MemoryStream ();
	}
}
