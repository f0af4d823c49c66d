// Stand-in for the Mascot-style 3D renderer, which is not rebuilt: it keeps what it is given and draws nothing.
using System;
using System.Collections.Generic;

/// <summary>
/// A group of primitives rendered together (stand-in renderer: kept, never drawn).
/// </summary>
internal class Group {
	public List<Primitive> m_list = new List<Primitive> ();

	public void addElement (Primitive pr) {
		m_list.Add (pr);
	}
}
