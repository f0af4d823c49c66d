using System;
using System.Text;

/// <summary>
/// The game's string: a byte string (UTF-8 where it is shown). Built from NUL-ended sbyte* or
/// sbyte[] data, and from plain text for the messages of the start-up code.
/// </summary>
internal class J_String {
	public sbyte[] m_sba;

	public J_String () {
		m_sba = new sbyte [0];
	}

	public unsafe J_String (sbyte* s) {
		op_Assign (s);
	}

	/// <summary>
	/// A fixed-size field: the string ends at the first NUL or at the end of the array.
	/// </summary>
	public J_String (sbyte[] a) : this (a, 0, strlen (a, 0, a.Length)) {
	}

	public J_String (sbyte[] a, int off, int len) {
		m_sba = new sbyte [len];
		Array.Copy (a, off, m_sba, 0, len);
	}

	public J_String (J_String s) {
		m_sba = (sbyte[]) s.m_sba.Clone ();
	}

	public J_String (string s) {
		byte[] b = Encoding.UTF8.GetBytes (s);
		m_sba = new sbyte [b.Length];
		Buffer.BlockCopy (b, 0, m_sba, 0, b.Length);
	}

	public static int strlen (sbyte[] a, int off, int len) {
		int i;
		for (i = 0;i < len && off + i < a.Length;i++) {
			if (a [off + i] == 0) {
				break;
			}
		}
		return i;
	}

	public unsafe void op_Assign (sbyte* s) {
		int n = 0;
		while (s [n] != 0) {
			n++;
		}
		m_sba = new sbyte [n];
		for (int i = 0;i < n;i++) {
			m_sba [i] = s [i];
		}
	}

	public sbyte[] getBytes () {
		return (sbyte[]) m_sba.Clone ();
	}

	public int length () {
		return ToString ().Length;
	}

	public override string ToString () {
		byte[] b = new byte [m_sba.Length];
		Buffer.BlockCopy (m_sba, 0, b, 0, b.Length);
		return Encoding.UTF8.GetString (b);
	}
}
