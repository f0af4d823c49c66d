using System;

/// <summary>
/// The game's integer maths (it stands in for System.Math in the game's code): sqrt is the
/// integer square root.
/// </summary>
internal class Math {
	/// <summary>
	/// The integer square root: the largest r with r * r &lt;= a (sqrt (10) is 3); 0 for a &lt;= 0.
	/// </summary>
	public static int sqrt (int a) {
		long r;
		if (a <= 0) {
			return 0;
		}
		r = (long) System.Math.Sqrt ((double) a);
		while (r * r > a) {
			r--;
		}
		while ((r + 1) * (r + 1) <= a) {
			r++;
		}
		return (int) r;
	}
}

/// <summary>
/// Sine and cosine of an angle in degrees. Whole multiples of 90 give exact 0, 1 and -1, so
/// positions stepped along the axes do not drift by rounding.
/// </summary>
internal class FastMath {
	public static float sin (float d) {
		return (float) sinD (d);
	}

	public static float cos (float d) {
		return (float) sinD ((double) d + 90.0);
	}

	public static float sin (double d) {
		return (float) sinD (d);
	}

	public static float cos (double d) {
		return (float) sinD (d + 90.0);
	}

	static double sinD (double d) {
		d %= 360.0;
		if (d < 0) {
			d += 360.0;
		}
		if (d == 0 || d == 180) {
			return 0;
		}
		if (d == 90) {
			return 1;
		}
		if (d == 270) {
			return -1;
		}
		return System.Math.Sin (d * System.Math.PI / 180.0);
	}
}
