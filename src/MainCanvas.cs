using System;

internal partial class MainCanvas : Canvas {
	/// <summary>
	/// Fonts picked by getDJFont from m_sba[14]: 0, or any state before 11, uses m_fontM, 1 uses
	/// m_fontS, and other values use m_fontT; initFont loads them at sizes 3, 2 and 1.
	/// </summary>
	public DJFont m_fontM;
	public DJFont m_fontS;
	public DJFont m_fontT;
	/// <summary>
	/// State of the RND_get sequence; both values change on every call, so map generation and
	/// development depend on the order of calls.
	/// </summary>
	public int RND_type;
	public int RND_count;
	/// <summary>
	/// Keypad bitmask for each of the 19 key slots, filled by initKey and tested against
	/// getKeypadState in m_scanKey.
	/// </summary>
	public static int[] m_iaKA = new int [19];
	/// <summary>
	/// Per-slot key state set by m_scanKey: 0 released, 1 first frame pressed, 2 held, 3
	/// auto-repeat tick. Handlers that test bit 0 act on states 1 and 3, tests for == 1 act once
	/// per press, and tests for &gt; 0 act on every held frame.
	/// </summary>
	public static sbyte[] m_sbaKey = new sbyte [19];
	/// <summary>
	/// Per-slot timer in ms: it counts up while the key is held and down into negative values while
	/// it is released.
	/// </summary>
	public static short[] m_swaKey = new short [19];
	/// <summary>
	/// Screen state; paint draws nothing below 2 and switches on m_iState - 2, and getDJFont forces
	/// m_fontM below 11.
	/// </summary>
	public int m_iState;
	/// <summary>
	/// Window ids handed to TUWnd and TUWnd2; in paint, the m_b flag with the matching name decides
	/// whether each window is drawn.
	/// </summary>
	public int m_iWndBG;
	public int m_iWndTitleBG;
	public int m_iWndTitleMenu;
	public int m_iWndTitleHajime;
	public int m_iWndTitleSonotaA;
	public int m_iWndTitleSonotaB;
	public int m_iWndTitleLogin;
	public int m_iWndCmd;
	public int m_iWndCRail;
	public int m_iWndCRSecchi;
	public int m_iWndCRKouka;
	public int m_iWndCTrain;
	public int m_iWndCStation;
	public int m_iWndCTochi;
	public int m_iWndCFunc;
	public int m_iWndCFCPut;
	public int m_iWndCFCBalance;
	public int m_iWndCFCFont;
	public int m_iWndCFCEtc;
	public int m_iWndDate;
	public int m_iWndFund;
	public int m_iWndTime;
	public int m_iWndMsg;
	public int m_iWndCoordinateM;
	public int m_iWndCoordinateR;
	public int m_iWndPointCmd;
	public int m_iWndFormCmd;
	public int m_iWndStationName;
	public int m_iWndStationNameS;
	public int m_iWndStationCmd;
	public int m_iWndStationState;
	public int m_iWndTrainCmd;
	public int m_iWndTrainState;
	public int m_iWndTrainStateB;
	public int m_iWndTrainStateC;
	public int m_iWndDiaM;
	public int m_iWndDiaTime;
	public int m_iWndTrainList;
	public int m_iWndRank;
	public int m_iWndYesNo;
	public int m_iWndBuyTrain;
	public int m_iWndEntryMain;
	public int m_iWndEntryCmd;
	public int m_iWndRankResultMain;
	public int m_iWndRankResultCmd;
	/// <summary>
	/// Nonzero while the message window is shown; key handlers clear it on movement, confirm or
	/// cancel.
	/// </summary>
	public int m_iMsgWait;
	/// <summary>
	/// Set when a repaint is asked for while painting or simulating; nextFrame and paint act on it
	/// later.
	/// </summary>
	public int m_bRepaint;
	/// <summary>
	/// m_bPaint is 1 during paint and m_bNextFrame is 1 during nextFrame; each method defers while
	/// the other one's flag is set, and m_bWaitNF records a skipped frame.
	/// </summary>
	public int m_bPaint;
	public int m_bNextFrame;
	public int m_bWaitNF;
	public int m_bSend;
	public int m_bLogin;
	/// <summary>
	/// IME text from processIMEEvent; m_b2IME is set to 3 then, and paint does nothing while it
	/// stays nonzero.
	/// </summary>
	public static readonly J_String m_sIME = new J_String ();
	public static int m_b2IME;
	public J_String m_sNickName;
	/// <summary>
	/// Direction index 0..15 of the arrow drawn at the cursor, or -1 when no arrow is shown.
	/// </summary>
	public int m_iArrow;
	public int m_bCmd;
	public int m_bCRail;
	public int m_bCRSecchi;
	public int m_bCRKouka;
	public int m_bCStation;
	public int m_bCTrain;
	public int m_bCTochi;
	public int m_bCFunc;
	public int m_bCFCPut;
	public int m_bCFCBalance;
	public int m_bCFCFont;
	public int m_bCFCEtc;
	public int m_iCmdNow;
	public int m_iCmdPrm;
	public int m_bCursorM;
	public int m_bCursorR;
	/// <summary>
	/// Row of the yes/no dialog: 0 is the yes/no row itself, and -1 down to -pn are the extra rows
	/// above it (colour channel, car count and train type when buying a train).
	/// </summary>
	public int m_iYesNoY;
	public int m_iSubCmdPos;
	/// <summary>
	/// Cost accumulated by extendRail and selectRegion for the current preview; the construct, buy
	/// and sell methods charge or refund it.
	/// </summary>
	public long m_sqwCost;
	/// <summary>
	/// Start of a pending rail or region: m_iFZ height, m_iFY/m_iFX in rail units for rails or
	/// tiles for regions, with -1 in m_iFY meaning no start. m_iFT picks the preview in putCursorR:
	/// 0 or 10 for rail, 100 for a buy region, 101 for a sell region.
	/// </summary>
	public int m_iFZ;
	public int m_iFY;
	public int m_iFX;
	public int m_iFT;
	public int m_iSY;
	public int m_iDia;
	public int m_bPointDia;
	public int m_bPointCmd;
	public int m_bFormDia;
	public int m_bFormCmd;
	public int m_bStation;
	public int m_bTrainCmd;
	public int m_bBuyTrain;
	public int m_bYesNo;
	public int m_bDblClk;
	/// <summary>
	/// Dia editor cursor: m_iDiaPos is the slot (0..143 is one day, see getDiaTime), m_iDiaPS the
	/// step per key press, and m_iDiaPF a lower bound, or -1 for none.
	/// </summary>
	public int m_iDiaPos;
	public int m_iDiaPF;
	public int m_iDiaPS;
	public int m_bDiaC;
	/// <summary>
	/// Train whose state windows are shown, or -1 for none; the view follows it while m_bTrainLock
	/// is set.
	/// </summary>
	public int m_iTrainIdx;
	public int m_bTrainLock;
	public int m_bTrainView;
	/// <summary>
	/// Train list: m_iTrainC is the highlighted row and m_iTrainS the scroll offset; their sum is
	/// the slot that buyTrain fills.
	/// </summary>
	public int m_iTrainC;
	public int m_iTrainS;
	public int m_bTrain;
	public uint m_dwCount;
	public int m_iBeforeHour;
	public int m_iBeforeDay;
	public int m_iBeforeMonth;
	public int m_iBeforeYear;
	public int m_iBuyTrain;
	public int m_iBuyTrainCom;
	public int m_iBuyTrainClr;
	/// <summary>
	/// Tick of the last frame, which paint advances by at most 16 ms at a time; advanceTrain
	/// compares against it to decide when to force a repaint.
	/// </summary>
	public uint m_dwLastRefresh;
	/// <summary>
	/// Clock value at the last save; saveAuto skips saving while m_la[0] still equals it.
	/// </summary>
	public long m_lSaveDT;
	public int m_iNextCount;
	public int m_iScanKeyCount;
	public byte m_bPutMap;
	/// <summary>
	/// In a 3D mode putRail stores the planned segment here for putMap3D instead of drawing it.
	/// </summary>
	public byte m_bPutRail3D;
	public int m_iPutRailFY;
	public int m_iPutRailFX;
	public int m_iPutRailTY;
	public int m_iPutRailTX;
	public int m_bPutSketch;
	/// <summary>
	/// Chooses the train state window paint shows: 1 shows window C with a station name, 0 shows
	/// window B.
	/// </summary>
	public byte m_bPutTrainStC;
	/// <summary>
	/// One byte per tile; in 3D modes selectRegion marks the chosen tiles here and putMap3D draws a
	/// marker on each.
	/// </summary>
	public sbyte[] m_sbaSelectRegion;
	public readonly TUGrph m_tug = new TUGrph ();
	public Transform m_trans;
	public Primitive m_prCursorA;
	public Primitive m_prCursorB;
	public Primitive m_prCursorW;
	public Group m_grCursor;
	public Primitive m_prArrow;
	public Primitive m_prSelectRegion;
	public Primitive m_prSea;
	public Primitive m_prPlatform;
	public Primitive m_prStBuild;
	public Primitive m_prTrain1;
	public Primitive m_prTrain2;
	public Primitive m_prRail1;
	public Primitive m_prRail2;
	public Primitive m_prRailE;
	public Primitive m_prPier;
	public Primitive m_prSky;
	public Group m_grTrain;
	public Group m_grRailG;
	public Group m_grRailE;
	/// <summary>
	/// Ground primitive for each 8x8 tile block, indexed row by row.
	/// </summary>
	public Primitive[] m_praGround;
	/// <summary>
	/// Two primitives per building model, triangles then quads, filled by createGroup_main.
	/// </summary>
	public Primitive[] m_praBuilding;
	/// <summary>
	/// Building models indexed by map type minus 9, covering types 9..32.
	/// </summary>
	public Group[] m_graBuilding;
	/// <summary>
	/// Mouse position and buttons; m_iMouseLY/LX is the press point and m_iMouseLRCY/LRCX the view
	/// centre at that press, used to drag the map.
	/// </summary>
	public int m_iMouseY;
	public int m_iMouseX;
	public int m_iMouseL;
	public int m_iMouseLY;
	public int m_iMouseLX;
	public int m_iMouseLRCY;
	public int m_iMouseLRCX;
	public int m_iMouseR;
	public int m_iMouseWheel;
	public int m_bMouseMove;
	public int m_bMouseClick;
	public int m_bCursorMap;
	/// <summary>
	/// Sketch bitmap drawn under the map when m_bPutSketch is 1; m_iBMPWidth/Height give its size.
	/// </summary>
	public unsafe HBITMAP__* m_hBMP;
	public int m_iBMPWidth;
	public int m_iBMPHeight;
	/// <summary>
	/// Pixels per map tile in 2D, set by renewBlockSize.
	/// </summary>
	public int m_iBlockSize;
	/// <summary>
	/// Pixel size of one dia slot: one eightieth of the screen height and width.
	/// </summary>
	public int m_iDiaSizeY;
	public int m_iDiaSizeX;
	/// <summary>
	/// Flag array saved with the game. Indices used here: [2] positive pauses nextFrame, [4] rows
	/// of the fund window, [5] view mode (0 2D, 1 parallel 3D, 2 perspective 3D), [6] autosave, [9]
	/// station names on the map, [11] grid lines, [12] train colour over occupied rails, [14] font
	/// choice.
	/// </summary>
	public sbyte[] m_sba;
	/// <summary>
	/// [0]/[1] map height and width in tiles, [2] zoom, [3] 3D heading 0..15, [4]/[5] cursor tile y
	/// and x.
	/// </summary>
	public short[] m_swa;
	/// <summary>
	/// [0..2] income and [6..8] expense counters, [12]/[13] 3D view point (2000 per tile), [14]
	/// plan height, [15]/[16] rail cursor, [17]/[18] rail coordinate at the screen centre, [19]
	/// position in RndMap.
	/// </summary>
	public int[] m_sdwa;
	/// <summary>
	/// [0] clock in ms, [1] fund, [2] running cost not yet charged, [3] asset value, [4] compared
	/// with fund plus assets in paint.
	/// </summary>
	public long[] m_la;
	/// <summary>
	/// Tile type per tile, row by row with width m_swa[1]: 0 owned land, 1 and 2 open land, 3 land
	/// grown in clusters by createMap, 4 rail, 5..7 roads, 8 station, and 9..20 and 21..32 two
	/// families of buildings at levels 0..11.
	/// </summary>
	public sbyte[] m_sbaMapTyp;
	/// <summary>
	/// Index into the Building, FoBuild or Station table for the tile; a rail tile with no platform
	/// holds -1.
	/// </summary>
	public int[] m_sdwaMapIdx;
	/// <summary>
	/// Land value level per tile; getLandValue turns it into money and develop raises it.
	/// </summary>
	public sbyte[] m_sbaMapVal;
	/// <summary>
	/// Permutation of 0..63 made by createMap; develop uses one entry per call to pick one tile
	/// inside each 8x8 block.
	/// </summary>
	public short[] RndMap;
	/// <summary>
	/// Colour 0xRRGGBB per train type 0..46, edited one byte at a time in checkYesNoKey.
	/// </summary>
	public int[] BuyTrainClr;
	/// <summary>
	/// Login id and password as zero-terminated bytes, 15 each.
	/// </summary>
	public sbyte[] LoginID;
	public sbyte[] LoginPass;
	public sbyte[] Plugin;
	public sbyte m_sbVer;

	/// <summary>
	/// Stores the text where other code can read it; setting m_b2IME keeps paint idle until it is
	/// cleared again.
	/// </summary>
	public override unsafe void processIMEEvent (sbyte* s) {
		m_sIME.op_Assign (s);
		m_b2IME = 3;
	}

	/******** 初期化 ********/
	public void initKey () {
		// The key handlers read slots 0..3 as directions, slot 4 as confirm and slot 5 as cancel.
		m_iaKA [0] = 131072;
		m_iaKA [1] = 524288;
		m_iaKA [2] = 65536;
		m_iaKA [3] = 262144;
		m_iaKA [4] = 1048576;
		m_iaKA [5] = 2097153;
		m_iaKA [6] = 1024;
		m_iaKA [7] = 2097152;
		m_iaKA [8] = 4194304;
		m_iaKA [9] = 1;
		m_iaKA [10] = 2;
		m_iaKA [11] = 4;
		m_iaKA [12] = 8;
		m_iaKA [13] = 16;
		m_iaKA [14] = 32;
		m_iaKA [15] = 64;
		m_iaKA [16] = 128;
		m_iaKA [17] = 256;
		m_iaKA [18] = 512;
	}

	/// <summary>
	/// Font size follows the shorter side of the canvas. A zero-sized canvas returns 0, meaning no
	/// fonts were set; DJFont.m_iScr is static, so fonts are reloaded only when the shorter side
	/// changes.
	/// </summary>
	public byte initFont () {
		int len;
		if (getHeight () < getWidth ()) {
			len = getHeight ();
		} else {
			len = getWidth ();
		}
		switch (len) {
		case 0:
			return 0;
		default:
			if (DJFont.m_iScr == len) {
				return 1;
			}
			DJFont.m_iScr = len;
			m_fontM = DJFont.getFont (3);
			m_fontS = DJFont.getFont (2);
			m_fontT = DJFont.getFont (1);
			return 1;
		}
	}

	/******** キー操作 ********/
	public int m_scanKey (int ms) {
		// Called once per frame with the frame time; it updates m_sbaKey and m_swaKey for all 19
		// slots and returns the raw keypad bits.
		int a;
		int key = getKeypadState ();
		for (a = 0;a < 19;a++) {
			// Released: a positive hold time is reset, otherwise the timer counts further below
			// zero, clamped so it never passes -32768.
			if ((key & m_iaKA [a]) == 0) {
				if (m_swaKey [a] > 0) {
					m_swaKey [a] = 0;
				} else {
					int c;
					if (ms < m_swaKey [a] + 32768) {
						c = ms;
					} else {
						c = m_swaKey [a] + 32768;
					}
					m_swaKey [a] = (short) (m_swaKey [a] - c);
				}
				m_sbaKey [a] = 0;
			} else if (m_sbaKey [a] == 0) {
				m_sbaKey [a] = 1;
				m_swaKey [a] = 0;
			} else {
				// Held: after 192 ms the slot reports 3 and the timer drops back to 160, so it
				// reports 3 again every 32 ms. With 16 ms frames the states run 1, then 2 for
				// eleven frames, then 3, 2, 3 and so on.
				m_swaKey [a] += (short) ms;
				m_sbaKey [a] = 2;
				if (m_swaKey [a] >= 128 + 64) {
					m_swaKey [a] = 128 + 32;
					m_sbaKey [a] = 3;
				}
			}
		}
		return key;
	}

	/******** データ処理 ********/
	public int m_strlen (sbyte[] a) {
		// Index of the first zero byte, or the array length when there is none.
		int b;
		for (b = 0;b < a.Length;b++) {
			if (a [b] == 0) {
				return b;
			}
		}
		return b;
	}

	public int RND_get (int n) {
		// When the counter leaves 1..0x7ff it is folded back and the type is shifted by n, so long
		// runs keep changing.
		if (RND_count < 1 || RND_count > 0x07ff) {
			RND_count = RND_count % 0x07ff;
			RND_type = RND_type + n;
		}
		if (RND_type < 0 || RND_type > 0xffff) {
			RND_type = RND_type % 0xffff;
		}
		// The divisor is the counter, which grows by n + 1 on each call. With RND_type in
		// 0..0xffff and a counter of at least 1 the quotient is positive, so the result lies in
		// 0..n-1; n must be nonzero.
		RND_count++;
		int rnd = (0x5d14e3aa - RND_type) / RND_count;
		RND_count += n;
		return rnd % n;
	}

	public int abs (int n) {
		if (n > 0) {
			return n;
		} else {
			return -n;
		}
	}

	/// <summary>
	/// Number of decimal digits of |n|: 0 gives 1, results are capped at 12, and 12345 gives 5.
	/// </summary>
	public int getKeta (long n) {
		if (n < 0) {
			n = -n;
		}
		if (n < 10L) {
			return 1;
		}
		if (n < 100L) {
			return 2;
		}
		if (n < 1000L) {
			return 3;
		}
		if (n < 10000L) {
			return 4;
		}
		if (n < 100000L) {
			return 5;
		}
		if (n < 1000000L) {
			return 6;
		}
		if (n < 10000000L) {
			return 7;
		}
		if (n < 100000000L) {
			return 8;
		}
		if (n < 1000000000L) {
			return 9;
		}
		if (n < 10000000000L) {
			return 10;
		}
		if (n < 100000000000L) {
			return 11;
		}
		return 12;
	}

	public int getKeta (int n) {
		return getKeta ((long) n);
	}

	public int getSign (int n) {
		if (n > 0) {
			return 1;
		}
		if (n < 0) {
			return -1;
		}
		return 0;
	}
	
	/// <summary>
	/// Counts set bits among the low eight only; 0x1FF gives 8.
	/// </summary>
	public int countBitByte (int a) {
		int b = 0;
		if ((a & 1) == 1) {b++;}
		if ((a & 2) == 2) {b++;}
		if ((a & 4) == 4) {b++;}
		if ((a & 8) == 8) {b++;}
		if ((a & 16) == 16) {b++;}
		if ((a & 32) == 32) {b++;}
		if ((a & 64) == 64) {b++;}
		if ((a & 128) == 128) {b++;}
		return b;
	}

	/// <summary>
	/// Hex digits of |n|, capped at 8; 255 gives 2 and 256 gives 3.
	/// </summary>
	public int getKetaHex (long n) {
		if (n < 0) {
			n = -n;
		}
		if (n < 16) {
			return 1;
		} else if (n < 16 * 16) {
			return 2;
		} else if (n < 16 * 16 * 16) {
			return 3;
		} else if (n < 16 * 16 * 16 * 16) {
			return 4;
		} else if (n < 16 * 16 * 16 * 16 * 16) {
			return 5;
		} else if (n < 16 * 16 * 16 * 16 * 16 * 16) {
			return 6;
		} else if (n < 16 * 16 * 16 * 16 * 16 * 16 * 16) {
			return 7;
		} else {
			return 8;
		}
	}

	/// <summary>
	/// 2 to the power n by doubling; n of 0 or less gives 1.
	/// </summary>
	public int pow_2 (int n) {
		int a = 1;
		while (true) {
			n--;
			if (n < 0) {
				break;
			}
			a *= 2;
		}
		return a;
	}

	/// <summary>
	/// c is 256 times 2 to the power n / 8. The remainder n % 8 scales c by a fraction between 1
	/// and 2 that grows with the remainder, so the result doubles every 8 steps with graded steps
	/// in between. Example n = 12: c = 512, remainder 4, 512 * 239 / 169 = 724.
	/// </summary>
	public int pow_2_8 (int n) {
		int a;
		int c = pow_2 (n / 8) * 0x100;
		int n2 = n % 8;
		if (n2 == 1) {
			a = c * 0xFD / 0xE8;
		} else if (n2 == 2) {
			a = c * 0x2C / 0x25;
		} else if (n2 == 3) {
			a = c * 0x53 / 0x40;
		} else if (n2 == 4) {
			a = c * 0xEF / 0xA9;
		} else if (n2 == 5) {
			a = c * 0x80 / 0x53;
		} else if (n2 == 6) {
			a = c * 0x25 / 0x16;
		} else if (n2 == 7) {
			a = c * 0XFF / 0x8B;
		} else {
			a = c;
		}
		return a;
	}

	/// <summary>
	/// Works on byte ib / 8, bit ib % 8. The bit is cleared and then ORed with b * d, so d is
	/// expected to be 0 or 1.
	/// </summary>
	public void setABit (sbyte[] asb, int ib, int d) {
		int a = ib / 8;
		int b = 1 << (ib % 8);
		asb [a]= ((sbyte) (asb [a] & (0xFF - b)));
		asb [a]= ((sbyte) (asb [a] | b * d));
	}

	public void setSByteA (sbyte[] a, int off, int len, J_String s) {
		int i;
		sbyte[] sb = s.getBytes ();
		// Bytes past the end of s are written as 0, so a buffer longer than the string ends
		// zero-terminated; len limits how many bytes are written.
		for (i = 0;i < a.Length && len > 0;i++, len--) {
			if (i < sb.Length) {
				a [i + off] = sb [i];
			} else {
				a [i + off] = 0;
			}
		}
	}

	/// <summary>
	/// Works on a copy of s; 0xFFFF as len leaves the length of a as the real limit.
	/// </summary>
	public void setSByteA (sbyte[] a, J_String s) {
		J_String s2 = new J_String (s);
		setSByteA (a, 0, 0xFFFF, s2);
	}

	/// <summary>
	/// Unpacks n bytes from asb[i] onward into n * 8 entries of 0 or 1, lowest bit first; a byte of
	/// 5 becomes 1,0,1,0,0,0,0,0.
	/// </summary>
	public sbyte[] toASBFromABit (sbyte[] asb, int i, int n) {
		int a;
		sbyte[] b = new sbyte [n * 8];
		for (a = 0;a < n;a++) {
			toASBFromBit (b, a * 8, asb [a + i]);
		}
		return b;
	}

	public void toASBFromBit (sbyte[] asb, int i, int bt) {
		for (int a = 0;a < 8;a++) {
			asb [i + a] = ((sbyte) toBitFromByte (bt, a));
		}
	}

	/// <summary>
	/// Returns 0 or 1; a sign-extended negative byte still gives 1 for bit 7, because the mask 128
	/// isolates that bit.
	/// </summary>
	public int toBitFromByte (int bt, int i) {
		int pw = 1 << i;
		return (bt & pw) / pw;
	}

