// Stand-in for OpenGL (wgl), which is not rebuilt: these calls do nothing and draw nothing.
using System;

/// <summary>
/// An OpenGL rendering context handle (opaque; the stand-in never makes one).
/// </summary>
public struct HGLRC__ {
}

/// <summary>
/// The OpenGL part of Module1 (stand-in): clearing, the identity matrix and making a context
/// current are accepted and ignored.
/// </summary>
partial class Module1 {
	public static unsafe HGLRC__* g_hRC;

	public static void glClear (uint mask) {
	}

	public static void glLoadIdentity () {
	}

	public static unsafe int wglMakeCurrent (HDC__* hdc, HGLRC__* hrc) {
		return 1;
	}
}
