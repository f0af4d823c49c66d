// Stand-in for the Mascot-style 3D renderer, which is not rebuilt: it keeps what it is given and draws nothing.
using System;

/// <summary>
/// A light of the stand-in renderer: mode (128 ambient, 129 directional as putMap3D uses them),
/// colour, intensity and direction, kept and never used.
/// </summary>
internal class Light {
	public int m_iMode;
	public int m_iColor;
	public float m_fIntensity;
	public Vector3D m_vec;

	public void setMode (int m) {
		m_iMode = m;
	}

	public void setColor (int c) {
		m_iColor = c;
	}

	public void setIntensity (float f) {
		m_fIntensity = f;
	}

	public void setVector (Vector3D v) {
		m_vec = v;
	}
}
