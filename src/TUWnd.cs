using System;

/// <summary>
/// The windows of the window library, 256 slots: y, x, W (height), V (width), a background
/// colour (-1 none, -2 free slot) and up to 256 texts each (m_iaT [n * 256 + i]: a TUW_Text
/// index, -1 free), drawn through m_tug.
/// </summary>
internal class TUWnd {
	public static int[] m_iaY;
	public static int[] m_iaX;
	public static int[] m_iaW;
	public static int[] m_iaV;
	public static int[] m_iaC;
	public static int[] m_iaT;
	public static TUGrph m_tug;

	/// <summary>
	/// Every window and text slot free.
	/// </summary>
	public static void init () {
		m_iaY = new int [256];
		m_iaX = new int [256];
		m_iaW = new int [256];
		m_iaV = new int [256];
		m_iaC = new int [256];
		m_iaT = new int [256 * 256];
		for (int i = 0;i < 256;i++) {
			m_iaC [i] = -2;
		}
		for (int i = 0;i < 256 * 256;i++) {
			m_iaT [i] = -1;
		}
		for (int i = 0;i < 1024;i++) {
			TUW_Text.m_iaFC [i] = -1;
			TUW_Text.m_iaBC [i] = -1;
			TUW_Text.m_sa [i] = null;
		}
	}

	/// <summary>
	/// A new window without texts in the first free slot; its index, or -1 when all are used.
	/// </summary>
	public static int add (int y, int x, int w, int v, int c) {
		if (m_iaC == null) {
			init ();
		}
		for (int n = 0;n < 256;n++) {
			if (m_iaC [n] == -2) {
				m_iaY [n] = y;
				m_iaX [n] = x;
				m_iaW [n] = w;
				m_iaV [n] = v;
				// -2 marks a free slot, so a used one never holds it.
				m_iaC [n] = c == -2 ? -1 : c;
				for (int i = 0;i < 256;i++) {
					m_iaT [n * 256 + i] = -1;
				}
				return n;
			}
		}
		return -1;
	}

	/// <summary>
	/// The TUW_Text index of text i of window n, or -1.
	/// </summary>
	public static int getText (int n, int i) {
		if (n < 0 || n >= 256 || i < 0 || i >= 256) {
			return -1;
		}
		return m_iaT [n * 256 + i];
	}

	/// <summary>
	/// The number of texts of window n (they fill the slots from 0).
	/// </summary>
	public static int getTextCount (int n) {
		int i = 0;
		while (getText (n, i) != -1) {
			i++;
		}
		return i;
	}

	/// <summary>
	/// Draws window n: its background (unless -1), then its texts relative to its top left.
	/// </summary>
	public static void put (int n) {
		if (n < 0 || n >= 256 || m_iaC [n] == -2 || m_tug == null || m_tug.m_g == null) {
			return;
		}
		if (m_iaC [n] != -1) {
			m_tug.setColor (m_iaC [n]);
			m_tug.m_g.fillRect (m_iaX [n], m_iaY [n], m_iaV [n], m_iaW [n]);
		}
		for (int i = 0;i < 256;i++) {
			int t = m_iaT [n * 256 + i];
			if (t != -1) {
				TUW_Text.put (t, m_iaY [n], m_iaX [n]);
			}
		}
	}

	/// <summary>
	/// Sets the string of text i of window n (its box keeps its size).
	/// </summary>
	public static void setString (int n, int i, J_String s) {
		int t = getText (n, i);
		if (t == -1) {
			return;
		}
		TUW_Text.m_sa [t] = s == null ? null : new J_String (s);
	}

	/// <summary>
	/// Sets the string of text i of window n and fits the text's width to it, as
	/// TUWnd2.addText sizes a new text (6 font units a byte).
	/// </summary>
	public static void setStringFit (int n, int i, J_String s) {
		int t = getText (n, i);
		if (t == -1) {
			return;
		}
		setString (n, i, s);
		int len = s == null ? 0 : s.getBytes ().Length;
		TUW_Text2.m_iaVV [t] = System.Math.Min (len * 6, 4095) | 8192;
		TUW_Text2._wm_size_main (t);
	}

	public static void setTextFC (int n, int i, int fc) {
		int t = getText (n, i);
		if (t == -1) {
			return;
		}
		TUW_Text.setFC (t, fc);
	}

	public static void setY (int n, int y) {
		m_iaY [n] = y;
	}

	/// <summary>
	/// Swaps the colours of text i of window n (the menu highlight); a text without background
	/// takes the window's colour as its background for the swap.
	/// </summary>
	public static void swapTextColor (int n, int i) {
		int t = getText (n, i);
		if (t == -1) {
			return;
		}
		TUW_Text.swapColor (t, m_iaC [n]);
	}
}
