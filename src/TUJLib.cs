using System;

/// <summary>
/// The game's helper library: array helpers (resize with a fill value, append, reverse, union,
/// duplicate removal, search), geometry on (y, x) and (z, y, x) integer points with angles in
/// degrees 0..359 measured as atan2 (y, x), and bit/byte helpers for packed sbyte arrays.
/// Crossing points come back as {divisor, y * divisor, x * divisor} so that they stay exact.
/// </summary>
internal class TUJLib {
	/******** 配列 ********/
	static T[] resize<T> (T[] a, int n, T fill) {
		T[] b;
		int i, m;
		if (n < 0) {
			n = 0;
		}
		b = new T [n];
		m = 0;
		if (a != null) {
			m = a.Length < n ? a.Length : n;
			Array.Copy (a, b, m);
		}
		for (i = m;i < n;i++) {
			b [i] = fill;
		}
		return b;
	}

	/// <summary>
	/// A copy of a with n entries: existing entries are kept, new ones are set to fill.
	/// A null a counts as empty.
	/// </summary>
	public static sbyte[] arrayresize (sbyte[] a, int n, int fill = 0) {
		return resize (a, n, (sbyte) fill);
	}

	public static short[] arrayresize (short[] a, int n, int fill = 0) {
		return resize (a, n, (short) fill);
	}

	public static int[] arrayresize (int[] a, int n, int fill = 0) {
		return resize (a, n, fill);
	}

	public static long[] arrayresize (long[] a, int n, long fill = 0) {
		return resize (a, n, fill);
	}

	/// <summary>
	/// a with v appended (a new array; a null a counts as empty).
	/// </summary>
	public static int[] arrayadd (int[] a, int v) {
		int n = a == null ? 0 : a.Length;
		return resize (a, n + 1, v);
	}

	/// <summary>
	/// a followed by b, duplicates kept. Either may be null; the result is null only when both are.
	/// </summary>
	public static int[] arrayadd (int[] a, int[] b) {
		int[] c;
		if (a == null && b == null) {
			return null;
		}
		if (a == null) {
			return (int[]) b.Clone ();
		}
		if (b == null) {
			return (int[]) a.Clone ();
		}
		c = resize (a, a.Length + b.Length, 0);
		Array.Copy (b, 0, c, a.Length, b.Length);
		return c;
	}

	/// <summary>
	/// A new array with the entries of a in the opposite order.
	/// </summary>
	public static int[] arrayreverse (int[] a) {
		int[] b;
		int i;
		if (a == null) {
			return null;
		}
		b = new int [a.Length];
		for (i = 0;i < a.Length;i++) {
			b [i] = a [a.Length - 1 - i];
		}
		return b;
	}

	/// <summary>
	/// The entries of a with repeats removed; the first of each value is kept, in order.
	/// </summary>
	public static int[] eraseRepeat (int[] a) {
		int[] b;
		int i, n;
		if (a == null) {
			return null;
		}
		b = new int [a.Length];
		n = 0;
		for (i = 0;i < a.Length;i++) {
			if (indexOf (b, n, a [i]) == -1) {
				b [n] = a [i];
				n++;
			}
		}
		return resize (b, n, 0);
	}

	/// <summary>
	/// The union of a and b: every value of a, then every value of b, each only once. Either may
	/// be null (empty); the result is null only when both are, otherwise it may be empty.
	/// </summary>
	public static int[] composeArray (int[] a, int[] b) {
		return eraseRepeat (arrayadd (a, b));
	}

	/// <summary>
	/// The index of the first v in a, or -1 (also for a null a).
	/// </summary>
	public static int searchIndex (int[] a, int v) {
		if (a == null) {
			return -1;
		}
		return indexOf (a, a.Length, v);
	}

	static int indexOf (int[] a, int n, int v) {
		int i;
		for (i = 0;i < n;i++) {
			if (a [i] == v) {
				return i;
			}
		}
		return -1;
	}

	/******** 数 ********/
	public static int abs (int a) {
		return a < 0 ? -a : a;
	}

	public static long abs (long a) {
		return a < 0 ? -a : a;
	}

