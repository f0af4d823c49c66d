/*
 * Runs the canvas: start builds the off-screen bitmap, fonts and every window once, and frame,
 * driven from outside, advances the clock and sends the mouse and keys to the handler of m_iState.
 * Handlers talk through flag fields: opening a menu or mode sets one, cancelling clears it, and
 * resetView and closeCmd clear them in bulk. Text input is a relay over several frames: startIME
 * sets m_b2IME to 1, the next frame opens the box, and the waiting handler reads m_sIME once
 * m_b2IME is 3. Saving, loading and the server save all walk the one ordered list that getSaveAry
 * returns.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// The rest of MainCanvas: start-up and windows, the frame loop, mouse and text input, the
/// handler of each state, the window fillers that paint calls, saving and the server calls.
/// </summary>
internal partial class MainCanvas {
	/// <summary>
	/// Off-screen bitmap that paint draws into and OnPaint copies to the window; it is null until
	/// start runs, and OnPaint and OnResize do nothing before then.
	/// </summary>
	public Graphics m_g;
	/// <summary>
	/// Only create3D sets this, and it points it at the same Graphics as m_g.
	/// </summary>
	public Graphics m_gl;
	/// <summary>
	/// Set by OnMouseUp for the left button, read once by frame to turn a held press into the
	/// one-frame release value, then cleared at the end of every frame.
	/// </summary>
	public int m_bMouseUp;

	/******** 起動 ********/
	/// <summary>
	/// Once, after the canvas has its size: keys, fonts, every window, state 2.
	/// </summary>
	public void start () {
		// Max(..., 1) keeps the bitmap at least 1 x 1 when the canvas has no area yet.
		m_g = new Graphics (System.Math.Max (getWidth (), 1), System.Math.Max (getHeight (), 1));
		// The drawing helper gets its target here, and the static text and window classes share
		// it, so this must come before createWnd adds any window.
		m_tug.m_g = m_g;
		TUW_Text.m_tug = m_tug;
		TUWnd.m_tug = m_tug;
		initKey ();
		// The fonts are the canvas's own: a new canvas sizes them again.
		DJFont.m_iScr = 0;
		initFont ();
		m_sNickName = new J_String ();
		// Seeds the frame clock, so the first frame measures from start and not from zero.
		m_dwCount = Module1.timeGetTime ();
		m_dwLastRefresh = m_dwCount;
		// Windows must exist before setState, because setState calls resizeWnd, which lays them
		// all out.
		createWnd ();
		resetView ();
		setState (2);
	}

	/// <summary>
	/// Sizes a window to its text: width is the longest row times 6 plus 12, height is 12 per row
	/// plus 6, and each row starts 3 + 12·i down and 6 in. Example: {"Start", "Other"} gives w = 5,
	/// width 42, height 30, rows at 3 and 15. Both sizes and the text offsets carry the 8192 bit.
	/// Callers pass c = -1 for some windows.
	/// </summary>
	public int addWnd (int y, int x, int c, string[] rows) {
		int i, w = 0;
		for (i = 0;i < rows.Length;i++) {
			if (w < rows [i].Length) {
				w = rows [i].Length;
			}
		}
		// An x of -1 centres the window from its own computed width.
		if (x == -1) {
			x = centreX (w * 6 + 12);
		}
		int n = TUWnd2.add (y, x, (rows.Length * 12 + 6) | 8192, (w * 6 + 12) | 8192, c);
		for (i = 0;i < rows.Length;i++) {
			TUWnd2.addText (n, (i * 12 + 3) | 8192, 6 | 8192, 0xFFFFFF, c, new J_String (rows [i]));
		}
		return n;
	}

	/// <summary>
	/// A menu: a framed window whose first row is highlighted; checkWndKey moves the highlight.
	/// </summary>
	public int addMenu (int y, int x, string[] rows) {
		// Builds the window as addWnd does, then sets its frame colour and calls startCmd on it.
		// The new index is what checkWndKey later takes.
		int n = addWnd (y, x, 0x224466, rows);
		TUWnd2.m_iaF [n] = 0xFFFFFF;
		TUWnd2.startCmd (n);
		return n;
	}

	/// <summary>
	/// x for a window of width v (font units) centred on the screen.
	/// </summary>
	public int centreX (int v) {
		// The half width sits in the low bits under the 16384, 4096 and 8192 bits, so v/2 must
		// stay below 4096 to keep clear of them. Example: centreX(42) = 16384 | 4096 | 8192 | 21.
		return 16384 | 4096 | 8192 | (v / 2);
	}

	/// <summary>
	/// Every window is created here, once, and later code refers to them only by the indices stored
	/// in the m_iWnd fields. Rows of blanks reserve width for text written later.
	/// </summary>
	public void createWnd () {
		int f = 8192;
		string b13 = new string (' ', 13), b23 = new string (' ', 23);
		// The full background window is added first.
		m_iWndBG = TUWnd2.add (0, 0, 480, 480, 0x224488);
		m_iWndTitleBG = addWnd (120, -1, -1, new string[] {"Train Simulation"});
		// These four menus share one position. Each is driven only by its own state's handler.
		m_iWndTitleMenu = addMenu (16384, -1, new string[] {"Start", "Other"});
		m_iWndTitleHajime = addMenu (16384, -1, new string[] {"New game", "Continue", "Continue autosave"});
		m_iWndTitleSonotaA = addMenu (16384, -1, new string[] {"Log in", "Back"});
		m_iWndTitleSonotaB = addMenu (16384, -1, new string[] {"Ranking", "Log out", "Back"});
		// The login window is built by hand: two labels, two colons, and two 15-space fields at x
		// 72. stateLogin fills those fields from LoginID and LoginPass.
		m_iWndTitleLogin = TUWnd2.add (16384 | 4096 | f | 42, centreX (168), 30 | f, 168 | f, 0x224466);
		TUWnd2.addText (m_iWndTitleLogin, 3 | f, 6 | f, 0xFFFFFF, 0x224466, new J_String ("ID"));
		TUWnd2.addText (m_iWndTitleLogin, 15 | f, 6 | f, 0xFFFFFF, 0x224466, new J_String ("Password"));
		TUWnd2.addText (m_iWndTitleLogin, 3 | f, 60 | f, 0xFFFFFF, -1, new J_String (":"));
		TUWnd2.addText (m_iWndTitleLogin, 15 | f, 60 | f, 0xFFFFFF, -1, new J_String (":"));
		TUWnd2.addText (m_iWndTitleLogin, 3 | f, 72 | f, 0xFFFFFF, -1, new J_String ("               "));
		TUWnd2.addText (m_iWndTitleLogin, 15 | f, 72 | f, 0xFFFFFF, -1, new J_String ("               "));
		// addWnd sizes this window for "Yes" alone. "No" is then added at 36, and the width is
		// forced to 66 so that both answers fit.
		m_iWndYesNo = addWnd (0, centreX (66), 0x224466, new string[] {"Yes"});
		TUWnd2.addText (m_iWndYesNo, 3 | f, 36 | f, 0xFFFFFF, 0x224466, new J_String ("No"));
		TUWnd2.m_iaVV [m_iWndYesNo] = 66 | f;
		TUWnd2.m_iaF [m_iWndYesNo] = 0xFFFFFF;
		// Sixty blanks reserve the width of the longest message that putMsg can show.
		m_iWndMsg = addWnd (16384 | 4096 | f | 9, 0, 0x000000, new string[] {new string (' ', 60)});
		TUWnd2.m_iaVV [m_iWndMsg] = 480;
		m_iWndDate = addWnd (0, 0, 0x000000, new string[] {new string (' ', 16)});
		m_iWndTime = addWnd (0, 108 | f, 0x000000, new string[] {"00:00"});
		// Six empty rows. setFund fills them and shrinks the height to the rows it uses.
		m_iWndFund = addWnd (0, 0, 0x000000, new string[] {"", "", "", "", "", ""});
		TUWnd2.m_iaVV [m_iWndFund] = 480;
		m_iWndCoordinateM = addWnd (18 | f, 0, -1, new string[] {new string (' ', 40)});
		m_iWndCoordinateR = addWnd (18 | f, 0, -1, new string[] {new string (' ', 40)});
		m_iWndCmd = addMenu (36 | f, 0, new string[] {"Rail", "Station", "Train", "Land", "Function"});
		m_iWndCRail = addMenu (36 | f, 60 | f, new string[] {"Lay track", "Remove track", "Remove elevated", "Junction timetable"});
		m_iWndCRSecchi = addMenu (48 | f, 72 | f, new string[] {"Ground", "Elevated"});
		m_iWndCRKouka = addMenu (60 | f, 84 | f, new string[] {"Level", "Up", "Down"});
		m_iWndCStation = addMenu (36 | f, 60 | f, new string[] {"Build station", "Build platform", "Remove station", "Remove platform", "Station info", "Platform timetable"});
		m_iWndCTrain = addMenu (36 | f, 60 | f, new string[] {"Train list"});
		m_iWndCTochi = addMenu (36 | f, 60 | f, new string[] {"Buy land", "Sell land"});
		m_iWndCFunc = addMenu (36 | f, 60 | f, new string[] {"Display", "Balance", "Font", "Other"});
		m_iWndCFCPut = addMenu (48 | f, 72 | f, new string[] {"Grid", "Station names", "Track colour", "Sketch", "2D / QV / 3D"});
		m_iWndCFCBalance = addMenu (48 | f, 72 | f, new string[] {"Off", "Funds", "Day", "Month", "Year"});
		m_iWndCFCFont = addMenu (48 | f, 72 | f, new string[] {"Normal", "Small", "Tiny"});
		m_iWndCFCEtc = addMenu (48 | f, 72 | f, new string[] {"Pause", "Autosave", "Save", "Save to server", "Title"});
		// putTrainList writes rows until getText returns -1, so the eight rows here set how many
		// trains the list shows at once.
		m_iWndTrainList = addMenu (36 | f, 132 | f, new string[] {b13, b13, b13, b13, b13, b13, b13, b13});
		m_iWndTrainCmd = addMenu (60 | f, 144 | f, new string[] {"Buy", "Place", "Info", "Sell"});
		// Four rows, which putBuyTrain fills with type, cars, colour and price.
		m_iWndBuyTrain = addWnd (16384 | 4096 | f | 36, centreX (150), 0x224466, new string[] {b23, b23, b23, b23});
		m_iWndTrainState = addWnd (36 | f, 0, 0x000000, new string[] {"", "", "", "", new string (' ', 22)});
		m_iWndTrainStateB = addWnd (36 | f, 16384 | 4096 | f | 0, 0x000000, new string[] {"Running"});
		m_iWndTrainStateC = addWnd (36 | f, 16384 | 4096 | f | 0, 0x000000, new string[] {new string (' ', 18)});
		m_iWndStationName = addWnd (36 | f, 0, 0x000000, new string[] {new string (' ', 18)});
		m_iWndStationState = addWnd (54 | f, 0, 0x000000, new string[] {"", "", "", new string (' ', 20)});
		m_iWndStationCmd = addMenu (108 | f, 0, new string[] {"Rename", "Close"});
		// Row 0 is the title that startDia writes; putDiaData draws the timetable bars under it.
		m_iWndDiaM = addWnd (60, 0, 0x000000, new string[] {new string (' ', 40)});
		TUWnd2.m_iaVW [m_iWndDiaM] = 150;
		TUWnd2.m_iaVV [m_iWndDiaM] = 480;
		m_iWndDiaTime = addWnd (210, 0, 0x000000, new string[] {new string (' ', 13)});
		m_iWndPointCmd = addMenu (240, 0, new string[] {"Straight", "Diverge"});
		m_iWndFormCmd = addMenu (240, 0, new string[] {"Stop", "Long stop", "Pass", "Wait", "Wait and reverse"});
		m_iWndStationNameS = addWnd (240, 110 | f, 0x000000, new string[] {new string (' ', 18)});
		m_iWndRank = addWnd (16384 | 4096 | f | 24, 0, 0x000000, new string[] {"", "", new string (' ', 30)});
		TUWnd2.m_iaVV [m_iWndRank] = 480;
		// Row 1 takes the nickname and row 3 the score; stateEntry and stateGameEnd write them.
		m_iWndEntryMain = addWnd (16384 | 4096 | f | 42, -1, 0x224466, new string[] {"Nickname", "", "Score", new string (' ', 18)});
		m_iWndEntryCmd = addMenu (16384 | f | 12, -1, new string[] {"Nickname", "Send", "Cancel"});
		// Row 0 is the heading, and loadRanking fills rows 1 to 10.
		m_iWndRankResultMain = addWnd (0, 0, 0x224488, new string[] {"Ranking", "", "", "", "", "", "", "", "", "", new string (' ', 28)});
		TUWnd2.m_iaVW [m_iWndRankResultMain] = 480;
		TUWnd2.m_iaVV [m_iWndRankResultMain] = 480;
		m_iWndRankResultCmd = addMenu (16384 | f | 84, -1, new string[] {"Back"});
		// Lays out every window for the current canvas size.
		resizeWnd ();
	}

	/// <summary>
	/// Window and text geometry for the canvas size and the font of the state.
	/// </summary>
	public void resizeWnd () {
		// The font is set first, because _wm_size is given its size.
		initFont ();
		TUWnd2._wm_size (getHeight (), getWidth (), getFontSize ());
		renewBlockSize (0);
	}

	/// <summary>
	/// Every state change lays the windows out again, since the font can differ between states, and
	/// then repaints.
	/// </summary>
	public void setState (int s) {
		m_iState = s;
		resizeWnd ();
		repaint ();
	}

	/// <summary>
	/// No menu, mode or dialog open: the plain map with the cell cursor.
	/// </summary>
	public void resetView () {
		// closeCmd clears the menu flags. The -1 values mean no first mark, no placement arrow and
		// no followed train. A zero message wait drops any timed message.
		closeCmd ();
		m_iCmdNow = 0;
		m_bCursorM = 1;
		m_bCursorR = 0;
		m_iFY = -1;
		m_iFT = -1;
		m_iArrow = -1;
		m_iTrainIdx = -1;
		m_bTrainLock = 0;
		m_bTrainView = 0;
		m_bTrain = 0;
		m_bTrainCmd = 0;
		m_bBuyTrain = 0;
		m_bYesNo = 0;
		m_bPointDia = 0;
		m_bPointCmd = 0;
		m_bFormDia = 0;
		m_bFormCmd = 0;
		m_bStation = 0;
		m_bPutTrainStC = 0;
		m_iMsgWait = 0;
	}

	/// <summary>
	/// Clears only the menu flags. m_iCmdNow is left alone, so a mode started through startCmdNow
	/// survives the menus closing.
	/// </summary>
	public void closeCmd () {
		m_bCmd = 0;
		m_bCRail = 0;
		m_bCRSecchi = 0;
		m_bCRKouka = 0;
		m_bCStation = 0;
		m_bCTrain = 0;
		m_bCTochi = 0;
		m_bCFunc = 0;
		m_bCFCPut = 0;
		m_bCFCBalance = 0;
		m_bCFCFont = 0;
		m_bCFCEtc = 0;
	}

	/// <summary>
	/// New game: the empty state, a new map, the clock at 1 April five years before its end, the
	/// starting capital (also the ranking bar) and the view on the cursor.
	/// </summary>
	public void newGame () {
		// initData runs before createMap, so the map is built on the cleared state.
		initData ();
		createMap ();
		// m_la[0] is the game clock in milliseconds (putDT passes it to setTimeInMillis). m_la[1]
		// is the funds.
		m_la [0] = 7776000000L;
		m_la [1] = 1000000;
		// The ranking bar starts at the starting funds: startGameEnd offers an entry only when the
		// score rises above it.
		m_la [4] = m_la [1];
		// Fund window mode 1, which shows the funds alone (see setFund).
		m_sba [4] = 1;
		// A new game counts as saved at its starting time.
		m_lSaveDT = m_la [0];
		startGame ();
	}

	public void startGame () {
		resetView ();
		// Zero "before" values make the first putDT skip clearing the period counters.
		m_iBeforeDay = 0;
		m_iBeforeMonth = 0;
		m_iBeforeYear = 0;
		// Sets m_sdwa[17] and [18] from the cursor cell. OnMouseDown records these two values as
		// the drag origin.
		m_sdwa [17] = getRYfromMYC (m_swa [4]);
		m_sdwa [18] = getRXfromMXC (m_swa [5]);
		// The state is set before putDT and setFund, so the window layout they fill is already
		// done.
		setState (11);
		putDT ();
		setFund ();
		// A save loaded in a 3D view needs the 3D objects before the first frame draws them.
		if (m_sba [5] > 0 && m_tug.m_g3 == null) {
			create3D ();
		}
	}

	/******** フレーム ********/
	public void frame () {
		// Unsigned subtraction wraps across a timeGetTime rollover and still gives the true gap
		// before the cast.
		uint t = Module1.timeGetTime ();
		int ms = (int) (t - m_dwCount);
		m_dwCount = t;
		frame (ms);
	}

	public void frame (int ms) {
		// Value 2 means the modal input box is open. The whole frame is skipped, including the
		// clearing of one-frame mouse input.
		if (m_b2IME == 2) {
			return;
		}
		// Value 1 means a handler asked for text, so the box opens now.
		if (m_b2IME == 1) {
			inputIME ();
		}
		m_scanKey (ms);
		switch (m_iState) {
		case 2:
			stateTitle ();
			break;
		case 3:
			stateHajime ();
			break;
		case 4:
			stateSonotaA ();
			break;
		case 5:
			stateLogin ();
			break;
		case 7:
			stateSonotaB ();
			break;
		case 11:
			stateGame (ms);
			// The clock repaints only while it runs: a confirm or cancel shows its result at once.
			if (m_sbaKey [4] == 1 || m_sbaKey [5] == 1 || m_iMouseL == -1 || m_iMouseR == 1) {
				repaint ();
			}
			// stateGame can leave state 11 (for example, Title in the function menu). The clock
			// then stops, and it also stops while text input is pending.
			if (m_iState == 11 && m_b2IME == 0) {
				// nextFrame is given 60 times the real elapsed time. Example: a 16 ms frame passes
				// 960.
				nextFrame (ms * 60);
				// Reaching this clock value ends the game.
				if (m_la [0] >= 165542400000L) {
					startGameEnd ();
				}
			}
			break;
		case 12:
			stateGameEnd ();
			break;
		case 13:
			stateEntry ();
			break;
		case 14:
			if (m_sbaKey [4] == 1 || isMouseClickL () != 0) {
				setState (2);
			}
			break;
		case 15:
			if (checkWndKey (m_iWndRankResultCmd) != 0) {
				setState (2);
			}
			break;
		}
		// A timed message counts down in real milliseconds and triggers a repaint when it expires.
		if (m_iMsgWait > 0) {
			m_iMsgWait -= ms;
			if (m_iMsgWait <= 0) {
				m_iMsgWait = 0;
				repaint ();
			}
		}
		// Left-button life cycle: it is 1 on press and climbs by 1 each frame while held. The
		// frame after release is seen, it is -1 for exactly one frame, then 0. Example: press,
		// hold for 3 frames (1, 2, 3), release, then -1, then 0.
		if (m_iMouseL == -1) {
			m_iMouseL = 0;
		} else if (m_iMouseL > 0) {
			if (m_bMouseUp != 0) {
				m_iMouseL = -1;
			} else {
				m_iMouseL++;
			}
		}
		// Right button, wheel and release flag last for one frame only.
		m_bMouseUp = 0;
		m_iMouseR = 0;
		m_iMouseWheel = 0;
	}

	/// <summary>
	/// The stand-in for the phone's IME: a modal input box over the text in m_sIME.
	/// </summary>
	public unsafe void inputIME () {
		// Set to 2 first, so frames that arrive while the modal box is open return at once.
		m_b2IME = 2;
		string s = inputText ("Text", m_sIME.ToString ());
		// A null result means the box was cancelled, and input simply ends with nothing delivered.
		if (s == null) {
			m_b2IME = 0;
		} else {
			// The text goes out as zero-terminated UTF-8. fixed pins the array while
			// processIMEEvent holds the pointer.
			byte[] b = Encoding.UTF8.GetBytes (s + "\0");
			fixed (byte* p = b) {
				processIMEEvent ((sbyte*) p);
			}
		}
		repaint ();
	}

	/// <summary>
	/// Asks for text: the handler takes m_sIME once m_b2IME is 3.
	/// </summary>
	public void startIME (J_String s) {
		// Copies the current value into m_sIME as the box's starting text.
		m_sIME.m_sba = s.getBytes ();
		m_b2IME = 1;
	}

	protected override void OnPaint (PaintEventArgs e) {
		// Paints into the off-screen bitmap, then copies it unscaled to the window.
		if (m_g == null) {
			return;
		}
		paint (m_g);
		e.Graphics.DrawImageUnscaled (m_g.m_bmp, 0, 0);
	}

	protected override void OnResize (EventArgs e) {
		base.OnResize (e);
		if (m_g == null || getWidth () <= 0 || getHeight () <= 0) {
			return;
		}
		// The bitmap is resized before the layout, so the windows are laid out against the new
		// size.
		m_g.resize (getWidth (), getHeight ());
		resizeWnd ();
		repaint ();
	}

	protected override void OnMouseMove (MouseEventArgs e) {
		m_iMouseY = e.Y;
		m_iMouseX = e.X;
		m_bMouseMove = 1;
	}

	protected override void OnMouseDown (MouseEventArgs e) {
		// Focus makes key input reach the canvas after a click.
		Focus ();
		if (e.Button == MouseButtons.Right) {
			// A right press only raises the one-frame flag and records no position.
			m_iMouseR = 1;
			return;
		}
		m_iMouseY = e.Y;
		m_iMouseX = e.X;
		m_iMouseL = 1;
		// The press point and view position are kept as the origin for dragging the map.
		m_iMouseLY = e.Y;
		m_iMouseLX = e.X;
		m_iMouseLRCY = m_sdwa [17];
		m_iMouseLRCX = m_sdwa [18];
		m_bMouseClick = 0;
		m_bMouseUp = 0;
		// The map takes the press only in the game with no menu open.
		m_bCursorMap = (m_iState == 11 && m_bCmd == 0) ? 1 : 0;
	}

	protected override void OnMouseUp (MouseEventArgs e) {
		if (e.Button == MouseButtons.Left) {
			m_bMouseUp = 1;
		}
	}

	protected override void OnMouseWheel (MouseEventArgs e) {
		// Counts wheel notches at 120 units each. They add up until the end of the frame clears
		// them.
		m_iMouseWheel += e.Delta / 120;
	}

	/******** タイトル ********/
	public void stateTitle () {
		// As the handlers use it, checkWndKey returns the chosen row from 1, a negative value on
		// cancel, and 0 while nothing is chosen.
		int r = checkWndKey (m_iWndTitleMenu);
		if (r == 1) {
			setState (3);
		} else if (r == 2) {
			// "Other" opens the menu that matches the login state.
			setState (m_bLogin != 0 ? 7 : 4);
		}
	}

	public void stateHajime () {
		int r = checkWndKey (m_iWndTitleHajime);
		if (r == 1) {
			// State 8 is set directly, without setState's resize. Update then forces the message
			// to paint before the long map build blocks the thread.
			m_iState = 8;
			putMsg (new J_String ("Creating map..."), 1);
			Update ();
			newGame ();
		} else if (r == 2 || r == 3) {
			// Row 2 loads slot 0 and row 3 loads slot 2, through (r - 2) * 2.
			if (loadGame ((r - 2) * 2) == 0) {
				setState (2);
				putMsg (new J_String ("No saved game"), 3000);
			}
		} else if (r < 0) {
			setState (2);
		}
	}

	public void stateSonotaA () {
		int r = checkWndKey (m_iWndTitleSonotaA);
		if (r == 1) {
			setState (5);
			startWndYesNo ();
		} else if (r != 0) {
			setState (2);
		}
	}

	public void stateSonotaB () {
		int r = checkWndKey (m_iWndTitleSonotaB);
		if (r == 1) {
			// A successful loadRanking moves to state 15 itself. A failure leaves this menu up
			// with a message.
			loadRanking ();
		} else if (r == 2) {
			m_bLogin = 0;
			setState (4);
		} else if (r != 0) {
			setState (2);
		}
	}

	/// <summary>
	/// The login window: rows ID and Password take text, Yes sends the login.
	/// </summary>
	public void stateLogin () {
		int r;
		if (m_b2IME == 3) {
			// m_iYesNoY of -2 means the ID row, otherwise the password row. At most 14 bytes are
			// copied in.
			setSByteA (m_iYesNoY == -2 ? LoginID : LoginPass, 0, 14, m_sIME);
			m_b2IME = 0;
			repaint ();
		}
		// While a text request is open, this screen ignores keys.
		if (m_b2IME != 0) {
			return;
		}
		// Pressing select on a text row opens input with that field's current value.
		if (m_sbaKey [4] == 1 && m_iYesNoY != 0) {
			startIME (new J_String (m_iYesNoY == -2 ? LoginID : LoginPass));
			return;
		}
		r = checkYesNoKey (m_iWndTitleLogin, 1);
		if (r == 1) {
			// State 6 is set directly, as state 8 is for the map build, so the message paints
			// before the blocking request.
			m_iState = 6;
			putMsg (new J_String ("Sending..."), 1);
			Update ();
			J_String s = sendNet ("login", new J_String (), null);
			// Only the exact reply "OK" logs in.
			if (s != null && s.ToString () == "OK") {
				m_bLogin = 1;
				setState (7);
			} else {
				setState (5);
				startWndYesNo ();
				// A null reply is told apart from a refusal.
				putMsg (new J_String (s == null ? "Cannot reach the server" : "Login refused"), 3000);
			}
		} else if (r != 0) {
			setState (4);
		}
	}

	/******** ゲーム終了 ********/
	public void startGameEnd () {
		resetView ();
		setState (12);
		TUWnd.setString (m_iWndRank, 0, new J_String ("Score"));
		// The score is the funds plus m_la[3].
		TUWnd.setString (m_iWndRank, 1, new J_String ((m_la [1] + m_la [3]).ToString ()));
		// Example: a bar of 1,000,000 with funds of 900,000 and m_la[3] of 200,000 gives
		// 1,100,000, so an entry is offered.
		if (m_la [4] < m_la [1] + m_la [3]) {
			TUWnd.setString (m_iWndRank, 2, new J_String ("Enter the ranking?"));
			startWndYesNo ();
		} else {
			TUWnd.setString (m_iWndRank, 2, new J_String ("No record"));
		}
	}

	public void stateGameEnd () {
		int r;
		if (m_bYesNo == 0) {
			// With no Yes/No shown, select or a click counts as a plain dismissal (2).
			r = m_sbaKey [4] == 1 || isMouseClickL () != 0 ? 2 : 0;
		} else {
			r = checkYesNoKey (0, 0);
		}
		if (r == 1) {
			// The score is written in before the entry screen shows.
			TUWnd.setString (m_iWndEntryMain, 3, new J_String ((m_la [1] + m_la [3]).ToString ()));
			setState (13);
		} else if (r != 0) {
			setState (14);
		}
	}

	public void stateEntry () {
		int r;
		if (m_b2IME == 3) {
			m_sNickName = new J_String (m_sIME);
			m_b2IME = 0;
		}
		// The nickname row is rewritten every frame, so new input shows at once.
		TUWnd.setString (m_iWndEntryMain, 1, m_sNickName);
		r = checkWndKey (m_iWndEntryCmd);
		if (r == 1) {
			startIME (m_sNickName);
		} else if (r == 2) {
			if (m_bLogin == 0) {
				putMsg (new J_String ("Log in first"), 3000);
			} else if (sendNet ("entry", new J_String (m_sNickName + "\t" + (m_la [1] + m_la [3])), null) == null) {
				putMsg (new J_String ("Cannot reach the server"), 3000);
			} else {
				loadRanking ();
			}
		} else if (r != 0) {
			setState (14);
		}
	}

	public void loadRanking () {
		J_String s = sendNet ("rank", new J_String (), null);
		if (s == null) {
			putMsg (new J_String ("Cannot reach the server"), 3000);
			return;
		}
		// Split on newlines with empty lines dropped. Only the first ten lines are used.
		string[] a = s.ToString ().Split (new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 1;i < 11;i++) {
			// Rows with no reply line are blanked. Example: three lines fill rows 1 to 3 and clear
			// rows 4 to 10.
			TUWnd.setString (m_iWndRankResultMain, i, new J_String (i <= a.Length ? i + ". " + a [i - 1].Replace ('\t', ' ') : ""));
		}
		setState (15);
	}

	/******** サーバー ********/
	/// <summary>
	/// POSTs the request head and, for a save, the save arrays; returns the reply, or null when
	/// the server cannot be reached.
	/// </summary>
	public unsafe J_String sendNet (string cmd, J_String prm, MTP[] mtpa) {
		J_String a = null;
		// getPostHed takes both strings zero-terminated and pinned.
		byte[] apl = Encoding.ASCII.GetBytes ("train\0");
		byte[] c = Encoding.ASCII.GetBytes (cmd + "\0");
		fixed (byte* pa = apl, pc = c) {
			getPostHed (ref a, (sbyte*) pa, (sbyte*) pc, prm);
		}
		try {
			HttpConnection hc = new HttpConnection ();
			DataOutputStream dos = hc.openOutputStream ();
			writeDOS (dos, a.getBytes ());
			// For a save, the arrays follow the head in getSaveAry order, and the reply is not
			// read here.
			if (mtpa != null) {
				for (int i = 0;i < mtpa.Length;i++) {
					SPWrite (dos, mtpa [i]);
				}
				saveGameNet_read_close (hc);
				return new J_String ("OK");
			}
			hc.connect ();
			InputStream dis = hc.openInputStream ();
			// Reads the reply with a single read of at most 4096 bytes.
			sbyte[] b = new sbyte [1 << 12];
			int n = dis.read (b);
			dis.close ();
			hc.close ();
			return new J_String (b, 0, n);
		} catch (Exception) {
			return null;
		}
	}

	/******** セーブ ********/
	/// <summary>
	/// The save arrays in exactly the order setSaveAry reads them.
	/// </summary>
	public MTP[] getSaveAry () {
		// Reading walks the same list in the same order. Inserting, removing or reordering entries
		// changes the file layout, and existing save files would then be read into the wrong
		// arrays.
		return new MTP[] {
			new MTP ("m_sba", m_sba), new MTP ("m_swa", m_swa), new MTP ("m_sdwa", m_sdwa), new MTP ("m_la", m_la),
			new MTP ("m_sbaMapTyp", m_sbaMapTyp), new MTP ("m_sbaMapVal", m_sbaMapVal), new MTP ("RndMap", RndMap),
			new MTP ("BuyTrainClr", BuyTrainClr), new MTP ("Bunki.m_sbaDia", Bunki.m_sbaDia), new MTP ("Bunki.m_z", Bunki.m_z),
			new MTP ("Bunki.m_y", Bunki.m_y), new MTP ("Bunki.m_x", Bunki.m_x), new MTP ("Bunki.m_my", Bunki.m_my),
			new MTP ("Bunki.m_mx", Bunki.m_mx), new MTP ("Station.m_Y", Station.m_Y), new MTP ("Station.m_X", Station.m_X),
			new MTP ("Station.m_PDH", Station.m_PDH), new MTP ("Station.m_PDO", Station.m_PDO), new MTP ("Station.m_PLM", Station.m_PLM),
			new MTP ("Station.m_PTM", Station.m_PTM), new MTP ("Station.m_sName", Station.m_sName), new MTP ("Train.m_n", Train.m_n),
			new MTP ("Train.m_rc", Train.m_rc), new MTP ("Train.m_rs", Train.m_rs), new MTP ("Train.m_re", Train.m_re),
			new MTP ("Train.m_NF", Train.m_NF), new MTP ("Train.m_NP", Train.m_NP), new MTP ("Train.m_aSS", Train.m_aSS),
			new MTP ("Train.m_aPaH", Train.m_aPaH), new MTP ("Train.m_aPaO", Train.m_aPaO), new MTP ("Train.m_SP", Train.m_SP),
			new MTP ("Train.m_Typ", Train.m_Typ), new MTP ("Train.m_Clr", Train.m_Clr), new MTP ("Train.m_IncomeD", Train.m_IncomeD),
			new MTP ("Train.m_IncomeM", Train.m_IncomeM), new MTP ("Train.m_IncomeY", Train.m_IncomeY), new MTP ("Train_rs.m_ac", Train_rs.m_ac),
			new MTP ("Train_rs.m_ari", Train_rs.m_ari), new MTP ("Train_rs.m_arp", Train_rs.m_arp), new MTP ("Train_rs.m_amy", Train_rs.m_amy),
			new MTP ("Train_rs.m_amx", Train_rs.m_amx), new MTP ("Train_rs.m_az", Train_rs.m_az), new MTP ("Train_rs.m_ay", Train_rs.m_ay),
			new MTP ("Train_rs.m_ax", Train_rs.m_ax), new MTP ("Rail.m_iFZ", Rail.m_iFZ), new MTP ("Rail.m_iFY", Rail.m_iFY),
			new MTP ("Rail.m_iFX", Rail.m_iFX), new MTP ("Rail.m_iTZ", Rail.m_iTZ), new MTP ("Rail.m_iTY", Rail.m_iTY),
			new MTP ("Rail.m_iTX", Rail.m_iTX), new MTP ("Rail.m_iHS", Rail.m_iHS), new MTP ("Rail.m_iSS", Rail.m_iSS),
			new MTP ("Rail.m_iSE", Rail.m_iSE), new MTP ("Form.m_st", Form.m_st), new MTP ("Form.m_ari", Form.m_ari),
			new MTP ("Form.m_arp", Form.m_arp), new MTP ("Form.m_DD", Form.m_DD), new MTP ("FoBuild.m_fo", FoBuild.m_fo),
			new MTP ("FoBuild.m_ri", FoBuild.m_ri), new MTP ("FoBuild.m_my", FoBuild.m_my), new MTP ("FoBuild.m_mx", FoBuild.m_mx),
			new MTP ("FoBuild.m_rz", FoBuild.m_rz), new MTP ("StBuild.m_st", StBuild.m_st), new MTP ("StBuild.m_my", StBuild.m_my),
			new MTP ("StBuild.m_mx", StBuild.m_mx), new MTP ("Building.m_type", Building.m_type), new MTP ("Building.m_my", Building.m_my),
			new MTP ("Building.m_mx", Building.m_mx), new MTP ("Building.m_in", Building.m_in), new MTP ("Building.m_out", Building.m_out),
			new MTP ("Heisoku.m_ti", Heisoku.m_ti), new MTP ("Antenna.m_t", Antenna.m_t), new MTP ("Antenna.m_z", Antenna.m_z),
			new MTP ("Antenna.m_y", Antenna.m_y), new MTP ("Antenna.m_x", Antenna.m_x), new MTP ("Signal.m_st", Signal.m_st)
		};
	}

	/// <summary>
	/// Writes save&lt;n&gt;.dat in the working folder (0 the player's save, 2 the autosave) and,
	/// with net, sends the same arrays to the server.
	/// </summary>
	public byte saveGame (int n, int net) {
		// One list serves both the file and the server copy, so the two hold the same arrays in
		// the same order.
		MTP[] mtpa = getSaveAry ();
		int i;
		try {
			// FileMode.Create replaces any earlier file in the slot.
			using (FileStream fs = new FileStream ("save" + n + ".dat", FileMode.Create)) {
				DataOutputStream dos = new DataOutputStream (fs);
				for (i = 0;i < mtpa.Length;i++) {
					SPWrite (dos, mtpa [i]);
				}
				dos.flush ();
			}
		} catch (Exception) {
			// On a failed write, m_lSaveDT keeps its old value.
			return 0;
		}
		// Records the game time of the last save.
		m_lSaveDT = m_la [0];
		// The file is already written when the server call runs, so a 0 here can mean only the
		// server copy failed.
		if (net != 0 && sendNet ("save", new J_String (), mtpa) == null) {
			return 0;
		}
		return 1;
	}

	public byte loadGame (int n) {
		MTP[] mtpa;
		int i;
		// A missing file returns 0 and leaves the current game untouched.
		if (!File.Exists ("save" + n + ".dat")) {
			return 0;
		}
		// initData runs before getSaveAry, so the list refers to the arrays that initData leaves
		// for the read.
		initData ();
		mtpa = getSaveAry ();
		try {
			using (FileStream fs = new FileStream ("save" + n + ".dat", FileMode.Open, FileAccess.Read)) {
				DataInputStream dis = new DataInputStream (fs);
				for (i = 0;i < mtpa.Length;i++) {
					SPRead (dis, mtpa [i]);
				}
			}
		} catch (Exception) {
			// A failed read clears everything again, so no half-loaded game remains.
			initData ();
			return 0;
		}
		setSaveAry (mtpa);
		// After the arrays are in place, the derived data is rebuilt: the map index, the timetable
		// size and the track size.
		setMapIdxAll ();
		Train.resizeDia ();
		Rail.checkSize ();
		m_lSaveDT = m_la [0];
		startGame ();
		return 1;
	}

	/******** ゲーム画面 ********/
	public void stateGame (int ms) {
		int r;
		// Input delivered while the station window is open renames the station under the cursor.
		if (m_b2IME == 3 && m_bStation != 0) {
			Station.setName (searchStIndex (), m_sIME);
			m_b2IME = 0;
			repaint ();
		}
		if (m_b2IME != 0) {
			return;
		}
		// Only one branch runs each frame. The order sets which open window takes the input:
		// Yes/No first, then timetable, station, placement arrow, followed train, train commands,
		// train list, menus, mode, and finally the plain map.
		if (m_bYesNo != 0) {
			stateGameYesNo ();
		} else if (m_bPointDia != 0 || m_bFormDia != 0) {
			stateDia ();
		} else if (m_bStation != 0) {
			r = checkWndKey (m_iWndStationCmd);
			if (r == 1) {
				startIME (Station.getName (searchStIndex ()));
			} else if (r != 0) {
				m_bStation = 0;
			}
		} else if (m_iArrow != -1) {
			r = checkArrowKey ();
			// Places the selected train on the track at the cursor, facing the direction of the
			// chosen arrow.
			if (r == 1 && Train.setRail (Train.toIndex (m_iTrainS + m_iTrainC), 0, m_swa [4], m_swa [5], getVY (m_iArrow), getVX (m_iArrow)) == 0) {
				putMsg (new J_String ("The track is taken"), 3000);
			}
			// Confirm and cancel both end placement and autosave.
			if (r != 0) {
				m_iArrow = -1;
				m_iCmdNow = 0;
				saveAuto ();
			}
		} else if (m_iTrainIdx != -1) {
			r = checkCursorKeyM (ms);
			if (r == 1) {
				// Confirm toggles following. The view follows only in 3D (m_sba[5] > 0).
				m_bTrainLock = 1 - m_bTrainLock;
				m_bTrainView = m_sba [5] > 0 ? m_bTrainLock : 0;
			} else if (r == -1) {
				m_iTrainIdx = -1;
				m_bTrainLock = 0;
				m_bTrainView = 0;
			}
		} else if (m_bTrainCmd != 0) {
			stateTrainCmd ();
		} else if (m_bTrain != 0) {
			r = checkTrainListKey ();
			if (r == 1) {
				m_bTrainCmd = 1;
			} else if (r == -1) {
				// Cancelling the train list goes back to the main menu.
				m_bTrain = 0;
				m_bCmd = 1;
			}
		} else if (m_bCmd != 0) {
			stateCmd ();
		} else if (m_iCmdNow != 0) {
			stateCmdNow (ms);
		} else {
			m_bCursorM = 1;
			if (checkCursorKeyM (ms) == 1) {
				m_bCmd = 1;
			}
		}
	}

	public void stateCmd () {
		int r;
		// The deepest open submenu is checked first, so a submenu takes all input until its cancel
		// clears its own flag and hands control back to its parent.
		if (m_bCRKouka != 0) {
			r = checkWndKey (m_iWndCRKouka);
			if (r > 0) {
				// Level, Up and Down map to 0, 1 and -1 as the mode parameter.
				startCmdNow (1, 10, r == 3 ? -1 : r - 1);
			} else if (r < 0) {
				m_bCRKouka = 0;
			}
		} else if (m_bCRSecchi != 0) {
			r = checkWndKey (m_iWndCRSecchi);
			if (r == 1) {
				startCmdNow (1, 0, 32767);
			} else if (r == 2) {
				m_bCRKouka = 1;
			} else if (r < 0) {
				m_bCRSecchi = 0;
			}
		} else if (m_bCRail != 0) {
			r = checkWndKey (m_iWndCRail);
			if (r == 1) {
				m_bCRSecchi = 1;
			} else if (r > 0) {
				// Rows 2 to 4 start modes 2 to 4 directly.
				startCmdNow (r, -1, 0);
			} else if (r < 0) {
				m_bCRail = 0;
			}
		} else if (m_bCStation != 0) {
			r = checkWndKey (m_iWndCStation);
			if (r > 0) {
				// Rows 1 to 6 start modes 5 to 10.
				startCmdNow (r + 4, -1, 0);
			} else if (r < 0) {
				m_bCStation = 0;
			}
		} else if (m_bCTrain != 0) {
			r = checkWndKey (m_iWndCTrain);
			if (r > 0) {
				m_bCmd = 0;
				m_bTrain = 1;
				putTrainList ();
			} else if (r < 0) {
				m_bCTrain = 0;
			}
		} else if (m_bCTochi != 0) {
			r = checkWndKey (m_iWndCTochi);
			if (r > 0) {
				// Buy and Sell become modes 12 and 13, with m_iFT 100 and 101. putCoordinateR
				// reads 101 as selling.
				startCmdNow (r + 11, r + 99, 0);
			} else if (r < 0) {
				m_bCTochi = 0;
			}
		} else if (m_bCFCPut != 0) {
			r = checkWndKey (m_iWndCFCPut);
			if (r > 0) {
				setFuncPut (r);
			} else if (r < 0) {
				m_bCFCPut = 0;
			}
		} else if (m_bCFCBalance != 0) {
			r = checkWndKey (m_iWndCFCBalance);
			if (r > 0) {
				// Rows 1 to 5 give fund modes 0 to 4, which setFund reads.
				m_sba [4] = (sbyte) (r - 1);
				setFund ();
				closeCmd ();
			} else if (r < 0) {
				m_bCFCBalance = 0;
			}
		} else if (m_bCFCFont != 0) {
			r = checkWndKey (m_iWndCFCFont);
			if (r > 0) {
				m_sba [14] = (sbyte) (r - 1);
				// The new font size takes effect only once the windows are laid out again.
				resizeWnd ();
				closeCmd ();
			} else if (r < 0) {
				m_bCFCFont = 0;
			}
		} else if (m_bCFCEtc != 0) {
			r = checkWndKey (m_iWndCFCEtc);
			if (r > 0) {
				setFuncEtc (r);
			} else if (r < 0) {
				m_bCFCEtc = 0;
			}
		} else if (m_bCFunc != 0) {
			r = checkWndKey (m_iWndCFunc);
			if (r == 1) {
				m_bCFCPut = 1;
			} else if (r == 2) {
				m_bCFCBalance = 1;
			} else if (r == 3) {
				m_bCFCFont = 1;
			} else if (r == 4) {
				m_bCFCEtc = 1;
			} else if (r < 0) {
				m_bCFunc = 0;
			}
		} else {
			r = checkWndKey (m_iWndCmd);
			if (r == 1) {
				m_bCRail = 1;
			} else if (r == 2) {
				m_bCStation = 1;
			} else if (r == 3) {
				m_bCTrain = 1;
			} else if (r == 4) {
				m_bCTochi = 1;
			} else if (r == 5) {
				m_bCFunc = 1;
			} else if (r < 0) {
				m_bCmd = 0;
			}
		}
	}

	/// <summary>
	/// Modes: 1 lay track, 2/3 remove ground/elevated track, 4 junction timetable, 5..10 the
	/// station rows, 11 place a train, 12/13 buy/sell land. Track and land use the track-point
	/// cursor, the rest the cell cursor.
	/// </summary>
	public void startCmdNow (int c, int ft, int prm) {
		closeCmd ();
		m_iCmdNow = c;
		m_iFT = ft;
		m_iCmdPrm = prm;
		m_iFY = -1;
		m_iFZ = 0;
		// Only modes 1, 12 and 13 switch to the point cursor, starting it from the cell cursor.
		if (c == 1 || c == 12 || c == 13) {
			m_bCursorM = 0;
			m_bCursorR = 1;
			setRYXfromAYX ();
		} else {
			m_bCursorM = 1;
			m_bCursorR = 0;
		}
	}

	public void stateCmdNow (int ms) {
		int r;
		if (m_bCursorR != 0) {
			r = checkCursorKeyR (ms);
		} else {
			r = checkCursorKeyM (ms);
		}
		if (r == -1) {
			// Cancel first drops a mark; a second cancel leaves the mode.
			if (m_iFY != -1) {
				m_iFY = -1;
			} else {
				m_iCmdNow = 0;
				m_bCursorR = 0;
				m_bCursorM = 1;
			}
			repaint ();
			return;
		}
		if (r != 1) {
			return;
		}
		switch (m_iCmdNow) {
		case 1:
			if (m_iFY == -1) {
				// The first confirm marks the start point; the second builds from it.
				m_iFY = m_sdwa [15];
				m_iFX = m_sdwa [16];
				m_iFZ = 0;
			} else {
				constructRail ();
			}
			break;
		case 2:
		case 3:
			if (m_iFY == -1) {
				m_iFY = m_swa [4];
				m_iFX = m_swa [5];
			} else {
				// The second argument is 0 for ground and 1 for elevated. The flag is 1 when the
				// cursor has moved off the marked cell. Example: marking (5, 5) and confirming at
				// (5, 5) gives 0.
				removeRail ((byte) (m_iCmdNow - 2), (byte) (m_iFY != m_swa [4] || m_iFX != m_swa [5] ? 1 : 0));
				m_iFY = -1;
			}
			break;
		case 4:
			if (searchPointIndexM () == -1) {
				putMsg (new J_String ("No junction here"), 3000);
			} else {
				startDia (1);
			}
			break;
		case 5:
			checkBuild (constructStation ());
			break;
		case 6:
			checkBuild (constructFoBuild ());
			break;
		case 7:
			// Removal needs map type 8 at the cell. checkBuild(-1) reports the failure.
			if (getMapTyp (m_swa [4], m_swa [5]) != 8) {
				checkBuild (-1);
			} else {
				removeStBuild ();
				checkBuild (0);
			}
			break;
		case 8:
			if (getMapTyp (m_swa [4], m_swa [5]) != 4 || getMapIdx (m_swa [4], m_swa [5]) == -1) {
				checkBuild (-1);
			} else {
				removeFoBuild ();
				checkBuild (0);
			}
			break;
		case 9:
			if (searchStIndex () == -1) {
				putMsg (new J_String ("No station here"), 3000);
			} else {
				m_bStation = 1;
			}
			break;
		case 10:
			if (searchFormIndex () == -1) {
				putMsg (new J_String ("No platform here"), 3000);
			} else {
				startDia (0);
			}
			break;
		case 11:
			int[] ia = Rail.getAllAngle16 (m_swa [4], m_swa [5]);
			if (ia.Length == 0) {
				putMsg (new J_String ("No track here"), 3000);
			} else {
				// Placement starts with the first track angle found at the cell.
				m_iArrow = ia [0];
			}
			break;
		case 12:
		case 13:
			if (m_iFY == -1) {
				m_iFY = m_swa [4];
				m_iFX = m_swa [5];
			} else {
				// Selling returns 95 percent, so a cost of 2000 shows 1900. int.MaxValue keeps the
				// message up until stateGameYesNo clears it.
				putMsg (new J_String ((m_iCmdNow == 12 ? "Buy for " : "Sell for ") + (m_iCmdNow == 12 ? m_sqwCost : m_sqwCost * 95 / 100) + "?"), int.MaxValue);
				startWndYesNo ();
			}
			break;
		}
		repaint ();
	}

	public void checkBuild (int r) {
		// -1 means failure. Any other result autosaves.
		if (r == -1) {
			putMsg (new J_String ("Cannot do that here"), 3000);
		} else {
			saveAuto ();
		}
	}

	public void stateGameYesNo () {
		int r;
		if (m_bBuyTrain != 0) {
			r = checkYesNoKey (m_iWndBuyTrain, 0);
			if (r > 0) {
				// A row edited inside the buy window gets its highlight swapped back, and the
				// Yes/No text colour is reset before closing.
				if (m_iYesNoY != 0) {
					TUWnd.swapTextColor (m_iWndBuyTrain, m_iYesNoY + 3);
					TUWnd.setTextFC (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos [m_iWndYesNo], 0xFFFFFF);
					m_iYesNoY = 0;
				}
				if (r == 1 && buyTrain () == 0) {
					putMsg (new J_String ("Not enough money"), 3000);
				}
				m_bBuyTrain = 0;
				m_bYesNo = 0;
				putTrainList ();
			}
			return;
		}
		r = checkYesNoKey (0, 0);
		if (r == 0) {
			return;
		}
		m_iMsgWait = 0;
		// Only Yes acts. Apart from buying a train, the game opens Yes/No only for the two land
		// modes and for selling a train, so the remaining case is a sale.
		if (r == 1) {
			if (m_iCmdNow == 12) {
				buyTochi ();
			} else if (m_iCmdNow == 13) {
				sellTochi ();
			} else {
				// sellTrain keeps the train's blocks: they are freed first.
				Train.setNonPlacement (Train.toIndex (m_iTrainS + m_iTrainC));
				sellTrain (Train.toIndex (m_iTrainS + m_iTrainC));
				putTrainList ();
			}
			saveAuto ();
		}
		// Any answer drops the mark, so the next land deal starts with a new first mark.
		m_iFY = -1;
	}

	public void stateTrainCmd () {
		// The list offset plus the selected row gives the train index, which is -1 when that slot
		// is not bought.
		int ti = Train.toIndex (m_iTrainS + m_iTrainC);
		int r = checkWndKey (m_iWndTrainCmd);
		// Place, Info and Sell all need a bought train.
		if (r > 1 && ti == -1) {
			putMsg (new J_String ("Not bought"), 3000);
		} else if (r == 1) {
			if (ti != -1) {
				putMsg (new J_String ("Already bought"), 3000);
			} else {
				m_bBuyTrain = 1;
				startWndYesNo ();
			}
		} else if (r == 2) {
			m_bTrain = 0;
			startCmdNow (11, -1, 0);
		} else if (r == 3) {
			if (Train.isArrange (ti) == 0) {
				putMsg (new J_String ("Not placed"), 3000);
			} else {
				m_bTrain = 0;
				closeCmd ();
				m_iTrainIdx = ti;
				m_bPutTrainStC = 0;
			}
		} else if (r == 4) {
			// A sale returns 70 percent of the train's cost. Example: 10000 shows 7000.
			putMsg (new J_String ("Sell for " + getCostTrain (Train.m_Typ [ti], Train.m_rc [ti]) * 7 / 10 + "?"), int.MaxValue);
			startWndYesNo ();
		}
		// Any choice, including a refused one, closes the command menu.
		if (r != 0) {
			m_bTrainCmd = 0;
		}
	}

	public void setFuncPut (int r) {
		if (r == 1) {
			// 1 - x flips a display flag between 0 and 1.
			m_sba [11] = (sbyte) (1 - m_sba [11]);
		} else if (r == 2) {
			m_sba [9] = (sbyte) (1 - m_sba [9]);
		} else if (r == 3) {
			m_sba [12] = (sbyte) (1 - m_sba [12]);
		} else if (r == 4) {
			if (m_bPutSketch != 0) {
				m_bPutSketch = 0;
			} else {
				loadSketch ();
			}
		} else {
			// The 3D objects are created only the first time the view needs them.
			if (m_tug.m_g3 == null) {
				create3D ();
			}
			change3D ();
		}
		closeCmd ();
	}

	public unsafe void loadSketch () {
		// The bitmap is loaded once and kept, so later toggles reuse it.
		if (m_hBMP == null) {
			m_hBMP = Module1.LoadImage ("sketch.bmp", ref m_iBMPWidth, ref m_iBMPHeight);
		}
		if (m_hBMP == null) {
			putMsg (new J_String ("sketch.bmp not found"), 3000);
		} else {
			m_bPutSketch = 1;
		}
	}

	public void setFuncEtc (int r) {
		if (r == 1) {
			m_sba [2] = (sbyte) (1 - m_sba [2]);
			putMsg (new J_String (m_sba [2] != 0 ? "Paused" : "Running"), 3000);
		} else if (r == 2) {
			m_sba [6] = (sbyte) (1 - m_sba [6]);
			putMsg (new J_String (m_sba [6] != 0 ? "Autosave on" : "Autosave off"), 3000);
		} else if (r == 3) {
			// Slot 0 is the player's save. The autosave slot is never written here.
			putMsg (new J_String (saveGame (0, 0) != 0 ? "Saved" : "Cannot save"), 3000);
		} else if (r == 4) {
			if (m_bLogin == 0) {
				putMsg (new J_String ("Log in first"), 3000);
			} else {
				putMsg (new J_String (saveGame (0, 1) != 0 ? "Saved to the server" : "Cannot reach the server"), 3000);
			}
		} else {
			// Title leaves the game without saving.
			resetView ();
			setState (2);
		}
		closeCmd ();
	}

	/******** ダイヤ ********/
	/// <summary>
	/// Opens the timetable of the junction (p 1) or the platform (p 0) at the cursor.
	/// </summary>
	public void startDia (int p) {
		// p sets one pair of flags and clears the other.
		m_bPointDia = p;
		m_bPointCmd = p;
		m_bFormDia = 1 - p;
		m_bFormCmd = 1 - p;
		renewDiaPos ();
		// -1 means no start mark. The step starts at 1 slot.
		m_iDiaPF = -1;
		m_iDiaPS = 1;
		TUWnd.setString (m_iWndDiaM, 0, new J_String (p != 0 ? "Junction: green straight, orange diverge" : "Platform timetable"));
	}

	/// <summary>
	/// Left/right move the slot; a first confirm marks the start, the second writes the chosen row
	/// from the mark to the cursor; '*' steps by 1 or 6 slots; cancel drops the mark or closes.
	/// </summary>
	public void stateDia () {
		int i, r;
		if (m_sbaKey [6] == 1) {
			// 7 minus the step toggles it between 1 and 6.
			m_iDiaPS = 7 - m_iDiaPS;
		}
		r = checkDiaKey (m_bPointDia != 0 ? m_iWndPointCmd : m_iWndFormCmd);
		if (r > 0) {
			if (m_iDiaPF == -1) {
				m_iDiaPF = m_iDiaPos;
			} else {
				// Writes every slot from the mark to the cursor, inclusive. The cursor can sit at
				// 144 or beyond, as putDiaData's wrapped case shows, and i % 144 folds those slots
				// back to the start of the day.
				for (i = m_iDiaPF;i <= m_iDiaPos;i++) {
					if (m_bPointDia != 0) {
						// Junction slot bits: Straight writes 0, Diverge writes 1.
						setABit (Bunki.m_sbaDia, searchPointIndexM () * 144 + i % 144, r - 1);
					} else {
						// Platform rows are stored as (r + 1) % 5: Stop 2, Long stop 3, Pass 4,
						// Wait 0, Wait and reverse 1. putDiaData colours each slot by this stored
						// value.
						Form.m_DD [searchFormIndex () * 144 + i % 144] = (sbyte) ((r + 1) % 5);
					}
				}
				// After writing, the cursor is folded back into one day and the mark is cleared.
				m_iDiaPos %= 144;
				m_iDiaPF = -1;
				saveAuto ();
			}
		} else if (r < 0) {
			if (m_iDiaPF != -1) {
				m_iDiaPos %= 144;
				m_iDiaPF = -1;
			} else {
				m_bPointDia = 0;
				m_bPointCmd = 0;
				m_bFormDia = 0;
				m_bFormCmd = 0;
			}
		}
		repaint ();
	}

	/// <summary>
	/// Draws the 144 slots of a timetable from a[off], a bar for each run of one value, the cursor
	/// (from the mark) under them, and the slot time in DiaTime.
	/// </summary>
	public void putDiaData (sbyte[] a, int off) {
		int[] clr;
		int i, f;
		int x0 = TUWnd.m_iaX [m_iWndDiaM] + m_iDiaSizeX * 3;
		int y0 = TUWnd.m_iaY [m_iWndDiaM] + getFontSize () + m_iDiaSizeY;
		if (m_bPointDia != 0) {
			clr = new int[] {0x00AA00, 0xFF8800};
		} else {
			clr = new int[] {0x888888, 0xAA44AA, 0x00AA00, 0x0066FF, 0xFF4444};
		}
		// Run-length drawing: f is where the current run starts. When the value changes, or i
		// reaches 144, slots f to i-1 are drawn as one bar in that value's colour. The i < 144
		// test stops the read at a[off + 144]. Example: slots 0–59 at 0 and 60–143 at 1 give two
		// bars.
		for (f = 0, i = 1;i <= 144;i++) {
			if (i < 144 && a [off + i] == a [off + f]) {
				continue;
			}
			m_tug.setColor (clr [a [off + f]]);
			putDiaData_plan (y0, x0, f, i - 1);
			f = i;
		}
		m_tug.setColor (0xFFFFFF);
		// The cursor bar starts at the mark if there is one, otherwise at the cursor. It is drawn
		// four bar-heights below the timetable.
		f = m_iDiaPF == -1 ? m_iDiaPos : m_iDiaPF;
		if (m_iDiaPos >= 144) {
			// A range past midnight is drawn in two pieces: the mark to 143, and 0 to m_iDiaPos -
			// 144.
			putDiaData_plan (y0 + m_iDiaSizeY * 4, x0, f, 143);
			putDiaData_plan (y0 + m_iDiaSizeY * 4, x0, 0, m_iDiaPos - 144);
		} else {
			putDiaData_plan (y0 + m_iDiaSizeY * 4, x0, f, m_iDiaPos);
		}
		TUWnd.setString (m_iWndDiaTime, 0, new J_String (getSlotTime (f) + " - " + getSlotTime (m_iDiaPos + 1)));
		TUWnd2.put (m_iWndDiaTime);
	}

	public string getSlotTime (int s) {
		// 144 slots of ten minutes each. Example: 75 gives 75 / 6 = 12 and 75 % 6 = 3, so 12:30.
		// 145 folds to 00:10.
		return (s % 144 / 6).ToString ("00") + ":" + (s % 6 * 10).ToString ("00");
	}

	/******** 列車 ********/
	public void putTrainList () {
		int i, ti;
		string s;
		for (i = 0;TUWnd.getText (m_iWndTrainList, i) != -1;i++) {
			ti = Train.toIndex (m_iTrainS + i);
			if (ti == -1) {
				s = "not bought";
			} else if (Train.isNonPlacement (ti) != 0) {
				s = "not placed";
			} else {
				s = "running";
			}
			// Trains are numbered from 1 counting from the list offset m_iTrainS.
			TUWnd.setString (m_iWndTrainList, i, new J_String ((m_iTrainS + i + 1) + " " + s));
		}
	}

	public void putTrainState () {
		int ti = m_iTrainIdx;
		// A negative speed is shown as 0. Example: 160000 / 2000 = 80.
		int sp = Train.m_SP [ti] > 0 ? Train.m_SP [ti] / 2000 : 0;
		TUWnd.setString (m_iWndTrainState, 0, new J_String ("Train " + (Train.m_n [ti] + 1) + (m_bTrainLock != 0 ? " (follow)" : "")));
		TUWnd.setString (m_iWndTrainState, 1, new J_String ("Speed " + sp + " km/h"));
		TUWnd.setString (m_iWndTrainState, 2, new J_String ("Passengers " + Train.getTakeP (ti) + "/" + Train.getCapacity (ti)));
		// Income figures are shown divided by 300000.
		TUWnd.setString (m_iWndTrainState, 3, new J_String ("Today " + Train.m_IncomeD [ti] / 300000));
		TUWnd.setString (m_iWndTrainState, 4, new J_String ("Month " + Train.m_IncomeM [ti] / 300000));
		TUWnd.setString (m_iWndTrainStateB, 0, new J_String (Train.m_SP [ti] < 0 ? "Stopped" : "Running"));
	}

	/// <summary>
	/// The purchase rows: type, cars and colour (the channel being edited in brackets) and the
	/// price.
	/// </summary>
	public void putBuyTrain () {
		int i;
		string s = "Colour";
		for (i = 1;i <= 3;i++) {
			// For i = 1..3 this takes bytes 2, 1 and 0 of the colour. The channel being edited is
			// shown in brackets.
			int v = getByteFromInt (BuyTrainClr [m_iBuyTrain], 3 - i);
			s += m_iBuyTrainClr == i ? " [" + v + "]" : " " + v;
		}
		// The speed label is (type + 4) * 100, so type 0 shows 400.
		TUWnd.setString (m_iWndBuyTrain, 0, new J_String ("Type " + (m_iBuyTrain + 1) + " (" + (m_iBuyTrain + 4) * 100 + " km/h)"));
		TUWnd.setString (m_iWndBuyTrain, 1, new J_String ("Cars " + (m_iBuyTrainCom + 1)));
		TUWnd.setString (m_iWndBuyTrain, 2, new J_String (s));
		TUWnd.setString (m_iWndBuyTrain, 3, new J_String ("Price " + getCostTrain (m_iBuyTrain, m_iBuyTrainCom + 1)));
	}

	/// <summary>
	/// A train's cars in 2D: a line in its colour from the front to the rear bogie of each car.
	/// </summary>
	public void putTrainRS (int ti) {
		int j, d;
		int[] f, t;
		// The line width is a third of the block size, at least 2. Example: a block of 12 gives 4.
		d = m_iBlockSize / 3 > 2 ? m_iBlockSize / 3 : 2;
		for (j = 0;j < Train.m_rc [ti];j++) {
			// Car j runs from bogie point 2j to 2j + 1.
			f = Train.getRYX (ti, j * 2);
			t = Train.getRYX (ti, j * 2 + 1);
			// A wider line is drawn first and a narrower one in the train colour over it. Only car
			// 0's wide line is black, which gives the first car an outline.
			m_tug.setColor (j == 0 ? 0x000000 : Train.m_Clr [ti]);
			m_tug.drawLineD (getSXfromRX (f [1]), getPYfromRY (f [0]), getSXfromRX (t [1]), getPYfromRY (t [0]), d + 2);
			m_tug.setColor (Train.m_Clr [ti]);
			m_tug.drawLineD (getSXfromRX (f [1]), getPYfromRY (f [0]), getSXfromRX (t [1]), getPYfromRY (t [0]), d);
		}
	}

	/******** 旅行者操作 ********/
	/// <summary>
	/// Boarding, the counterpart of trainGetOff_main_main: a building of kind pt (9..20 kind 0,
	/// 21..32 kind 1) sends out passengers in eighths, by its free share (100 - out), its tier and
	/// the ring distance l; its out-count rises by them.
	/// </summary>
	public int takeTrain_main (int y, int x, int l, int pt) {
		int pa, j = 0;
		int t = getMapTyp (y, x);
		int kind = -1;
		if (t >= 9 && t <= 20) {
			kind = 0;
			j = t - 9;
		}
		if (t >= 21 && t <= 32) {
			kind = 1;
			j = t - 21;
		}
		// Buildings outside both ranges, or of the other kind, send nobody.
		if (kind != pt) {
			return 0;
		}
		// pa grows with the free share and with pow_2(j) for the tier, times 8. A full building
		// (out of 100) gives 0.
		pa = (100 - getBuildingOut (y, x)) * pow_2 (j) * 8;
		// With P = pow_2(j), out = 40 and l = 4, pa = 60·P·8·12 / (128 + RND_get(32)). A distance
		// of 16 or more gives 0 or less.
		pa = pa * (16 - l) / (RND_get (32) + 128);
		if (pa <= 0) {
			return 0;
		}
		// The out-count goes up by the tier-scaled amount plus 1, which shrinks the next share.
		addBuildingOut (y, x, pa / pow_2 (j) + 1);
		return pa;
	}

	/******** 駅 ********/
	public void putStationState (int iWnd) {
		int st = searchStIndex ();
		// With no station under the cursor, the windows keep their old text.
		if (st < 0) {
			return;
		}
		TUWnd.setString (iWnd, 0, Station.getName (st));
		// The figures stand under the name window they belong to.
		TUWnd.m_iaY [m_iWndStationState] = TUWnd.m_iaY [iWnd] + TUWnd.m_iaW [iWnd];
		TUWnd.m_iaX [m_iWndStationState] = TUWnd.m_iaX [iWnd];
		TUWnd.setString (m_iWndStationState, 0, new J_String ("This month " + Station.m_PTM [st]));
		TUWnd.setString (m_iWndStationState, 1, new J_String ("Last month " + Station.m_PLM [st]));
		TUWnd.setString (m_iWndStationState, 2, new J_String ("To homes " + Station.m_PDO [st]));
		TUWnd.setString (m_iWndStationState, 3, new J_String ("To offices " + Station.m_PDH [st]));
	}

	/******** 日時と資金 ********/
	/// <summary>
	/// Date and time windows. At a new day, month or year the income and expense counters of that
	/// period and the trains' income are cleared; at a new month this month's passengers become
	/// last month's.
	/// </summary>
	public void putDT () {
		int i;
		J_String s = null;
		Calendar c = Calendar.getInstance ();
		c.setTimeInMillis (m_la [0]);
		// A zero "before" value, as after startGame, skips the clearing. Counters 0 and 6 are
		// today's income and expenses that setFund shows.
		if (m_iBeforeDay != 0 && m_iBeforeDay != c.get (6)) {
			m_sdwa [0] = 0;
			m_sdwa [6] = 0;
			for (i = 0;i < Train.size ();i++) {
				Train.m_IncomeD [i] = 0;
			}
		}
		// Besides clearing the month counters, this month's passengers become last month's.
		if (m_iBeforeMonth != 0 && m_iBeforeMonth != c.get (5)) {
			m_sdwa [1] = 0;
			m_sdwa [7] = 0;
			for (i = 0;i < Train.size ();i++) {
				Train.m_IncomeM [i] = 0;
			}
			for (i = 0;i < Station.size ();i++) {
				Station.m_PLM [i] = Station.m_PTM [i];
				Station.m_PTM [i] = 0;
			}
		}
		if (m_iBeforeYear != 0 && m_iBeforeYear != c.get (4)) {
			m_sdwa [2] = 0;
			m_sdwa [8] = 0;
			for (i = 0;i < Train.size ();i++) {
				Train.m_IncomeY [i] = 0;
			}
		}
		// The fields are stored after the comparisons, so the next call sees this call's period.
		m_iBeforeDay = c.get (6);
		m_iBeforeMonth = c.get (5);
		m_iBeforeYear = c.get (4);
		getTimeString_main (ref s, c);
		TUWnd.setString (m_iWndDate, 0, s);
		// Hour and minute are shown zero-padded to two digits.
		TUWnd.setString (m_iWndTime, 0, new J_String (c.get (7).ToString ("00") + ":" + c.get (8).ToString ("00")));
	}

	public void createTimeString (ref J_String a, int y, int m) {
		a = new J_String (y + "/" + m.ToString ("00"));
	}

	public void createTimeString (ref J_String a, int y, int m, int d) {
		a = new J_String (y + "/" + m.ToString ("00") + "/" + d.ToString ("00"));
	}

	public void createTimeString (ref J_String a, int y, int m, int d, int h) {
		a = new J_String (y + "/" + m.ToString ("00") + "/" + d.ToString ("00") + " " + h.ToString ("00") + "h");
	}

	public void toAsterString (ref J_String s, sbyte[] a) {
		// Shows as many '*' as m_strlen(a) returns, so the password is never displayed.
		s = new J_String (new string ('*', m_strlen (a)));
	}

	/// <summary>
	/// The fund window as m_sba[4] asks: 1 the funds, 2 and 3 add today's and this month's income
	/// and expenses, 4 this year's; each row is a label line and a value line.
	/// </summary>
	public void setFund () {
		string[] s = {"", "", "", "", "", ""};
		int i = 0;
		// Modes 1 to 3 start with the funds rows. Modes 2 and 3 add today's rows, and mode 3 also
		// adds this month's. Mode 4 shows only the year rows. Mode 0 leaves everything empty.
		if (m_sba [4] >= 1 && m_sba [4] <= 3) {
			s [0] = "Funds";
			s [1] = m_la [1].ToString ();
			i = 2;
		}
		if (m_sba [4] >= 2 && m_sba [4] <= 3) {
			s [2] = "Today in / out";
			s [3] = "+" + m_sdwa [0] + " / -" + m_sdwa [6];
			i = 4;
		}
		if (m_sba [4] == 3) {
			s [4] = "Month in / out";
			s [5] = "+" + m_sdwa [1] + " / -" + m_sdwa [7];
			i = 6;
		}
		if (m_sba [4] == 4) {
			s [0] = "Year in / out";
			s [1] = "+" + m_sdwa [2] + " / -" + m_sdwa [8];
			i = 2;
		}
		for (int j = 0;j < 6;j++) {
			TUWnd.setString (m_iWndFund, j, new J_String (s [j]));
		}
		// Height is 13 per row used. Example: mode 3 fills 6 rows, giving 78. Mode 0 gives 0.
		TUWnd2.m_iaVW [m_iWndFund] = (i * 13) | 8192;
		// Re-lays out only the fund window after its height changes.
		TUWnd2._wm_size_main (m_iWndFund);
	}

	/******** カーソル ********/
	/// <summary>
	/// The cell cursor in 2D, the marked region in the remove modes, and the coordinate window
	/// with the cell's price (or the removal cost).
	/// </summary>
	public void putCursorM (Graphics g) {
		string s = "Y " + m_swa [4] + " X " + m_swa [5] + "  Price " + getPrice (m_swa [4], m_swa [5]);
		// The box is drawn only in the 2D view: black one pixel wider, then white. Its y is
		// measured up from the cell's bottom edge.
		if (m_sba [5] == 0) {
			int y = getPYfromMY (m_swa [4]) - m_iBlockSize;
			int x = getSXfromMX (m_swa [5]);
			m_tug.setColor (0x000000);
			g.drawRect (x - 1, y - 1, m_iBlockSize + 2, m_iBlockSize + 2);
			m_tug.setColor (0xFFFFFF);
			g.drawRect (x, y, m_iBlockSize, m_iBlockSize);
		}
		// After the first mark in a remove mode, the region is highlighted and the cost replaces
		// the price.
		if ((m_iCmdNow == 2 || m_iCmdNow == 3) && m_iFY != -1) {
			selectRegion (m_iFY, m_iFX, m_swa [4], m_swa [5], -10);
			s = "Y " + m_swa [4] + " X " + m_swa [5] + "  Cost " + m_sqwCost;
		}
		TUWnd.setString (m_iWndCoordinateM, 0, new J_String (s));
		TUWnd2.put (m_iWndCoordinateM);
	}

	public void putCoordinateR () {
		// Point coordinates are kept in hundredths. Example: 1250 shows as 12.5.
		string s = "Y " + m_sdwa [15] / 100.0 + " X " + m_sdwa [16] / 100.0;
		if (m_iFY != -1) {
			// In sell-land mode (m_iFT 101), the cost is shown at 95 percent.
			s += "  Cost " + (m_iFT == 101 ? m_sqwCost * 95 / 100 : m_sqwCost);
		}
		TUWnd.setString (m_iWndCoordinateR, 0, new J_String (s));
		TUWnd2.put (m_iWndCoordinateR);
	}

	/// <summary>
	/// '1'/'3' or the wheel zoom out/in, '*' switches the view, '4'/'6' turn the 3D heading.
	/// </summary>
	public void checkFunctionKey () {
		// Turning the wheel down, or pressing key 10, steps renewBlockSize by +1. The wheel count
		// is cleared at once, so a notch acts only once.
		if (m_sbaKey [10] == 1 || m_iMouseWheel < 0) {
			renewBlockSize (1);
			repaint ();
		}
		if (m_sbaKey [12] == 1 || m_iMouseWheel > 0) {
			renewBlockSize (-1);
			repaint ();
		}
		m_iMouseWheel = 0;
		if (m_sbaKey [6] == 1) {
			setFuncPut (5);
		}
		if (m_sbaKey [13] == 1) {
			// The heading has 16 steps. Adding 15 mod 16 steps back by one without going negative:
			// 0 becomes 15.
			m_swa [3] = (short) ((m_swa [3] + 15) % 16);
			repaint ();
		}
		if (m_sbaKey [15] == 1) {
			m_swa [3] = (short) ((m_swa [3] + 1) % 16);
			repaint ();
		}
	}

	/******** 3D ********/
	/// <summary>
	/// The 3D objects, once before the first 3D frame: blank placeholder geometry (the art is
	/// missing), a ground tile for each 8 x 8 cells coloured by setMapTyp3D.
	/// </summary>
	public void create3D () {
		int i, j;
		int[] sq = {4, 0, 0, 0, 100, 0, 0, 100, 100, 0, 0, 100, 0};
		// The 3D view draws into the same bitmap as 2D.
		m_gl = m_g;
		m_tug.m_g3 = new Graphics3D ();
		m_trans = new Transform ();
		m_prCursorA = createPrimitive (sq, 0xFFFFFF, 4);
		m_prCursorB = createPrimitive (sq, 0x000000, 4);
		m_prCursorW = new Primitive (2, 0, 12);
		m_grCursor = new Group ();
		m_prArrow = createPrimitive (sq, 0xFF0000, 4);
		m_prSelectRegion = createPrimitive (sq, 0x666666, 4);
		m_prSea = createPrimitive (sq, 0x000066, 4);
		m_prPlatform = createPrimitive (sq, 0xCCCCCC, 4);
		m_prStBuild = createPrimitive (sq, 0xFFFFFF, 4);
		m_prTrain1 = new Primitive (4, 0, 5);
		m_prTrain2 = createPrimitive (sq, 0x000000, 4);
		m_prRail1 = createPrimitive (sq, 0xFFFFFF, 4);
		m_prRail2 = createPrimitive (sq, 0x000000, 4);
		m_prRailE = createPrimitive (sq, 0xAA4422, 4);
		m_prPier = createPrimitive (sq, 0xAA4422, 4);
		m_prSky = createPrimitive (sq, 0x88BBFF, 4);
		m_grTrain = new Group ();
		m_grTrain.addElement (m_prTrain1);
		m_grTrain.addElement (m_prTrain2);
		m_grRailG = new Group ();
		m_grRailG.addElement (m_prRail1);
		m_grRailG.addElement (m_prRail2);
		m_grRailE = new Group ();
		m_grRailE.addElement (m_prRailE);
		m_praBuilding = new Primitive [24 * 2];
		m_graBuilding = new Group [24];
		for (i = 0;i < 24;i++) {
			m_graBuilding [i] = createGroup_main (i, sq, i < 12 ? 0xBBBBFF : 0xFFBBBB);
		}
		// One ground tile for each 8 x 8 block of cells. Example: a 64 x 64 map gives 64 tiles.
		m_praGround = new Primitive [m_swa [0] / 8 * (m_swa [1] / 8)];
		for (i = 0;i < m_praGround.Length;i++) {
			m_praGround [i] = new Primitive (4, 0, 1);
		}
		// Each tile takes its colour from the map type of its top-left cell.
		for (i = 0;i < m_swa [0];i += 8) {
			for (j = 0;j < m_swa [1];j += 8) {
				setMapTyp3D (i, j);
			}
		}
	}

	public void setMapTyp3D (int y, int x) {
		int t, c;
		// Does nothing before create3D, so map edits made earlier simply wait for create3D's full
		// pass.
		if (m_praGround == null) {
			return;
		}
		t = getMapTyp (y, x);
		// The checks run in order: type 3, then 9 and up, then 5 and up, then 2, and everything
		// else. Example: type 8 is grey and type 4 falls through to the last colour.
		if (t == 3) {
			c = 0x449955;
		} else if (t >= 9) {
			c = 0xBBBBFF;
		} else if (t >= 5) {
			c = 0xAAAAAA;
		} else if (t == 2) {
			c = 0x66DD33;
		} else {
			c = 0xDDCC66;
		}
		// Tile index is row block times blocks per row plus column block. Example: 64 columns, y =
		// 16, x = 24 gives 2 · 8 + 3 = 19.
		m_praGround [y / 8 * (m_swa [1] / 8) + x / 8].getColorArray () [0] = c;
	}
}
