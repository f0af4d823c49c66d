// Stand-in for the Mascot-style 3D renderer, which is not rebuilt: nothing is drawn.
// Primitive holds real vertex, colour and normal arrays, because the game writes into them.
using System;

/// <summary>
/// A set of count points (type 1), lines (2), triangles (3) or quads (4) for the stand-in
/// renderer: type * 3 vertex ints, one colour and 3 normal ints per primitive.
/// </summary>
internal class Primitive {
	public int m_iType;
	public int m_iParam;
	public int m_iCount;
	public int[] m_iaVertex;
	public int[] m_iaColor;
	public int[] m_iaNormal;

	public Primitive (int type, int param, int count) {
		m_iType = type;
		m_iParam = param;
		m_iCount = count;
		m_iaVertex = new int [count * type * 3];
		m_iaColor = new int [count];
		m_iaNormal = new int [count * 3];
	}

	public int getPrimitiveType () {
		return m_iType;
	}

	public int size () {
		return m_iCount;
	}

	public int[] getVertexArray () {
		return m_iaVertex;
	}

	public int[] getColorArray () {
		return m_iaColor;
	}

	public int[] getNormalArray () {
		return m_iaNormal;
	}

	/// <summary>
	/// Scales the 3-vector at a[off..off+2] to length 4096 (fixed point 1.0); a zero vector stays zero.
	/// </summary>
	public static void normalize (int[] a, int off) {
		double x = a [off];
		double y = a [off + 1];
		double z = a [off + 2];
		double l = System.Math.Sqrt (x * x + y * y + z * z);
		if (l == 0) {
			return;
		}
		a [off] = (int) System.Math.Round (x * 4096 / l);
		a [off + 1] = (int) System.Math.Round (y * 4096 / l);
		a [off + 2] = (int) System.Math.Round (z * 4096 / l);
	}
}