	/// <summary>
	/// -1, 0 or 1.
	/// </summary>
	public static int getSign (int a) {
		if (a > 0) {
			return 1;
		}
		if (a < 0) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// The greatest common divisor of |a| and |b|. A zero part gives the other one
	/// (getGCD (200, 0) is 200); both zero gives 1 so that dividing by it is always safe.
	/// </summary>
	public static int getGCD (int a, int b) {
		int t;
		a = abs (a);
		b = abs (b);
		while (b != 0) {
			t = a % b;
			a = b;
			b = t;
		}
		if (a == 0) {
			return 1;
		}
		return a;
	}

	public static float sqrt_f (double a) {
		if (a <= 0) {
			return 0;
		}
		return (float) System.Math.Sqrt (a);
	}

	/******** 角度 ********/
	/// <summary>
	/// The direction of the vector (y, x) in whole degrees 0..359, as atan2 (y, x) rounded to the
	/// nearest degree: (0, 1) is 0, (1, 0) is 90, (0, -1) is 180, (1, 2) is 27.
	/// The zero vector has no direction and gives -1.
	/// </summary>
	public static int getAngleYX360 (int y, int x) {
		int d;
		if (y == 0 && x == 0) {
			return -1;
		}
		d = (int) System.Math.Floor (System.Math.Atan2 (y, x) * 180.0 / System.Math.PI + 0.5);
		d %= 360;
		if (d < 0) {
			d += 360;
		}
		return d;
	}

	/// <summary>
	/// getAngleYX360 of a {y, x} vector; -1 for null.
	/// </summary>
	public static int getAngleYX360 (int[] yx) {
		if (yx == null) {
			return -1;
		}
		return getAngleYX360 (yx [0], yx [1]);
	}

	/// <summary>
	/// atan2 (y, x) in degrees, -180..180, not rounded (used for 3D rotations and slopes).
	/// </summary>
	public static float getAngle (int y, int x) {
		if (y == 0 && x == 0) {
			return 0;
		}
		return (float) (System.Math.Atan2 (y, x) * 180.0 / System.Math.PI);
	}

	/// <summary>
	/// getAngle of the vector from (fy, fx) to (ty, tx).
	/// </summary>
	public static float getAngle (int fy, int fx, int ty, int tx) {
		return getAngle (ty - fy, tx - fx);
	}

	/// <summary>
	/// Degrees to the nearest of the 16 headings 0..15 (sixteenths of a turn): 0..11 is 0,
	/// 12..33 is 1, 90 is 4, 349..359 is 0 again.
	/// </summary>
	public static int getAngle16from360 (int d) {
		d %= 360;
		if (d < 0) {
			d += 360;
		}
		return ((d * 16 + 180) / 360) % 16;
	}

	/// <summary>
	/// The angle between two line directions, 0..90: opposite directions count as the same
	/// line (diffAngle90 (0, 180) is 0, (10, 350) is 20, (0, 100) is 80).
	/// </summary>
	public static int diffAngle90 (int a, int b) {
		int d = abs (a - b) % 180;
		if (d > 90) {
			d = 180 - d;
		}
		return d;
	}

	/// <summary>
	/// The angle between two directions, 0..180 (diffAngle360 (10, 350) is 20).
	/// </summary>
	public static int diffAngle360 (int a, int b) {
		int d = abs (a - b) % 360;
		if (d > 180) {
			d = 360 - d;
		}
		return d;
	}

	/******** 長さ ********/
	static int round (double a) {
		return (int) System.Math.Floor (a + 0.5);
	}

	/// <summary>
	/// The distance from (fy, fx) to (ty, tx), rounded to the nearest integer.
	/// </summary>
	public static int getLength (int fy, int fx, int ty, int tx) {
		double y = (double) ty - fy;
		double x = (double) tx - fx;
		return round (System.Math.Sqrt (y * y + x * x));
	}

	/// <summary>
	/// The distance from (fz, fy, fx) to (tz, ty, tx), rounded to the nearest integer.
	/// </summary>
	public static int getLength (int fz, int fy, int fx, int tz, int ty, int tx) {
		double z = (double) tz - fz;
		double y = (double) ty - fy;
		double x = (double) tx - fx;
		return round (System.Math.Sqrt (z * z + y * y + x * x));
	}

	/// <summary>
	/// The exact distance between the points a and b ({y, x} or {z, y, x}), not rounded.
	/// </summary>
	public static float getLength_f (int[] a, int[] b) {
		double s = 0;
		int i;
		int n = a.Length < b.Length ? a.Length : b.Length;
		for (i = 0;i < n;i++) {
			double d = (double) b [i] - a [i];
			s += d * d;
		}
		return (float) System.Math.Sqrt (s);
	}

	static double length (int[] v) {
		double s = 0;
		int i;
		for (i = 0;i < v.Length;i++) {
			s += (double) v [i] * v [i];
		}
		return System.Math.Sqrt (s);
	}

	/******** ベクトル ********/
	/// <summary>
	/// The point l units from a along the direction v: a + v * l / |v|, where |v| is the rounded
	/// length as getLength gives it (so it agrees with Rail.getPosRZ/Y/X); truncated like them.
	/// </summary>
	public static int[] addVector (int[] a, int[] v, int l) {
		int[] r;
		int i;
		long n;
		if (a == null || v == null) {
			return null;
		}
		r = new int [a.Length];
		n = round (length (v));
		for (i = 0;i < a.Length;i++) {
			r [i] = a [i];
			if (n != 0 && i < v.Length) {
				r [i] += (int) ((long) v [i] * l / n);
			}
		}
		return r;
	}

	/// <summary>
	/// The point f units from a along the direction v: a + v * f / |v| with the exact length,
	/// rounded to the nearest integer so that a point found with getLength_f comes back exactly.
	/// </summary>
	public static int[] addVector_f (int[] a, int[] v, float f) {
		int[] r;
		int i;
		double n;
		if (a == null || v == null) {
			return null;
		}
		r = new int [a.Length];
		n = length (v);
		for (i = 0;i < a.Length;i++) {
			r [i] = a [i];
			if (n != 0 && i < v.Length) {
				r [i] += round (v [i] * (double) f / n);
			}
		}
		return r;
	}

	/// <summary>
	/// a - b, per component.
	/// </summary>
	public static int[] subVector (int[] a, int[] b) {
		int[] r;
		int i;
		if (a == null || b == null) {
			return null;
		}
		r = new int [a.Length < b.Length ? a.Length : b.Length];
		for (i = 0;i < r.Length;i++) {
			r [i] = a [i] - b [i];
		}
		return r;
	}

	/// <summary>
	/// 1 when a and b are the same vector, -1 when b is exactly -a, otherwise 0 (also for null or
	/// differing sizes). Reduced directions compare as collinear this way in either orientation.
	/// </summary>
	public static int compareVector (int[] a, int[] b) {
		int i;
		byte same = 1, opp = 1;
		if (a == null || b == null || a.Length != b.Length) {
			return 0;
		}
		for (i = 0;i < a.Length;i++) {
			if (a [i] != b [i]) {
				same = 0;
			}
			if (a [i] != -b [i]) {
				opp = 0;
			}
		}
		if (same != 0) {
			return 1;
		}
		if (opp != 0) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Divides v in place by the GCD of its components' absolute values and returns it:
	/// {4, 50, 100} becomes {2, 25, 50}, {0, 200, 100} becomes {0, 2, 1}. The zero vector is left.
	/// </summary>
	public static int[] reduction (int[] v) {
		int g = 0;
		int i;
		if (v == null) {
			return null;
		}
		for (i = 0;i < v.Length;i++) {
			g = g == 0 ? abs (v [i]) : getGCD (g, v [i]);
		}
		if (g > 1) {
			for (i = 0;i < v.Length;i++) {
				v [i] /= g;
			}
		}
		return v;
	}

	/// <summary>
	/// The midpoint of a and b, per component (integer division).
	/// </summary>
	public static int[] getCenter (int[] a, int[] b) {
		int[] r;
		int i;
		if (a == null || b == null) {
			return null;
		}
		r = new int [a.Length < b.Length ? a.Length : b.Length];
		for (i = 0;i < r.Length;i++) {
			r [i] = (a [i] + b [i]) / 2;
		}
		return r;
	}

	/// <summary>
	/// 1 when the {y, x} vectors a and b lie along one line (either orientation), else 0.
	/// </summary>
	public static byte isParallel (int[] a, int[] b) {
		if (a == null || b == null) {
			return 0;
		}
		if ((long) a [0] * b [1] == (long) a [1] * b [0]) {
			return 1;
		}
		return 0;
	}

	/******** 線分 ********/
	/// <summary>
	/// 1 when (y, x) lies on the segment from (fy, fx) to (ty, tx), ends included, else 0.
	/// </summary>
	public static byte isPointOnLine_yx (int y, int x, int fy, int fx, int ty, int tx) {
		long c = ((long) ty - fy) * ((long) x - fx) - ((long) tx - fx) * ((long) y - fy);
		if (c != 0) {
			return 0;
		}
		if (y < System.Math.Min (fy, ty) || y > System.Math.Max (fy, ty)) {
			return 0;
		}
		if (x < System.Math.Min (fx, tx) || x > System.Math.Max (fx, tx)) {
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// The foot of the perpendicular from (y, x) to the line through (fy, fx) and (ty, tx), as
	/// {d, y * d, x * d} with d &gt; 0 (the point is (r[1] / r[0], r[2] / r[0])).
	/// A zero-length line gives (fy, fx).
	/// </summary>
	public static long[] getPointOfSlant_yx (int y, int x, int fy, int fx, int ty, int tx) {
		long ry = (long) ty - fy;
		long rx = (long) tx - fx;
		long d = ry * ry + rx * rx;
		long t;
		long[] r = new long [3];
		if (d == 0) {
			r [0] = 1;
			r [1] = fy;
			r [2] = fx;
			return r;
		}
		t = ((long) y - fy) * ry + ((long) x - fx) * rx;
		r [0] = d;
		r [1] = fy * d + ry * t;
		r [2] = fx * d + rx * t;
		return r;
	}

	/// <summary>
	/// The crossing point of segment A (ay, ax)-(by, bx) with segment B (cy, cx)-(dy, dx), ends
	/// included, as {d, y * d, x * d} with d &gt; 0; null when they do not cross or are
	/// parallel (a zero-length segment never crosses).
	/// </summary>
	public static long[] getCrossOfSegment (int ay, int ax, int by, int bx, int cy, int cx, int dy, int dx) {
		long ry = (long) by - ay;
		long rx = (long) bx - ax;
		long sy = (long) dy - cy;
		long sx = (long) dx - cx;
		long qy = (long) cy - ay;
		long qx = (long) cx - ax;
		long den = ry * sx - rx * sy;
		long tn = qy * sx - qx * sy;
		long un = qy * rx - qx * ry;
		long[] r;
		if (den == 0) {
			return null;
		}
		if (den < 0) {
			den = -den;
			tn = -tn;
			un = -un;
		}
		if (tn < 0 || tn > den || un < 0 || un > den) {
			return null;
		}
		r = new long [3];
		r [0] = den;
		r [1] = ay * den + ry * tn;
		r [2] = ax * den + rx * tn;
		return r;
	}

	/// <summary>
	/// Where the segment (sy, sx)-(ey, ex) crosses the border of the rectangle with corners
	/// (fy, fx) and (ty, tx): one crossing per edge it meets, three entries each as
	/// getCrossOfSegment gives them, ordered from (sy, sx) towards (ey, ex) (entry first, then
	/// exit). A crossing at a corner appears once for each of its two edges, side by side.
	/// Null when the segment does not meet the border.
	/// </summary>
	public static long[] getCrossOfRect (int fy, int fx, int ty, int tx, int sy, int sx, int ey, int ex) {
		long[] r = new long [12];
		double[] k = new double [4];
		long[] t;
		int[] e = {fy, fx, fy, tx, fy, fx, ty, fx, ty, fx, ty, tx, fy, tx, ty, tx};
		int i, j, n;
		double p;
		n = 0;
		for (i = 0;i < 4;i++) {
			t = getCrossOfSegment (e [i * 4], e [i * 4 + 1], e [i * 4 + 2], e [i * 4 + 3], sy, sx, ey, ex);
			if (t == null) {
				continue;
			}
			// Inserted by the distance along the segment, so the crossings follow its direction.
			p = ((double) t [1] / t [0] - sy) * ((double) ey - sy) + ((double) t [2] / t [0] - sx) * ((double) ex - sx);
			for (j = n;j > 0 && k [j - 1] > p;j--) {
				k [j] = k [j - 1];
				Array.Copy (r, j * 3 - 3, r, j * 3, 3);
			}
			k [j] = p;
			Array.Copy (t, 0, r, j * 3, 3);
			n++;
		}
		if (n == 0) {
			return null;
		}
		return resize (r, n * 3, 0L);
	}

	/******** ビット・バイト ********/
	/// <summary>
	/// Bit i of the packed array a, low bit first (the layout MainCanvas.setABit writes): 0 or 1.
	/// </summary>
	public static byte toBitFromASB (sbyte[] a, int i) {
		return (byte) ((a [i / 8] >> (i % 8)) & 1);
	}

	/// <summary>
	/// Writes the bytes of s into dst from off, at most len of them, and fills the rest of the
	/// len-byte field with NUL.
	/// </summary>
	public static void toByteAryNull (sbyte[] dst, int off, J_String s, int len) {
		sbyte[] b = s == null ? new sbyte [0] : s.getBytes ();
		int i;
		for (i = 0;i < len && off + i < dst.Length;i++) {
			dst [off + i] = i < b.Length ? b [i] : (sbyte) 0;
		}
	}
}