	/// <summary>
	/// String from the bytes before the first zero.
	/// </summary>
	public J_String toString (sbyte[] a) {
		return new J_String (a, 0, m_strlen (a));
	}

	/******** 初期設定 ********/
	public MainCanvas () {
		// TUWnd2 is initialised before any window id is used, and initData then builds an empty
		// world.
		TUWnd2.init ();
		LoginID = new sbyte [15];
		LoginPass = new sbyte [15];
		Plugin = new sbyte [3];
		initData ();
	}

	/// <summary>
	/// The empty game state: the start-up and every new game begin from here.
	/// </summary>
	public void initData () {
		// Fixed sizes; setSaveAry later replaces these arrays with loaded ones.
		m_sba = new sbyte [15];
		m_swa = new short [6];
		m_sdwa = new int [20];
		m_la = new long [5];
		// The map is 0x800 by 0x800 tiles, so each per-tile array holds about 4.2 million entries.
		m_swa [0] = 0x800;
		m_swa [1] = 0x800;
		Sub.init (m_swa [0], m_swa [1]);
		m_sbaMapTyp = new sbyte [m_swa [0] * m_swa [1]];
		m_sdwaMapIdx = new int [m_swa [0] * m_swa [1]];
		m_sbaMapVal = new sbyte [m_swa [0] * m_swa [1]];
		RndMap = new short [64];
		m_sbaSelectRegion = new sbyte [m_swa [0] * m_swa [1]];
		// Every table is emptied before a new map is built.
		Station.resize (0);
		StBuild.resize (0);
		FoBuild.resize (0);
		Form.resize (0);
		Train_rs.resize (0);
		Train.resize (0);
		Antenna.resize (0);
		Rail.resize (0);
		Building.resize (0);
		Heisoku.resize (0);
		Signal.resize (0);
		Bunki.resize (0);
		Bunki.init (256);
		// One colour per train type, matching the 0..46 range of m_iBuyTrain.
		BuyTrainClr = new int [47];
	}

	/// <summary>
	/// Builds the request header from the login buffers, read up to their first zero, and the given
	/// app, command and parameter strings.
	/// </summary>
	public unsafe void getPostHed (ref J_String a, sbyte* apl, sbyte* cmd, J_String prm) {
		TUFile.getPostHed (ref a, toString (LoginID), toString (LoginPass), new J_String (apl), new J_String (cmd), prm);
	}

	/******** 路線修正 ********/
	public int addPoint (int z, int y, int x, int d, int s) {
		// A slot is reserved first, so a full table fails with -1 even for a preview. With s == 0
		// the reserved index is returned without touching rails; otherwise rail and block sections
		// are split at the point before the junction is added there.
		int i;
		i = Bunki.addIndex ();
		if (i == -1) {
			return -1;
		}
		if (s == 0) {
			return i;
		}
		Rail.division (z, y, x);
		Heisoku.division (z, y, x);
		return Bunki.add (z, y, x, d);
	}

	/******** 電車移動 ********/
	public int advanceTrain (int ms) {
		// Advances the simulation by up to ms milliseconds and returns how much time actually
		// passed. advanceTrain_nextCount moves the clock and trains in small steps. After each
		// step, every placed train that is not waiting and not between rails is handled here:
		// arrival at its stop, choice of the next rail, or reversal.
		int a;
		int[] ia, ia2;
		int k, kf, p, t, rt, b, pf;
		byte sb;
		int st2;
		int[] ia3;
		int st3;
		int arrivalpast;
		ia3 = null;
		ia2 = null;
		ia = null;
		arrivalpast = 0;
		while (arrivalpast < ms) {
			// After the first step the loop gives up once 500 ms of real time have passed since
			// the last refresh, so a long catch-up still repaints; nextFrame sees the short return
			// and stops.
			if (arrivalpast > 0) {
				if (Module1.timeGetTime () - m_dwLastRefresh >= 500) {
					m_bRepaint = 1;
					break;
				}
			}
			ia3 = advanceTrain_nextCount (ms - arrivalpast);
			arrivalpast += ia3 [0];
			// Train fields read below: m_SP < 0 is a wait that counts up to 0, m_NF is the form
			// index (-2 just departed, -1 none), and m_NP holds the route length set at departure
			// and counts as done at 0 or below.
			for (a = 0;a < Train.size ();a++) {
				if (Train.isArrange (a) == 0) {
					continue;
				}
				if (Train.m_SP [a] < 0) {
					continue;
				}
				if (Train.isOnTheWay (a) != 0) {
					continue;
				}
				// Stopped with a form and no route left to run: nothing to do yet.
				if (Train.m_NP [a] <= 0 && Train.m_SP [a] == 0 && Train.m_NF [a] >= 0) {
					continue;
				}
				// The route of the form just left has been run, so the form is cleared and the
				// next one is looked up.
				if (Train.m_NF [a] == -2 && Train.m_NP [a] <= 0) {
					Train.m_NF [a] = -1;
					Train.searchForm (a);
					continue;
				}
				pf = Train.m_NF [a];
				// Arrival at the form's stop. The code of the current 10-minute slot decides: 4
				// passes without stopping, 2 and 3 stop for 30 s and 300 s, and any other code
				// waits for a later departure slot.
				if (pf >= 0 && Train.m_NP [a] <= 0) {
					b = getDiaTime ();
					rt = Form.getDD (pf, b);
					if (rt == 4) {
						Train.searchForm (a);
						continue;
					}
					Train.arrive (a, getDiaRecordTime (), pf);
					trainGetOff (a, Form.m_st [pf]);
					setTrainStateC (a, pf);
					// A code with low bits 1 forces a reversal, as does a stop on the current rail
					// taken in the opposite direction while the train's position on it is less
					// than its length.
					if ((rt & 7) == 1) {
						Train.reverse (a, 0);
					} else if (Rail.isStop (Train.getRI (a, 0) ^ 0x4000) != 0 && Train.getRP (a, 0) < Train.length_um (a)) {
						Train.reverse (a, 0);
					}
					// A negative m_SP is a wait in ms that advanceTrain_nextCount counts up to 0.
					if (rt == 2) {
						Train.m_SP [a] = -0x7530;
						continue;
					}
					if (rt == 3) {
						Train.m_SP [a] = -300000;
						continue;
					}
					// Scans forward slot by slot (wrapping at 144) for the next departure slot
					// with code >= 2. If the form has none, the scan stops after one day and the
					// train waits until this slot comes round again.
					do {
						p = b % 0x90;
						rt = Form.getDD (pf, p);
						b++;
					} while (rt < 2 && b < getDiaTime () + 0x90);
					// Code 4 steps back one slot, so the train leaves at the start of the slot
					// that was found.
					if (rt == 4) {
						b--;
					}
					// Wait = time of day minus the start of slot b (10 min = 600000 ms). b is one
					// past the slot found, so plain codes leave at the start of the next slot,
					// code 2 leaves 30 s into the found slot and code 3 five minutes into it.
					// Example: at 08:03:00 with code 2 first in slot 49, b = 50 and m_SP =
					// 28980000 - 30000000 + 570000 = -450000, leaving at 08:10:30.
					Train.m_SP [a] = (int) ((m_la [0] % (24 * 60 * 60 * 1000)) - (b * 1000 * 60 * 10));
					if (rt == 2) {
						Train.m_SP [a] += 570000;
					}
					if (rt == 3) {
						Train.m_SP [a] += 300000;
					}
					// Every wait lasts at least 30 s.
					if (Train.m_SP [a] > -0x7530) {
						Train.m_SP [a] = -0x7530;
					}
					continue;
				}
				// Not at a stop: the rails meeting at the far end of the current rail are looked
				// up.
				ia = Rail.getStartZYX (Train.getRI (a, 0));
				ia2 = Rail.searchRailEnd (ia);
				st2 = Train.getRI (a, 0) & 0xFFF;
				// A single rail there, the current one, is a dead end and the train reverses; two
				// rails mean a plain continuation onto the other one.
				if (ia2.Length == 1) {
					Train.reverse (a, 1);
				} else if (ia2.Length == 2) {
					int next;
					if (st2 == (ia2 [0] & 0xFFF)) {
						next = ia2 [1];
					} else {
						next = ia2 [0];
					}
					Train.moveRail (a, next);
				} else {
					// Three or more: among the first three, candidates within 47 degrees of the
					// current heading are kept. The first goes to st3 with its angle difference in
					// t, and the second to p.
					st3 = -1;
					p = -1;
					t = 0;
					for (k = 0;k < 3;k++) {
						kf = Rail.diffAngleYX360 (Train.getRI (a, 0), ia2 [k]);
						if (kf <= 47) {
							if (st3 == -1) {
								st3 = ia2 [k];
								t = kf;
							} else {
								p = ia2 [k];
							}
						}
					}
					if (p == -1) {
						Train.moveRail (a, st3);
					} else {
						// With two candidates the junction's setting for the current slot comes
						// from Bunki.isStraight; the flag is inverted when st3's angle difference
						// t is not 0, and a set flag then sends the train to st3.
						sb = Bunki.isStraight (ia, getDiaTime ());
						if (t != 0) {
							if (sb == 0) {
								sb = 1;
							} else {
								sb = 0;
							}
						}
						if (sb != 0) {
							Train.moveRail (a, st3);
						} else {
							Train.moveRail (a, p);
						}
					}
				}
			}
		}
		// Asks for a repaint at most once per 16 ms of real time.
		if (Module1.timeGetTime () - m_dwLastRefresh >= 16) {
			m_bRepaint = 1;
		}
		// m_la[2] holds running cost scaled by 300000; only whole units are charged and the
		// remainder carries over. Example: 750000 charges 2 and keeps 150000.
		addFund (-m_la [2] / 300000);
		m_la [2] %= 300000;
		return arrivalpast;
	}

	public void trainGetOff (int n, int st) {
		int i, p1, p2, st2, j;
		// Each train has 16 passenger groups at n*16..n*16+15, each with its boarding station
		// m_aSS and two counts m_aPaH and m_aPaO; the list ends at the first group whose counts
		// are both 0.
		for (i = 0;i < 16;i++) {
			int idx = n * 16 + i;
			p1 = Train.m_aPaH [idx];
			p2 = Train.m_aPaO [idx];
			if (p1 + p2 == 0) {
				break;
			}
			st2 = Train.m_aSS [idx];
			// A group back at the station where it boarded is taken off that station's PDH and
			// PDO, each clamped at 0, and the group is removed.
			if (st == st2) {
				Station.m_PDH [st2] -= p1;
				if (0 > Station.m_PDH [st2]) {
					Station.m_PDH [st2] = 0;
				}
				Station.m_PDO [st2] -= p2;
				if (0 > Station.m_PDO [st2]) {
					Station.m_PDO [st2] = 0;
				}
			} else {
				int d, p1_2, p2_2, dp;
				d = distance (st2, st);
				// Groups stay aboard until they are at least 6 tiles from where they boarded.
				if (d < 6) {
					continue;
				}
				// Alighting passengers are spread over buildings near this station. The H count
				// adds to st2's PDH and this station's PDO, the O count the other way round, and
				// both stations log the total in PTM.
				p1_2 = trainGetOff_main (st, 0, p1);
				p2_2 = trainGetOff_main (st, 1, p2);
				Train.m_aPaH [idx] = (short) (Train.m_aPaH [idx] - p1_2);
				Train.m_aPaO [idx] = (short) (Train.m_aPaO [idx] - p2_2);
				Station.m_PTM [st2] += (p1_2 + p2_2);
				Station.m_PTM [st] += (p1_2 + p2_2);
				Station.m_PDH [st2] += p1_2;
				Station.m_PDH [st] += p2_2;
				Station.m_PDO [st2] += p2_2;
				Station.m_PDO [st] += p1_2;
				// Fare is passengers times distance over 5, so 10 passengers over 12 tiles earn
				// 24; the income arrays use the same 300000 scale as m_la[2].
				dp = (p1_2 + p2_2) * d / 5;
				addFund (dp);
				Train.m_IncomeD [n] = Train.m_IncomeD [n] + dp * 300000;
				Train.m_IncomeM [n] = Train.m_IncomeM [n] + dp * 300000;
				Train.m_IncomeY [n] = Train.m_IncomeY [n] + dp * 300000;
				// A group with riders left stays; an empty one falls through to removal.
				if (Train.m_aPaH [idx] + Train.m_aPaO [idx] > 0) {
					continue;
				}
			}
			// Removal shifts later groups down and clears the last slot; i is decremented so the
			// shifted group is checked next.
			for (j = i;j < 15;j++) {
				int j2 = n * 16 + j;
				Train.m_aSS [j2] = Train.m_aSS [j2 + 1];
				Train.m_aPaO [j2] = Train.m_aPaO [j2 + 1];
				Train.m_aPaH [j2] = Train.m_aPaH [j2 + 1];
			}
			Train.m_aPaO [n * 16 + 15] = 0;
			Train.m_aPaH [n * 16 + 15] = 0;
			i--;
		}
	}

	/// <summary>
	/// Places up to p passengers of kind t on tiles around station s, ring by ring out to a
	/// distance of 15 tiles, and returns how many found a place; it stops as soon as none are left.
	/// </summary>
	public int trainGetOff_main (int s, int t, int p) {
		int i, j, k, pe, x, x2;
		int ey = Station.m_Y [s];
		x2 = Station.m_X [s];
		pe = p;
		for (i = 1;i < 16;i++) {
			for (j = -i;j <= i;j++) {
				int y;
				if (pe == 0) {
					return p - pe;
				}
				// Ring i holds the tiles with |dy| + |dx| == i: for each dy = j the tile at x2 +
				// |j| - i and its mirror at x2 - |j| + i, visited once when they coincide. Ring 1
				// visits (y-1,x), (y,x-1), (y,x+1) and (y+1,x).
				x = abs (j) - i;
				y = ey + j;
				k = trainGetOff_main_main (y, x2 + x, i, t, pe);
				pe -= k;
				if (x != 0) {
					if (pe > 0) {
						pe -= trainGetOff_main_main (y, x2 - x, i, t, pe);
					}
				}
			}
		}
		return p - pe;
	}

	public byte isMapRoad (int t) {
		if (t == 5) {
			return 1;
		} else if (t == 6) {
			return 1;
		} else if (t == 7) {
			return 1;
		}
		return 0;
	}

	public int trainGetOff_main_main (int y, int x, int l, int pt, int pe) {
		int pa, j = 0;
		// Only buildings take passengers: kind 0 for types 9..20 and kind 1 for 21..32, with level
		// j 0..11. A road tile absorbs 1 and any other tile 0.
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
		if (kind == -1) {
			if (isMapRoad (t) != 0) {
				return 1;
			}
			return 0;
		}
		// Room grows with free capacity (100 - in), doubles per level, shrinks with ring distance
		// l, and is divided by a random 128..159. Example: level 2, in 20, l 1, random 0 gives 80
		// * 4 * 15 / 128 = 37.
		pa = (100 - getBuildingIn (y, x)) * pow_2 (j);
		pa = pa * (16 - l) / (RND_get (32) + 128);
		if (pa > pe) {
			pa = pe;
		}
		// A building of the passenger's own kind takes only a sixteenth.
		if (kind == pt) {
			pa = pa / 16;
		}
		if (pa <= 0) {
			return 0;
		}
		// The building's in count grows by passengers * 8 / 2^level + 1; 37 passengers at level 2
		// add 75.
		addBuildingIn (y, x, (pa * 8 / pow_2 (j)) + 1);
		return pa;
	}

	/// <summary>
	/// Runs the clock forward by up to ms in steps that never cross a 10-second boundary. Returns
	/// an array whose entry 0 is the time used and whose later entries are trains that departed or
	/// got a nonzero result from Train.advance.
	/// </summary>
	public int[] advanceTrain_nextCount (int ms) {
		int b, a, q;
		int[] ia = null;
		q = 0;
		ia = new int [(Train.size () + 1)];
		while (ms > 0) {
			int ms2, ms3;
			// ms2 is the time to the next 10-second boundary; Train.researchNextCount picks the
			// step b within it.
			ms2 = 10000 - (int) (m_la [0] % 10000);
			if (ms2 < ms) {
				ms3 = ms2;
			} else {
				ms3 = ms;
			}
			b = Train.researchNextCount (ms3);
			ms -= b;
			m_la [0] += b;
			ia [0] += b;
			for (a = 0;a < Train.size ();a++) {
				if (Train.isArrange (a) == 0) {
					continue;
				}
				int d;
				int g, h, m;
				g = Train.m_SP [a];
				// Waiting train: the wait counts up by b. At exactly 0 a train with a form leaves,
				// boards passengers, switches the state display back to window B, sets m_NP to the
				// route length and m_NF to -2.
				if (g < 0) {
					Train.m_SP [a] += b;
					if (Train.m_SP [a] == 0) {
						if (Train.m_NF [a] >= 0) {
							Train.leave (a, getDiaRecordTime ());
							takeTrain (a);
							m_bPutTrainStC = 0;
							Train.m_NP [a] = Rail.getFormTotalLength (Train.m_NF [a]);
							Train.m_NF [a] = -2;
						}
						q++;
						ia [q] = a;
					}
					continue;
				}
				h = 0;
				// Below top speed the train gains h per ms, capped at top speed, and its running
				// cost is tripled. Distance is g*b + h*b*b/2: with g 100, h 2 and b 10 that is
				// 1100, and the speed becomes 120.
				m = Train.getMaxSP_um (a) - g;
				// Running cost per ms grows with top speed and with the car count m_rc + 1.
				d = Train.getMaxSP_km (a) * (Train.m_rc [a] + 1) / 40;
				if (m > 0) {
					h = Train.getAcceleration (a);
					d *= 3;
					int i1;
					if (Train.getMaxSP_um (a) < g + h * b) {
						i1 = Train.getMaxSP_um (a);
					} else {
						i1 = g + h * b;
					}
					Train.m_SP [a] = i1;
				}
				if (Train.advance (a, (long) g * b + (long) h * b * b / 2) != 0) {
					q++;
					ia [q] = a;
				}
				m_la [2] += d * b;
				Train.m_IncomeD [a] -= d * b;
				Train.m_IncomeM [a] -= d * b;
				Train.m_IncomeY [a] -= d * b;
			}
			// Stops after any event so advanceTrain can handle it before time moves on.
			if (q > 0) {
				break;
			}
			if (m_la [0] % 10000 == 0) {
				break;
			}
		}
		return TUJLib.arrayresize (ia, q + 1);
	}

	/// <summary>
	/// Odd v uses the larger constant; the result is inversely proportional to s.
	/// </summary>
	public int advanceTrain_timeRequired (int v, int s) {
		if ((v & 1) == 1) {
			return 814587 / s;
		}
		return 576000 / s;
	}

	/******** 土地売買 ********/
	public void buyTochi (int[] am) {
		// am holds y, x pairs as made by getUseMeshRail; each tile becomes a rail tile (type 4)
		// with index -1.
		int j1;
		int i;
		for (i = 0;i < am.Length;i += 2) {
			int i0 = am [i];
			j1 = am [i + 1];
			setMapTyp (i0, j1, 4, -1);
			int sqw = getPrice (i0, j1);
			if (sqw == 0) {
				continue;
			}
			addFund (-sqw);
			m_la [3] += getLandValue (i0, j1);
		}
	}

	/// <summary>
	/// selectRegion with s = 0 totals the price of buyable tiles in the rectangle into m_sqwCost
	/// and turns them into owned land; the cost moves from the fund into the asset value.
	/// </summary>
	public void buyTochi () {
		selectRegion (m_iFY, m_iFX, m_swa [4], m_swa [5], 0);
		m_la [3] += m_sqwCost;
		addFund (-m_sqwCost);
	}

	/// <summary>
	/// s = -3 totals the land value of owned tiles and turns them into type 1. Assets fall by the
	/// full value but only 95 percent is paid out, so 2000 returns 1900.
	/// </summary>
	public void sellTochi () {
		selectRegion (m_iFY, m_iFX, m_swa [4], m_swa [5], -3);
		m_la [3] -= m_sqwCost;
		addFund (m_sqwCost * 95 / 100);
	}

	/******** 列車売買 ********/
	public byte buyTrain () {
		int c;
		byte b;
		// Price of m_iBuyTrainCom + 1 cars of type m_iBuyTrain. The purchase is refused only when
		// fund plus assets cannot cover it, so the fund can go negative.
		c = getCostTrain (m_iBuyTrain, m_iBuyTrainCom + 1);
		if (m_la [1] + m_la [3] < c) {
			return 0;
		}
		// 80 percent of the price is kept as asset value.
		m_la [3] += c * 8 / 10;
		addFund (-c);
		int j;
		int k;
		j = m_iTrainC + m_iTrainS;
		// isPlugin returns 1 for every argument, so the train limit set here is 1000.
		if (isPlugin (2) != 0) {
			k = 1000;
		} else {
			k = 50;
		}
		Train.m_max = k;
		// The new train goes to the list slot under the cursor; 1 means Train.add succeeded.
		if (Train.add (j, m_iBuyTrain, BuyTrainClr [m_iBuyTrain], m_iBuyTrainCom + 1) >= 0) {
			b = 1;
		} else {
			b = 0;
		}
		return b;
	}

	/// <summary>
	/// pow_2_8(n * 2) roughly doubles every 4 types, and the integer steps make type 0 cost 20000
	/// per car: 256 * 20000 / 256000 = 20, times 1000. Type 4 costs 40000 per car, and c cars cost
	/// c times that.
	/// </summary>
	public int getCostTrain (int n, int c) {
		return (int) (pow_2_8 (n * 2) * 20000L / 256000L * 1000L * c);
	}

	/// <summary>
	/// Assets drop by 80 percent of the price while 70 percent is paid back.
	/// </summary>
	public void sellTrain (int n) {
		int d;
		d = getCostTrain (Train.m_Typ [n], Train.m_rc [n]);
		m_la [3] -= d * 8 / 10;
		addFund (d * 7 / 10);
		Train.sell (n);
	}

	/******** スクロール ********/
	public int checkArrowKey () {
		// Any direction key press cycles the arrow through the directions Rail.getAllAngle16
		// reports at the cursor tile, wrapping to the first after the last. Returns 1 on confirm,
		// -1 on cancel, otherwise 0.
		int[] ia;
		int a;
		ia = null;
		if (m_sbaKey [0] == 1 || m_sbaKey [1] == 1 || m_sbaKey [2] == 1 || m_sbaKey [3] == 1) {
			ia = Rail.getAllAngle16 (m_swa [4], m_swa [5]);
			a = (TUJLib.searchIndex (ia, m_iArrow)) + 1;
			if (a == ia.Length) {
				a = 0;
			}
			m_iArrow = ia [a];
			repaint ();
		}
		if (m_sbaKey [4] == 1) {
			return 1;
		}
		if (m_sbaKey [5] == 1) {
			return -1;
		}
		return 0;
	}

