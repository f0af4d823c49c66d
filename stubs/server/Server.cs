// Stand-in for the game's server, which is not rebuilt: a small HttpListener on
// http://127.0.0.1:<port>/ that accepts any non-empty login and keeps saves and ranking entries
// in memory (gone when it stops).
//
// Request (POST body): the head of TUFile.getPostHed, lines key=value
//   id=..\npass=..\napl=..\ncmd=..\nprm=..\n  then a blank line, then the body data.
// Reply (text/plain, UTF-8):
//   login  "OK" for a non-empty id, else "NG"
//   save   keeps the body under the id; "OK" ("NG" for an empty id)
//   entry  "nickname\tscore" from prm, or from the body when prm is empty; "OK" ("NG" when malformed)
//   rank   the entries by score, highest first, one "nickname\tscore\n" per line
//   other  "NG"
// Start: mono Server.exe <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// The stand-in game server: answers login, save, entry and rank from memory.
/// </summary>
public class GameServer {
	public HttpListener m_listener;
	public Thread m_thread;
	/// <summary>
	/// The last save body sent under each id.
	/// </summary>
	public Dictionary<string, byte[]> m_saves = new Dictionary<string, byte[]> ();
	public List<KeyValuePair<string, long>> m_rank = new List<KeyValuePair<string, long>> ();
	public object m_lock = new object ();

	public static int Main (string[] args) {
		int port;
		if (args.Length < 1 || !int.TryParse (args [0], out port)) {
			Console.Error.WriteLine ("usage: Server <port>   (listens on http://127.0.0.1:<port>/)");
			return 1;
		}
		GameServer sv = new GameServer ();
		sv.start (port);
		Console.WriteLine ("Stand-in game server on http://127.0.0.1:" + port + "/ (Ctrl+C to stop)");
		sv.m_thread.Join ();
		return 0;
	}

	/// <summary>
	/// Starts listening on http://127.0.0.1:port/ in a background thread (tests may host it in-process).
	/// </summary>
	public void start (int port) {
		m_listener = new HttpListener ();
		m_listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		m_listener.Start ();
		m_thread = new Thread (loop);
		m_thread.IsBackground = true;
		m_thread.Start ();
	}

	public void stop () {
		try {
			m_listener.Close ();
		} catch (Exception) {
		}
	}

	void loop () {
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = m_listener.GetContext ();
			} catch (Exception) {
				return;
			}
			try {
				MemoryStream ms = new MemoryStream ();
				ctx.Request.InputStream.CopyTo (ms);
				string reply = answer (ms.ToArray ());
				byte[] b = Encoding.UTF8.GetBytes (reply);
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = b.Length;
				ctx.Response.OutputStream.Write (b, 0, b.Length);
				ctx.Response.OutputStream.Close ();
			} catch (Exception e) {
				Console.Error.WriteLine (e.Message);
				try {
					ctx.Response.Abort ();
				} catch (Exception) {
				}
			}
		}
	}

	/// <summary>
	/// The reply to one request body (head, blank line, data).
	/// </summary>
	public string answer (byte[] req) {
		Dictionary<string, string> hed = new Dictionary<string, string> ();
		int i, p = 0;
		int end = -1;
		for (i = 0;i < req.Length;i++) {
			if (req [i] != '\n') {
				continue;
			}
			string line = Encoding.UTF8.GetString (req, p, i - p).TrimEnd ('\r');
			p = i + 1;
			if (line.Length == 0) {
				end = p;
				break;
			}
			int e = line.IndexOf ('=');
			if (e > 0) {
				hed [line.Substring (0, e)] = line.Substring (e + 1);
			}
		}
		if (end < 0) {
			Console.WriteLine ("request without a head -> NG");
			return "NG";
		}
		byte[] body = new byte [req.Length - end];
		Array.Copy (req, end, body, 0, body.Length);
		string id = get (hed, "id");
		string cmd = get (hed, "cmd");
		string prm = get (hed, "prm");
		string r = "NG";
		lock (m_lock) {
			if (cmd == "login") {
				r = id.Length > 0 ? "OK" : "NG";
			} else if (cmd == "save") {
				if (id.Length > 0) {
					m_saves [id] = body;
					r = "OK";
				}
			} else if (cmd == "entry") {
				string s = prm.Length > 0 ? prm : Encoding.UTF8.GetString (body);
				s = s.TrimEnd ('\r', '\n', '\0');
				int t = s.LastIndexOf ('\t');
				long score;
				if (t > 0 && long.TryParse (s.Substring (t + 1).Trim (), out score)) {
					m_rank.Add (new KeyValuePair<string, long> (s.Substring (0, t).Replace ('\t', ' ').Replace ('\n', ' '), score));
					r = "OK";
				}
			} else if (cmd == "rank") {
				List<KeyValuePair<string, long>> l = new List<KeyValuePair<string, long>> (m_rank);
				// Stable: equal scores keep the order they were entered in.
				l = new List<KeyValuePair<string, long>> (System.Linq.Enumerable.OrderByDescending (l, kv => kv.Value));
				StringBuilder sb = new StringBuilder ();
				foreach (KeyValuePair<string, long> kv in l) {
					sb.Append (kv.Key).Append ('\t').Append (kv.Value).Append ('\n');
				}
				r = sb.ToString ();
			}
		}
		Console.WriteLine ("cmd=" + cmd + " id=" + id + " body=" + body.Length + " bytes -> " + (r.Length > 40 ? r.Substring (0, 40) + "..." : r).Replace ("\n", "|"));
		return r;
	}

	static string get (Dictionary<string, string> d, string k) {
		string v;
		if (d.TryGetValue (k, out v)) {
			return v;
		}
		return "";
	}
}
