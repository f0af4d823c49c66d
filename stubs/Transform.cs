// Stand-in for the Mascot-style 3D renderer, which is not rebuilt: it keeps what it is given and draws nothing.
using System;
using System.Collections.Generic;

/// <summary>
/// A transform of the stand-in renderer: the last lookAt and the translate / rotate / scale calls
/// in order, kept and never applied.
/// </summary>
internal class Transform {
	public Vector3D m_vPos;
	public Vector3D m_vTarget;
	public Vector3D m_vUp;
	/// <summary>
	/// One entry per call: {0 translate x y z, 1 rotate x y z angle, 2 scale x y z}.
	/// </summary>
	public List<float[]> m_ops = new List<float[]> ();

	public void lookAt (Vector3D pos, Vector3D target, Vector3D up) {
		m_vPos = pos;
		m_vTarget = target;
		m_vUp = up;
	}

	public void translate (float x, float y, float z) {
		m_ops.Add (new float[] { 0, x, y, z });
	}

	public void rotate (float x, float y, float z, float angle) {
		m_ops.Add (new float[] { 1, x, y, z, angle });
	}

	public void scale (float x, float y, float z) {
		m_ops.Add (new float[] { 2, x, y, z });
	}
}
