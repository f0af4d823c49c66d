using System;
using System.Collections.Generic;
using SD = System.Drawing;

/// <summary>
/// A monospace font sized from the canvas: a line of getHeight () pixels, a half-width
/// character at most getHeight () / 2 pixels wide (the width the window library gives a byte).
/// </summary>
internal class DJFont {
	/// <summary>
	/// The shorter side of the canvas in pixels.
	/// </summary>
	public static int m_iScr;
	public SD.Font m_font;
	private int m_iHeight;
	private static readonly Dictionary<int, DJFont> m_cache = new Dictionary<int, DJFont> ();
	private static SD.FontFamily m_family;

	private DJFont (int h) {
		m_iHeight = h;
		SD.FontFamily ff = getFamily ();
		float em = ff.GetEmHeight (SD.FontStyle.Regular);
		float ls = ff.GetLineSpacing (SD.FontStyle.Regular);
		// The line fits in h pixels...
		float size = h * em / ls;
		using (SD.Bitmap b = new SD.Bitmap (1, 1))
		using (SD.Graphics g = SD.Graphics.FromImage (b))
		using (SD.Font f = new SD.Font (ff, size, SD.GraphicsUnit.Pixel)) {
			// ...and ten half-width characters in 5 h pixels.
			float w = g.MeasureString ("MMMMMMMMMM", f, 100000, SD.StringFormat.GenericTypographic).Width;
			if (w > h * 5) {
				size = size * h * 5 / w;
			}
		}
		m_font = new SD.Font (ff, size, SD.GraphicsUnit.Pixel);
	}

	/// <summary>
	/// The first installed of a few monospace fonts, else the system's generic monospace.
	/// </summary>
	private static SD.FontFamily getFamily () {
		if (m_family != null) {
			return m_family;
		}
		string[] sa = { "DejaVu Sans Mono", "Consolas", "Noto Sans Mono", "Courier New" };
		foreach (string s in sa) {
			try {
				SD.FontFamily ff = new SD.FontFamily (s);
				// Mono gives a substitute instead of failing for a missing family.
				if (ff.Name == s) {
					m_family = ff;
					return ff;
				}
				ff.Dispose ();
			} catch (ArgumentException) {
			}
		}
		m_family = SD.FontFamily.GenericMonospace;
		return m_family;
	}

	/// <summary>
	/// 3 normal (about m_iScr / 20 pixels a line), 2 small (/ 24), 1 tiny (/ 30).
	/// </summary>
	public static DJFont getFont (int n) {
		int d;
		switch (n) {
		case 1:
			d = 30;
			break;
		case 2:
			d = 24;
			break;
		default:
			d = 20;
			break;
		}
		int h = System.Math.Max (m_iScr / d, 8);
		DJFont f;
		if (!m_cache.TryGetValue (h, out f)) {
			f = new DJFont (h);
			m_cache [h] = f;
		}
		return f;
	}

	/// <summary>
	/// The line height in pixels.
	/// </summary>
	public int getHeight () {
		return m_iHeight;
	}
}
