using System;
using System.IO;

/// <summary>
/// The head of a request to the game's server: lines key=value (id, pass, apl, cmd, prm), then a
/// blank line; the body data (a save, a ranking entry) follows it.
/// </summary>
internal class TUFile {
	/// <summary>
	/// a = "id=..\npass=..\napl=..\ncmd=..\nprm=..\n\n" from the bytes of each string (null as empty).
	/// </summary>
	public static void getPostHed (ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm) {
		MemoryStream ms = new MemoryStream ();
		addLine (ms, "id=", id);
		addLine (ms, "pass=", pass);
		addLine (ms, "apl=", apl);
		addLine (ms, "cmd=", cmd);
		addLine (ms, "prm=", prm);
		ms.WriteByte ((byte) '\n');
		byte[] ub = ms.ToArray ();
		// A real sbyte[] (a byte[] cast through Array would break Array.Copy into sbyte[]).
		sbyte[] b = new sbyte [ub.Length];
		Buffer.BlockCopy (ub, 0, b, 0, ub.Length);
		a = new J_String (b, 0, b.Length);
	}

	static void addLine (MemoryStream ms, string key, J_String v) {
		int i;
		for (i = 0;i < key.Length;i++) {
			ms.WriteByte ((byte) key [i]);
		}
		if (v != null) {
			ms.Write ((byte[]) (Array) v.m_sba, 0, v.m_sba.Length);
		}
		ms.WriteByte ((byte) '\n');
	}
}
