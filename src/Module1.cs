using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SD = System.Drawing;

/// <summary>
/// A device context handle (opaque): an id of Module1's handle table cast to a pointer.
/// </summary>
public struct HDC__ {
}

/// <summary>
/// A bitmap handle (opaque): an id of Module1's handle table cast to a pointer.
/// </summary>
public struct HBITMAP__ {
}

/// <summary>
/// The Windows calls of the game (timer and GDI) over System.Drawing. Handles are ids into a
/// table: a DC holds the bitmap selected into it or, for a Graphics back buffer, the
/// System.Drawing bitmap and Graphics drawn on; a bitmap handle holds a loaded image's pixels.
/// </summary>
partial class Module1 {
	/// <summary>
	/// What a bitmap handle stands for: its pixels (0xAARRGGBB, row by row) and size.
	/// </summary>
	private class BMP {
		public int[] m_ia;
		public int m_iW;
		public int m_iH;
	}

	/// <summary>
	/// What a DC handle stands for: the surface drawn on (m_bmp with m_gr, a Graphics back
	/// buffer) or the bitmap selected into it (m_sel).
	/// </summary>
	private class DC {
		public SD.Bitmap m_bmp;
		public SD.Graphics m_gr;
		public BMP m_sel;
		public int m_iSel;
	}

	private static readonly Dictionary<int, object> m_table = new Dictionary<int, object> ();
	private static int m_iNext = 1;
	private static readonly Stopwatch m_sw = Stopwatch.StartNew ();
	private static readonly uint m_dwStart = (uint) Environment.TickCount;

	/// <summary>
	/// Milliseconds (since about the start of the system; monotonic, wraps like the Windows call).
	/// </summary>
	public static uint timeGetTime () {
		return unchecked (m_dwStart + (uint) m_sw.ElapsedMilliseconds);
	}

	private static int addHandle (object o) {
		lock (m_table) {
			int id = m_iNext++;
			m_table [id] = o;
			return id;
		}
	}

	private static object getHandle (long id) {
		lock (m_table) {
			object o;
			if (id > 0 && id <= int.MaxValue && m_table.TryGetValue ((int) id, out o)) {
				return o;
			}
			return null;
		}
	}

	private static void removeHandle (long id) {
		lock (m_table) {
			if (id > 0 && id <= int.MaxValue) {
				m_table.Remove ((int) id);
			}
		}
	}

	/// <summary>
	/// A DC drawing on bmp through gr (the Graphics back buffer). Used by Graphics.
	/// </summary>
	internal static unsafe HDC__* createDC (SD.Bitmap bmp, SD.Graphics gr) {
		DC dc = new DC ();
		dc.m_bmp = bmp;
		dc.m_gr = gr;
		return (HDC__*) addHandle (dc);
	}

	/// <summary>
	/// Points an existing DC at a new bitmap and Graphics (after a resize). Used by Graphics.
	/// </summary>
	internal static unsafe void resetDC (HDC__* hdc, SD.Bitmap bmp, SD.Graphics gr) {
		DC dc = getHandle ((long) hdc) as DC;
		if (dc != null) {
			dc.m_bmp = bmp;
			dc.m_gr = gr;
		}
	}

	public static unsafe HDC__* CreateCompatibleDC (HDC__* hdc) {
		return (HDC__*) addHandle (new DC ());
	}

	/// <summary>
	/// Selects a bitmap into a DC; returns the bitmap selected before (null if none).
	/// </summary>
	public static unsafe void* SelectObject (HDC__* hdc, void* obj) {
		DC dc = getHandle ((long) hdc) as DC;
		BMP bmp = getHandle ((long) obj) as BMP;
		if (dc == null || bmp == null) {
			return null;
		}
		int old = dc.m_iSel;
		dc.m_iSel = (int) (long) obj;
		dc.m_sel = bmp;
		return (void*) old;
	}

