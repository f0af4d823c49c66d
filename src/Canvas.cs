using System;
using System.Windows.Forms;
using SD = System.Drawing;

/// <summary>
/// The Windows Forms control the game draws on (J2ME style): its size, repaint and the keypad
/// state, plus a small text input box. Double buffered; painting and the mouse are the
/// subclass's (MainCanvas).
/// </summary>
internal class Canvas : Control {
	/// <summary>
	/// Bits of the keys held now.
	/// </summary>
	public int m_iKey;
	/// <summary>
	/// Bits of the keys pressed since the last getKeypadState.
	/// </summary>
	public int m_iKeyLatch;

	public Canvas () {
		SetStyle (ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable, true);
		DoubleBuffered = true;
		TabStop = true;
	}

	public int getWidth () {
		return ClientSize.Width;
	}

	public int getHeight () {
		return ClientSize.Height;
	}

	public void repaint () {
		Invalidate ();
	}

	/// <summary>
	/// The keys held now and those pressed since the last call.
	/// </summary>
	public int getKeypadState () {
		int r = m_iKey | m_iKeyLatch;
		m_iKeyLatch = 0;
		return r;
	}

	public virtual unsafe void processIMEEvent (sbyte* s) {
	}

	/// <summary>
	/// The keypad bit of a key: Up 0x20000, Down 0x80000, Left 0x10000, Right 0x40000,
	/// Enter/Space 0x100000, Escape/Backspace 0x200000, digits 1 &lt;&lt; d, '*' 1024; 0 for others.
	/// </summary>
	private static int getKeyBit (Keys k, bool shift) {
		switch (k) {
		case Keys.Up:
			return 0x20000;
		case Keys.Down:
			return 0x80000;
		case Keys.Left:
			return 0x10000;
		case Keys.Right:
			return 0x40000;
		case Keys.Enter:
		case Keys.Space:
			return 0x100000;
		case Keys.Escape:
		case Keys.Back:
			return 0x200000;
		case Keys.Multiply:
			return 1024;
		}
		if (k == Keys.D8 && shift) {
			return 1024;
		}
		if (k >= Keys.D0 && k <= Keys.D9) {
			return 1 << (k - Keys.D0);
		}
		if (k >= Keys.NumPad0 && k <= Keys.NumPad9) {
			return 1 << (k - Keys.NumPad0);
		}
		return 0;
	}

	protected override bool IsInputKey (Keys keyData) {
		switch (keyData & Keys.KeyCode) {
		case Keys.Up:
		case Keys.Down:
		case Keys.Left:
		case Keys.Right:
			return true;
		}
		return base.IsInputKey (keyData);
	}

	protected override void OnKeyDown (KeyEventArgs e) {
		int b = getKeyBit (e.KeyCode, e.Shift);
		m_iKey |= b;
		m_iKeyLatch |= b;
		if (b != 0) {
			e.Handled = true;
		}
		base.OnKeyDown (e);
	}

	protected override void OnKeyUp (KeyEventArgs e) {
		int b = getKeyBit (e.KeyCode, e.Shift);
		if (e.KeyCode == Keys.D8) {
			// Shift may be let go before 8: clear both meanings.
			b = (1 << 8) | 1024;
		}
		m_iKey &= ~b;
		base.OnKeyUp (e);
	}

	/// <summary>
	/// '*' typed on any keyboard layout (a press only).
	/// </summary>
	protected override void OnKeyPress (KeyPressEventArgs e) {
		if (e.KeyChar == '*') {
			m_iKeyLatch |= 1024;
		}
		base.OnKeyPress (e);
	}

	/// <summary>
	/// Keys let go while the focus is elsewhere are not seen: forget the held ones.
	/// </summary>
	protected override void OnLostFocus (EventArgs e) {
		m_iKey = 0;
		base.OnLostFocus (e);
	}

	/// <summary>
	/// A small modal input box; the text, or null on cancel.
	/// </summary>
	public string inputText (string title, string text) {
		using (System.Windows.Forms.Form f = new System.Windows.Forms.Form ())
		using (TextBox tb = new TextBox ())
		using (Button ok = new Button ())
		using (Button cancel = new Button ()) {
			f.Text = title;
			f.FormBorderStyle = FormBorderStyle.FixedDialog;
			f.StartPosition = FormStartPosition.CenterParent;
			f.MinimizeBox = false;
			f.MaximizeBox = false;
			f.ShowInTaskbar = false;
			f.ClientSize = new SD.Size (280, 80);
			tb.Text = text ?? "";
			tb.SetBounds (10, 10, 260, 24);
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds (110, 44, 75, 26);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds (195, 44, 75, 26);
			f.Controls.AddRange (new Control [] { tb, ok, cancel });
			f.AcceptButton = ok;
			f.CancelButton = cancel;
			tb.SelectAll ();
			DialogResult r = f.ShowDialog (FindForm ());
			Focus ();
			// The keys of the dialog are not the game's.
			m_iKey = 0;
			m_iKeyLatch = 0;
			if (r != DialogResult.OK) {
				return null;
			}
			return tb.Text;
		}
	}
}
