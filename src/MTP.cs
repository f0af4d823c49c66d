using System;

/// <summary>
/// One named save array: the name and exactly one of sb, sw, sdw, sqw (the other three null).
/// SPWrite writes the name and that array; SPRead reads them back into it.
/// </summary>
internal class MTP {
	public J_String m_sName;
	public sbyte[] sb;
	public short[] sw;
	public int[] sdw;
	public long[] sqw;

	public MTP (string name, sbyte[] a) {
		m_sName = new J_String (name);
		sb = a;
	}

	public MTP (string name, short[] a) {
		m_sName = new J_String (name);
		sw = a;
	}

	public MTP (string name, int[] a) {
		m_sName = new J_String (name);
		sdw = a;
	}

	public MTP (string name, long[] a) {
		m_sName = new J_String (name);
		sqw = a;
	}

	/// <summary>
	/// Bytes of the data (not counting the name or the length prefix).
	/// </summary>
	public int size () {
		if (sb != null) {
			return sb.Length;
		}
		if (sw != null) {
			return sw.Length * 2;
		}
		if (sdw != null) {
			return sdw.Length * 4;
		}
		if (sqw != null) {
			return sqw.Length * 8;
		}
		return 0;
	}
}
