using System;

/// <summary>
/// The texts of the window library, 1024 slots: a box (y, x, W height, V width, relative to
/// its window), a foreground colour (-1: free slot), a background colour (-1: none) and a
/// string.
/// </summary>
internal class TUW_Text {
	public static int[] m_iaY;
	public static int[] m_iaX;
	public static int[] m_iaW;
	public static int[] m_iaV;
	public static int[] m_iaFC;
	public static int[] m_iaBC;
	public static J_String[] m_sa;
	public static TUGrph m_tug;
	/// <summary>
	/// 1 while a text's colours are swapped.
	/// </summary>
	private static byte[] m_baSwap;
	/// <summary>
	/// 1 while a text without background is swapped: swapping back gives the -1 again.
	/// </summary>
	private static byte[] m_baNoBC;

	static TUW_Text () {
		m_iaY = new int [1024];
		m_iaX = new int [1024];
		m_iaW = new int [1024];
		m_iaV = new int [1024];
		m_iaFC = new int [1024];
		m_iaBC = new int [1024];
		m_sa = new J_String [1024];
		m_baSwap = new byte [1024];
		m_baNoBC = new byte [1024];
		for (int i = 0;i < 1024;i++) {
			m_iaFC [i] = -1;
			m_iaBC [i] = -1;
		}
	}

	/// <summary>
	/// A new text in the first free slot; its index, or -1 when all are used.
	/// </summary>
	public static int add (int y, int x, int w, int v, int fc, int bc, J_String s) {
		for (int i = 0;i < 1024;i++) {
			if (m_iaFC [i] == -1) {
				m_iaY [i] = y;
				m_iaX [i] = x;
				m_iaW [i] = w;
				m_iaV [i] = v;
				// -1 marks a free slot, so a used one never holds it.
				m_iaFC [i] = fc & 0xFFFFFF;
				m_iaBC [i] = bc;
				m_sa [i] = s;
				m_baSwap [i] = 0;
				m_baNoBC [i] = 0;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Swaps the foreground and background colours of text t (the menu highlight).
	/// </summary>
	public static void swapColor (int t) {
		swapColor (t, -1);
	}

	/// <summary>
	/// Swaps the colours of text t; a text without background takes wc (its window's colour)
	/// as background for the swap, or the inverse of its foreground when the window has none.
	/// </summary>
	internal static void swapColor (int t, int wc) {
		if (t < 0 || t >= 1024 || m_iaFC [t] == -1) {
			return;
		}
		int f = m_iaFC [t];
		int b = m_iaBC [t];
		if (b < 0) {
			b = wc;
			if (b < 0 || (b & 0xFFFFFF) == f) {
				b = f ^ 0xFFFFFF;
			}
			b &= 0xFFFFFF;
			m_baNoBC [t] = 1;
			m_baSwap [t] = 0;
		}
		m_iaFC [t] = b;
		m_iaBC [t] = f;
		m_baSwap [t] ^= 1;
		if (m_baSwap [t] == 0 && m_baNoBC [t] != 0) {
			m_iaBC [t] = -1;
			m_baNoBC [t] = 0;
		}
	}

	/// <summary>
	/// Sets the foreground colour of text t; while its colours are swapped, the one shown as
	/// background, so that swapping back shows it as the foreground.
	/// </summary>
	internal static void setFC (int t, int fc) {
		if (t < 0 || t >= 1024 || m_iaFC [t] == -1) {
			return;
		}
		// -1 would mark the slot free.
		fc &= 0xFFFFFF;
		if (m_baSwap [t] != 0) {
			m_iaBC [t] = fc;
		} else {
			m_iaFC [t] = fc;
		}
	}

	/// <summary>
	/// Draws text t in a window whose top left is wy, wx: the box in the background colour
	/// (unless -1), then the string in the foreground colour at the box's top left.
	/// </summary>
	public static void put (int t, int wy, int wx) {
		if (t < 0 || t >= 1024 || m_iaFC [t] == -1 || m_tug == null || m_tug.m_g == null) {
			return;
		}
		int y = wy + m_iaY [t];
		int x = wx + m_iaX [t];
		if (m_iaBC [t] != -1) {
			m_tug.setColor (m_iaBC [t]);
			m_tug.m_g.fillRect (x, y, m_iaV [t], m_iaW [t]);
		}
		if (m_sa [t] != null) {
			m_tug.setColor (m_iaFC [t]);
			m_tug.m_g.drawString (m_sa [t], x, y);
		}
	}
}
