// Stand-in for OpenGL (wgl), which is not rebuilt: it draws nothing but clears the current surface.
using System;

/// <summary>
/// An OpenGL rendering context handle (opaque; the stand-in never makes one).
/// </summary>
public struct HGLRC__ {
}

/// <summary>
/// The OpenGL part of Module1 (stand-in): making a context current keeps the DC, clearing
/// blanks it to black, the identity matrix is ignored.
/// </summary>
partial class Module1 {
	public static unsafe HGLRC__* g_hRC;
	public static unsafe HDC__* m_hGLDC;

	public static unsafe void glClear (uint mask) {
		DC dc = getHandle ((long) m_hGLDC) as DC;
		if (dc != null && dc.m_gr != null) {
			dc.m_gr.Clear (System.Drawing.Color.Black);
		}
	}

	public static void glLoadIdentity () {
	}

	public static unsafe int wglMakeCurrent (HDC__* hdc, HGLRC__* hrc) {
		m_hGLDC = hdc;
		return 1;
	}
}