	/// <summary>
	/// Copies the source rectangle of the bitmap selected into src, scaled (nearest pixel),
	/// into the destination rectangle of dst (only rop 0xCC0020, SRCCOPY). Destination pixels
	/// whose source lies outside the bitmap are left as they are.
	/// </summary>
	public static unsafe int StretchBlt (HDC__* dst, int x, int y, int w, int h, HDC__* src, int sx, int sy, int sw, int sh, uint rop) {
		DC d = getHandle ((long) dst) as DC;
		DC s = getHandle ((long) src) as DC;
		if (d == null || s == null || s.m_sel == null || d.m_bmp == null) {
			return 0;
		}
		if (rop != 0xCC0020 || w <= 0 || h <= 0 || sw <= 0 || sh <= 0) {
			return 0;
		}
		BMP b = s.m_sel;
		int dx0 = System.Math.Max (x, 0);
		int dy0 = System.Math.Max (y, 0);
		int dx1 = System.Math.Min (x + w, d.m_bmp.Width);
		int dy1 = System.Math.Min (y + h, d.m_bmp.Height);
		if (dx1 <= dx0 || dy1 <= dy0) {
			return 1;
		}
		int tw = dx1 - dx0;
		int th = dy1 - dy0;
		// The source column and row of each destination pixel's centre, -1 outside the bitmap.
		int[] xa = new int [tw];
		for (int i = 0;i < tw;i++) {
			long v = sx + ((long) (dx0 + i - x) * 2 + 1) * sw / (2L * w);
			xa [i] = v >= 0 && v < b.m_iW ? (int) v : -1;
		}
		int[] ya = new int [th];
		for (int j = 0;j < th;j++) {
			long v = sy + ((long) (dy0 + j - y) * 2 + 1) * sh / (2L * h);
			ya [j] = v >= 0 && v < b.m_iH ? (int) v : -1;
		}
		// Outside the bitmap the pixels stay transparent, so the destination shows through.
		int[] pa = new int [tw * th];
		for (int j = 0;j < th;j++) {
			if (ya [j] == -1) {
				continue;
			}
			int so = ya [j] * b.m_iW;
			int po = j * tw;
			for (int i = 0;i < tw;i++) {
				if (xa [i] != -1) {
					pa [po + i] = b.m_ia [so + xa [i]];
				}
			}
		}
		using (SD.Bitmap t = new SD.Bitmap (tw, th, SD.Imaging.PixelFormat.Format32bppArgb)) {
			SD.Imaging.BitmapData bd = t.LockBits (new SD.Rectangle (0, 0, tw, th), SD.Imaging.ImageLockMode.WriteOnly, SD.Imaging.PixelFormat.Format32bppArgb);
			for (int j = 0;j < th;j++) {
				Marshal.Copy (pa, j * tw, bd.Scan0 + j * bd.Stride, tw);
			}
			t.UnlockBits (bd);
			SD.Graphics gr = d.m_gr;
			if (gr == null) {
				gr = SD.Graphics.FromImage (d.m_bmp);
			}
			// One to one: an exact copy.
			gr.DrawImage (t, new SD.Rectangle (dx0, dy0, tw, th), 0, 0, tw, th, SD.GraphicsUnit.Pixel);
			if (gr != d.m_gr) {
				gr.Dispose ();
			}
		}
		return 1;
	}

	/// <summary>
	/// Frees a DC made by CreateCompatibleDC (the bitmap selected into it stays).
	/// </summary>
	public static unsafe int DeleteDC (HDC__* hdc) {
		if (!(getHandle ((long) hdc) is DC)) {
			return 0;
		}
		removeHandle ((long) hdc);
		return 1;
	}

	/// <summary>
	/// Loads a .bmp (or any image System.Drawing reads) as a bitmap handle and gives its size;
	/// null when the file is missing or unreadable.
	/// </summary>
	public static unsafe HBITMAP__* LoadImage (string file, ref int w, ref int h) {
		BMP b = new BMP ();
		try {
			if (!System.IO.File.Exists (file)) {
				return null;
			}
			// The pixels are copied out, so the file is not kept open.
			using (SD.Bitmap f = new SD.Bitmap (file)) {
				b.m_iW = f.Width;
				b.m_iH = f.Height;
				b.m_ia = new int [b.m_iW * b.m_iH];
				SD.Imaging.BitmapData bd = f.LockBits (new SD.Rectangle (0, 0, b.m_iW, b.m_iH), SD.Imaging.ImageLockMode.ReadOnly, SD.Imaging.PixelFormat.Format32bppArgb);
				for (int j = 0;j < b.m_iH;j++) {
					Marshal.Copy (bd.Scan0 + j * bd.Stride, b.m_ia, j * b.m_iW, b.m_iW);
				}
				f.UnlockBits (bd);
			}
		} catch (Exception) {
			return null;
		}
		w = b.m_iW;
		h = b.m_iH;
		return (HBITMAP__*) addHandle (b);
	}
}
