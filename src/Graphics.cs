using System;
using SD = System.Drawing;
using SDD = System.Drawing.Drawing2D;
using SDT = System.Drawing.Text;

/// <summary>
/// The game's drawing surface (J2ME style): a back buffer bitmap with one System.Drawing
/// Graphics kept on it, a current colour and font. Drawing works at any time; the canvas shows
/// m_bmp. m_hDC is its handle in Module1's table, so StretchBlt can draw into it.
/// </summary>
internal class Graphics {
	public SD.Bitmap m_bmp;
	public unsafe HDC__* m_hDC;
	private SD.Graphics m_gr;
	private SD.SolidBrush m_brush = new SD.SolidBrush (SD.Color.Black);
	private SD.Pen m_pen = new SD.Pen (SD.Color.Black, 1);
	private DJFont m_font;
	private int m_iLock;
	private static readonly SD.StringFormat m_sf = new SD.StringFormat (SD.StringFormat.GenericTypographic);

	public unsafe Graphics (int w, int h) {
		create (w, h);
		m_hDC = Module1.createDC (m_bmp, m_gr);
	}

	private void create (int w, int h) {
		m_bmp = new SD.Bitmap (System.Math.Max (w, 1), System.Math.Max (h, 1), SD.Imaging.PixelFormat.Format32bppArgb);
		m_gr = SD.Graphics.FromImage (m_bmp);
		m_gr.SmoothingMode = SDD.SmoothingMode.None;
		m_gr.TextRenderingHint = SDT.TextRenderingHint.AntiAliasGridFit;
		m_gr.Clear (SD.Color.Black);
	}

	/// <summary>
	/// A new back buffer of the new size (the old picture is kept at the top left); the handle
	/// stays the same.
	/// </summary>
	public unsafe void resize (int w, int h) {
		w = System.Math.Max (w, 1);
		h = System.Math.Max (h, 1);
		if (w == m_bmp.Width && h == m_bmp.Height) {
			return;
		}
		SD.Bitmap ob = m_bmp;
		SD.Graphics og = m_gr;
		create (w, h);
		m_gr.DrawImageUnscaled (ob, 0, 0);
		Module1.resetDC (m_hDC, m_bmp, m_gr);
		og.Dispose ();
		ob.Dispose ();
	}

	/// <summary>
	/// The start of a frame.
	/// </summary>
	public void @lock () {
		m_iLock++;
	}

	/// <summary>
	/// The end of a frame: the drawing is flushed to the back buffer.
	/// </summary>
	public void unlock (int n) {
		if (m_iLock > 0) {
			m_iLock--;
		}
		m_gr.Flush ();
	}

	public void setColor (int rgb) {
		SD.Color c = SD.Color.FromArgb (255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
		m_brush.Color = c;
		m_pen.Color = c;
	}

	public void setFont (DJFont f) {
		m_font = f;
	}

	public void fillRect (int x, int y, int w, int h) {
		if (w <= 0 || h <= 0) {
			return;
		}
		m_gr.FillRectangle (m_brush, x, y, w, h);
	}

	/// <summary>
	/// The outline of a rectangle covering w+1 x h+1 pixels.
	/// </summary>
	public void drawRect (int x, int y, int w, int h) {
		if (w < 0 || h < 0) {
			return;
		}
		m_gr.FillRectangle (m_brush, x, y, w + 1, 1);
		m_gr.FillRectangle (m_brush, x, y + h, w + 1, 1);
		m_gr.FillRectangle (m_brush, x, y, 1, h + 1);
		m_gr.FillRectangle (m_brush, x + w, y, 1, h + 1);
	}

	/// <summary>
	/// A one pixel line, both ends included.
	/// </summary>
	public void drawLine (int x1, int y1, int x2, int y2) {
		if (y1 == y2) {
			m_gr.FillRectangle (m_brush, System.Math.Min (x1, x2), y1, System.Math.Abs (x2 - x1) + 1, 1);
		} else if (x1 == x2) {
			m_gr.FillRectangle (m_brush, x1, System.Math.Min (y1, y2), 1, System.Math.Abs (y2 - y1) + 1);
		} else {
			m_gr.DrawLine (m_pen, x1, y1, x2, y2);
		}
	}

	public void fillPolygon (int[] xs, int[] ys, int n) {
		if (n < 3) {
			return;
		}
		SD.Point[] pa = new SD.Point [n];
		for (int i = 0;i < n;i++) {
			pa [i] = new SD.Point (xs [i], ys [i]);
		}
		m_gr.FillPolygon (m_brush, pa);
	}

	/// <summary>
	/// The string in the current colour and font, its top left at x, y.
	/// </summary>
	public void drawString (J_String s, int x, int y) {
		if (s == null || m_font == null) {
			return;
		}
		m_gr.DrawString (s.ToString (), m_font.m_font, m_brush, x, y, m_sf);
	}
}
