/*
 * Keeps every train as a slot in parallel static arrays, with per-train blocks of 16 entries
 * (m_aSS, m_aPaH, m_aPaO) and 512 entries for the run log. A slot is live while m_n is not -1 and
 * arranged on track while m_NF is not -3. add fills a slot, setRail or setArrow places its truck
 * chain through Train_rs, and searchForm then ties the first truck to a form from Rail. advance
 * uses up distance along that form, and arrive and leave write the log as a ring buffer. Most
 * geometry getters forward to Train_rs from the first truck m_rs.
 */
using System;

class Train {
  public static int m_max;
  public static short[] m_n;     /// 編成番号
  public static sbyte[] m_rc;    /// 両数
  public static short[] m_rs;    /// 台車番号(先頭)
  public static short[] m_re;    /// 台車番号(後尾)
  public static short[] m_NF;    /// 形番号=線路番号
  public static long[] m_NP;    /// 形からのkm
  public static sbyte[] m_aSS;   /// 停車中手前は-1, 発車すると0, 他は-1 現在行き先駅
  public static short[] m_aPaH;  /// 位置（番線）
  public static short[] m_aPaO;  /// 位置（線路）
  public static int[] m_SP;        /// 速度（停車中は-1000）。電車に向きは無い。
  public static sbyte[] m_Typ;   /// 車種
  public static int[] m_Clr;       /// 色
  public static long[] m_IncomeD; /// 過去1日間の売上
  public static long[] m_IncomeM; /// 過去30日間の売上
  public static long[] m_IncomeY; /// 過去365日間の売上
  public static short[] m_DiaIdx;/// 運行日報 Index
  public static short[] m_aDiaFo;/// 運行日報 駅
  public static int[] m_aDiaAr;    /// 運行日報 到着時刻
  public static int[] m_aDiaLe;    /// 運行日報 発時刻

