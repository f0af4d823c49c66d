/// <summary>
/// Keeps buildings in parallel static arrays indexed by slot, where m_type of -1 marks a free slot.
/// add reuses the first free slot or grows every array by one through resize, and remove only marks
/// the slot free, so indices stay stable. searchIndex scans the live slots for a matching my/mx.
/// All arrays must keep the same length, because size reads only m_type.
/// </summary>
class Building {
  public static sbyte[] m_type;
  public static short[] m_my;
  public static short[] m_mx;
  public static sbyte[] m_in;
  public static sbyte[] m_out;

  public static int add (int my, int mx, int t) {
    int i;
    for (i = 0; i < size(); i++) {
      if (isValid(i) == 0) break;
    }
    if (i == size()) resize(i + 1);
    m_type[i] = (sbyte) t;
    m_my[i] = (short) my;
    m_mx[i] = (short) mx;
    m_in[i] = 0;
    m_out[i] = 0;

    return i;
  }
  public static byte isValid (int i) {
    return
      (byte)
      (size() <= i
       ? 0
       : (m_type[i] != -1
          ? 1
          : 0));
  }
  public static void remove (int n) {
    m_type[n] = -1;
  }
  public static void resize (int i) {
    m_type = TUJLib.arrayresize(m_type, i, -1);
    m_my   = TUJLib.arrayresize(m_my, i);
    m_mx   = TUJLib.arrayresize(m_mx, i);
    m_in   = TUJLib.arrayresize(m_in, i);
    m_out  = TUJLib.arrayresize(m_out, i);
  }
  ///<summary>my x の建物をさがす</summary>
  public static int searchIndex (int my, int mx) {
    int i;

    for (i = 0; i < size(); i++) {
      if (isValid(i) == 0) continue;
      if (m_my[i] == my && m_mx[i] == mx) {
        return i;
      }
    }
    return -1;
  }
  public static int size () {
    return m_type.Length;
  }
}
