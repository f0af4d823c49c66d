using System;
using System.Windows.Forms;

/// <summary>
/// The start: a resizable window with a 480 x 480 client area holding the canvas, and a timer
/// of about 16 ms driving its frames.
/// </summary>
internal static class Program {
	[STAThread]
	static void Main () {
		System.Windows.Forms.Form f = new System.Windows.Forms.Form ();
		MainCanvas c = new MainCanvas ();
		Timer t = new Timer ();
		f.Text = "Train Simulation";
		f.ClientSize = new System.Drawing.Size (480, 480);
		c.Dock = DockStyle.Fill;
		f.Controls.Add (c);
		f.ActiveControl = c;
		c.start ();
		t.Interval = 16;
		t.Tick += (s, e) => c.frame ();
		t.Start ();
		Application.Run (f);
	}
}
