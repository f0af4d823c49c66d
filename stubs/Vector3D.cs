// Stand-in for the Mascot-style 3D renderer, which is not rebuilt: this one draws nothing.
// Vector3D alone does its arithmetic for real, because the game computes its normals with it.
using System;

/// <summary>
/// A 3D vector (stand-in renderer); cross replaces this vector with this x v.
/// </summary>
internal class Vector3D {
	public float m_x;
	public float m_y;
	public float m_z;

	public Vector3D (float x, float y, float z) {
		m_x = x;
		m_y = y;
		m_z = z;
	}

	public void cross (Vector3D v) {
		float x = m_y * v.m_z - m_z * v.m_y;
		float y = m_z * v.m_x - m_x * v.m_z;
		float z = m_x * v.m_y - m_y * v.m_x;
		m_x = x;
		m_y = y;
		m_z = z;
	}

	public float getX () {
		return m_x;
	}

	public float getY () {
		return m_y;
	}

	public float getZ () {
		return m_z;
	}
}