  /// <summary>
  /// Reuses the first slot whose m_n is -1, or grows every array by one when none is free. If that
  /// index reaches m_max, it returns -1 and leaves the slot unfilled, so m_n stays -1 as resize set
  /// it.
  /// </summary>
  public static int add (int tn, int tp, int cl, int rc) {
    int i;
    for (i = 0; i < size(); i++) {
      if (isValid(i) == 0) {
        break;
      }
    }
    if (i == size()) {
      resize(i + 1);
    }
    if (m_max <= i) return -1;
    m_n[i] = (short)tn;
    m_rc[i] = (sbyte)rc;
    m_Typ[i] = (sbyte)tp;
    m_Clr[i] = cl;

    m_IncomeD[i] = 0;
    m_IncomeM[i] = 0;
    m_IncomeY[i] = 0;

    // New trains start unplaced: any block hold is released and m_NF becomes -3.
    setNonPlacement(i);

    // Train_rs.add returns the head of a chain built for rc cars. The loop follows the next links
    // at m_ac[index*2+1] until -1, so m_re ends on the last truck.
    m_rs[i] = Train_rs.add(rc, -1);
    for (int rsi = m_rs[i]; ; rsi = Train_rs.m_ac[rsi * 2 + 1]) {
      if (rsi == -1) break;
      m_re[i] = (short)rsi;
    }

    return i;
  }
  /// <summary>
  /// l is capped at the remaining form distance, so m_NP never goes below 0. Returns 1 when
  /// Train_rs.advance reports nonzero or the distance is used up. Example: m_NP 300 and l 500 give
  /// l 300 and m_NP 0, so the result is 1.
  /// </summary>
  public static byte advance (int ti, long l) {
    if (l > m_NP[ti]) l = m_NP[ti];
    m_NP[ti] -= l;
    return (byte)((Train_rs.advance(m_re[ti], l, ti) == 0 && m_NP[ti] != 0) ? 0 : 1);
  }
  /// <summary>
  /// Each train owns 512 log entries starting at n*512, and m_DiaIdx points at the newest. The loop
  /// runs only when m_DiaIdx &gt; 0. It scans forward from the next entry, wraps to 0 at 512 or at
  /// the first unused (-1) entry, and stops back at the current one. A matching station and arrival
  /// time becomes current again instead of being written twice.
  /// </summary>
  public static void arrive (int n, int ms, int fn) {
    int i;
    int idx = n * 512;

    for (i = m_DiaIdx[n] + 1;
         i != m_DiaIdx[n] && m_DiaIdx[n] > 0;
         i++) {

      if (i == 512 || m_aDiaFo[idx + i] == -1) {
        i = 0;
      }
      if (m_aDiaFo[idx + i] == fn && m_aDiaAr[idx + i] == ms) {
        m_DiaIdx[n] = (short) i;
        return;
      }
    }
    // Otherwise a new entry is appended with wrap. 511 becomes 512 and then 0, and the initial -1
    // becomes 0.
    m_DiaIdx[n]++;
    if (m_DiaIdx[n] == 512) m_DiaIdx[n] = 0;
    m_aDiaFo[idx + m_DiaIdx[n]] = (short) fn;
    m_aDiaAr[idx + m_DiaIdx[n]] = ms;
  }
  /// <summary>
  /// 255 per car, e.g. 4 cars give 1020.
  /// </summary>
  public static int getCapacity (int ti) {
    return m_rc[ti] * 255;
  }
  /// <summary>
  /// With no log yet (index -1), opens entry 0 and stores the current m_NF as its station before
  /// the departure time is written.
  /// </summary>
  public static void leave (int n, int ms) {
    if (m_DiaIdx[n] == -1) {
      m_DiaIdx[n] = 0;
      m_aDiaFo[n * 512 + m_DiaIdx[n]] = m_NF[n];
    }
    m_aDiaLe[n * 512 + m_DiaIdx[n]] = ms;
  }
  public static int length_cm (int ti) {
    // Reduces to rc*100, e.g. 3 cars give 300.
    return m_rc[ti] * 20 * 1000 / 200;
  }
  public static long length_um (int ti) {
    // The cast makes the product long before multiplying by 1152, so it does not overflow int. One
    // car gives 23,040,000,000.
    return m_rc[ti] * (long)(20 * 1000 * 1000) * 1152;
  }
  public static int getAcceleration (int n) {
    return 40;
  }
  public static int getAngleYX360 (int ti, int n) {
    return Train_rs.getAngleYX360(m_rs[ti], n);
  }
  public static int getAngle16 (int ti, int n) {
    return TUJLib.getAngle16from360(getAngleYX360(ti, n));
  }
  public static float getAngleZ (int ti, int n) {
    return Train_rs.getAngleZ(m_rs[ti], n);
  }
  /// <summary>指定した番号の運行日報 index</summary>
  public static int getDiaIdx (int n) {
    return n >= m_DiaIdx.Length
           ? -1
           : m_DiaIdx[n];
  }
  /// <summary>指定した番号の運行日報の i 番目にある駅</summary>
  public static int getDiaFo (int n, int i) {
    return m_aDiaFo[n * 512 + i];
  }
  /// <summary>指定した番号の運行日報の i 番目にある時刻、または通過扱い</summary>
  public static int getDiaAr (int n, int i) {
    // A negative index (no log yet) yields -2 instead of reading outside this train's block.
    if (i < 0) return -2;
    return m_aDiaAr[n * 512 + i];
  }
  /// <summary>指定した index の運行日報の i 番目にある時刻、または通過扱い</summary>
  public static int getDiaLe (int n, int i) {
    if (i < 0) return -2;
    return m_aDiaLe[n * 512 + i];
  }
  public static int getMaxSP_km (int n) {
    // Type 0 gives 400 here and 800,000 from getMaxSP_um.
    return (m_Typ[n] + 4) * 100;
  }
  public static int getMaxSP_um (int n) {
    return getMaxSP_km(n) * 2000;
  }
  public static int[] getMYX (int n, int p) {
    // Integer division maps a point back to its cell. setRail builds points as cell*100+50, so 750
    // gives cell 7.
    int[] yx = getRYX(n, p);
    yx[0] = yx[0] / 100;
    yx[1] = yx[1] / 100;
    return yx;
  }
  public static int getMY (int ti, int p) {
    return Train_rs.getMY(m_rs[ti], p);
  }
  public static int getMX (int ti, int p) {
    return Train_rs.getMX(m_rs[ti], p);
  }
  public static int getRI (int ti, int p) {
    return Train_rs.getRI(m_rs[ti], p);
  }
  public static long getRP (int ti, int p) {
    return Train_rs.getRP(m_rs[ti], p);
  }
  public static int getRSIndex (int ti, int n) {
    return Train_rs.getRSIndex(m_rs[ti], n);
  }
  public static int[] getRYX (int ti, int p) {
    return Train_rs.getRYX(m_rs[ti], p);
  }
  public static int[] getRCYX (int n) {
    return TUJLib.getCenter(getRYX(n, 0), getRYX(n, 1));
  }
  public static int getRCZ (int ti, int n) {
    return Train_rs.getRCZ(m_rs[ti], n);
  }
  public static int getRCY (int ti, int n) {
    return Train_rs.getRCY(m_rs[ti], n);
  }
  public static int getRCX (int ti, int n) {
    return Train_rs.getRCX(m_rs[ti], n);
  }
  public static int getRZ (int ti, int n) {
    return Train_rs.getRZ(m_rs[ti], n);
  }
  public static int getRY (int ti, int n) {
    return Train_rs.getRY(m_rs[ti], n);
  }
  public static int getRX (int ti, int n) {
    return Train_rs.getRX(m_rs[ti], n);
  }
  /// <summary>所持している乗客のトータルの乗客</summary>
  public static int getTakeP (int n) {
    int ret = 0;
    // Adds both 16-entry blocks of this train.
    for (int i = 0; i < 16; i++) {
      int idx = n * 16 + i;
      ret += m_aPaH[idx];
      ret += m_aPaO[idx];
    }
    return ret;
  }
  public static int getTakeRate (int n) {
    // Integer average per car, e.g. 500 over 3 cars gives 166.
    return getTakeP(n) / m_rc[n];
  }
  /// <summary>[i] から
  /// [i+1]までのベクトル（n番目の車輪周辺）</summary>
  public static int[] getVectorYX (int ti, int n) {
    // Uses points 2n and 2n+1, the pair belonging to truck n.
    return TUJLib.
      subVector(getRYX(ti, n * 2), getRYX(ti, n * 2 + 1));
  }
  /// <summary>編成 n の台車 i 番が向いている方向のベクトル Y</summary>
  public static int getVY (int ti, int n) {
    return getVectorYX(ti, n)[0];
  }
  public static int getVX (int ti, int n) {
    return getVectorYX(ti, n)[1];
  }
  /// <summary>
  /// True only for a live slot whose m_NF is not -3.
  /// </summary>
  public static byte isArrange (int n) {
    return
      (byte)
      (isValid(n) != 0
       ? (m_NF[n] != -3
          ? 1
          : 0)
       : 0);
  }
  public static byte isElevated (int n) {
    return Train_rs.isElevated_st(m_rs[n]);
  }
  public static byte isValid (int n) {
    return
      (byte)
      (n < 0 || n >= size() || m_n[n] == -1
       ? 0
       : 1);
  }
  public static byte moveRail (int ti, int rb) {
    // On failure the train is held with speed -1000, which researchNextCount reads as a wait. On
    // success the form is looked up again.
    if (Train_rs.moveRail(ti, m_rs[ti], rb) == 0) {
      m_SP[ti] = -1000;
      return 0;
    }
    searchForm(ti);
    return 1;
  }
  /// <summary>id が n 番目の車両で当たっているかどうか。見栄えも入れている。
  /// <P>2両以上くっつけている時、最内台車同士が触れあったと判定する。</summary>
  public static int[] checkCollision (int n) {
    // The first other train that collides wins. Entries 2 and 3 of the Train_rs result are
    // overwritten with both train indices.
    int[] ret = null;
    for (int i = 0; i < size(); i++) {
      ret = getCollision(n, i);
      if (ret != null) { // 当たった
        ret[2] = n;
        ret[3] = i;
        return ret;
      }
    }
    return null;
  }
  public static int[] getCollision (int a, int b) {
    // Never tests a train against itself or against any train that is not arranged.
    return
      (a == b || isArrange(a) == 0 || isArrange(b) == 0
      ? null
      : Train_rs.getCollision(m_rs[a], m_rs[b]));
  }
  public static byte isMYX (int ti, int my, int mx) {
    return Train_rs.isMYX(m_rs[ti], my, mx);
  }
  /// <summary>未配置 (-3)</summary>
  public static byte isNonPlacement (int n) {
    return
      (byte)
      (size() <= n || n < 0
       ? 0
       : (m_NF[n] == -3
          ? 1
          : 0));
  }
  public static byte isNonPlacementFromNo (int n) {
    return isNonPlacement(toIndex(n));
  }
  public static byte isNonPurchase (int n) {
    return
      (byte)
      (size() <= n || n < 0
       ? 1
       : (m_n[n] == -1
          ? 1
          : 0));
  }
  public static byte isNonPurchaseFromNo (int n) {
    return isNonPurchase(toIndex(n));
  }
  /// <summary>m_NPだけでは判定できないことがある（-1とか）</summary>
  public static byte isOnTheWay (int ti) {
    // Needs a positive position on the first truck's rail and distance left on the form.
    return (byte) (isOnTheRail(ti) != 0 && m_NP[ti] > 0 ? 1 : 0);
  }
  public static byte isOnTheRail (int ti) {
    return (byte) (Train_rs.m_arp[m_rs[ti] * 2] > 0 ? 1 : 0);
  }
  /// <summary>
  /// All holds are released before any are taken again, so a stale hold from one train cannot block
  /// another's re-reservation. A train that cannot re-reserve is unplaced.
  /// </summary>
  public static void renewHeisoku () {
    int i;
    for (i = 0; i < size(); i++) {
      if (isValid(i) != 0) Heisoku.delTrain(i);
    }
    for (i = 0; i < size (); i++) {
      if (isValid(i) != 0 && Train_rs.setHeisoku(i, m_rs[i], 1) == 0) {
        setNonPlacement(i);
      }
    }
  }
  public static byte renewMYX (int ti) {
    return Train_rs.renewMYX(m_rs[ti]);
  }
  /// <summary>有効なもの全て</summary>
  public static int[] renewMYX () {
    // Collects arranged trains whose Train_rs.renewMYX returned nonzero, trimmed to their count.
    int[] ret = new int[size()];
    int j = 0;

    for (int i = 0; i < size (); i++) {
      if (isArrange(i) != 0 && renewMYX(i) != 0) {
        ret[j] = i;
        j++;
      }
    }
    return TUJLib.arrayresize(ret, j);
  }
  public static byte renewRZYX (int n) {
    if (isArrange(n) == 0) return 0;
    Train_rs.renewRZYX(m_rs[n]);
    return 1;
  }
  public static void renewRZYX () {
    for (int i = 0; i < size(); i++) {
      if (isValid(i) != 0) renewRZYX(i);
    }
  }
  /// <summary>
  /// m_n, m_DiaIdx and the log arrays fill new slots with -1, so grown slots read as free and logs
  /// as empty. Per-train blocks grow by 16 and 512 entries per slot.
  /// </summary>
  public static void resize (int i) {
    m_n = TUJLib.arrayresize(m_n, i, -1);
    m_rc = TUJLib.arrayresize(m_rc, i);
    m_rs = TUJLib.arrayresize(m_rs, i);
    m_re = TUJLib.arrayresize(m_re, i);
    m_NF = TUJLib.arrayresize(m_NF, i);
    m_NP = TUJLib.arrayresize(m_NP, i);
    m_aSS = TUJLib.arrayresize(m_aSS, i * 16);
    m_aPaH = TUJLib.arrayresize(m_aPaH, i * 16);
    m_aPaO = TUJLib.arrayresize(m_aPaO, i * 16);
    m_SP = TUJLib.arrayresize(m_SP, i);
    m_Typ = TUJLib.arrayresize(m_Typ, i);
    m_Clr = TUJLib.arrayresize(m_Clr, i);
    m_IncomeD = TUJLib.arrayresize(m_IncomeD, i);
    m_IncomeM = TUJLib.arrayresize(m_IncomeM, i);
    m_IncomeY = TUJLib.arrayresize(m_IncomeY, i);
    m_DiaIdx = TUJLib.arrayresize(m_DiaIdx, i, -1);
    m_aDiaFo = TUJLib.arrayresize(m_aDiaFo, i * 512, -1);
    m_aDiaAr = TUJLib.arrayresize(m_aDiaAr, i * 512, -1);
    m_aDiaLe = TUJLib.arrayresize(m_aDiaLe, i * 512, -1);
  }
  public static void resizeDia () {
    // Grows the log arrays when they are missing or shorter than m_n.
    if (m_DiaIdx == null || m_DiaIdx.Length < size()) resize(size());
  }
  public static void resizeAuto (int i) {
    if (m_n.Length < i) resize(i);
  }
  /// <summary>
  /// Starts from the caller's ms and only lowers it to the steps that can pass before some arranged
  /// train reaches its limit. Any train with no room left ends the scan with 0.
  /// </summary>
  public static int researchNextCount (int ms) {
    for (int i = 0; i < size(); i++) {
      long bl, bl2;
      int fi, l, K, a;
      float f;

      if (isArrange(i) == 0) continue;

      bl = m_SP[i]; // 現在の速度
      // A stopped train stores minus its wait, so -1000 caps ms at 1000.
      if (bl < 0) {
        ms = -bl < ms ? (int)-bl : ms;
        continue;
      }

      l = getAcceleration(i);
      K = getMaxSP_um(i);
      fi = K - (int)bl; // あと何 um出して良いのか
      // Speed above the type's limit is clamped to the limit, and fi becomes 0.
      if (fi < 0) {
        fi = 0;
        m_SP[i] = K;
        bl = m_SP[i];
      }
      // The room left is the smaller of the first truck's rail position and the form distance.
      bl2 = Train_rs.m_arp[m_rs[i] * 2] < m_NP[i]
            ? Train_rs.m_arp[m_rs[i] * 2]
            : m_NP[i]; //現在形停車中から行ける限界地点

      if (bl2 <= 0) return 0; // 次の場所に行けない 変な値も入っている

      if (fi == 0) { // 限界速度で走る時
        // Rounds up, e.g. room 1000 at speed 300 gives 3 and then 4.
        long d = bl2 / bl;
        if (d * bl != bl2) d++;

        if (ms > d) ms = (int)d;
        continue; // 無加速運行
      }
      // 限界速度で走行していない時
      ms = fi / (float)l < ms
           ? fi / l
           : ms;
      // 加速して限界速度値より小さい値のタイミング

      a = ms * l + (int) bl; // 算定用
      // l0 is 2·l·room + speed². When the speed after ms steps, squared, exceeds it, ms becomes
      // (TUJLib.sqrt_f(l0) − speed) / l, but at least 1. From rest with l 40, room 2000 and ms
      // 100: a is 4000, a² is 16,000,000 and l0 is 160,000, so ms is recomputed.
      long l0 = bl2 * 2 * l + bl * bl;

      if (a * (long)a > l0) {

        f = (float)(TUJLib.sqrt_f(l0) - (float)bl);
        int f2 = (int)((double)f / l);

        ms = 1 > f2 ? 1 : f2;
      }
    }
    return ms;
  }
  public static void reverse (int ti, byte sf) {
    // After Train_rs flips the chain, head and tail are swapped so m_rs stays the first truck.
    // Speed resets to 0, and sf asks for the form to be found again.
    Train_rs.reverse(m_rs[ti], ti);
    short s = m_re[ti];
    m_re[ti] = m_rs[ti];
    m_rs[ti] = s;

    if (sf != 0) searchForm(ti);
    m_SP[ti] = 0;
  }
  public static void remove (int ti) {
    // Also frees the truck chain. sell only frees the slot.
    Train_rs.remove(m_rs[ti]);
    m_n[ti] = -1;
  }
  /// <summary>指定した位置にいる列車番号 -1と判定したら無しですよ</summary>
  public static int searchMYX (int y, int x) {
    int i;

    for (i = 0; i < size(); i++) {
      if (isArrange(i) == 0) continue;
      if (isMYX(i, y, x) != 0) return i;
    }
    return -1;
  }
  ///  台車が、どの線路の上に乗っているか
  public static void searchForm (int ti) {
    long[] rv = null;
    int i;

    // Keeps a known form while distance remains on it.
    if ((m_NF[ti] != -1) && (m_NP[ti] > 0)) { // もう検索しない。開始地点
      return;
    }
    i = m_rs[ti] * 2; // 両矢印だから、矢印の番号は2の倍数
    rv = Rail.searchForm(Train_rs.m_ari[i], Train_rs.m_arp[i], m_NF[ti]);

    m_NF[ti] = (short)rv[0];
    m_NP[ti] = rv[1];
    // On a hit, the distance gains half the sum of the train length and the form's total length.
    if (rv[0] != -1) m_NP[ti] += (length_um(ti) + Rail.getFormTotalLength(m_NF[ti])) / 2;
  }
  public static int searchFormIndex (int n) {
    return Form.searchIndex(getRCZ(n, 0), getMY(n, 0), getMX(n, 0));
  }
  public static int searchStIndex (int n) {
    return Form.searchStIndex(getMY(n, 0), getMX(n, 0)); // -1あるよ
  }
  /// <summary>空いている Index を返す
  /// <p>ない時は -1</summary>
  public static int searchTakeIndex (int n) {
    int i;

    for (i = 0; i < 16; i++) {
      int l = n * 16 + i;

      // The first entry where both blocks hold 0, as an index 0 to 15.
      if (m_aPaH[l] == 0 && m_aPaO[l] == 0) return i;
    }
    return -1;
  }
  public static void sell (int ti) {
    m_n[ti] = -1;
  }
  public static void setNonPlacement (int ti) {
    Heisoku.delTrain(ti);
    m_NP[ti] = 0;
    m_NF[ti] = -3;
  }
  public static void setNonPlacement_Rail (int[] rn) {
    for (int i = 0; i < rn.Length; i++) {
      setNonPlacement_Rail(rn[i]);
    }
  }
  public static void setNonPlacement_Rail (int rn) {
    int i, j;

    // Walks each live train's truck chain and compares the low 12 bits of both arrow entries with
    // rn. The first match unplaces the train and ends that chain's walk.
    for (i = 0; i < size(); i++) {
      if (isValid(i) == 0) continue;
      for (j = m_rs[i]; j != -1; j = Train_rs.m_ac[j * 2 + 1]) {
        if ((Train_rs.m_ari[j * 2] & 0xfff) == rn ||
            (Train_rs.m_ari[j * 2 + 1] & 0xfff) == rn) {
          setNonPlacement(i);
          break;
        }
      }
    }
  }
  /// <summary>せっちゃくとかじゃなくて「線路置くよ」
  /// <p>0: 車輪がもう置いてある場所
  ///</summary>
  public static byte setRail (int n, int rz, int my, int mx, int w, int v) {
    int rb, ri;
    long[] d = null;
    int a, b;
    rb = Rail.searchArrowM(rz, my, mx, w, v);
    // The low 12 bits of the arrow give the rail index. A rail already held by any train makes the
    // call return 0 without placing.
    ri = rb & 0xfff;
    if (Heisoku.getTI_Rail(ri) != -1) {
      return 0;
    }
    Heisoku.setTI_Rail(ri, n);
    // ここから垂線　対象：その一つだけが変わる
    b = my * 100 + 50;
    a = mx * 100 + 50;
    if (TUJLib.isPointOnLine_yx(b, a,
            Rail.m_iFY[ri], Rail.m_iFX[ri],
            Rail.m_iTY[ri], Rail.m_iTX[ri]) == 0) {
      d = TUJLib.getPointOfSlant_yx(b, a,
            Rail.m_iFY[ri], Rail.m_iFX[ri],
            Rail.m_iTY[ri], Rail.m_iTX[ri]);
      b = (int)(d[1] / d[0]);
      a = (int)(d[2] / d[0]);
    }
    setArrow_main(n, rb, b, a);
    return 1;
  }
  /// <summary>[a][b]は空白でない →  Train の yx を渡すこと</summary>
  public static void setArrow (int ti, int w, int v) {
    int rb, y, x;
    // Uses the centre of truck 0. It does nothing when no arrow is found or when the arrow equals
    // the first truck's current one.
    int rz = getRCZ(ti, 0);
    y = getRCY(ti, 0);
    x = getRCX(ti, 0);
    rb = Rail.searchArrow(rz, y, x, w, v);
    if (rb == -1) return;
    if (rb != Train_rs.m_ari[m_rs[ti] * 2]) setArrow_main(ti, rb, y, x);
  }
  public static void setArrow_main (int n, int rb, int y, int x) {
    // Places the chain, stops the train and clears both 16-entry blocks. searchForm and renewMYX
    // come last because they read the new truck positions.
    Train_rs.setTrain(m_rs[n], rb, y, x);
    m_SP[n] = 0;

    for (int i = 0; i < 16; i++) {
      m_aPaH[n * 16 + i] = 0;
      m_aPaO[n * 16 + i] = 0;
    }
    searchForm(n);
    renewMYX(n);
  }
  /// <summary>現在確保している最大の列車ID + 1</summary>
  public static int size () {
    return m_n.Length;
  }
  /// <summary>
  /// Linear search of m_n for a train number, returning -1 when none matches. isNonPurchaseFromNo
  /// then reports 1 through the range check.
  /// </summary>
  public static int toIndex (int a) {
    int i;

    for (i = 0; i < size(); i++) {
      if (m_n[i] == a) return i;
    }
    return -1;
  }
}