	public int checkCursorKeyM (int ms) {
		int b, c, d;
		// 2D mode: states 1 and 3 move the cursor tile one step, staying inside the map. The view
		// centre scrolls by one tile (100 rail units) when the cursor comes near a screen edge,
		// with margins left for the text rows.
		if (m_sba [5] == 0) {
			if ((m_sbaKey [0] & 1) == 1) {
				if (m_swa [4] + 1 < m_swa [0]) {
					m_swa [4]++;
					if (getCursorY (m_swa [4]) >= getHeight () - getFontSize () - m_iBlockSize) {
						m_sdwa [17] += 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if ((m_sbaKey [1] & 1) == 1) {
				if (m_swa [4] > 0) {
					m_swa [4]--;
					b = m_sba [4] & 3;
					b *= getFontSize () * 2;
					if (getCursorY (m_swa [4]) < b + getFontSize ()) {
						m_sdwa [17] -= 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if ((m_sbaKey [2] & 1) == 1) {
				if (m_swa [5] > 0) {
					m_swa [5]--;
					if (getCursorX (m_swa [5]) < m_iBlockSize) {
						m_sdwa [18] -= 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if ((m_sbaKey [3] & 1) == 1) {
				if (m_swa [5] + 1 < m_swa [1]) {
					m_swa [5]++;
					if (getCursorX (m_swa [5]) > getWidth () - m_iBlockSize * 2) {
						m_sdwa [18] += 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			// Mouse movement puts the cursor on the tile under the pointer; y is flipped because
			// pixel rows grow downward while map y grows upward.
			if (m_bMouseMove != 0) {
				m_bMouseMove = 0;
				m_swa [4] = (short) getMYfromSY (getHeight () - m_iMouseY - 1);
				m_swa [5] = (short) getMXfromSX (m_iMouseX);
				repaint ();
			}
		} else {
			// 3D modes: a held key moves the view point by zoom * ms * the heading vector
			// (components -2..2), swapped and negated for the sideways keys. Example: zoom 4, 16
			// ms, heading 0 (y 0, x 2), so the first key subtracts 128 from m_sdwa[13].
			if (m_sbaKey [0] > 0) {
				m_sdwa [12] -= m_swa [2] * ms * get3DVY ();
				m_sdwa [13] -= m_swa [2] * ms * get3DVX ();
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_sbaKey [1] > 0) {
				m_sdwa [12] += m_swa [2] * ms * get3DVY ();
				m_sdwa [13] += m_swa [2] * ms * get3DVX ();
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_sbaKey [2] > 0) {
				m_sdwa [12] -= m_swa [2] * ms * get3DVX ();
				m_sdwa [13] += m_swa [2] * ms * get3DVY ();
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_sbaKey [3] > 0) {
				m_sdwa [12] += m_swa [2] * ms * get3DVX ();
				m_sdwa [13] -= m_swa [2] * ms * get3DVY ();
				m_iMsgWait = 0;
				repaint ();
			}
			int sdw;
			// The view point is clamped to the map at 2000 units per tile, and the cursor tile
			// follows it.
			if (0 > m_sdwa [12]) {
				sdw = 0;
			} else {
				sdw = m_sdwa [12];
			}
			m_sdwa [12] = sdw;
			int sdw2;
			if (0 > m_sdwa [13]) {
				sdw2 = 0;
			} else {
				sdw2 = m_sdwa [13];
			}
			m_sdwa [13] = sdw2;
			int sdw3;
			if (m_swa [0] * 20 * 100 - 1 < m_sdwa [12]) {
				sdw3 = m_swa [0] * 20 * 100 - 1;
			} else {
				sdw3 = m_sdwa [12];
			}
			m_sdwa [12] = sdw3;
			int sdw4;
			if (m_swa [1] * 20 * 100 - 1 < m_sdwa [13]) {
				sdw4 = m_swa [1] * 20 * 100 - 1;
			} else {
				sdw4 = m_sdwa [13];
			}
			m_sdwa [13] = sdw4;
			m_swa [4] = (short) (m_sdwa [12] / 20 / 100);
			m_swa [5] = (short) (m_sdwa [13] / 20 / 100);
		}
		// Dragging with the left button sets the view centre to the centre at press time plus the
		// pointer offset converted to rail units.
		if (m_iMouseL > 1 && m_bCursorMap != 0) {
			d = m_iMouseLRCY + (m_iMouseY - m_iMouseLY) * 100 / m_iBlockSize;
			c = m_iMouseLRCX + (m_iMouseLX - m_iMouseX) * 100 / m_iBlockSize;
			if (m_sdwa [17] != d || m_sdwa [18] != c) {
				m_sdwa [17] = d;
				m_sdwa [18] = c;
				repaint ();
			}
		}
		// 1 for confirm or a click, -1 for cancel or the right button; otherwise function keys are
		// checked and 0 is returned.
		if (m_sbaKey [4] == 1 || isMouseClickL () != 0) {
			m_iMsgWait = 0;
			return 1;
		}
		if (m_sbaKey [5] == 1 || m_iMouseR == 1) {
			m_iMsgWait = 0;
			return -1;
		}
		checkFunctionKey ();
		return 0;
	}

	public int checkCursorKeyR (int ms) {
		int a, b, c, f, g, h, i, l;
		// Works like checkCursorKeyM but moves the rail cursor m_sdwa[15]/[16] in half tiles of 50
		// units.
		if (m_sba [5] == 0) {
			if ((m_sbaKey [0] & 1) == 1) {
				if (m_sdwa [15] + 50 < m_swa [0] * 100) {
					m_sdwa [15] += 50;
					// If both coordinates end up off a tile line, another 50 is taken so that at
					// least one stays on a multiple of 100. Example: from (100,150) moving up,
					// (150,150) lies off both lines, so the cursor becomes (200,150).
					if (m_sdwa [15] % 100 != 0 && m_sdwa [16] % 100 != 0) {
						m_sdwa [15] += 50;
					}
					if (getSYfromRY (m_sdwa [15]) >= getHeight () - getFontSize () - m_iBlockSize) {
						m_sdwa [17] += 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if ((m_sbaKey [1] & 1) == 1) {
				if (m_sdwa [15] > 0) {
					m_sdwa [15] -= 50;
					if (m_sdwa [15] % 100 != 0 && m_sdwa [16] % 100 != 0) {
						m_sdwa [15] -= 50;
					}
					h = m_sba [4] & 3;
					h *= getFontSize () * 2;
					if (getSYfromRY (m_sdwa [15]) < h + getFontSize ()) {
						m_sdwa [17] -= 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if ((m_sbaKey [2] & 1) == 1) {
				if (m_sdwa [16] > 0) {
					m_sdwa [16] -= 50;
					if (m_sdwa [15] % 100 != 0 && m_sdwa [16] % 100 != 0) {
						m_sdwa [16] -= 50;
					}
					if (getSXfromRX (m_sdwa [16]) < m_iBlockSize) {
						m_sdwa [18] -= 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if ((m_sbaKey [3] & 1) == 1) {
				if (m_sdwa [16] + 50 < m_swa [1] * 100) {
					m_sdwa [16] += 50;
					if (m_sdwa [15] % 100 != 0 && m_sdwa [16] % 100 != 0) {
						m_sdwa [16] += 50;
					}
					if (getSXfromRX (m_sdwa [16]) > getWidth () - m_iBlockSize * 2) {
						m_sdwa [18] += 100;
					}
				}
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_bMouseMove != 0) {
				m_bMouseMove = 0;
				c = getRYfromSY (getHeight () - m_iMouseY - 1);
				b = getRXfromSX (m_iMouseX);
				a = 50;
				// The pointer position is snapped down to a multiple of 50 and accepted only if
				// one coordinate lies on a tile line.
				c = c / a * a;
				b = b / a * a;
				if (c % 100 == 0 || b % 100 == 0) {
					m_sdwa [15] = c;
					m_sdwa [16] = b;
					repaint ();
				}
			}
			// The cursor tile follows the rail cursor.
			m_swa [4] = (short) (m_sdwa [15] / 100);
			m_swa [5] = (short) (m_sdwa [16] / 100);
		} else {
			if (m_sbaKey [0] > 0) {
				m_sdwa [12] -= m_swa [2] * ms * get3DVY ();
				m_sdwa [13] -= m_swa [2] * ms * get3DVX ();
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_sbaKey [1] > 0) {
				m_sdwa [12] += m_swa [2] * ms * get3DVY ();
				m_sdwa [13] += m_swa [2] * ms * get3DVX ();
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_sbaKey [2] > 0) {
				m_sdwa [12] -= m_swa [2] * ms * get3DVX ();
				m_sdwa [13] += m_swa [2] * ms * get3DVY ();
				m_iMsgWait = 0;
				repaint ();
			}
			if (m_sbaKey [3] > 0) {
				m_sdwa [12] += m_swa [2] * ms * get3DVX ();
				m_sdwa [13] -= m_swa [2] * ms * get3DVY ();
				m_iMsgWait = 0;
				repaint ();
			}
			int sdw;
			if (0 > m_sdwa [12]) {
				sdw = 0;
			} else {
				sdw = m_sdwa [12];
			}
			m_sdwa [12] = sdw;
			int sdw2;
			if (0 > m_sdwa [13]) {
				sdw2 = 0;
			} else {
				sdw2 = m_sdwa [13];
			}
			m_sdwa [13] = sdw2;
			int sdw3;
			if (m_swa [0] * 20 * 100 - 1 < m_sdwa [12]) {
				sdw3 = m_swa [0] * 20 * 100 - 1;
			} else {
				sdw3 = m_sdwa [12];
			}
			m_sdwa [12] = sdw3;
			int sdw4;
			if (m_swa [1] * 20 * 100 - 1 < m_sdwa [13]) {
				sdw4 = m_swa [1] * 20 * 100 - 1;
			} else {
				sdw4 = m_sdwa [13];
			}
			m_sdwa [13] = sdw4;
			m_swa [4] = (short) (m_sdwa [12] / 20 / 100);
			m_swa [5] = (short) (m_sdwa [13] / 20 / 100);
			// In 3D the rail cursor comes from the view point (20 view units per rail unit),
			// snapped to 50 and kept only when one coordinate lies on a tile line.
			g = m_sdwa [12] / 20 / 50 * 50;
			f = m_sdwa [13] / 20 / 50 * 50;
			if (g / 100 * 100 == g || f / 100 * 100 == f) {
				m_sdwa [15] = g;
				m_sdwa [16] = f;
			}
		}
		if (m_iMouseL > 1 && m_bCursorMap != 0) {
			l = m_iMouseLRCY + (m_iMouseY - m_iMouseLY) * 100 / m_iBlockSize;
			i = m_iMouseLRCX + (m_iMouseLX - m_iMouseX) * 100 / m_iBlockSize;
			if (m_sdwa [17] != l || m_sdwa [18] != i) {
				m_sdwa [17] = l;
				m_sdwa [18] = i;
				repaint ();
			}
		}
		if (m_sbaKey [4] == 1 || isMouseClickL () != 0) {
			m_iMsgWait = 0;
			return 1;
		}
		if (m_sbaKey [5] == 1 || m_iMouseR == 1) {
			m_iMsgWait = 0;
			return -1;
		}
		checkFunctionKey ();
		return 0;
	}

	/******** メニュー選択 ********/
	public int checkTrainListKey () {
		int pnM = 50;
		// Up moves the highlight one row up, and when it is already on the top row it scrolls the
		// list instead.
		if ((m_sbaKey [0] & 1) == 1) {
			TUW_Text.swapColor (TUWnd.getText (m_iWndTrainList, m_iTrainC));
			if (m_iTrainC-- == 0) {
				m_iTrainC = 0;
				if (m_iTrainS > 0) {
					m_iTrainS--;
					putTrainList ();
				}
			}
			TUWnd.swapTextColor (m_iWndTrainList, m_iTrainC);
			repaint ();
		}
		// Down past the last shown row steps back and scrolls, as long as the absolute row index
		// stays below pnM - 1, which is 49.
		if ((m_sbaKey [1] & 1) == 1) {
			TUW_Text.swapColor (TUWnd.getText (m_iWndTrainList, m_iTrainC));
			m_iTrainC++;
			if (TUWnd.getText (m_iWndTrainList, m_iTrainC) == -1) {
				m_iTrainC--;
				if (m_iTrainS + m_iTrainC < pnM - 1) {
					m_iTrainS++;
					putTrainList ();
				}
			}
			TUWnd.swapTextColor (m_iWndTrainList, m_iTrainC);
			repaint ();
		}
		// Left and right only repaint.
		if ((m_sbaKey [2] & 1) == 1) {
			repaint ();
		}
		if ((m_sbaKey [3] & 1) == 1) {
			repaint ();
		}
		if (m_sbaKey [4] == 1) {
			return 1;
		} else if (m_sbaKey [5] == 1) {
			return -1;
		}
		return 0;
	}

	/******** ダイヤ編集 ********/
	public int checkDiaKey (int iWnd) {
		// Left: with a step of 1 the position wraps from below 0 to 143; with a larger step it
		// will not pass below m_iDiaPF.
		if ((m_sbaKey [2] & 1) == 1) {
			m_iDiaPos -= m_iDiaPS;
			if (m_iDiaPS > 1 && m_iDiaPos < m_iDiaPF) {
				m_iDiaPos += m_iDiaPS;
			}
			if (m_iDiaPS == 1 && m_iDiaPos < 0) {
				m_iDiaPos = 0x90 - 1;
			}
			repaint ();
		}
		// Right: with no bound (m_iDiaPF = -1) the position wraps from 144 to 0; otherwise it
		// cannot go more than one day, 144 slots, past m_iDiaPF.
		if ((m_sbaKey [3] & 1) == 1) {
			m_iDiaPos += m_iDiaPS;
			if (m_iDiaPF == -1 && m_iDiaPos == 0x90) {
				m_iDiaPos = 0;
			}
			if (m_iDiaPS > 1 && m_iDiaPF != -1 && m_iDiaPF <= m_iDiaPos - 0x90) {
				m_iDiaPos -= m_iDiaPS;
			}
			if (m_iDiaPF + 0x90 < m_iDiaPos) {
				m_iDiaPos -= m_iDiaPS;
			}
			repaint ();
		}
		// Up, down, mouse and confirm are handled by checkWndKey.
		return checkWndKey (iWnd);
	}

	/// <summary>
	/// A click counts only with m_iMouseL at -1, while m_bMouseClick is still clear, and when the
	/// pointer has not moved since the press, so a drag never counts as a click.
	/// </summary>
	public byte isMouseClickL () {
		byte b;
		if (m_iMouseL == -1 && m_bMouseClick == 0 && m_iMouseLY == m_iMouseY && m_iMouseLX == m_iMouseX) {
			b = 1;
		} else {
			b = 0;
		}
		return b;
	}

	public int checkWndKey (int iWnd) {
		// Up and down act once per press, not on repeat.
		if (m_sbaKey [1] == 1) {
			TUWnd2.cmdDown (iWnd);
			repaint ();
		}
		if (m_sbaKey [0] == 1) {
			TUWnd2.cmdUp (iWnd);
			repaint ();
		}
		if (m_bMouseMove != 0) {
			m_bMouseMove = 0;
			if (TUWnd2.cmdSet (iWnd, m_iMouseY, m_iMouseX)) {
				repaint ();
			}
		}
		// Each wheel notch moves one entry; positive notches call cmdUp.
		while (m_iMouseWheel > 0) {
			m_iMouseWheel--;
			TUWnd2.cmdUp (iWnd);
			repaint ();
		}
		while (m_iMouseWheel < 0) {
			m_iMouseWheel++;
			TUWnd2.cmdDown (iWnd);
			repaint ();
		}
		// Returns the selected position + 1 on confirm and -(position + 1) on cancel, so 0 always
		// means nothing happened; position 2 gives 3 or -3. m_bMouseClick keeps the same click
		// from being read again.
		if (m_sbaKey [4] == 1 || isMouseClickL () != 0) {
			m_bMouseClick = 1;
			return TUWnd2.m_ia2Pos [iWnd] + 1;
		}
		if (m_sbaKey [5] == 1 || m_iMouseR == 1) {
			return -TUWnd2.m_ia2Pos [iWnd] - 1;
		}
		return 0;
	}

	public int checkYesNoKey (int iWnd, int bSub) {
		// pn is the number of extra rows above the yes/no row: 3, or 2 for the login window.
		int pn = 3;
		if (iWnd == m_iWndTitleLogin) {
			pn = 2;
		}
		// && binds tighter than ||, so up is read only when iWnd is nonzero while down is always
		// read.
		if (iWnd != 0 && (m_sbaKey [0] & 1) == 1 || (m_sbaKey [1] & 1) == 1) {
			// While buying with a colour channel chosen (m_iBuyTrainClr 1..3), up and down change
			// that byte of the type's colour by one within 0..255; p = 3 - channel picks byte 2, 1
			// or 0, that is red, green or blue.
			if (m_bBuyTrain != 0 && m_iBuyTrainClr != 0) {
				int p, p2;
				p = 3 - m_iBuyTrainClr;
				p2 = getByteFromInt (BuyTrainClr [m_iBuyTrain], p);
				if ((m_sbaKey [0] & 1) == 1) {
					if (p2 < 0xFF) {
						BuyTrainClr [m_iBuyTrain] += (1 << (p * 8));
					}
				} else {
					if (p2 > 0) {
						BuyTrainClr [m_iBuyTrain] -= (1 << (p * 8));
					}
				}
			} else {
				// Leaving the yes/no row greys out the unselected option, and coming back restores
				// it to white and highlights the selection; the matching row in iWnd is m_iYesNoY
				// + pn.
				if (m_iYesNoY == 0) {
					TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos [m_iWndYesNo]);
					TUWnd.setTextFC (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos [m_iWndYesNo], 0x00666666);
				} else {
					TUWnd.swapTextColor (iWnd, m_iYesNoY + pn);
				}
				if ((m_sbaKey [0] & 1) == 1) {
					if (m_iYesNoY > -pn) {
						m_iYesNoY--;
					}
				} else {
					if (m_iYesNoY < 0) {
						m_iYesNoY++;
					}
				}
				if (m_iYesNoY == 0) {
					TUWnd.setTextFC (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos [m_iWndYesNo], 0xFFFFFF);
					TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos [m_iWndYesNo]);
				} else {
					TUWnd.swapTextColor (iWnd, m_iYesNoY + pn);
				}
			}
			repaint ();
		}
		// Left and right act on the current row: row 0 toggles yes and no; while buying, -1 picks
		// the colour channel 0..3, -2 the car count 0..7, and the lowest row the train type 0..46.
		if ((m_sbaKey [2] & 1) == 1 || (m_sbaKey [3] & 1) == 1) {
			if (m_iYesNoY == 0) {
				TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos [m_iWndYesNo]);
				TUWnd2.m_ia2Pos [m_iWndYesNo] = 1 - TUWnd2.m_ia2Pos [m_iWndYesNo];
				TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos [m_iWndYesNo]);
			} else if (m_iYesNoY == -1) {
				if (m_bBuyTrain != 0) {
					if ((m_sbaKey [2] & 1) == 1) {
						if (m_iBuyTrainClr > 0) {
							m_iBuyTrainClr--;
						}
					} else {
						if (m_iBuyTrainClr < 3) {
							m_iBuyTrainClr++;
						}
					}
				}
			} else if (m_iYesNoY == -2) {
				if (m_bBuyTrain != 0) {
					if ((m_sbaKey [2] & 1) == 1) {
						if (m_iBuyTrainCom > 0) {
							m_iBuyTrainCom--;
						}
					} else {
						if (m_iBuyTrainCom < 7) {
							m_iBuyTrainCom++;
						}
					}
				}
			} else {
				if (m_bBuyTrain != 0) {
					if ((m_sbaKey [2] & 1) == 1) {
						if (m_iBuyTrain > 0) {
							m_iBuyTrain--;
						}
					} else {
						if (m_iBuyTrain < 46) {
							m_iBuyTrain++;
						}
					}
				}
			}
			repaint ();
		}
		if (m_bMouseMove != 0) {
			m_bMouseMove = 0;
			if (iWnd != 0 && TUWnd2.cmdSet (iWnd, m_iMouseY, m_iMouseX)) {
				repaint ();
			}
			if (TUWnd2.cmdSet (m_iWndYesNo, m_iMouseY, m_iMouseX)) {
				repaint ();
			}
		}
		// Confirm on the yes/no row closes the dialog and returns position + 1. On another row,
		// bSub == 0 returns at once and leaves the dialog open; otherwise only position 0
		// completes, returning 1 after moving back to row 0, and the other position returns 0.
		if (m_sbaKey [4] == 1 || isMouseClickL () != 0) {
			m_iBuyTrainClr = 0;
			if (m_iYesNoY == 0) {
				TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos [m_iWndYesNo]);
			} else {
				if (bSub == 0) {
					return TUWnd2.m_ia2Pos [m_iWndYesNo] + 1;
				}
				TUWnd.swapTextColor (iWnd, m_iYesNoY + pn);
				if (TUWnd2.m_ia2Pos [m_iWndYesNo] != 0) {
					return 0;
				}
				TUWnd.setTextFC (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos [m_iWndYesNo], 0xFFFFFF);
				m_iYesNoY = 0;
			}
			m_bYesNo = 0;
			return TUWnd2.m_ia2Pos [m_iWndYesNo] + 1;
		}
		// Cancel closes the dialog and any train purchase and returns -(position + 1).
		if (m_sbaKey [5] == 1 || m_iMouseR == 1) {
			if (m_iYesNoY == 0) {
				TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos [m_iWndYesNo]);
			} else {
				TUWnd.swapTextColor (iWnd, m_iYesNoY + pn);
				TUWnd.setTextFC (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos [m_iWndYesNo], 0xFFFFFF);
				if (bSub != 0) {
					m_iYesNoY = 0;
				}
			}
			m_bBuyTrain = 0;
			m_bYesNo = 0;
			return -TUWnd2.m_ia2Pos [m_iWndYesNo] - 1;
		}
		return 0;
	}

	/******** 路線操作 ********/
	public void constructRail (int fz, int fy, int fx, int tz, int ty, int tx) {
		// Adds the segment and clears the pending start.
		addRail (fz, fy, fx, tz, ty, tx);
		m_iFY = -1;
	}

	/// <summary>
	/// Builds the planned extension from the pending start toward the rail cursor, charges the cost
	/// extendRail computed, and saves if autosave is on.
	/// </summary>
	public void constructRail () {
		extendRail (TUJLib.getAngleYX360 (m_sdwa [15] - m_iFY, m_sdwa [16] - m_iFX), m_iCmdPrm, 1);
		addFund (-m_sqwCost);
		saveAuto ();
	}

	public int constructStation () {
		int y, x;
		int w;
		y = m_swa [4];
		x = m_swa [5];
		// Rail and station tiles cannot take a station, and Station.addStBuild may also refuse
		// with -1.
		int st = getMapTyp (y, x) == 4 || getMapTyp (y, x) == 8 ? -1 : Station.addStBuild (y, x);
		if (st == -1) {
			return -1;
		}
		// Land not yet owned is bought first at its land value.
		if (getMapTyp (y, x) != 0) {
			w = getLandValue (y, x);
			m_la [3] += w;
			addFund (-w);
		}
		setMapTyp (y, x, 8, st);
		// A station takes 15000 from the fund and books 12000 of it as assets.
		m_la [3] += 12000;
		addFund (-15000);
		return st;
	}

	/// <summary>
	/// The new index is stored on the cursor tile; 5000 of fund buys 4000 of assets.
	/// </summary>
	public int constructFoBuild () {
		int f = Heisoku.addFoBuild (m_swa [4], m_swa [5]);
		if (f == -1) {
			return -1;
		}
		setMapIdx (m_swa [4], m_swa [5], f);
		m_la [3] += 4000;
		addFund (-5000);
		return f;
	}

	/******** マップ生成 ********/
	public void createMap () {
		short i;
		int a, b;
		// Every tile starts as type 2 with value 0.
		for (a = 0;a < m_swa [0];a++) {
			for (b = 0;b < m_swa [1];b++) {
				setMapTyp (a, b, 2);
				m_sbaMapVal [a * m_swa [1] + b] = 0;
			}
		}
		// The cursor starts at the far corner so that createMap_main can move it to the qualifying
		// cluster nearest the origin.
		m_swa [4] = m_swa [0];
		m_swa [5] = m_swa [1];
		int z1, z2;
		// The map is built in blocks of 256 by 256 tiles.
		for (z1 = 0;z1 < m_swa [0];z1 += 256) {
			for (z2 = 0;z2 < m_swa [1];z2 += 256) {
				createMap_main (z1, z2);
			}
		}
		Rail.resize (0);
		// RndMap becomes a shuffled permutation of 0..63, used later by develop.
		for (i = 0;i < 64;i++) {
			RndMap [i] = i;
		}
		for (i = 0;i < 64;i++) {
			short tmp;
			int j2;
			tmp = RndMap [i];
			j2 = RND_get (64);
			RndMap [i] = RndMap [j2];
			RndMap [j2] = tmp;
		}
	}

	public void createMap_main (int sy, int sx) {
		int a, b, c, d, x, y, i2, j, cnt, cnt2, cnt3, h;
		// Two random seed tiles of type 3 per block.
		for (a = 0;a < 2;a++) {
			setMapTyp (sy + RND_get (256), sx + RND_get (256), 3);
		}
		// Type 3 grows from the seeds: each type 2 tile gets a 1 in 8 chance for each type 3
		// neighbour. The count is checked only after a full sweep, so somewhat more than 512 tiles
		// may convert.
		for (cnt = 0;cnt < 512;) {
			for (d = sy;d < sy + 256;d++) {
				for (c = sx;c < sx + 256;c++) {
					if (getMapTyp (d, c) != 2) {
						continue;
					}
					if (getMapTyp (d - 1, c) == 3 && RND_get (8) == 0 || getMapTyp (d + 1, c) == 3 && RND_get (8) == 0 || getMapTyp (d, c - 1) == 3 && RND_get (8) == 0 || getMapTyp (d, c + 1) == 3 && RND_get (8) == 0) {
						setMapTyp (d, c, 3);
						cnt++;
					}
				}
			}
		}
		// Then 512 scattered type 3 tiles, followed by a second growth pass of at least 1024.
		for (cnt2 = 0;cnt2 < 512;) {
			int cy, cx;
			cy = sy + RND_get (256);
			cx = sx + RND_get (256);
			if (getMapTyp (cy, cx) == 2) {
				setMapTyp (cy, cx, 3);
				cnt2++;
			}
		}
		for (cnt3 = 0;cnt3 < 1024;) {
			for (b = sy;b < sy + 256;b++) {
				for (a = sx;a < sx + 256;a++) {
					if (getMapTyp (b, a) != 2) {
						continue;
					}
					if (getMapTyp (b - 1, a) == 3 && RND_get (8) == 0 || getMapTyp (b + 1, a) == 3 && RND_get (8) == 0 || getMapTyp (b, a - 1) == 3 && RND_get (8) == 0 || getMapTyp (b, a + 1) == 3 && RND_get (8) == 0) {
						setMapTyp (b, a, 3);
						cnt3++;
					}
				}
			}
		}
		// Building clusters at random centres 6..249 inside the block, so the small offsets stay
		// inside it. Each cluster tries six tiles of type 9 (10 one time in five) and three tiles
		// of type 21 (22 two times in five) beside a building, until 256 and 128 have been placed.
		for (cnt = 0, cnt2 = 0;cnt < 256 || cnt2 < 128;) {
			h = 0;
			y = sy + RND_get (256 - 12) + 6;
			x = sx + RND_get (256 - 12) + 6;
			for (i2 = 0;i2 < 6 && cnt < 256;i2++) {
				int cy, cx;
				cy = y + RND_get (5) - 2;
				cx = x + RND_get (5) - 2;
				if (getMapTyp (cy, cx) == 2) {
					constructBuilding (cy, cx, RND_get (5) / 4 + (9 + 0));
					cnt++;
					h++;
				}
			}
			for (j = 0;j < 3 && cnt2 < 128;j++) {
				int cy, cx;
				cy = y + RND_get (3) - 1;
				cx = x + RND_get (3) - 1;
				if (getMapTyp (cy, cx) == 2) {
					if (getMapTyp (cy - 1, cx) >= 9 || getMapTyp (cy + 1, cx) >= 9 || getMapTyp (cy, cx - 1) >= 9 || getMapTyp (cy, cx + 1) >= 9) {
						constructBuilding (cy, cx, RND_get (5) / 3 + 21);
						cnt2++;
						h++;
					}
				}
			}
			// A cluster of more than five buildings nearer the origin than the current cursor
			// becomes the starting cursor.
			if (h > 5 && y + x < m_swa [4] + m_swa [5]) {
				m_swa [4] = (short) y;
				m_swa [5] = (short) x;
			}
		}
	}

	/// <summary>
	/// Slot no*2 gets the triangles and no*2+1 the quads of one model; a slot with no faces stays
	/// null and is left out of the group.
	/// </summary>
	public Group createGroup_main (int no, int[] ia, int clr) {
		Group gr = null;
		m_praBuilding [no * 2 + 0] = createPrimitive (ia, clr, 3);
		m_praBuilding [no * 2 + 1] = createPrimitive (ia, clr, 4);
		gr = new Group ();
		if (m_praBuilding [no * 2 + 0] != null) {
			gr.addElement (m_praBuilding [no * 2 + 0]);
		}
		if (m_praBuilding [no * 2 + 1] != null) {
			gr.addElement (m_praBuilding [no * 2 + 1]);
		}
		return gr;
	}

	public Primitive createPrimitive (int[] ia, int clr, int type) {
		int a, b, c, d;
		Primitive pr = null;
		int[] ia2 = null;
		int[] cA = null;
		int d2, h;
		h = 0;
		// ia is a list of records, each a vertex count followed by that many x, y, z triples; type
		// 3 collects the 3-vertex records and any other type the 4-vertex ones.
		if (type == 3) {
			d = 3;
		} else {
			d = 4;
		}
		// The first pass counts matching faces, and with none the result is null.
		for (b = 0;b < ia.Length;b += ia [b] * 3 + 1) {
			if (ia [b] == d) {
				h++;
			}
		}
		if (h == 0) {
			return null;
		}
		pr = new Primitive (type, 0xa00, h);
		ia2 = pr.getVertexArray ();
		cA = pr.getColorArray ();
		// The second pass skips other records by their length and copies the coordinates of
		// matching ones, with one colour per face.
		for (d2 = 0, a = 0;a < ia.Length;a++) {
			if (ia [a] != d) {
				a = a + ia [a] * 3;
				continue;
			}
			for (c = d2 * d * 3;c < (d2 + 1) * d * 3;c++) {
				a++;
				ia2 [c] = ia [a];
			}
			cA [d2] = clr;
			d2++;
		}
		createNormalArray (pr);
		return pr;
	}

	/// <summary>
	/// Normal of a face as the cross product of its first two edges from vertex 0, not normalised.
	/// </summary>
	public Vector3D createNormalArray (int[] ia, int idx) {
		Vector3D a = new Vector3D (ia [idx + 3] - ia [idx + 0], ia [idx + 4] - ia [idx + 1], ia [idx + 5] - ia [idx + 2]);
		Vector3D b = new Vector3D (ia [idx + 6] - ia [idx + 0], ia [idx + 7] - ia [idx + 1], ia [idx + 8] - ia [idx + 2]);
		a.cross (b);
		return a;
	}

	public void createNormalArray (Primitive pr) {
		int i, d;
		int[] ia = null;
		Vector3D na = null;
		// Faces are 9 ints apart for triangles and 12 for quads; each normal is scaled by 4096 to
		// fixed point before Primitive.normalize.
		d = 12;
		if (pr.getPrimitiveType () == 3) {
			d = 9;
		}
		ia = pr.getNormalArray ();
		for (i = 0;i < pr.size ();i++) {
			na = createNormalArray (pr.getVertexArray (), i * d);
			ia [i * 3 + 0] = (int) (na.getX () * 4096.0);
			ia [i * 3 + 1] = (int) (na.getY () * 4096.0);
			ia [i * 3 + 2] = (int) (na.getZ () * 4096.0);
			Primitive.normalize (ia, i * 3);
		}
	}

	/******** 自然処理 ********/
	public void develop () {
		int a, b, c, d;
		int dy, dx, z, j, road, k, o, yx, h, i;
		// Part one: each station may add a building near it, fed by its counts PDH and PDO.
		for (j = 0;j < Station.size ();j++) {
			if (Station.m_Y [j] == -1) {
				continue;
			}
			o = 0;
			i = 256;
			k = 0;
			// The larger count picks the family: PDH gives family 9 with a spread of 256, and PDO
			// gives family 21 with half the count, a spread of 128 and a penalty of 1. Below 5
			// nothing is built.
			b = Station.m_PDH [j];
			if (Station.m_PDH [j] < Station.m_PDO [j]) {
				o = 1;
				b = Station.m_PDO [j] / 2;
				k = -1;
				i = 128;
			}
			if (b < 5) {
				continue;
			}
			// The product of two random values over 2048 keeps offsets small: at most 31 tiles for
			// a spread of 256 and 7 for 128, with a random sign.
			dy = RND_get (i) * RND_get (i) / 2048 * (RND_get (2) * 2 - 1);
			c = dy + Station.m_Y [j];
			dx = RND_get (i) * RND_get (i) / 2048 * (RND_get (2) * 2 - 1);
			d = dx + Station.m_X [j];
			z = eviction (c, d);
			// Family 21 loses its penalty next to a tile of type 21 or higher, and its count
			// doubles for each neighbour of type 22 or higher.
			if (o == 1) {
				if (getMapTyp (c - 1, d) >= 21) {
					k = 0;
				}
				if (getMapTyp (c + 1, d) >= 21) {
					k = 0;
				}
				if (getMapTyp (c, d - 1) >= 21) {
					k = 0;
				}
				if (getMapTyp (c, d + 1) >= 21) {
					k = 0;
				}
				if (getMapTyp (c - 1, d) >= 22) {
					b = b * 2;
				}
				if (getMapTyp (c + 1, d) >= 22) {
					b = b * 2;
				}
				if (getMapTyp (c, d - 1) >= 22) {
					b = b * 2;
				}
				if (getMapTyp (c, d + 1) >= 22) {
					b = b * 2;
				}
			}
			// Road neighbours weaken the distance penalty: 5 with none, 2 with one, 1 with two or
			// more.
			road = 0x5 / (getRoadNeighbor (c, d) + 1);
			// The cap keeps b * 500 + b * 250 within int range.
			if (b > 2863311) {
				b = 2863311;
			}
			// The level is the fourth root of a random value between b * 250 and b * 750, over a
			// distance-weighted denominator, minus the eviction cost. Example: b 1000 at the
			// station tile gives a root of about 22 to 29, which over 5 is about 4 or 5. Tiles
			// that cannot be evicted cost int.MaxValue and always fail.
			h = Math.sqrt (Math.sqrt (RND_get (b * 500) + b * 250)) / (abs (dy) * road + 5 + abs (dx) * road) - z + k;
			// Apart from type 3 tiles, h must also reach the eviction cost.
			if (h < 1 || h < z && getMapTyp (c, d) != 3) {
				continue;
			}
			if (h >= 12) {
				h = 12;
			}
			// The count that was used is reset to 0 once a building is placed.
			if (o == 0) {
				Station.m_PDH [j] = 0;
			} else {
				Station.m_PDO [j] = 0;
			}
			// Level h - 1 within the chosen family.
			constructBuilding (c, d, h - 1 + o * 12 + 9);
		}
		// Part two: one tile per 8x8 block, chosen by RndMap at position m_sdwa[19], so 64 calls
		// visit every tile once.
		for (a = 0;a < m_swa [0] / 8;a++) {
			for (b = 0;b < m_swa [1] / 8;b++) {
				int my, mx, lv, t;
				yx = RndMap [m_sdwa [19]];
				my = a * 8 + yx / 8;
				mx = b * 8 + yx % 8;
				yx = my * m_swa [1] + mx;
				// Station tiles drift by 1 toward the square root of the station's PLM, capped at
				// 127.
				if (m_sbaMapTyp [yx] == 8) {
					if (StBuild.size () <= m_sdwaMapIdx [yx]) {
						continue;
					}
					int st = StBuild.m_st [m_sdwaMapIdx [yx]];
					if (m_sbaMapVal [yx] < Math.sqrt (Station.m_PLM [st]) && m_sbaMapVal [yx] < 127) {
						addMapVal (yx, 1);
					} else {
						addMapVal (yx, -1);
					}
				} else {
					// Other tiles rise to the best neighbouring value minus 1 on roads and minus 2
					// elsewhere; values never fall here. A tile with value above 1 may become road
					// when getRoadExtends finds a line to continue.
					lv = searchNeiLandVal (yx) - 1;
					if (isMapRoad (m_sbaMapTyp [yx]) == 0) {
						lv--;
					}
					if (m_sbaMapVal [yx] < lv) {
						setMapVal (yx, lv);
					}
					if (m_sbaMapVal [yx] > 1) {
						t = getRoadExtends (yx);
						if (t != -1) {
							setMapTyp (my, mx, t);
						}
					}
				}
			}
		}
		// The next call uses the next RndMap entry, wrapping after 64.
		m_sdwa [19]++;
		if (m_sdwa [19] == 64) {
			m_sdwa [19] = 0;
		}
	}

	public void constructBuilding (int my, int mx, int t) {
		setMapTyp (my, mx, t);
		setMapIdx (my, mx, Building.add (my, mx, t));
	}

	/// <summary>
	/// Largest value among the four neighbours; off-map neighbours count as -1.
	/// </summary>
	public int searchNeiLandVal (int yx) {
		int y, x, b, c;
		y = yx / m_swa [1];
		x = yx % m_swa [1];
		b = -1;
		c = getMapVal (y - 1, x);
		if (b < c) {
			b = c;
		}
		c = getMapVal (y + 1, x);
		if (b < c) {
			b = c;
		}
		c = getMapVal (y, x - 1);
		if (b < c) {
			b = c;
		}
		c = getMapVal (y, x + 1);
		if (b < c) {
			b = c;
		}
		return b;
	}

	/// <summary>
	/// Distance between two of 8 directions around the circle: 1 and 7 give 2.
	/// </summary>
	public int diffVector (int a, int b) {
		int c, d;
		c = abs (a - b);
		if (c < 8 / 2) {
			d = c;
		} else {
			d = 8 - c;
		}
		return d;
	}

	/// <summary>
	/// Straight-line distance in tiles between two stations.
	/// </summary>
	public int distance (int a, int b) {
		int x, y;
		y = Station.m_Y [a] - Station.m_Y [b];
		x = Station.m_X [a] - Station.m_X [b];
		return Math.sqrt (y * y + x * x);
	}

	/// <summary>
	/// 2D only. The tip lies twice the arrow's direction vector (half a block per unit) from a
	/// point by the cursor tile; the two base corners sit a quarter step back, offset sideways.
	/// </summary>
	public void drawArrow () {
		int x, y;
		int[] x2 = null;
		int[] y2 = null;
		int h, h2, w2;
		if (m_sba [5] > 0) {
			return;
		}
		h = (m_iBlockSize + 1) / 2;
		h2 = getVY (m_iArrow) * h;
		w2 = getVX (m_iArrow) * h;
		y = getPYfromMY_AY () - h;
		x = getSXfromMX_AX () + h;
		y2 = new int [3];
		x2 = new int [3];
		y2 [0] = y - h2 * 2;
		x2 [0] = x + w2 * 2;
		y = y + h2 / 4;
		x = x - w2 / 4;
		x2 [1] = x + h2 / 2;
		y2 [1] = y + w2 / 2;
		x2 [2] = x - h2 / 2;
		y2 [2] = y - w2 / 2;
		m_tug.setColor (0xFF0000);
		m_tug.m_g.fillPolygon (x2, y2, 3);
	}

	/// <summary>
	/// Cost of clearing a tile for a building. It is int.MaxValue off the map and on rail, road,
	/// station and owned land; 0 for types 1 and 2; 2 for type 3; and 2 * 2^level for buildings, so
	/// type 12 costs 16.
	/// </summary>
	public int eviction (int y, int x) {
		int d;
		d = getMapTyp (y, x);
		if (d == -1) {
			return int.MaxValue;
		}
		if (d == 4 || isMapRoad (d) != 0 || d == 8 || d == 0) {
			return int.MaxValue;
		}
		if (d == 2 || d == 1) {
			return 0;
		}
		if (d == 3) {
			return 2;
		}
		if (d < 21) {
			return pow_2 (d - 9) * 2;
		}
		return pow_2 (d - 21) * 2;
	}

	/// <summary>
	/// Plans or builds a straight run from the pending start toward the rail cursor: s = 0 only
	/// previews, and s = 1 builds and moves the start to the end. gr = 32767 keeps the run on the
	/// ground; any other value climbs gr * 4 per step and marks the run elevated.
	/// </summary>
	public void extendRail (int d, int gr, int s) {
		int fz, fy, fx, tz, io;
		int[] ia;
		int nx, ny, ny2, nx2, e, h, c2, q, p;
		int bs;
		int[] ia2 = null;
		int p1;
		ia = null;
		m_sqwCost = 0;
		if (d < 0) {
			return;
		}
		// The angle is snapped to one of 16 directions and turned into a step vector with
		// components -2..2.
		d = TUJLib.getAngle16from360 (d);
		ny = getVY (d);
		nx = getVX (d);
		// The allowed step vectors depend on which start coordinates lie on tile lines. At a
		// corner, an axis-aligned step gets a sideways component of 1; on a y line the y component
		// must be 2 and x is halved; otherwise x must be 2 and y is halved. A vector that does not
		// fit returns with no cost.
		if (m_iFY % 100 == 0 && m_iFX % 100 == 0) {
			if (abs (ny) + abs (nx) == 2) {
				if (nx == 0) {
					if (d > 4 && d < 12) {
						nx = -1;
					} else {
						nx = 1;
					}
				} else {
					if (d < 8) {
						ny = 1;
					} else {
						ny = -1;
					}
				}
			}
		} else if (m_iFY % 100 == 0) {
			if (abs (ny) < 2) {
				return;
			}
			if (abs (nx) == 2) {
				nx = nx / 2;
			}
		} else {
			if (abs (nx) < 2) {
				return;
			}
			if (abs (ny) == 2) {
				ny = ny / 2;
			}
		}
		d = TUJLib.getAngleYX360 (ny, nx);
		// Components are scaled by 50, so a 2 moves a full tile and a 1 half a tile.
		ny = ny * 100 / 2;
		nx = nx * 100 / 2;
		io = 0;
		if (gr != 32767) {
			io = gr * 4;
		}
		fz = m_iFZ;
		fy = 0;
		fx = 0;
		tz = 0;
		// The walk starts one step behind the start, so the first pass ends on the start itself
		// and can read any rail there.
		ny2 = m_iFY - ny;
		nx2 = m_iFX - nx;
		p1 = -1;
		bs = -1;
		e = int.MaxValue;
		h = int.MaxValue;
		// Continues while each step ends closer to the rail cursor and before the limit e set on
		// reaching existing rail.
		for (int i = 0;bs < h && i < e;i++) {
			fz = tz;
			fy = ny2;
			fx = nx2;
			tz = fz + io;
			ny2 = fy + ny;
			nx2 = fx + nx;
			// On an elevated run the start height comes from a rail already there; with none it
			// falls back to 0.
			if (i == 0 && gr != 32767) {
				tz = int.MaxValue;
			}
			// A junction found on the previous pass is added now, at 500 each.
			if (p1 != -1) {
				m_sqwCost += 500;
				addPoint (fz, fy, fx, p1, s);
				p1 = -1;
			}
			ia2 = Rail.searchRailEnd (tz, ny2, nx2);
			ia = Rail.getAll_RZYX (tz, ny2, nx2);
			// Reaching the free end of a single rail: more than 30 degrees off the run stops the
			// walk, and otherwise after the first pass the walk ends one pass later, joining it.
			// On the first pass the height is taken from that rail.
			if (ia2 != null && ia2.Length == 1 && ia.Length == 1) {
				if (TUJLib.diffAngle90 (d, Rail.getAngleYX360 (ia2 [0])) > 30) {
					break;
				}
				if (bs != -1) {
					e = i + 2;
				}
				if (i == 0) {
					tz = Rail.getZ (ia [0], ny2, nx2);
					m_iFZ = tz;
					fz = tz - io;
				}
			} else if (ia != null) {
				int ny3;
				int nx3;
				if (i == 0) {
					tz = Rail.getZ (ia [0], ny2, nx2);
					m_iFZ = tz;
					fz = tz - io;
				}
				if (bs == -1) {
					ny3 = ny2 + ny;
					nx3 = nx2 + nx;
				} else {
					ny3 = ny2 - ny;
					nx3 = nx2 - nx;
				}
				if (Bunki.isSet (tz, ny2, nx2, d, ny3, nx3) != 0) {
					if (bs != -1) {
						p1 = (d + 180) % 360;
						m_sqwCost += getPrice (getMYfromRY (ny2), getMXfromRX (nx2));
						e = i + 2;
					} else {
						p1 = d;
					}
				} else if (bs == -1 || Rail.isSetCross (tz, ny2, nx2, d) == 0) {
					break;
				}
			}
			// h and bs are the squared distances to the rail cursor from the start and end of this
			// step; a step that does not come closer ends the run at its start. With the cursor
			// 300 units straight ahead in 100-unit steps, the run ends exactly on it.
			q = m_sdwa [15] - fy;
			c2 = m_sdwa [16] - fx;
			h = q * q + c2 * c2;
			q = m_sdwa [15] - ny2;
			c2 = m_sdwa [16] - nx2;
			bs = q * q + c2 * c2;
			if (bs >= h) {
				break;
			}
			if (tz < 0) {
				break;
			}
			if (ny2 < 0) {
				break;
			}
			if (nx2 < 0) {
				break;
			}
			if (tz == int.MaxValue) {
				tz = 0;
			}
			m_sdwa [14] = tz;
			q = (fy + ny / 2) / 100;
			p = (fx + nx / 2) / 100;
			// A ground run stops at a station tile; the tile halfway along each step after the
			// first is priced.
			if (i > 0 && getMapTyp (q, p) == 8 && gr == 32767) {
				break;
			}
			if (i == 0) {
				continue;
			}
			m_sqwCost += getPrice (q, p);
		}
		// bs still at -1 means the first pass broke off, so nothing is planned.
		if (bs == -1) {
			m_sqwCost = 0;
		} else {
			// Build cost covers the run from the start to the last point reached; the preview is
			// drawn in yellow.
			m_sqwCost += getCostConstructRail (m_iFZ, m_iFY, m_iFX, fz, fy, fx);
			if (s == 0) {
				byte el;
				if (gr != 32767) el = 1; else el = 0;
				putRail (m_iFY, m_iFX, fy, fx, 0xFFFF00, el);
			} else {
				addRail (m_iFZ, m_iFY, m_iFX, fz, fy, fx);
				m_iFZ = fz;
				m_iFY = fy;
				m_iFX = fx;
			}
		}
	}

	public void addRail (int fz, int fy, int fx, int tz, int ty, int tx) {
		int a;
		int ny3;
		int nx3;
		int[] ia = null;
		// The direction is reduced by its GCD and scaled by 4, giving a short probe along the rail
		// from each end for Bunki.isSet.
		ny3 = ty - fy;
		nx3 = tx - fx;
		int gcd;
		gcd = TUJLib.getGCD (ny3, nx3);
		ny3 = ny3 / gcd;
		nx3 = nx3 / gcd;
		ny3 = ny3 * 4;
		nx3 = nx3 * 4;
		a = TUJLib.getAngleYX360 (ty - fy, tx - fx);
		if (Bunki.isSet (fz, fy, fx, a, fy + ny3, fx + nx3) != 0) {
			addPoint (fz, fy, fx, a, 1);
		}
		// The far end is checked with the reverse angle.
		a += 180;
		a %= 360;
		if (Bunki.isSet (tz, ty, tx, a, ty - ny3, tx - nx3) != 0) {
			addPoint (tz, ty, tx, a, 1);
		}
		// Block sections are updated and trains re-read them, then the tiles under the run are
		// bought.
		Heisoku.addRail (fz, fy, fx, tz, ty, tx);
		Train.renewHeisoku ();
		ia = getUseMeshRail (fy, fx, ty, tx);
		buyTochi (ia);
	}

	/// <summary>
	/// Construction cost plus the price of every tile the run crosses.
	/// </summary>
	public int getCostAddRail (int fz, int fy, int fx, int tz, int ty, int tx) {
		int[] ia = null;
		int q;
		q = getCostConstructRail (fz, fy, fx, tz, ty, tx);
		ia = getUseMeshRail (fy, fx, ty, tx);
		return q + getCostBuyGround (ia);
	}

	/// <summary>
	/// Length of the run, doubled if either end is raised and halved on the ground: 300 costs 150
	/// on the ground and 600 elevated.
	/// </summary>
	public int getCostConstructRail (int fz, int fy, int fx, int tz, int ty, int tx) {
		int c = TUJLib.getLength (fy, fx, ty, tx);
		if (fz > 0 || tz > 0) {
			c *= 2;
		} else {
			c /= 2;
		}
		return c;
	}

	public int getCostBuyGround (int[] am) {
		int i, sqw;
		sqw = 0;
		for (i = 0;i < am.Length;i += 2) {
			sqw += getPrice (am [i], am [i + 1]);
		}
		return sqw;
	}

	/// <summary>
	/// Lists the tiles a run crosses as y, x pairs, up to 0x1000 ints. It steps along the longer
	/// axis from half a tile past the start, then one tile at a time, interpolating the other
	/// coordinate. From (150,150) to (150,450) the samples are x 200, 300 and 400, giving tiles
	/// (1,2), (1,3) and (1,4); a zero-length run returns an empty array.
	/// </summary>
	public int[] getUseMeshRail (int fy, int fx, int ty, int tx) {
		int i;
		int[] ia = null;
		int j, k, k2, k3, k4;
		ia = new int [0x1000];
		i = 0;
		k4 = ty - fy;
		k2 = tx - fx;
		if (abs (k4) < abs (k2)) {
			k = getSign (k2);
			k3 = fx + k * 100 / 2;
			while (k3 * k < tx * k) {
				j = fy + k4 * (k3 - fx) / k2;
				ia [i] = j / 100;
				i++;
				ia [i] = k3 / 100;
				i++;
				k3 += k * 100;
			}
		} else {
			k = getSign (k4);
			j = fy + k * 100 / 2;
			while (j * k < ty * k) {
				k3 = fx + k2 * (j - fy) / k4;
				ia [i] = j / 100;
				i++;
				ia [i] = k3 / 100;
				i++;
				j += k * 100;
			}
		}
		return TUJLib.arrayresize (ia, i);
	}

	/// <summary>
	/// Direction classes 0..3 from getDirection; the difference is folded to 0, 1 or 2.
	/// </summary>
	public int getAngle (int pa, int pb) {
		int x, y, z;
		x = getDirection (pa);
		z = getDirection (pb);
		y = abs (x - z);
		if (y < 2) {
			return y;
		}
		return 4 - y;
	}


	public int getClrR (int c) {
		return getByteFromInt (c, 2);
	}

	public int getClrG (int c) {
		return getByteFromInt (c, 1);
	}

	public int getClrB (int c) {
		return getByteFromInt (c, 0);
	}

	/// <summary>
	/// n of 2 or more returns v &gt;&gt; 16 with no mask, so the top byte is included.
	/// </summary>
	public int getByteFromInt (int v, int n) {
		switch (n) {
		case 0:
			return v & 0xff;
		case 1:
			return (v >> 8) & 0xff;
		default:
			return (v >> 16);
		}
	}

	/// <summary>
	/// Time of day in ms, with times before 03:00 pushed past 24:00 so a record day runs from 03:00
	/// to 27:00; 01:30 gives 91800000.
	/// </summary>
	public int getDiaRecordTime () {
		int t = (int) (m_la [0] % (24 * 60 * 60 * 1000));
		if (t < 3 * 60 * 60 * 1000) {
			t += 24 * 60 * 60 * 1000;
		}
		return t;
	}

	/// <summary>
	/// Division rounded to the nearest value by adding half the divisor; getUfM and getUfR multiply
	/// back, and getUfM adds the same half step.
	/// </summary>
	public int getMfU (long a) {
		return (int) ((a + 9216000000L) / 18432000000L);
	}

	public int getRfU (long a) {
		return (int) ((a + 144000000L) / 288000000L);
	}

	public long getUfM (int a) {
		return a * 1152L * 1000L * 1000L * 16L + 9216000000L;
	}

	public long getUfR (int a) {
		return a * 1152L * 1000L * 250L;
	}

	public int getMYfromSY (int y) {
		int my = getMYfromRY (getRYfromSY (y));
		return my;
	}

	public int getMYfromRY (int y) {
		int my = y / 100;
		return my;
	}

	/// <summary>
	/// Screen y (upward, with the centre at height / 2) to rail units around the view centre
	/// m_sdwa[17]. With height 480, block 20 and centre 5000, 240 gives 5000 and 260 gives 5100.
	/// </summary>
	public int getRYfromSY (int y) {
		y -= getHeight () / 2;
		y = y * 100 / m_iBlockSize;
		int ry = y + m_sdwa [17];
		return ry;
	}

	/// <summary>
	/// Pixel rows grow downward, so y is flipped first.
	/// </summary>
	public int getRYfromPY (int y) {
		int ry = getRYfromSY (getHeight () - y - 1);
		return ry;
	}

	public int getRYfromMY (int y) {
		int ry = y * 100;
		return ry;
	}

	/// <summary>
	/// Centre of the tile.
	/// </summary>
	public int getRYfromMYC (int y) {
		int a = getRYfromMY (y) + 100 / 2;
		return a;
	}

	public int getSYfromMY (int y) {
		int sy = getSYfromRY (y * 100);
		return sy;
	}

	public int getPYfromMY (int y) {
		int py = getHeight () - getSYfromMY (y) - 1;
		return py;
	}

	public int getPYfromMY_AY () {
		int py = getPYfromMY (m_swa [4]);
		return py;
	}

	/// <summary>
	/// Inverse of getRYfromSY.
	/// </summary>
	public int getSYfromRY (int y) {
		y -= m_sdwa [17];
		y = y * m_iBlockSize / 100;
		int sy = y + getHeight () / 2;
		return sy;
	}

	public int getPYfromRY (int y) {
		int py = getHeight () - getSYfromRY (y) - 1;
		return py;
	}

	public int getMXfromSX (int x) {
		int mx = getMXfromRX (getRXfromSX (x));
		return mx;
	}

	public int getMXfromRX (int x) {
		int mx = x / 100;
		return mx;
	}

	/// <summary>
	/// Same as the y version but on the width and m_sdwa[18]; x needs no flip.
	/// </summary>
	public int getRXfromSX (int x) {
		x -= getWidth () / 2;
		x = x * 100 / m_iBlockSize;
		int rx = x + m_sdwa [18];
		return rx;
	}

	public int getRXfromMX (int x) {
		int rx = x * 100;
		return rx;
	}

	public int getRXfromMXC (int x) {
		return getRXfromMX (x) + 100 / 2;
	}

	public int getSXfromMX (int x) {
		int sx = getSXfromRX (x * 100);
		return sx;
	}

	public int getSXfromMX_AX () {
		int sx = getSXfromMX (m_swa [5]);
		return sx;
	}

	public int getSXfromRX (int x) {
		x -= m_sdwa [18];
		x = x * m_iBlockSize / 100;
		int sx = x + getWidth () / 2;
		return sx;
	}

	/// <summary>
	/// Sketch bitmap rows run from the top of the map, so the rail y is measured down from the
	/// map's top edge and scaled to the bitmap height.
	/// </summary>
	public int getBYfromPY (int y) {
		y = getRYfromPY (y);
		y = m_swa [0] * 100 - y;
		int by = m_iBMPHeight * y / (m_swa [0] * 100);
		return by;
	}

	public int getBXfromSX (int x) {
		x = getRXfromSX (x);
		int bx = m_iBMPWidth * x / (m_swa [1] * 100);
		return bx;
	}

	/// <summary>
	/// Screen pixels divided by block size give tiles, which are scaled to bitmap rows per tile.
	/// </summary>
	public int getBHfromSH (int h) {
		int bh = m_iBMPHeight * h / m_iBlockSize / m_swa [0];
		return bh;
	}

	public int getBWfromSW (int w) {
		int bw = m_iBMPWidth * w / m_iBlockSize / m_swa [1];
		return bw;
	}

	/// <summary>
	/// Ten-minute slot of the day, 0..143; 08:05 is slot 48.
	/// </summary>
	public int getDiaTime () {
		int dt = (int) (m_la [0] / 1000 / 60 / 10 % 0x90);
		return dt;
	}

	/// <summary>
	/// Bits 0 and 4 give class 0, 1 and 5 class 1, 2 and 6 class 2, 3 and 7 class 3; no bit set
	/// gives 0.
	/// </summary>
	public int getDirection (int p) {
		if ((p & 17) != 0) {
			return 0;
		} else if ((p & 34) != 0) {
			return 1;
		} else if ((p & 68) != 0) {
			return 2;
		} else if ((p & 136) != 0) {
			return 3;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Before state 11 the medium font is used whatever the setting.
	/// </summary>
	public DJFont getDJFont () {
		DJFont ft;
		if (m_sba [14] == 0 || m_iState < 11) {
			ft = m_fontM;
		} else if (m_sba [14] == 1) {
			ft = m_fontS;
		} else {
			ft = m_fontT;
		}
		return ft;
	}

	public int getFontSize () {
		int h = getDJFont ().getHeight ();
		return h;
	}

	/// <summary>
	/// Hours since the clock's zero, not the hour of the day; nextFrame takes % 24 itself.
	/// </summary>
	public int getHour (int ams) {
		int h = (int) ((m_la [0] + ams) / 1000 / 60 / 60);
		return h;
	}


	public int getHour () {
		return getHour (0);
	}

	public int getLandValue (int y, int x) {
		return getLandValue (getMapVal (y, x));
	}

	/// <summary>
	/// pow_2_8(v) / 4: level 0 is worth 64 and level 8 is worth 128.
	/// </summary>
	public int getLandValue (int v) {
		int lv = pow_2_8 (v) / 4;
		return lv;
	}

	/// <summary>
	/// Screen width in half font heights, the value getTimeString_main compares against.
	/// </summary>
	public int getTextWidth () {
		int w = getWidth () * 2 / getFontSize ();
		return w;
	}

	/// <summary>
	/// Index of the lowest set bit among 8, or -1 when none is set.
	/// </summary>
	public int getVector (int d) {
		if ((d & 1) != 0) {
			return 0;
		} else if ((d & 2) != 0) {
			return 1;
		} else if ((d & 4) != 0) {
			return 2;
		} else if ((d & 8) != 0) {
			return 3;
		} else if ((d & 16) != 0) {
			return 4;
		} else if ((d & 32) != 0) {
			return 5;
		} else if ((d & 64) != 0) {
			return 6;
		} else if ((d & 128) != 0) {
			return 7;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Circular distance between direction indices 0..7, at most 4.
	/// </summary>
	public int getVectorDiff (int v, int w) {
		int a = abs (v - w);
		if (a > 4) {
			a = 8 - a;
		}
		return a;
	}

	public int getVectorDiffFromD (int a, int b) {
		return getVectorDiff (getVector (a), getVector (b));
	}

	/// <summary>
	/// Off-map tiles read -1; otherwise the tile's index selects the building.
	/// </summary>
	public int getBuildingIn (int y, int x) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return -1;
		}
		return Building.m_in [m_sdwaMapIdx [y * m_swa [1] + x]];
	}

	public int getBuildingOut (int y, int x) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return -1;
		}
		return Building.m_out [m_sdwaMapIdx [y * m_swa [1] + x]];
	}

	public int getMapVal (int y, int x) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return -1;
		}
		return m_sbaMapVal [y * m_swa [1] + x];
	}

	public int getMapTyp (int y, int x) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return -1;
		}
		return m_sbaMapTyp [y * m_swa [1] + x];
	}

	public int getMapIdx (int y, int x) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return -1;
		}
		return m_sdwaMapIdx [y * m_swa [1] + x];
	}

	/// <summary>
	/// Decides which road a tile should become; rail, station and crossing tiles (types 4, 8, 7)
	/// never change.
	/// </summary>
	public int getRoadExtends (int a) {
		int i;
		int t = m_sbaMapTyp [a];
		switch (t) {
		case 4:
		case 8:
		case 7:
			return -1;
		}
		// Each neighbour answers with a bit pattern: 0 and 4 for a line along x, 2 and 6 for a
		// line along y. Both patterns give 7, one of them 5 or 6, and none -1.
		i = getRoadExtends_main (a, -1, 0);
		i |= getRoadExtends_main (a, 1, 0);
		i |= getRoadExtends_main (a, 0, -1);
		i |= getRoadExtends_main (a, 0, 1);
		if (i == (1 << 0) + (1 << 4)) {
			return 5;
		} else if (i == (1 << 2) + (1 << 6)) {
			return 6;
		} else if (i == (1 << 0) + (1 << 2) + (1 << 4) + (1 << 6)) {
			return 7;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Looks at the neighbour one step (w, v) away. A neighbour along y of type 6 or 7, or along x
	/// of type 5 or 7, continues that road.
	/// </summary>
	public int getRoadExtends_main (int a, int w, int v) {
		int i;
		int j;
		int y = a / m_swa [1] + w;
		i = a % m_swa [1] + v;
		j = getMapTyp (y, i);
		byte ff = 0;
		if (j == 6 || j == 7) {
			if (w != 0) {
				return (1 << 2) + (1 << 6);
			}
		}
		if (j == 5 || j == 7) {
			if (v != 0) {
				return (1 << 0) + (1 << 4);
			}
		}
		// A station, or a rail tile with an index, also continues the line when the tile beyond it
		// is a station, or an indexed rail tile and the neighbour itself was a station.
		if (j == 8) {
			ff = 1;
		} else if (j == 4 && getMapIdx (y, i) != -1) {
		} else {
			return 0;
		}
		y += w;
		i += v;
		if (getMapTyp (y, i) == 8 || getMapTyp (y, i) == 4 && getMapIdx (y, i) != -1 && ff != 0) {
			if (v == 0) {
				return (1 << 2) + (1 << 6);
			}
			return (1 << 0) + (1 << 4);
		}
		return 0;
	}

	/// <summary>
	/// Counts neighbours along y of type 6 and along x of type 5, 0 to 4.
	/// </summary>
	public int getRoadNeighbor (int y, int x) {
		int b = 0;
		if (getMapTyp (y - 1, x) == 6) {
			b++;
		}
		if (getMapTyp (y + 1, x) == 6) {
			b++;
		}
		if (getMapTyp (y, x - 1) == 5) {
			b++;
		}
		if (getMapTyp (y, x + 1) == 5) {
			b++;
		}
		return b;
	}

	/// <summary>
	/// Step vectors for the 16 directions with components -2..2: 0 points along +x (y 0, x 2), 4
	/// along +y and 8 along -x; index 1 gives y 1, x 2 and index 2 gives y 2, x 2.
	/// </summary>
	public int getVX (int d) {
		if (d >= 6 && d <= 10) {
			return -2;
		} else if (d == 5 || d == 0xB) {
			return -1;
		} else if (d == 4 || d == 0xC) {
			return 0;
		} else if (d == 3 || d == 0xD) {
			return 1;
		} else {
			return 2;
		}
	}

	public int getVY (int d) {
		if (d >= 2 && d <= 6) {
			return 2;
		} else if (d == 1 || d == 7) {
			return 1;
		} else if (d == 0 || d == 8) {
			return 0;
		} else if (d == 9 || d == 0xF) {
			return -1;
		} else {
			return -2;
		}
	}

	/******** スクロール処理 ********/
	public byte renewBlockSize (int a) {
		// Zoom m_swa[2] changes by a and wraps to 7 below 1. Block size is shorter side * 8 / zoom
		// / 20, but never below max(1, shorter side / map height); a shorter side of 480 at zoom 4
		// gives 48 pixels per tile.
		m_iDiaSizeY = getHeight () / 80;
		m_iDiaSizeX = getWidth () / 80;
		int t = m_iBlockSize;
		m_swa [2] += (short) a;
		if (m_swa [2] < 1) {
			m_swa [2] = 7;
		}
		int len;
		if (getHeight () < getWidth ()) {
			len = getHeight ();
		} else {
			len = getWidth ();
		}
		int b = len;
		int c;
		if (1 > b / m_swa [0]) {
			c = 1;
		} else {
			c = b / m_swa [0];
		}
		if (b * 8 / m_swa [2] / 20 > c) {
			m_iBlockSize = b * 8 / m_swa [2] / 20;
		} else {
			m_iBlockSize = c;
		}
		// The cursor tile is nudged back on screen.
		while (getPYfromMY_AY () < getFontSize () + m_iBlockSize) {
			m_swa [4]--;
		}
		while (getPYfromMY_AY () > getHeight () - getFontSize ()) {
			m_swa [4]++;
		}
		while (getSXfromMX_AX () > getWidth () - m_iBlockSize * 2) {
			m_swa [5]--;
		}
		while (getSXfromMX_AX () < m_iBlockSize) {
			m_swa [5]++;
		}
		byte d;
		// Returns 1 when the block size changed, or when a is positive while the size is pinned at
		// its minimum.
		if (t == m_iBlockSize && (m_iBlockSize != c || a <= 0)) {
			d = 0;
		} else {
			d = 1;
		}
		return d;
	}

	/******** ダイヤ編集 ********/
	public void renewDiaPos () {
		// Points the dia cursor at the current slot.
		m_iDiaPos = getDiaTime ();
	}

	/******** 自然処理 ********/
	public int nextFrame (int ms) {
		int i;
		long k;
		int rt;
		// Nothing happens for 0 ms or while m_sba[2] is positive; during paint the frame is
		// skipped and m_bWaitNF records it.
		if (ms == 0 || m_sba [2] > 0) {
			return 0;
		}
		if (m_bPaint == 1) {
			m_bWaitNF = 1;
			return 0;
		}
		m_bNextFrame = 1;
		m_bWaitNF = 0;
		i = 0;
		do {
			int j2;
			// Time advances in chunks of at most one hour, cut at the next hour boundary. Each
			// completed hour updates passengers for the hour just ended, develops the map and
			// refreshes the date display. At 07:59:30 with 60000 ms, the first chunk is 30000.
			if (ms - i < 1000 * 60 * 60 * 1) {
				rt = ms - i;
			} else {
				rt = (1000 * 60 * 60 * 1);
			}
			k = getHour (rt);
			if (k != getHour ()) {
				rt = (int) ((1000 * 60 * 60 * 1) - (m_la [0] % (1000 * 60 * 60 * 1)));
			}
			k = getHour ();
			j2 = advanceTrain (rt);
			i += j2;
			if (getHour () != k) {
				renewPassenger ((int) (k % 24));
				develop ();
				putDT ();
			}
			// Stops at a fixed clock value.
			if (m_la [0] == 165542400000L) {
				break;
			}
			// A short chunk means advanceTrain ran out of its real-time budget, so the rest waits
			// for the next frame.
			if (j2 != rt) {
				break;
			}
		} while (ms > i);
		putDT ();
		m_bNextFrame = 0;
		// A repaint asked for during the frame is done now.
		if (m_bRepaint == 1 && m_bPaint == 0) {
			m_bRepaint = 0;
			repaint ();
		}
		return i;
	}

	public void getTimeString (ref J_String a, long t) {
		Calendar cal = Calendar.getInstance ();
		cal.setTimeInMillis (t);
		getTimeString_main (ref a, cal);
	}

	/// <summary>
	/// Wider screens show more Calendar fields: four at 25 or more, three at 23 or 24, two
	/// otherwise.
	/// </summary>
	public void getTimeString_main (ref J_String a, Calendar c) {
		int w = getTextWidth ();
		if (w >= 25) {
			createTimeString (ref a, c.get (4), c.get (5), c.get (6), c.get (7));
		} else if (w >= 23) {
			createTimeString (ref a, c.get (4), c.get (5), c.get (6));
		} else {
			createTimeString (ref a, c.get (4), c.get (5));
		}
	}

	/******** ウィンドウ ********/
	public void paint (Graphics g) {
		// Nothing is drawn before state 2 or while IME text is pending.
		if (m_iState < 2) {
			return;
		}
		if (m_b2IME != 0) {
			return;
		}
		// Painting during paint or during nextFrame is deferred through m_bRepaint.
		if (m_bPaint == 1 || m_bNextFrame == 1) {
			m_bRepaint = 1;
			return;
		}
		m_bPaint = 1;
		m_bRepaint = 0;
		uint t1;
		// The refresh tick moves forward at most 16 ms per paint and jumps to now when it lags by
		// more than 32 ms: last 1000 and now 1050 give 1016, still 34 behind, so it becomes 1050.
		if (16 < (Module1.timeGetTime () - m_dwLastRefresh)) {
			t1 = 16;
		} else {
			t1 = (Module1.timeGetTime () - m_dwLastRefresh);
		}
		m_dwLastRefresh += t1;
		if (Module1.timeGetTime () - m_dwLastRefresh > 32) {
			m_dwLastRefresh = Module1.timeGetTime ();
		}
		// m_tug is shared with the text and window classes so they draw into this Graphics.
		g.@lock ();
		m_tug.m_g = g;
		TUW_Text.m_tug = m_tug;
		TUWnd.m_tug = TUW_Text.m_tug;
		m_tug.setFont (getDJFont ());
		// Cases are m_iState - 2; case 9 is the main game screen.
		switch (m_iState - 2) {
		case 0:
			TUWnd2.put (m_iWndBG);
			TUWnd2.put (m_iWndTitleBG);
			TUWnd2.put (m_iWndTitleMenu);
			if (m_iMsgWait != 0) {
				TUWnd2.put (m_iWndMsg);
			}
			break;
		case 1:
			TUWnd2.put (m_iWndBG);
			TUWnd2.put (m_iWndTitleBG);
			TUWnd2.put (m_iWndTitleHajime);
			break;
		case 2:
			TUWnd2.put (m_iWndBG);
			TUWnd2.put (m_iWndTitleBG);
			TUWnd2.put (m_iWndTitleSonotaA);
			break;
		case 3:
			TUWnd2.put (m_iWndBG);
			TUWnd2.put (m_iWndTitleBG);
			TUWnd.setStringFit (m_iWndTitleLogin, 4, new J_String (LoginID));
			J_String s = default (J_String);
			toAsterString (ref s, LoginPass);
			TUWnd.setString (m_iWndTitleLogin, 5, s);
			TUWnd2.put (m_iWndTitleLogin);
			TUWnd.setY (m_iWndYesNo, getHeight () * 3 / 5);
			TUWnd2.put (m_iWndYesNo);
			if (m_iMsgWait != 0) {
				TUWnd2.put (m_iWndMsg);
			}
			break;
		case 4:
			TUWnd2.put (m_iWndBG);
			TUWnd2.put (m_iWndTitleBG);
			TUWnd2.put (m_iWndTitleLogin);
			TUWnd2.put (m_iWndMsg);
			break;
		case 5:
			TUWnd2.put (m_iWndBG);
			TUWnd2.put (m_iWndTitleBG);
			TUWnd2.put (m_iWndTitleSonotaB);
			if (m_iMsgWait != 0) {
				TUWnd2.put (m_iWndMsg);
			}
			break;
		case 6:
		case 7:
			TUWnd2.put (m_iWndMsg);
			break;
		case 8:
			m_tug.setColor (0x000000);
			g.fillRect (0, 0, getWidth (), getHeight ());
			break;
		case 9:
			if ((m_bCmd == 0 && m_bPointDia == 0 && m_bFormDia == 0) || (m_bRepaint == 0 || m_bPutMap != 0)) {
				m_bPutMap = 0;
				putMap (g);
			}
			TUWnd2.put (m_iWndDate);
			TUWnd2.put (m_iWndTime);
			// The fund window sits m_sba[4] & 3 rows up, with 4 treated as 1.
			if (m_sba [4] != 0) {
				int i = (m_sba [4] & 3);
				if (m_sba [4] == 4) {
					i = 1;
				}
				TUWnd.m_iaY [m_iWndFund] = getHeight () - getFontSize () * 13 / 6 * i;
				TUWnd2.put (m_iWndFund);
			}
			if (m_bTrain != 0) {
				TUWnd2.put (m_iWndTrainList);
			}
			if (m_bCmd != 0) {
				TUWnd2.put (m_iWndCmd);
				if (m_bCRail != 0) {
					TUWnd2.put (m_iWndCRail);
				}
				if (m_bCRSecchi != 0) {
					TUWnd2.put (m_iWndCRSecchi);
				}
				if (m_bCRKouka != 0) {
					TUWnd2.put (m_iWndCRKouka);
				}
				if (m_bCTrain != 0) {
					TUWnd2.put (m_iWndCTrain);
				}
				if (m_bCStation != 0) {
					TUWnd2.put (m_iWndCStation);
				}
				if (m_bCTochi != 0) {
					TUWnd2.put (m_iWndCTochi);
				}
				if (m_bCFunc != 0) {
					TUWnd2.put (m_iWndCFunc);
				}
				if (m_bCFCPut != 0) {
					TUWnd2.put (m_iWndCFCPut);
				}
				if (m_bCFCBalance != 0) {
					TUWnd2.put (m_iWndCFCBalance);
				}
				if (m_bCFCFont != 0) {
					TUWnd2.put (m_iWndCFCFont);
				}
				if (m_bCFCEtc != 0) {
					TUWnd2.put (m_iWndCFCEtc);
				}
			}
			if (m_bCTrain != 0) {
				TUWnd2.put (m_iWndCTrain);
			}
			// Only one cursor is drawn: the tile cursor, the rail cursor, or the plan preview when
			// a start is pending.
			if (m_bCursorM != 0) {
				putCursorM (g);
			} else if (m_bCursorR != 0) {
				putCursorR (g);
			} else if (m_iFY != -1) {
				putPlan ();
			}
			if (m_iArrow != -1) {
				drawArrow ();
			}
			if (m_bPointDia != 0) {
				putPointDia ();
			}
			if (m_bFormDia != 0) {
				putFormDia ();
			}
			if (m_bStation != 0) {
				putStation ();
			}
			if (m_bTrainCmd != 0) {
				TUWnd2.put (m_iWndTrainCmd);
			}
			if (m_iTrainIdx != -1) {
				putTrainState ();
				TUWnd2.put (m_iWndTrainState);
				if (m_bPutTrainStC != 0) {
					TUWnd2.put (m_iWndTrainStateC);
				} else {
					TUWnd2.put (m_iWndTrainStateB);
				}
			}
			if (m_bBuyTrain != 0) {
				putBuyTrain ();
				TUWnd2.put (m_iWndBuyTrain);
			}
			if (m_iMsgWait != 0) {
				TUWnd2.put (m_iWndMsg);
			}
			if (m_bYesNo != 0) {
				TUWnd.setY (m_iWndYesNo, getHeight () * 3 / 5);
				TUWnd2.put (m_iWndYesNo);
			}
			break;
		case 10:
			putMap (g);
			TUWnd2.put (m_iWndDate);
			TUWnd2.put (m_iWndTime);
			TUWnd2.put (m_iWndRank);
			// Case 10 shows the yes/no window only when fund plus assets exceed m_la[4].
			if (m_la [4] < m_la [1] + m_la [3]) {
				TUWnd.setY (m_iWndYesNo, getHeight () / 2 + m_fontM.getHeight () * 6 / 2);
				TUWnd2.put (m_iWndYesNo);
			}
			break;
		case 11:
			TUWnd2.put (m_iWndEntryMain);
			TUWnd2.put (m_iWndEntryCmd);
			if (m_iMsgWait != 0) {
				TUWnd2.put (m_iWndMsg);
			}
			break;
		case 12:
			putMap (g);
			TUWnd2.put (m_iWndDate);
			TUWnd2.put (m_iWndTime);
			TUWnd2.put (m_iWndRank);
			break;
		case 13:
			TUWnd2.put (m_iWndRankResultMain);
			TUWnd2.put (m_iWndRankResultCmd);
			break;
		default:
			break;
		}
		// Unlocking presents the frame, and clearing m_bPaint lets nextFrame run again.
		g.unlock (1);
		m_bPaint = 0;
	}

	/******** カーソル ********/
	public int getCursorY (int y) {
		// Uses the view centre truncated to a whole tile, unlike getSYfromMY.
		int sy = ((y) - m_sdwa [17] / 100) * m_iBlockSize + getHeight () / 2;
		return sy;
	}

	public int getCursorX (int x) {
		int sx = ((x) - m_sdwa [18] / 100) * m_iBlockSize + getWidth () / 2;
		return sx;
	}

	/// <summary>
	/// In 2D, nested black and white squares mark the rail cursor.
	/// </summary>
	public void putCursorR (Graphics g) {
		int x, y;
		if (m_sba [5] == 0) {
			int py, sx;
			py = getPYfromRY (m_sdwa [15]);
			sx = getSXfromRX (m_sdwa [16]);
			m_tug.setColor (0x000000);
			g.drawRect (sx - 4, py - 4, 9, 9);
			g.drawRect (sx - 2, py - 2, 5, 5);
			m_tug.setColor (0xFFFFFF);
			g.drawRect (sx - 3, py - 3, 7, 7);
		}
		// The plan height shown is the start height.
		m_sdwa [14] = m_iFZ;
		if (m_iFY == -1) {
			putCoordinateR ();
			return;
		}
		if (m_sba [5] == 0) {
			y = getPYfromRY (m_iFY);
			x = getSXfromRX (m_iFX);
			m_tug.setColor (0xFF0000);
			g.drawRect (x - 5, y - 5, 11, 11);
			g.drawRect (x - 3, y - 3, 7, 7);
			m_tug.setColor (0x000000);
			g.drawRect (x - 4, y - 4, 9, 9);
		}
		// The preview depends on m_iFT: rail modes run extendRail without building, and 100 and
		// 101 outline the region to buy or sell.
		if (m_iFT == 0 || m_iFT == 10) {
			extendRail (TUJLib.getAngleYX360 (m_sdwa [15] - m_iFY, m_sdwa [16] - m_iFX), m_iCmdPrm, 0);
		}
		if (m_iFT == 100) {
			selectRegion (m_iFY, m_iFX, m_swa [4], m_swa [5], -1);
		}
		if (m_iFT == 101) {
			selectRegion (m_iFY, m_iFX, m_swa [4], m_swa [5], -2);
		}
		putCoordinateR ();
	}

	/// <summary>
	/// Price of a tile: 0 for owned land and rail, land value plus 100 for type 3, and land value
	/// plus 2^level * (level + 2) * 200 for buildings; level 2 adds 3200.
	/// </summary>
	public int getPrice (int my, int mx) {
		int lv;
		int b = getMapTyp (my, mx);
		if (b == 0) {
			return 0;
		}
		if (b == 4) {
			return 0;
		}
		lv = getLandValue (my, mx);
		if (b == 3) {
			return lv + 100;
		}
		if (b >= 9 && b <= 20) {
			b -= 9;
			return lv + pow_2 (b) * (b + 2) * 200;
		}
		if (b >= 21 && b <= 32) {
			b -= 21;
			return lv + pow_2 (b) * (b + 2) * 200;
		}
		return lv;
	}

	public void selectRegion (int y, int x, int w, int v, int s) {
		int i, j;
		// In 3D modes the marks are rebuilt from scratch; in 2D tiles are outlined directly.
		if (m_sba [5] > 0) {
			for (i = 0;i < m_swa [0] * m_swa [1];i++) {
				m_sbaSelectRegion [i] = 0;
			}
		}
		m_sqwCost = 0;
		m_tug.setColor (0x666666);
		// Walks the rectangle from (y, x) to (w, v) inclusive, stepping toward the far corner; a
		// single row or column works because the step sign is 0 and the walk ends at once.
		for (j = y;;j += getSign (w - y)) {
			for (i = x;;i += getSign (v - x)) {
				// s of -1 or more covers buyable tiles at their price, and s of 0 or more also
				// sets them to type s. -2 to -9 covers owned land at its land value, with -3 also
				// turning it into type 1. -10 or less covers rail tiles at 20 each.
				if (s >= -1) {
					if (isBuyLand (j, i) != 0) {
						if (m_sba [5] > 0) {
							m_sbaSelectRegion [j * m_swa [1] + i] = 1;
						} else {
							m_tug.m_g.drawRect (getSXfromMX (i), getPYfromMY (j) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						m_sqwCost += getPrice (j, i);
						if (s >= 0) {
							setMapTyp (j, i, s);
						}
					}
				} else if (s > -10) {
					if (getMapTyp (j, i) == 0) {
						if (m_sba [5] > 0) {
							m_sbaSelectRegion [j * m_swa [1] + i] = 1;
						} else {
							m_tug.m_g.drawRect (getSXfromMX (i), getPYfromMY (j) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						m_sqwCost += getLandValue (j, i);
						if (s == -3) {
							setMapTyp (j, i, 1);
						}
					}
				} else {
					if (getMapTyp (j, i) == 4) {
						if (m_sba [5] > 0) {
							m_sbaSelectRegion [j * m_swa [1] + i] = 1;
						} else {
							m_tug.m_g.drawRect (getSXfromMX (i), getPYfromMY (j) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						m_sqwCost += 20;
					}
				}
				if (i == v) {
					break;
				}
			}
			if (j == w) {
				break;
			}
		}
	}

	/// <summary>
	/// Owned land, rail and stations cannot be bought.
	/// </summary>
	public byte isBuyLand (int y, int x) {
		byte b;
		int tmp = getMapTyp (y, x);
		if (tmp == 0) {
			b = 0;
		} else if (tmp == 4) {
			b = 0;
		} else if (tmp == 8) {
			b = 0;
		} else {
			b = 1;
		}
		return b;
	}

	/// <summary>
	/// Returns 1 for every n.
	/// </summary>
	public byte isPlugin (int n) {
		return 1;
	}

	/******** 描画 ********/
	public unsafe void putMap (Graphics g) {
		// Train positions are refreshed first, and a locked train recentres the view before
		// drawing.
		Train.renewRZYX ();
		Train.renewMYX ();
		if (m_bTrainLock != 0) {
			setCursorTrain ();
		}
		if (m_sba [5] > 0) {
			putMap3D ();
			return;
		}
		m_tug.setColor (0x000066);
		g.fillRect (0, 0, getWidth (), getHeight ());
		int y, x, y2, x2, a, b, i0;
		int i, j, j2, t;
		int clr;
		// With the sketch on, the visible part of the bitmap is stretched over the screen, and
		// only rail and station tiles are painted over it.
		if (m_bPutSketch == 1) {
			HDC__* hdc;
			hdc = Module1.CreateCompatibleDC (m_g.m_hDC);
			Module1.SelectObject (hdc, (void*) m_hBMP);
			Module1.StretchBlt (m_g.m_hDC, 0, 0, getWidth (), getHeight (), hdc, getBXfromSX (0), getBYfromPY (0), getBWfromSW (getWidth ()), getBHfromSH (getHeight ()), 0xCC0020);
			Module1.DeleteDC (hdc);
		}
		// Rows and columns off screen are skipped; y2 turns the upward screen y into a pixel row.
		for (a = 0;a < m_swa [0];a++) {
			y = getSYfromMY (a);
			if (y <= -m_iBlockSize) {
				continue;
			}
			if (y >= getHeight ()) {
				break;
			}
			y2 = getHeight () - y - 1;
			for (b = 0;b < m_swa [1];b++) {
				x = getSXfromMX (b);
				if (x <= -m_iBlockSize) {
					continue;
				}
				if (x >= getWidth ()) {
					break;
				}
				m_tug.setColor (0xBBAA44);
				i0 = 0;
				// Grid lines are drawn when tiles exceed 6 pixels and m_sba[11] is 1, and each
				// fill then shrinks by a pixel.
				if (m_iBlockSize > 6 && m_sba [11] == 1) {
					i0 = 1;
					g.drawLine (x, y2, x + m_iBlockSize - 1, y2);
					g.drawLine (x, y2, x, y2 - m_iBlockSize + 1);
				}
				clr = getMapTyp (a, b);
				if (m_bPutSketch == 1 && clr != 8 && clr != 4) {
					continue;
				}
				x2 = m_iBlockSize - i0;
				switch (clr) {
				case 0:
					m_tug.setColor (0xDDCC66);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 1:
					m_tug.setColor (0xAA9933);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 2:
					m_tug.setColor (0x66DD33);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 3:
					m_tug.setColor (0x449955);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 4:
					if (getMapIdx (a, b) != -1) {
						m_tug.setColor (0xCCCCCC);
					} else {
						if (m_bPutSketch == 1) {
							break;
						}
						m_tug.setColor (0xC0B890);
					}
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 5:
				case 6:
				case 7:
					m_tug.setColor (0xAAAAAA);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 8:
					m_tug.setColor (0xFFFFFF);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
					// Family 9 fades from 0xBBBBFF by 0x111100 per level, reaching 0x0000FF at
					// level 11; family 21 fades from 0xFFBBBB to 0xFF0000 in the same way.
					clr = 0xBBBBFF;
					clr = clr - (getMapTyp (a, b) - 9) * 0x111100;
					m_tug.setColor (clr);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
				case 28:
				case 29:
				case 30:
				case 31:
				case 32:
					clr = 0xFFBBBB;
					clr = clr - (getMapTyp (a, b) - 21) * 0x001111;
					m_tug.setColor (clr);
					g.fillRect (x + 1, y2 - x2, x2, x2);
					break;
				}
			}
		}
		// Ground rails, signals, antennas and trains are drawn first, then the elevated ones, so
		// raised layers cover the ground.
		for (i = 0;i < Rail.size ();i++) {
			if (Rail.isValid (i) == 0) {
				continue;
			}
			if (Rail.isElevated (i) != 0) {
				continue;
			}
			putRail2D (i, 0xFFFFFF, Rail.isElevated (i));
		}
		for (i = 0;i < Rail.size ();i++) {
			if (Rail.isValid (i) == 0) {
				continue;
			}
			if (Rail.isElevated (i) != 0) {
				continue;
			}
			putSignal2D (i);
			putSignal2D (i ^ 0x4000);
		}
		m_tug.setColor (0xFFFFCC);
		int d;
		// Antenna squares are an eighth of a tile, at least 2 pixels.
		if (2 > (m_iBlockSize / 8)) {
			d = 2;
		} else {
			d = (m_iBlockSize / 8);
		}
		a = d;
		for (j = 0;j < Antenna.size ();j++) {
			if (!Antenna.isValid (j)) {
				continue;
			}
			if (Antenna.isElevated (j)) {
				continue;
			}
			y = getPYfromRY (Antenna.m_y [j]);
			x = getSXfromRX (Antenna.m_x [j]);
			if (y >= 0 && y < getHeight () && x >= 0 && x < getWidth ()) {
				g.fillRect (x - a / 2, y - a / 2, a, a);
			}
		}
		for (t = 0;t < Train.size ();t++) {
			if (Train.isArrange (t) == 0) {
				continue;
			}
			if (Train.isElevated (t) != 0) {
				continue;
			}
			putTrainRS (t);
		}
		for (i = 0;i < Rail.size ();i++) {
			if (Rail.isValid (i) == 0) {
				continue;
			}
			if (Rail.isElevated (i) == 0) {
				continue;
			}
			putRail2D (i, 0xFFFFFF, Rail.isElevated (i));
		}
		for (i = 0;i < Rail.size ();i++) {
			if (Rail.isValid (i) == 0) {
				continue;
			}
			if (Rail.isElevated (i) == 0) {
				continue;
			}
			putSignal2D (i);
			putSignal2D (i ^ 0x4000);
		}
		m_tug.setColor (0xFFFFCC);
		for (j = 0;j < Antenna.size ();j++) {
			if (!Antenna.isValid (j)) {
				continue;
			}
			if (!Antenna.isElevated (j)) {
				continue;
			}
			y = getPYfromRY (Antenna.m_y [j]);
			x = getSXfromRX (Antenna.m_x [j]);
			if (y >= 0 && y < getHeight () && x >= 0 && x < getWidth ()) {
				g.fillRect (x - a / 2, y - a / 2, a, a);
			}
		}
		for (t = 0;t < Train.size ();t++) {
			if (Train.isArrange (t) == 0) {
				continue;
			}
			if (Train.isElevated (t) == 0) {
				continue;
			}
			putTrainRS (t);
		}
		// With m_sba[9] set, station names are drawn in the tiny font and the usual font is
		// restored afterwards.
		if (m_sba [9] == 1) {
			m_tug.setFont (m_fontT);
			for (a = 0;a < m_swa [0];a++) {
				y = getSYfromMY (a);
				if (y <= -m_iBlockSize) {
					continue;
				}
				if (y >= getHeight ()) {
					break;
				}
				y2 = getHeight () - y - 1;
				for (b = 0;b < m_swa [1];b++) {
					x = getSXfromMX (b);
					if (x <= -m_iBlockSize) {
						continue;
					}
					if (x >= getWidth ()) {
						break;
					}
					i0 = 0;
					if (m_iBlockSize > 6) {
						i0 = 1;
					}
					x2 = m_iBlockSize - i0;
					j2 = Station.searchIndex (a, b);
					if (j2 == -1) {
						continue;
					}
					m_tug.drawStringBox (Station.getName (a, b), x, y2 - x2, 0xFFFF, 0xFFFF, 0x3355, 0x1DDEEFF);
				}
			}
			m_tug.setFont (getDJFont ());
		}
	}

	public void putMap3D () {
		Graphics3D g3;
		int a, b, d, f, f0, i, j;
		int w, h, vx, vy, vz, vrx, vry, vrz, vr;
		int mx, my, mr, ms, mt, mf;
		int px, py, px2, py2;
		int fy, fx, ty, tx, fz, tz, len, pos;
		int t11, t12, t13;
		float ad, cZ;
		int[] ia;
		Light l, l2;
		Transform tfm, tfmM, tfmH, tfmB, tfmC, tfmV, tfm2, tfm2b, tfm2c;
		Vector3D sp, ep, up;
		g3 = m_tug.m_g3;
		// Clears colour and depth, then builds the view.
		Module1.glClear (0x100 | 0x4000);
		Module1.glLoadIdentity ();
		// The view covers zoom * 200 units on the shorter side, stretched on the longer side by
		// the aspect ratio; mode 2 and above use perspective and mode 1 a parallel view.
		h = m_swa [2] * 200;
		w = m_swa [2] * 200;
		if (getWidth () < getHeight ()) {
			h = h * getHeight () / getWidth ();
		} else {
			w = w * getWidth () / getHeight ();
		}
		if (m_sba [5] >= 2) {
			if (m_bTrainView == 0) {
				g3.setPerspectiveView (100, 32767, w, h);
			} else {
				g3.setPerspectiveView (1, 32767, w, h);
			}
		} else {
			g3.setParallelView (w, h);
		}
		// Free view: the camera sits 1000 up and 1000 out along the heading from the view point
		// (m_sdwa[12]/[13] over 20, in rail units), and perspective scales these by the zoom.
		// Train view: the camera rides 25 above the first car and looks 1000 ahead along its
		// heading and slope.
		if (m_bTrainView == 0) {
			vrz = 0;
			vry = m_sdwa [12] / 20;
			vrx = m_sdwa [13] / 20;
			vz = 1000;
			vy = get3DPosY ();
			vx = get3DPosX ();
			if (m_sba [5] >= 2) {
				vz = vz * m_swa [2] / 8;
				vy = vy * m_swa [2] / 4;
				vx = vx * m_swa [2] / 4;
			}
			vy += vry;
			vx += vrx;
		} else {
			vz = Train.getRZ (m_iTrainIdx, 0) + 25;
			vy = Train.getRY (m_iTrainIdx, 0);
			vx = Train.getRX (m_iTrainIdx, 0);
			vrz = vz - 100 + (int) (FastMath.sin (Train.getAngleZ (m_iTrainIdx, 0)) * 1000.0);
			ad = Train.getAngleYX360 (m_iTrainIdx, 0);
			vry = vy + (int) (FastMath.sin (ad) * 1000.0);
			vrx = vx + (int) (FastMath.cos (ad) * 1000.0);
		}
		sp = new Vector3D (vx, vy, vz);
		ep = new Vector3D (vrx, vry, vrz);
		up = new Vector3D (0, 0, 1);
		m_trans.lookAt (sp, ep, up);
		g3.setTransform (m_trans);
		l = new Light ();
		l.setMode (128);
		l.setColor (0xFFFFFF);
		l.setIntensity (4);
		g3.addLight (l, null);
		// The sun is added only within 8 hours of noon: t12 is the time to noon and t13 what
		// remains of a 9-hour window, which must exceed an hour. Its strength peaks at noon at
		// 0.82 - 1/11, about 0.73, and its direction follows the hours from noon.
		t11 = (int) (m_la [0] % (24 * 60 * 60 * 1000));
		t12 = 12 * 60 * 60 * 1000 - t11;
		t13 = 9 * 60 * 60 * 1000 - abs (t12);
		if (t13 > 1 * 60 * 60 * 1000) {
			l2 = new Light ();
			l2.setMode (129);
			l2.setColor (0xFFFFFF);
			l2.setIntensity ((float) (0.82f - 9 * 60 * 60 * 1000.0 / (float) t13 / 11));
			l2.setVector (new Vector3D ((float) (-(float) t12 / 1000.0 / 60 / 60), 2, -3));
			g3.addLight (l2, null);
		}
		// vr is the radius in tiles drawn around the cursor, doubled in perspective; mr..mt and
		// ms..mf clamp it to the map.
		d = 0;
		if (h > w) {
			vr = h;
		} else {
			vr = w;
		}
		vr = vr / 100;
		if (m_sba [5] >= 2) {
			vr = vr * 2;
		}
		if (m_swa [4] - vr > 0) {
			mr = m_swa [4] - vr;
		} else {
			mr = 0;
		}
		if (m_swa [5] - vr > 0) {
			ms = m_swa [5] - vr;
		} else {
			ms = 0;
		}
		if (m_swa [4] + vr < m_swa [0] - 1) {
			mt = m_swa [4] + vr;
		} else {
			mt = m_swa [0] - 1;
		}
		if (m_swa [5] + vr < m_swa [1] - 1) {
			mf = m_swa [5] + vr;
		} else {
			mf = m_swa [1] - 1;
		}
		// Ground is drawn for each 8x8 block touching the range, and buildings for each tile with
		// the model of their type.
		for (a = 0;a < m_swa [0] / 8;a++) {
			for (b = 0;b < m_swa [1] / 8;b++) {
				if (a * 8 + 7 < mr || a * 8 > mt || b * 8 + 7 < ms || b * 8 > mf) continue;
				i = a * m_swa [1] / 8 + b;
				g3.renderObject3D (m_praGround [i], null);
				d++;
			}
		}
		for (my = mr;my <= mt;my++) {
			for (mx = ms;mx <= mf;mx++) {
				f0 = getMapTyp (my, mx);
				if (f0 < 9 || f0 > 32) continue;
				tfmM = new Transform ();
				tfmM.translate (mx * 100 + 50, my * 100 + 50, 0);
				g3.renderObject3D (m_graBuilding [f0 - 9], tfmM);
				d++;
			}
		}
		for (i = 0;i < StBuild.size ();i++) {
			if (StBuild.isValid (i) == 0) continue;
			if (StBuild.m_my [i] < mr || StBuild.m_my [i] > mt || StBuild.m_mx [i] < ms || StBuild.m_mx [i] > mf) continue;
			tfmB = new Transform ();
			tfmB.translate (StBuild.m_mx [i] * 100 + 50, StBuild.m_my [i] * 100 + 50, 0);
			g3.renderObject3D (m_prStBuild, tfmB);
			d++;
		}
		for (i = 0;i < FoBuild.size ();i++) {
			if (!FoBuild.isValid (i)) continue;
			if (FoBuild.m_my [i] < mr || FoBuild.m_my [i] > mt || FoBuild.m_mx [i] < ms || FoBuild.m_mx [i] > mf) continue;
			ia = Rail.getFoBuildRYX (i);
			tfmH = new Transform ();
			tfmH.translate (ia [2], ia [1], FoBuild.m_rz [i]);
			tfmH.rotate (0, 0, 1, Rail.getFoBuildAngleYX360 (i));
			g3.renderObject3D (m_prPlatform, tfmH);
			d++;
		}
		// Every car shares m_grTrain, so each train's colour is set before its cars are drawn.
		for (i = 0;i < Train.size ();i++) {
			if (Train.isArrange (i) == 0) continue;
			if (Train.getMY (i, 0) < mr || Train.getMY (i, 0) > mt || Train.getMX (i, 0) < ms || Train.getMX (i, 0) > mf) continue;
			setPrimitiveTrainClr (Train.m_Clr [i]);
			for (j = 0;Train.getRSIndex (i, j) >= 0;j++) {
				tfmC = new Transform ();
				tfmC.translate (Train.getRCX (i, j), Train.getRCY (i, j), Train.getRCZ (i, j));
				tfmC.rotate (0, 0, 1, Train.getAngleYX360 (i, j));
				cZ = Train.getAngleZ (i, j);
				if (cZ != 0) {
					tfmC.rotate (0, -1, 0, cZ);
				}
				g3.renderObject3D (m_grTrain, tfmC);
				d++;
			}
		}
		// A pending rail plan is drawn as one ground segment, and a pending region as a marker on
		// each selected tile.
		if (m_iFY != -1) {
			if (m_iFT == 0) {
				fy = m_iPutRailFY;
				fx = m_iPutRailFX;
				ty = m_iPutRailTY;
				tx = m_iPutRailTX;
				tfm2 = new Transform ();
				tfm2.translate ((fx + tx) / 2, (fy + ty) / 2, 0);
				tfm2.rotate (0, 0, 1, TUJLib.getAngle (fy, fx, ty, tx));
				len = TUJLib.getLength (fy, fx, ty, tx);
				tfm2.scale ((float) (len / 100.0), 1, 1);
				g3.renderObject3D (m_grRailG, tfm2);
				d++;
			} else {
				for (i = 0;i < m_swa [0];i++) {
					if (i < mr) continue;
					if (i > mt) break;
					for (j = 0;j < m_swa [1];j++) {
						if (j < ms) continue;
						if (j > mf) break;
						if (m_sbaSelectRegion [i * m_swa [1] + j] == 0) {
							continue;
						}
						tfm2c = new Transform ();
						tfm2c.translate (getRXfromMX (j), getRYfromMY (i), 0);
						g3.renderObject3D (m_prSelectRegion, tfm2c);
						d++;
					}
				}
			}
		}
		py = getRYfromMY (mr);
		px = getRXfromMX (ms);
		py2 = getRYfromMY (mt);
		px2 = getRXfromMX (mf);
		for (a = 0;a < Rail.size ();a++) {
			if (Rail.isValid (a) == 0) continue;
			if (Rail.isRegionM (a, py, px, py2, px2) == 0) continue;
			fy = Rail.m_iFY [a];
			fx = Rail.m_iFX [a];
			ty = Rail.m_iTY [a];
			tx = Rail.m_iTX [a];
			tfm2b = new Transform ();
			// Elevated rails are tilted by their slope and get a pier every 64 units, starting 32
			// short of the end; ground rails lie flat.
			if (Rail.isElevated (a) != 0) {
				fz = Rail.m_iFZ [a];
				tz = Rail.m_iTZ [a];
				tfm2b.translate ((fx + tx) / 2, (fy + ty) / 2, (fz + tz) / 2);
				tfm2b.rotate (Rail.getVectorY (a), -Rail.getVectorX (a), 0, Rail.getAngleZ (a));
				tfm2b.rotate (0, 0, 1, Rail.getAngle (a));
				len = TUJLib.getLength (fy, fx, ty, tx);
				tfm2b.scale ((float) (len / 100.0), 1, 1);
				g3.renderObject3D (m_grRailE, tfm2b);
				pos = Rail.length_cm (a) - 32;
				while (pos > 0) {
					ia = Rail.getPosRZYX (a, pos);
					tfm = new Transform ();
					tfm.scale (1, 1, (float) (ia [0] / 100.0));
					tfm.translate (ia [2], ia [1], ia [0]);
					tfm.rotate (0, 0, 1, Rail.getAngle (a));
					g3.renderObject3D (m_prPier, tfm);
					pos -= 64;
				}
			} else {
				tfm2b.translate ((fx + tx) / 2, (fy + ty) / 2, 0);
				tfm2b.rotate (0, 0, 1, Rail.getAngle (a));
				len = TUJLib.getLength (fy, fx, ty, tx);
				tfm2b.scale ((float) (len / 100.0), 1, 1);
				g3.renderObject3D (m_grRailG, tfm2b);
			}
			d++;
		}
		// The arrow, tile cursor or rail cursor marker is drawn last; no cursor is drawn while a
		// train is followed.
		if (m_iArrow != -1) {
			tfmV = new Transform ();
			tfmV.translate (getRXfromMX (m_swa [5]), getRYfromMY (m_swa [4]), 0);
			tfmV.rotate (0, 0, 1, m_iArrow * 360 / 16);
			g3.renderObject3D (m_prArrow, tfmV);
		} else if (m_bTrainLock == 0) {
			if (m_bCursorR == 0) {
				set3dCursor ();
				tfm2 = new Transform ();
				tfm2.translate (getRXfromMX (m_swa [5]) + 50, getRYfromMY (m_swa [4]) + 50, 0);
				g3.renderObject3D (m_prCursorA, tfm2);
				g3.renderObject3D (m_prCursorB, tfm2);
				g3.renderObject3D (m_prCursorW, null);
			} else {
				tfm2 = new Transform ();
				tfm2.translate (m_sdwa [16], m_sdwa [15], 0);
				g3.renderObject3D (m_prCursorB, tfm2);
			}
		}
		g3.flushBuffer ();
	}

	/// <summary>
	/// Three square outlines around the cursor tile at height 1, reaching roughly 7, 4 and 1 units
	/// past its edges; each side is one line of two vertices, 24 vertices in all.
	/// </summary>
	public void set3dCursor () {
		int[] ia = null;
		int my;
		int mx;
		my = m_swa [4] * 100;
		mx = m_swa [5] * 100;
		ia = m_prCursorW.getVertexArray ();
		ia [0] = mx - 7;
		ia [1] = my - 7;
		ia [2] = 1;
		ia [3] = mx + 100 + 3 + 3;
		ia [4] = my - 7;
		ia [5] = 1;
		ia [6] = mx + 100 + 3 + 3;
		ia [7] = my - 7;
		ia [8] = 1;
		ia [9] = mx + 100 + 3 + 3;
		ia [10] = my + 100 + 3 + 3;
		ia [11] = 1;
		ia [12] = mx + 100 + 3 + 3;
		ia [13] = my + 100 + 3 + 3;
		ia [14] = 1;
		ia [15] = mx - 7;
		ia [16] = my + 100 + 3 + 3;
		ia [17] = 1;
		ia [18] = mx - 7;
		ia [19] = my + 100 + 3 + 3;
		ia [20] = 1;
		ia [21] = mx - 7;
		ia [22] = my - 7;
		ia [23] = 1;
		ia [24] = mx - 4;
		ia [25] = my - 4;
		ia [26] = 1;
		ia [27] = mx + 100 + 3;
		ia [28] = my - 4;
		ia [29] = 1;
		ia [30] = mx + 100 + 3;
		ia [31] = my - 4;
		ia [32] = 1;
		ia [33] = mx + 100 + 3;
		ia [34] = my + 100 + 3;
		ia [35] = 1;
		ia [36] = mx + 100 + 3;
		ia [37] = my + 100 + 3;
		ia [38] = 1;
		ia [39] = mx - 4;
		ia [40] = my + 100 + 3;
		ia [41] = 1;
		ia [42] = mx - 4;
		ia [43] = my + 100 + 3;
		ia [44] = 1;
		ia [45] = mx - 4;
		ia [46] = my - 4;
		ia [47] = 1;
		ia [48] = mx - 1;
		ia [49] = my - 1;
		ia [50] = 1;
		ia [51] = mx + 100;
		ia [52] = my - 1;
		ia [53] = 1;
		ia [54] = mx + 100;
		ia [55] = my - 1;
		ia [56] = 1;
		ia [57] = mx + 100;
		ia [58] = my + 100;
		ia [59] = 1;
		ia [60] = mx + 100;
		ia [61] = my + 100;
		ia [62] = 1;
		ia [63] = mx - 1;
		ia [64] = my + 100;
		ia [65] = 1;
		ia [66] = mx - 1;
		ia [67] = my + 100;
		ia [68] = 1;
		ia [69] = mx - 1;
		ia [70] = my - 1;
		ia [71] = 1;
	}

	/// <summary>
	/// Heading m_swa[3] in 16 steps of 22.5 degrees; sine times 1000.
	/// </summary>
	public int get3DPosY () {
		int t = (int) (FastMath.sin ((float) (m_swa [3] * 360.0 / 16)) * 1000.0);
		return t;
	}

	public int get3DPosX () {
		int t = (int) (FastMath.cos ((float) (m_swa [3] * 360.0 / 16)) * 1000.0);
		return t;
	}

	/// <summary>
	/// Integer heading vector used to move the view, components -2..2; index 15 and any other value
	/// give y -1 and, in get3DVX, x 2.
	/// </summary>
	public int get3DVY () {
		if (m_swa [3] == 0) {
			return 0;
		} else if (m_swa [3] == 1) {
			return 1;
		} else if (m_swa [3] == 2) {
			return 2;
		} else if (m_swa [3] == 3) {
			return 2;
		} else if (m_swa [3] == 4) {
			return 2;
		} else if (m_swa [3] == 5) {
			return 2;
		} else if (m_swa [3] == 6) {
			return 2;
		} else if (m_swa [3] == 7) {
			return 1;
		} else if (m_swa [3] == 8) {
			return 0;
		} else if (m_swa [3] == 9) {
			return -1;
		} else if (m_swa [3] == 10) {
			return -2;
		} else if (m_swa [3] == 11) {
			return -2;
		} else if (m_swa [3] == 12) {
			return -2;
		} else if (m_swa [3] == 13) {
			return -2;
		} else if (m_swa [3] == 14) {
			return -2;
		} else {
			return -1;
		}
	}

	public int get3DVX () {
		if (m_swa [3] == 0) {
			return 2;
		} else if (m_swa [3] == 1) {
			return 2;
		} else if (m_swa [3] == 2) {
			return 2;
		} else if (m_swa [3] == 3) {
			return 1;
		} else if (m_swa [3] == 4) {
			return 0;
		} else if (m_swa [3] == 5) {
			return -1;
		} else if (m_swa [3] == 6) {
			return -2;
		} else if (m_swa [3] == 7) {
			return -2;
		} else if (m_swa [3] == 8) {
			return -2;
		} else if (m_swa [3] == 9) {
			return -2;
		} else if (m_swa [3] == 10) {
			return -2;
		} else if (m_swa [3] == 11) {
			return -1;
		} else if (m_swa [3] == 12) {
			return 0;
		} else if (m_swa [3] == 13) {
			return 1;
		} else if (m_swa [3] == 14) {
			return 2;
		} else {
			return 2;
		}
	}

	/******** メッセージ ********/
	public unsafe void putMsg (sbyte* s, int t) {
		J_String s2 = new J_String (s);
		J_String s3 = new J_String (s2);
		putMsg (s3, t);
	}

	/// <summary>
	/// A nonzero wait value keeps the message window shown until a key handler clears it.
	/// </summary>
	public void putMsg (J_String s, int t) {
		J_String s3 = new J_String (s);
		TUWnd.setString (m_iWndMsg, 0, s3);
		m_iMsgWait = t;
		repaint ();
	}

	/// <summary>
	/// Preview only: extendRail with s = 0.
	/// </summary>
	public void putPlan () {
		extendRail (TUJLib.getAngleYX360 (m_sdwa [15] - m_iFY, m_sdwa [16] - m_iFX), m_iCmdPrm, 0);
	}

	/// <summary>
	/// The day is drawn as two rows of 72 slots, and a range crossing slot 72 is split: 70..75
	/// draws 70..71 on the first row and 0..3 on the second.
	/// </summary>
	public void putDiaData_plan (int y, int x, int f, int t) {
		if (f < 12 * 6 && t >= 12 * 6) {
			putDiaData_plan_main (y, x, f, 12 * 6 - 1);
			putDiaData_plan_main (y, x, 12 * 6, t);
		} else {
			putDiaData_plan_main (y, x, f, t);
		}
	}

	/// <summary>
	/// The second row is drawn 10 slot heights lower.
	/// </summary>
	public void putDiaData_plan_main (int y, int x, int f, int t) {
		if (f >= 12 * 6) {
			f -= 12 * 6;
			t -= 12 * 6;
			y += m_iDiaSizeY * 10;
		}
		m_tug.m_g.fillRect (x + f * m_iDiaSizeX + 1, y + 1, m_iDiaSizeX * (t - f + 1) - 2, m_iDiaSizeY * 3 - 2);
	}

	/// <summary>
	/// Two grids, one per half day, with a line every 3 slots that is doubled every 12.
	/// </summary>
	public void putDiaGraduation () {
		int i, x;
		int x0 = TUWnd.m_iaX [m_iWndDiaM] + m_iDiaSizeX * 3;
		m_tug.setColor (0xFFFFFF);
		int j;
		for (j = 0;j < 2;j++) {
			int y = TUWnd.m_iaY [m_iWndDiaM] + getFontSize () + m_iDiaSizeY + m_iDiaSizeY * j * 10;
			for (i = 0;i <= m_iDiaSizeY * 4;i += m_iDiaSizeY * 4) {
				m_tug.m_g.drawLine (x0, y + i, x0 + m_iDiaSizeX * 12 * 6, y + i);
			}
			for (x = 0;x <= m_iDiaSizeX * 12 * 6;x += m_iDiaSizeX * 3) {
				m_tug.m_g.drawLine (x0 + x, y, x0 + x, y + m_iDiaSizeY * 4);
				if (x % (m_iDiaSizeX * 3 * 4) == 0) {
					m_tug.m_g.drawLine (x0 + x + 1, y, x0 + x + 1, y + m_iDiaSizeY * 4);
				}
			}
		}
	}

	/// <summary>
	/// The dia window uses the small font, and the usual font is restored for the grid.
	/// </summary>
	public void putDiaMain () {
		m_tug.setFont (m_fontS);
		TUWnd2.put (m_iWndDiaM);
		m_tug.setFont (getDJFont ());
		putDiaGraduation ();
	}

	/// <summary>
	/// Junctions store one bit per slot, 18 bytes for 144 slots, unpacked here to 0/1 values.
	/// </summary>
	public void putPointDia () {
		putDiaMain ();
		putDiaData (toASBFromABit (Bunki.m_sbaDia, searchPointIndexM () * 18, 18), 0);
		if (m_bPointCmd != 0) {
			TUWnd2.put (m_iWndPointCmd);
		}
	}

	/// <summary>
	/// Forms store 144 slot codes each.
	/// </summary>
	public void putFormDia () {
		putDiaMain ();
		putDiaData (Form.m_DD, searchFormIndex () * 144);
		putStationState (m_iWndStationNameS);
		if (m_bFormCmd != 0) {
			TUWnd2.put (m_iWndFormCmd);
			TUWnd2.put (m_iWndStationNameS);
			TUWnd2.put (m_iWndStationState);
		}
	}

	public void putStation () {
		int st;
		st = searchStIndex ();
		putStationState (m_iWndStationName);
		TUWnd2.put (m_iWndStationName);
		TUWnd2.put (m_iWndStationState);
		TUWnd2.put (m_iWndStationCmd);
	}

	public byte isScreen (int y, int x) {
		if (y < 0) {
			return 0;
		}
		if (y >= getHeight ()) {
			return 0;
		}
		if (x < 0) {
			return 0;
		}
		if (x >= getWidth ()) {
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// 2D draws at once; 3D modes keep the segment for putMap3D.
	/// </summary>
	public void putRail (int fy, int fx, int ty, int tx, int c, byte el) {
		if (m_sba [5] == 0) {
			putRail2D (fy, fx, ty, tx, c, el);
		} else {
			m_bPutRail3D = 1;
			m_iPutRailFY = fy;
			m_iPutRailFX = fx;
			m_iPutRailTY = ty;
			m_iPutRailTX = tx;
		}
	}

	/// <summary>
	/// With m_sba[12] set, a block held by a train is overlaid in that train's colour; the block
	/// index comes from Rail.m_iHS.
	/// </summary>
	public void putRail2D (int rn, int c, byte el) {
		putRail2D (Rail.m_iFY [rn], Rail.m_iFX [rn], Rail.m_iTY [rn], Rail.m_iTX [rn], c, el);
		if (m_sba [12] == 0) {
			return;
		}
		int d;
		int ti = Heisoku.m_ti [Rail.m_iHS [rn]];
		if (ti < 0) {
			return;
		}
		m_tug.setColor (Train.m_Clr [ti]);
		if (2 > (m_iBlockSize / 8)) {
			d = 2;
		} else {
			d = (m_iBlockSize / 8);
		}
		m_tug.drawLineD (getSXfromRX (Rail.m_iFX [rn]), getPYfromRY (Rail.m_iFY [rn]), getSXfromRX (Rail.m_iTX [rn]), getPYfromRY (Rail.m_iTY [rn]), d);
	}

	public void putRail2D (int fy, int fx, int ty, int tx, int c, byte el) {
		int c2;
		int d, d2;
		fy = getPYfromRY (fy);
		fx = getSXfromRX (fx);
		ty = getPYfromRY (ty);
		tx = getSXfromRX (tx);
		if (isScreen (fy, fx) == 0) {
			isScreen (ty, tx);
		}
		// Elevated runs get a brown base of width max(3, block/3), then the rail colour at max(2,
		// block/4) and a black centre at max(1, block/8); a block of 24 gives 8, 6 and 3.
		if (el != 0) {
			m_tug.setColor (0xAA4422);
			if (3 > (m_iBlockSize / 3)) {
				d = 3;
			} else {
				d = (m_iBlockSize / 3);
			}
			m_tug.drawLineD (fx, fy, tx, ty, d);
		}
		m_tug.setColor (c);
		if (2 > (m_iBlockSize / 4)) {
			d2 = 2;
		} else {
			d2 = (m_iBlockSize / 4);
		}
		m_tug.drawLineD (fx, fy, tx, ty, d2);
		m_tug.setColor (0x000000);
		if (1 > (m_iBlockSize / 8)) {
			c2 = 1;
		} else {
			c2 = (m_iBlockSize / 8);
		}
		m_tug.drawLineD (fx, fy, tx, ty, c2);
	}

	public void putSignal2D (int rn) {
		int[] ia = null;
		int d;
		int sgn;
		// rn may carry 0x4000, the flag putMap toggles to draw both ends; -1 means no signal.
		int s = Rail.getSignal (rn);
		if (s == -1) {
			return;
		}
		ia = Rail.getStartRYX (rn);
		// The lamp sits an eighth of a block along the rail from its start and a fifth to the
		// side; it is red for state 0 and green for 5, and other states keep the current colour.
		d = 360 - (int) Rail.getAngle (rn);
		ia [0] = getPYfromRY (ia [0]) + (int) (FastMath.sin (d) * (double) m_iBlockSize / 8);
		ia [1] = getSXfromRX (ia [1]) + (int) (FastMath.cos (d) * (double) m_iBlockSize / 8);
		d = (d + 270) % 360;
		ia [0] = ia [0] + (int) (FastMath.sin (d) * (double) m_iBlockSize / 5);
		ia [1] = ia [1] + (int) (FastMath.cos (d) * (double) m_iBlockSize / 5);
		sgn = Signal.m_st [s];
		switch (sgn) {
		case 0x00:
			m_tug.setColor (0xFF0000);
			break;
		case 0x05:
			m_tug.setColor (0x00FF00);
			break;
		default:
			break;
		}
		int size;
		if (1 > (m_iBlockSize / 6)) {
			size = 1;
		} else {
			size = (m_iBlockSize / 6);
		}
		m_tug.m_g.fillRect (ia [1] - m_iBlockSize / 10, ia [0] - m_iBlockSize / 10, size, size);
	}

	public void putRail3D (int fy, int fx, int ty, int tx, int c) {
	}

	/// <summary>
	/// Centres both the 2D view and the 3D view point (20 per rail unit) on the first car and puts
	/// the tile cursor there.
	/// </summary>
	public void setCursorTrain () {
		m_sdwa [17] = Train.getRCY (m_iTrainIdx, 0);
		m_sdwa [18] = Train.getRCX (m_iTrainIdx, 0);
		m_sdwa [12] = m_sdwa [17] * 20;
		m_sdwa [13] = m_sdwa [18] * 20;
		m_swa [4] = (short) (m_sdwa [12] / 20 / 100);
		m_swa [5] = (short) (m_sdwa [13] / 20 / 100);
	}

	/// <summary>
	/// Rebuilds tile indices after loading: buildings from their own table, and rail tiles from
	/// FoBuild.
	/// </summary>
	public void setMapIdxAll () {
		int a, b, c;
		for (a = 0;a < Building.size ();a++) {
			if (Building.isValid (a) != 0) {
				setMapIdx (Building.m_my [a], Building.m_mx [a], a);
			}
		}
		for (b = 0;b < m_swa [0];b++) {
			for (c = 0;c < m_swa [1];c++) {
				int d = (getMapTyp (b, c));
				if (d == 4) {
					setMapIdx (b, c, FoBuild.searchIndex (-1, b, c));
				}
			}
		}
	}

	/// <summary>
	/// Reads bytes up to a zero or 4096 of them and returns how many came before the zero; read
	/// errors are swallowed.
	/// </summary>
	public int readDIS (DataInputStream dis, J_String s) {
		int a = 0;
		sbyte[] b = new sbyte [1 << 12];
		try {
			for (a = 0;a < b.Length;a++) {
				b [a] = dis.readByte ();
				if (b [a] == 0) {
					break;
				}
			}
			s = new J_String (b, 0, a);
		} catch (Exception) {
		}
		return a;
	}

	/// <summary>
	/// Fills the whole array in order, one value per element.
	/// </summary>
	public void readDIS (DataInputStream dis, long[] v) {
		try {
			for (int i = 0;i < v.Length;i++) {
				v [i] = dis.readLong ();
			}
		} catch (Exception) {
			throw;
		}
	}

	public void readDIS (DataInputStream dis, int[] v) {
		try {
			for (int i = 0;i < v.Length;i++) {
				v [i] = dis.readInt ();
			}
		} catch (Exception) {
			throw;
		}
	}

	public void readDIS (DataInputStream dis, short[] v) {
		try {
			for (int i = 0;i < v.Length;i++) {
				v [i] = dis.readShort ();
			}
		} catch (Exception) {
			throw;
		}
	}

	/// <summary>
	/// A short read throws EndOfStreamException.
	/// </summary>
	public void readDIS (DataInputStream dis, sbyte[] v) {
		try {
			if (dis.read (v) < v.Length) {
				throw new System.IO.EndOfStreamException ();
			}
		} catch (Exception) {
			throw;
		}
	}

	/// <summary>
	/// The prefix is a byte count, 8 per long (4 per int, 2 per short); the array is replaced only
	/// when the element count differs, so callers must use the returned array. A prefix of 40 for
	/// an int[] means 10 ints.
	/// </summary>
	public long[] readDISAry (DataInputStream dis, long[] v) {
		int i;
		i = dis.readInt ();
		if (i / 8 != v.Length) {
			v = new long [i / 8];
		}
		readDIS (dis, v);
		return v;
	}

	public int[] readDISAry (DataInputStream dis, int[] v) {
		int i;
		i = dis.readInt ();
		if (i / 4 != v.Length) {
			v = new int [i / 4];
		}
		readDIS (dis, v);
		return v;
	}

	public short[] readDISAry (DataInputStream dis, short[] v) {
		int i;
		i = dis.readInt ();
		if (i / 2 != v.Length) {
			v = new short [i / 2];
		}
		readDIS (dis, v);
		return v;
	}

	public sbyte[] readDISAry (DataInputStream dis, sbyte[] v) {
		int i;
		i = dis.readInt ();
		if (i != v.Length) {
			v = new sbyte [i];
		}
		readDIS (dis, v);
		return v;
	}

	/// <summary>
	/// Platform and junctions are removed before the rail, and trains on removed rails lose their
	/// placement. The tile returns to owned land when no rail is left, and each removal costs 20.
	/// </summary>
	public void removeRail (byte be, int y, int x) {
		removeFoBuild (y, x);
		Bunki.removeM (y, x, be);
		Train.setNonPlacement_Rail (Rail.remove (y, x, be));
		if (Rail.searchMP (y, x).Length == 0) {
			setMapTyp (y, x, 0);
		}
		addFund (-20);
	}

	/// <summary>
	/// re nonzero clears every rail tile in the rectangle from the start to the cursor tile;
	/// otherwise only the cursor tile.
	/// </summary>
	public void removeRail (byte be, byte re) {
		int y, x;
		if (re != 0) {
			for (y = m_iFY;;y += getSign (m_swa [4] - m_iFY)) {
				for (x = m_iFX;;x += getSign (m_swa [5] - m_iFX)) {
					if (getMapTyp (y, x) == 4) {
						removeRail (be, y, x);
					}
					if (x == m_swa [5]) {
						break;
					}
				}
				if (y == m_swa [4]) {
					break;
				}
			}
		} else if (getMapTyp (m_swa [4], m_swa [5]) == 4) {
			removeRail (be, m_swa [4], m_swa [5]);
		}
		saveAuto ();
	}

	public void removeFoBuild (int my, int mx) {
		int a, b, c;
		int d = getMapIdx (my, mx);
		// A tile without an index has nothing to remove.
		if (d < 0) {
			return;
		}
		int f = (FoBuild.m_fo [d]);
		Heisoku.removeFoBuild (-1, my, mx);
		// After Heisoku drops it, the whole map is scanned and every rail tile whose FoBuild is no
		// longer valid loses its index, at 1000 each.
		for (b = 0;b < m_swa [0];b++) {
			for (a = 0;a < m_swa [1];a++) {
				if (getMapTyp (b, a) != 4) {
					continue;
				}
				c = getMapIdx (b, a);
				if (c < 0) {
					continue;
				}
				if (!FoBuild.isValid (c)) {
					setMapIdx (b, a, -1);
					addFund (-1000);
				}
			}
		}
	}

	public void removeFoBuild () {
		removeFoBuild (m_swa [4], m_swa [5]);
	}

	/// <summary>
	/// The tile returns to owned land at a cost of 1000.
	/// </summary>
	public void removeStBuild () {
		Station.removeStBuild (m_swa [4], m_swa [5]);
		setMapTyp (m_swa [4], m_swa [5], 0);
		addFund (-1000);
	}

	/// <summary>
	/// Hourly decay for every building: in drops by in/64 + 4, down to 0, and a positive out drops
	/// by out/8 + 8, down to 0.
	/// </summary>
	public void renewPassenger (int nt) {
		int a, b, z;
		for (a = 0;a < m_swa [0];a++) {
			for (b = 0;b < m_swa [1];b++) {
				int c = getMapTyp (a, b);
				if (c >= 9 && c <= 20) {
					z = c - 9;
				} else if (c >= 21 && c <= 32) {
					z = c - 21;
				} else {
					continue;
				}
				addBuildingIn (a, b, -getBuildingIn (a, b) / 64 - 4);
				if (getBuildingIn (a, b) < 0) {
					setBuildingIn (a, b, 0);
				}
				if (getBuildingOut (a, b) > 0) {
					addBuildingOut (a, b, -getBuildingOut (a, b) / 8 - 8);
				} else {
					if (nt == 0 && RND_get (30000) < -getBuildingOut (a, b)) {
						setMapTyp (a, b, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Saves only with autosave on (m_sba[6]) and when the clock has moved since the last save;
	/// returns 1 when it saved.
	/// </summary>
	public byte saveAuto () {
		byte b;
		if (m_sba [6] == 0) {
			b = 0;
		} else if (m_lSaveDT == m_la [0]) {
			b = 0;
		} else {
			saveGame (2, 0);
			b = 1;
		}
		return b;
	}

	/// <summary>
	/// Sends the request, reads up to 1024 bytes of reply, and closes the stream and the
	/// connection.
	/// </summary>
	public void saveGameNet_read_close (HttpConnection hc) {
		InputStream dis;
		sbyte[] b = null;
		dis = null;
		hc.connect ();
		b = new sbyte [1 << 10];
		dis = hc.openInputStream ();
		int i = dis.read (b);
		dis.close ();
		hc.close ();
	}

	/* セーブファイル読み書き */
	public int SPRead (DataInputStream dis, MTP mtp) {
		// Reads the name, then each array the MTP already has, in the order sbyte, short, int,
		// long that SPWrite uses; arrays that are null in mtp are not read.
		int si = 0;
		J_String s = null;
		si = readDIS (dis, s) + 1;
		if (mtp.sb != null) {
			mtp.sb = readDISAry (dis, mtp.sb);
		}
		if (mtp.sw != null) {
			mtp.sw = readDISAry (dis, mtp.sw);
		}
		if (mtp.sdw != null) {
			mtp.sdw = readDISAry (dis, mtp.sdw);
		}
		if (mtp.sqw != null) {
			mtp.sqw = readDISAry (dis, mtp.sqw);
		}
		si += mtp.size () + 4;
		return si;
	}

	/// <summary>
	/// Name with a zero terminator, then each present array with its byte-count prefix.
	/// </summary>
	public void SPWrite (DataOutputStream dos, MTP mtp) {
		try {
			writeDOS (dos, mtp.m_sName);
			if (mtp.sb != null) {
				writeDOSAry (dos, mtp.sb);
			}
			if (mtp.sw != null) {
				writeDOSAry (dos, mtp.sw);
			}
			if (mtp.sdw != null) {
				writeDOSAry (dos, mtp.sdw);
			}
			if (mtp.sqw != null) {
				writeDOSAry (dos, mtp.sqw);
			}
		} catch (Exception) {
			throw;
		}
	}

	/// <summary>
	/// Each entry's position in mtpa is fixed; adding or reordering a line shifts every later table
	/// onto the wrong array.
	/// </summary>
	public void setSaveAry (MTP[] mtpa) {
		int i = 0;
		m_sba = mtpa [i].sb;
		m_swa = mtpa [++i].sw;
		m_sdwa = mtpa [++i].sdw;
		m_la = mtpa [++i].sqw;
		m_sbaMapTyp = mtpa [++i].sb;
		m_sbaMapVal = mtpa [++i].sb;
		RndMap = mtpa [++i].sw;
		BuyTrainClr = mtpa [++i].sdw;
		Bunki.m_sbaDia = mtpa [++i].sb;
		Bunki.m_z = mtpa [++i].sw;
		Bunki.m_y = mtpa [++i].sdw;
		Bunki.m_x = mtpa [++i].sdw;
		Bunki.m_my = mtpa [++i].sw;
		Bunki.m_mx = mtpa [++i].sw;
		Station.m_Y = mtpa [++i].sw;
		Station.m_X = mtpa [++i].sw;
		Station.m_PDH = mtpa [++i].sdw;
		Station.m_PDO = mtpa [++i].sdw;
		Station.m_PLM = mtpa [++i].sdw;
		Station.m_PTM = mtpa [++i].sdw;
		Station.m_sName = mtpa [++i].sb;
		Train.m_n = mtpa [++i].sw;
		Train.m_rc = mtpa [++i].sb;
		Train.m_rs = mtpa [++i].sw;
		Train.m_re = mtpa [++i].sw;
		Train.m_NF = mtpa [++i].sw;
		Train.m_NP = mtpa [++i].sqw;
		Train.m_aSS = mtpa [++i].sb;
		Train.m_aPaH = mtpa [++i].sw;
		Train.m_aPaO = mtpa [++i].sw;
		Train.m_SP = mtpa [++i].sdw;
		Train.m_Typ = mtpa [++i].sb;
		Train.m_Clr = mtpa [++i].sdw;
		Train.m_IncomeD = mtpa [++i].sqw;
		Train.m_IncomeM = mtpa [++i].sqw;
		Train.m_IncomeY = mtpa [++i].sqw;
		Train_rs.m_ac = mtpa [++i].sw;
		Train_rs.m_ari = mtpa [++i].sw;
		Train_rs.m_arp = mtpa [++i].sqw;
		Train_rs.m_amy = mtpa [++i].sw;
		Train_rs.m_amx = mtpa [++i].sw;
		Train_rs.m_az = mtpa [++i].sdw;
		Train_rs.m_ay = mtpa [++i].sdw;
		Train_rs.m_ax = mtpa [++i].sdw;
		Rail.m_iFZ = mtpa [++i].sw;
		Rail.m_iFY = mtpa [++i].sdw;
		Rail.m_iFX = mtpa [++i].sdw;
		Rail.m_iTZ = mtpa [++i].sw;
		Rail.m_iTY = mtpa [++i].sdw;
		Rail.m_iTX = mtpa [++i].sdw;
		Rail.m_iHS = mtpa [++i].sw;
		Rail.m_iSS = mtpa [++i].sw;
		Rail.m_iSE = mtpa [++i].sw;
		Form.m_st = mtpa [++i].sw;
		Form.m_ari = mtpa [++i].sw;
		Form.m_arp = mtpa [++i].sqw;
		Form.m_DD = mtpa [++i].sb;
		FoBuild.m_fo = mtpa [++i].sw;
		FoBuild.m_ri = mtpa [++i].sw;
		FoBuild.m_my = mtpa [++i].sw;
		FoBuild.m_mx = mtpa [++i].sw;
		FoBuild.m_rz = mtpa [++i].sw;
		StBuild.m_st = mtpa [++i].sw;
		StBuild.m_my = mtpa [++i].sw;
		StBuild.m_mx = mtpa [++i].sw;
		Building.m_type = mtpa [++i].sb;
		Building.m_my = mtpa [++i].sw;
		Building.m_mx = mtpa [++i].sw;
		Building.m_in = mtpa [++i].sb;
		Building.m_out = mtpa [++i].sb;
		Heisoku.m_ti = mtpa [++i].sw;
		Antenna.m_t = mtpa [++i].sb;
		Antenna.m_z = mtpa [++i].sw;
		Antenna.m_y = mtpa [++i].sdw;
		Antenna.m_x = mtpa [++i].sdw;
		Signal.m_st = mtpa [++i].sb;
	}

	/******** 旅行者操作 ********/
	public void takeTrain (int n) {
		// A free group slot is needed and the train must be at a station.
		int i, j, idx, st;
		idx = Train.searchTakeIndex (n);
		if (idx == -1) {
			return;
		}
		// Room is counted in eighths of a passenger; - binds before <<, so capacity 100 with 40
		// aboard gives 480.
		int room = Train.getCapacity (n) - (Train.getTakeP (n)) << 3;
		idx += n * 16;
		st = Train.searchStIndex (n);
		if (st == -1) {
			return;
		}
		int y = Station.m_Y [st];
		int x = Station.m_X [st];
		{
			int p1 = 0;
			int p2 = 0;
			int dx, rest, p;
			Train.m_aSS [idx] = ((sbyte) st);
			// Same diamond rings as trainGetOff_main. Each tile supplies kind 0 and then kind 1,
			// on both mirrored sides, until the room is full; once full, break ends the ring and
			// later tiles add nothing.
			for (i = 1;i < 16;i++) {
				for (j = -i;j <= i;j++) {
					dx = abs (j) - i;
					p = takeTrain_main (y + j, x + dx, i, 0);
					rest = room - p2 - p1;
					if (rest < p) {
						p1 += rest;
						break;
					}
					p1 += p;
					p = takeTrain_main (y + j, x + dx, i, 1);
					rest = room - p2 - p1;
					if (rest < p) {
						p2 += rest;
						break;
					}
					p2 += p;
					if (dx == 0) {
						continue;
					}
					p = takeTrain_main (y + j, x - dx, i, 0);
					rest = room - p2 - p1;
					if (rest < p) {
						p1 += rest;
						break;
					}
					p1 += p;
					p = takeTrain_main (y + j, x - dx, i, 1);
					rest = room - p2 - p1;
					if (rest < p) {
						p2 += rest;
						break;
					}
					p2 += p;
				}
			}
			// Eighths are turned back into passengers: 300 and 180 give 37 and 22.
			Train.m_aPaH [idx] = ((short) (p1 >> 3));
			Train.m_aPaO [idx] = ((short) (p2 >> 3));
		}
	}

	/******** データ管理 ********/
	public void writeDOS (DataOutputStream dos, J_String s) {
		// A zero terminator follows, which readDIS stops at.
		writeDOS (dos, s.getBytes ());
		dos.writeByte (0);
	}

	public void writeDOS (DataOutputStream dos, long[] dt) {
		int i;
		for (i = 0;i < dt.Length;i++) {
			dos.writeLong (dt [i]);
		}
	}

	public void writeDOS (DataOutputStream dos, int[] dt) {
		int i;
		for (i = 0;i < dt.Length;i++) {
			dos.writeInt (dt [i]);
		}
	}

	public void writeDOS (DataOutputStream dos, short[] dt) {
		int i;
		for (i = 0;i < dt.Length;i++) {
			dos.writeShort (dt [i]);
		}
	}

	public void writeDOS (DataOutputStream dos, sbyte[] dt) {
		dos.write (dt, 0, dt.Length);
	}

	/// <summary>
	/// The prefix is the byte count, matching readDISAry.
	/// </summary>
	public void writeDOSAry (DataOutputStream dos, long[] dt) {
		dos.writeInt (dt.Length * 8);
		writeDOS (dos, dt);
	}

	public void writeDOSAry (DataOutputStream dos, int[] dt) {
		dos.writeInt (dt.Length * 4);
		writeDOS (dos, dt);
	}

	public void writeDOSAry (DataOutputStream dos, short[] dt) {
		dos.writeInt (dt.Length * 2);
		writeDOS (dos, dt);
	}

	public void writeDOSAry (DataOutputStream dos, sbyte[] dt) {
		dos.writeInt (dt.Length);
		writeDOS (dos, dt);
	}

	/*** 付加 ***/
	public int searchPointIndexM () {
		// Junction on the cursor tile.
		return Bunki.searchIndexM (m_swa [4], m_swa [5]);
	}

	public int searchPointIndexR (int[] yx) {
		return Bunki.searchIndex (getMYfromRY (yx [0]), getMXfromRX (yx [1]));
	}

	public int searchFormIndex () {
		return Form.searchIndex (-1, m_swa [4], m_swa [5]);
	}

	public int searchStationIndex (int y, int x) {
		return Station.searchIndex (y, x);
	}

	public int searchStationIndex () {
		return searchStationIndex (m_swa [4], m_swa [5]);
	}

	public int searchStIndex () {
		return Station.searchStIndex (m_swa [4], m_swa [5]);
	}

	/******** アクセサ ********/
	public void addFund (long l) {
		// Spending adds its size to the three expense counters m_sdwa[6..8] and earning to the
		// income counters m_sdwa[0..2], so addFund(-500) adds 500 to each expense counter; the
		// fund then changes through setFund.
		if (l < 0) {
			m_sdwa [6] -= (int) l;
			m_sdwa [7] -= (int) l;
			m_sdwa [8] -= (int) l;
		} else {
			m_sdwa [0] += (int) l;
			m_sdwa [1] += (int) l;
			m_sdwa [2] += (int) l;
		}
		setFund (m_la [1] + l);
	}

	/// <summary>
	/// Stores the fund and then runs the no-argument setFund.
	/// </summary>
	public void setFund (long l) {
		m_la [1] = l;
		setFund ();
	}

	/// <summary>
	/// Off-map writes are ignored, and the tile's 3D view is refreshed too.
	/// </summary>
	public void setMapTyp (int y, int x, int t, int p) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return;
		}
		m_sbaMapTyp [y * m_swa [1] + x] = ((sbyte) t);
		m_sdwaMapIdx [y * m_swa [1] + x] = p;
		setMapTyp3D (y, x);
	}

	/// <summary>
	/// The index is reset to 0.
	/// </summary>
	public void setMapTyp (int y, int x, int t) {
		setMapTyp (y, x, t, 0);
	}

	public void addBuildingIn (int y, int x, int a) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return;
		}
		Building.m_in [m_sdwaMapIdx [y * m_swa [1] + x]] += (sbyte) a;
	}

	/// <summary>
	/// out never drops below 0.
	/// </summary>
	public void addBuildingOut (int y, int x, int p) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return;
		}
		int k = m_sdwaMapIdx [y * m_swa [1] + x];
		Building.m_out [k] += (sbyte) p;
		if (Building.m_out [k] < 0) {
			Building.m_out [k] = 0;
		}
	}

	public void setBuildingIn (int y, int x, int p) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return;
		}
		Building.m_in [m_sdwaMapIdx [y * m_swa [1] + x]] = (sbyte) p;
	}

	public void setMapIdx (int y, int x, int p) {
		if (y < 0 || y >= m_swa [0] || x < 0 || x >= m_swa [1]) {
			return;
		}
		m_sdwaMapIdx [y * m_swa [1] + x] = p;
	}

	public void addMapVal (int yx, int a) {
		setMapVal (yx, m_sbaMapVal [yx] + a);
	}

	/// <summary>
	/// On owned land, stations and rail the asset total follows the change in land value, so
	/// m_la[3] tracks what owned tiles are worth.
	/// </summary>
	public void setMapVal (int yx, int p) {
		int y, x, t;
		y = yx / m_swa [1];
		x = yx % m_swa [1];
		t = getMapTyp (y, x);
		switch (t) {
		case 0:
		case 8:
		case 4:
			m_la [3] -= getLandValue (y, x);
			m_la [3] += getLandValue (p);
			break;
		default:
			break;
		}
		m_sbaMapVal [yx] = ((sbyte) p);
	}

	/// <summary>
	/// m_prTrain1 is shared by every train, so its five face colours are set before each train is
	/// drawn.
	/// </summary>
	public void setPrimitiveTrainClr (int c) {
		int[] ia = m_prTrain1.getColorArray ();
		ia [4] = c;
		ia [3] = c;
		ia [2] = c;
		ia [1] = c;
		ia [0] = c;
	}

	/// <summary>
	/// Moves the rail cursor to the cursor tile's corner.
	/// </summary>
	public void setRYXfromAYX () {
		m_sdwa [15] = getRYfromMY (m_swa [4]);
		m_sdwa [16] = getRXfromMX (m_swa [5]);
	}

	/// <summary>
	/// Only the train on display changes the window; the station name is right-aligned.
	/// </summary>
	public void setTrainStateC (int ti, int fo) {
		J_String s = null;
		if (ti != m_iTrainIdx) {
			return;
		}
		m_bPutTrainStC = 1;
		s = Station.getName (Form.m_st [fo]);
		TUWnd.setStringFit (m_iWndTrainStateC, 0, s);
		TUWnd.m_iaX [m_iWndTrainStateC] = getWidth () - 2 - getFontSize () * s.length ();
	}

	/// <summary>
	/// Opens on the first option in the yes/no row.
	/// </summary>
	public void startWndYesNo () {
		m_bYesNo = 1;
		TUWnd2.m_ia2Pos [m_iWndYesNo] = 0;
		m_iYesNoY = 0;
		TUWnd.swapTextColor (m_iWndYesNo, 0);
	}

	/******** フラグ変更 ********/
	public void to2D () {
		// Leaving 3D centres the 2D view on the cursor tile.
		if (m_sba [5] == 0) {
			return;
		}
		m_sba [5] = 0;
		m_sdwa [17] = m_swa [4] * 100;
		m_sdwa [18] = m_swa [5] * 100;
	}

	/// <summary>
	/// Mode 1 is the parallel 3D view; the view point is the cursor tile's centre (2000 per tile,
	/// plus 1000), and the GL context is made current.
	/// </summary>
	public unsafe void toQV () {
		m_sba [5] = 1;
		m_sdwa [12] = m_swa [4] * 2000 + 1000;
		m_sdwa [13] = m_swa [5] * 2000 + 1000;
		Module1.wglMakeCurrent (m_gl.m_hDC, Module1.g_hRC);
	}

	public unsafe void to3D () {
		m_sdwa [12] = m_swa [4] * 2000 + 1000;
		m_sdwa [13] = m_swa [5] * 2000 + 1000;
		Module1.wglMakeCurrent (m_gl.m_hDC, Module1.g_hRC);
	}

	/// <summary>
	/// Cycles 2D, parallel 3D, perspective 3D, then back to 2D.
	/// </summary>
	public void change3D () {
		if (m_sba [5] == 0) {
			toQV ();
		} else if (m_sba [5] == 1) {
			m_sba [5] = 2;
			to3D ();
		} else {
			to2D ();
		}
		repaint ();
	}

	/// <summary>
	/// Next set bit after v in the 8-bit mask d, wrapping after 7; d must have a bit set in 0..7 or
	/// the loop never ends. With bits 1 and 4 set and v = 4, the result is 1.
	/// </summary>
	public int nextVector (int d, int v) {
		do {
			v = v + 1;
			if (v == 8) {
				v = 0;
			}
		} while (((1 << v) & d) == 0);
		return v;
	}
}
