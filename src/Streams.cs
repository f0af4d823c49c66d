using System;
using System.IO;

/// <summary>
/// Java-style big-endian writer over a System.IO.Stream (save files and request bodies).
/// </summary>
internal class DataOutputStream {
	public Stream m_st;

	public DataOutputStream (Stream st) {
		m_st = st;
	}

	public void writeByte (int v) {
		m_st.WriteByte ((byte) v);
	}

	public void writeShort (int v) {
		writeByte (v >> 8);
		writeByte (v);
	}

	public void writeInt (int v) {
		writeByte (v >> 24);
		writeByte (v >> 16);
		writeByte (v >> 8);
		writeByte (v);
	}

	public void writeLong (long v) {
		writeInt ((int) (v >> 32));
		writeInt ((int) v);
	}

	public void write (sbyte[] b, int off, int len) {
		m_st.Write ((byte[]) (Array) b, off, len);
	}

	public void flush () {
		m_st.Flush ();
	}

	public void close () {
		m_st.Close ();
	}
}

/// <summary>
/// Reads bytes from a System.IO.Stream: read fills an array as far as the stream goes.
/// </summary>
internal class InputStream {
	public Stream m_st;

	public InputStream (Stream st) {
		m_st = st;
	}

	/// <summary>
	/// Reads up to b.Length bytes, waiting for more until b is full or the stream ends;
	/// returns how many were read (0 at the end of the stream).
	/// </summary>
	public int read (sbyte[] b) {
		int n = 0;
		int r;
		byte[] ub = (byte[]) (Array) b;
		while (n < b.Length) {
			r = m_st.Read (ub, n, b.Length - n);
			if (r <= 0) {
				break;
			}
			n += r;
		}
		return n;
	}

	public void close () {
		m_st.Close ();
	}
}

/// <summary>
/// Java-style big-endian reader over a System.IO.Stream; readX throws EndOfStreamException at the end.
/// </summary>
internal class DataInputStream : InputStream {
	public DataInputStream (Stream st) : base (st) {
	}

	public sbyte readByte () {
		int v = m_st.ReadByte ();
		if (v < 0) {
			throw new EndOfStreamException ();
		}
		return (sbyte) v;
	}

	public short readShort () {
		int v = (readByte () & 0xFF) << 8;
		v |= readByte () & 0xFF;
		return (short) v;
	}

	public int readInt () {
		int v = (readShort () & 0xFFFF) << 16;
		v |= readShort () & 0xFFFF;
		return v;
	}

	public long readLong () {
		long v = ((long) readInt ()) << 32;
		v |= readInt () & 0xFFFFFFFFL;
		return v;
	}
}
