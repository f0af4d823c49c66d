// Stand-in for the Mascot-style 3D renderer, which is not rebuilt: it keeps what it is given and draws nothing.
using System;
using System.Collections.Generic;

/// <summary>
/// The 3D drawing surface of the stand-in renderer: keeps the view, transform, lights and the
/// objects of the current frame; flushBuffer ends the frame (drawing nothing) and forgets them.
/// </summary>
internal class Graphics3D {
	/// <summary>
	/// 0 none yet, 1 perspective, 2 parallel.
	/// </summary>
	public int m_iView;
	public int m_iNear;
	public int m_iFar;
	public int m_iW;
	public int m_iH;
	public Transform m_trans;
	public List<Light> m_lights = new List<Light> ();
	/// <summary>
	/// Objects rendered this frame (a Primitive or a Group) and their transforms.
	/// </summary>
	public List<object> m_objs = new List<object> ();
	public List<Transform> m_objTrans = new List<Transform> ();
	public int m_iFrames;

	public void setPerspectiveView (int near, int far, int w, int h) {
		m_iView = 1;
		m_iNear = near;
		m_iFar = far;
		m_iW = w;
		m_iH = h;
	}

	public void setParallelView (int w, int h) {
		m_iView = 2;
		m_iW = w;
		m_iH = h;
	}

	public void setTransform (Transform t) {
		m_trans = t;
	}

	public void addLight (Light l, Transform t) {
		m_lights.Add (l);
	}

	public void renderObject3D (Primitive pr, Transform t) {
		m_objs.Add (pr);
		m_objTrans.Add (t);
	}

	public void renderObject3D (Group gr, Transform t) {
		m_objs.Add (gr);
		m_objTrans.Add (t);
	}

	public void flushBuffer () {
		m_lights.Clear ();
		m_objs.Clear ();
		m_objTrans.Clear ();
		m_iFrames++;
	}
}
