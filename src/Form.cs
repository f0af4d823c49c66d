/// <summary>
/// Keeps a growable table of forms. Each slot holds a station index in m_st, where -1 marks a free
/// slot, and two rail ends as rail index and position pairs at n*2 and n*2+1 in m_ari and m_arp. It
/// also holds a 144-entry sbyte row in m_DD at n*144. All four arrays share one slot number and are
/// grown together by resize, so m_st must be allocated before size is called. addFoBuild and
/// removeFoBuild pair a FoBuild entry with a form, creating or freeing the form as needed.
/// </summary>
internal class Form
{
    public static short[] m_st;
    public static short[] m_ari;
    public static long[] m_arp;
    public static sbyte[] m_DD;

    /// <summary>
    /// Reuses the lowest free slot, or grows every table by one when all slots are in use. st of -1
    /// is refused because it is the free marker. A new form starts with all 144 m_DD entries at 2
    /// and both rail ends on rail -1.
    /// </summary>
    public static int add(int st)
    {
        if (st == -1)
        {
            return -1;
        }

        int n = 0;
        while (n < size() && isValid(n) != 0)
        {
            n++;
        }

        if (n == size())
        {
            resize(n + 1);
        }
        m_st[n] = (short)st;
        for (int t = 0; t < 144; t++)
        {
            m_DD[(n * 144) + t] = 2;
        }
        m_ari[n * 2] = -1;
        m_ari[(n * 2) + 1] = -1;
        return n;
    }

    /// <summary>
    /// Attaches a FoBuild at (my, mx) to the first neighbouring form found, or to a new form for
    /// station st when no neighbour has one.
    /// </summary>
    public static int addFoBuild(int st, int[] ria, int my, int mx, int rz)
    {
        if (st == -1)
        {
            return -1;
        }
        int[] forms = FoBuild.searchFoIndexNeighbor(my, mx, ria);
        int form = forms == null ? add(st) : forms[0];
        return FoBuild.add(form, ria[0], my, mx, rz);
    }

    public static void changeStation(int f, int t)
    {
        for (int i = 0; i < size(); i++)
        {
            if (m_st[i] == f)
            {
                m_st[i] = (short)t;
            }
        }
    }

    /// <summary>
    /// Moves rail ends on rail b that lie past position l onto rail a, rebasing them by l. For
    /// example, an end at 100 with l = 40 becomes position 60 on a. An end exactly at l stays on b.
    /// </summary>
    public static void checkRail(int b, long l, int a)
    {
        for (int n = 0; n < size(); n++)
        {
            if (isValid(n) != 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    int k = n * 2 + i;
                    if (m_ari[k] == b && l < m_arp[k])
                    {
                        m_arp[k] -= l;
                        m_ari[k] = (short)a;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grows the tables when n is past the end so the read stays in range. t must lie in 0..143 to
    /// stay inside row n.
    /// </summary>
    public static sbyte getDD(int n, int t)
    {
        if (size() <= n)
        {
            resize(n + 1);
        }
        return m_DD[n * 144 + t];
    }

    public static int getIndex_Rail(int ri, long l)
    {
        for (int n = 0; n < size(); n++)
        {
            if (isValid(n) != 0)
            {
                if (m_ari[n * 2] == ri && m_arp[n * 2] == l)
                {
                    return n;
                }
                if (m_ari[n * 2 + 1] == ri && m_arp[n * 2 + 1] == l)
                {
                    return n;
                }
            }
        }
        return -1;
    }

    public static int getRI(int n, int i)
    {
        return isValid(n) == 0 ? -1 : (int)m_ari[n * 2 + i];
    }


    public static long getRP(int n, int i)
    {
        return isValid(n) == 0 ? -1 : m_arp[n * 2 + i];
    }

    public static byte isValid(int i)
    {
        if (i < 0 || size() <= i)
        {
            return 0;
        }
        if (m_st[i] != -1)
        {
            return 1;
        }
        return 0;
    }

    public static int remove(int rz, int my, int mx)
    {
        return remove(searchIndex(rz, my, mx));
    }

    public static int remove(int n)
    {
        if (isValid(n) == 0)
            return -1;
        int st = m_st[n];
        m_st[n] = -1;
        return st;
    }

    public static int removeFoBuild(int rz, int my, int mx)
    {
        int result = FoBuild.remove(rz, my, mx);
        // Bit 0x4000 in the result means the form is freed too, with its index in the low 14 bits;
        // 0x4003 frees form 3. The unmasked value is returned.
        if ((result & 0x4000) != 0)
        {
            remove(result & 0x3FFF);
        }
        return result;
    }

    public static void resize(int i)
    {
        // m_st grows with -1 so new slots read as free to isValid and add.
        m_st = TUJLib.arrayresize(m_st, i, -1);
        m_ari = TUJLib.arrayresize(m_ari, i * 2);
        m_arp = TUJLib.arrayresize(m_arp, i * 2);
        m_DD = TUJLib.arrayresize(m_DD, i * 144, 2);
    }

    public static int searchIndex(int rz, int my, int mx)
    {
        return FoBuild.searchFoIndex(rz, my, mx);
    }

    public static int[] searchFoBuild_Station(int sn)
    {
        for (int n = 0; n < size(); n++)
        {
            if (isValid(n) != 0 && m_st[n] == sn)
            {
                return FoBuild.searchFoBuild_Form(n);
            }
        }
        return null;
    }

    public static int searchStIndex(int my, int mx)
    {
        int index = searchIndex(-1, my, mx);
        return index == -1 ? -1 : m_st[index];
    }

    /// <summary>
    /// Collects form stations over the 3x3 block centred on (my, mx), row by row. A station repeats
    /// once per matching cell, and the result is null when nothing matches.
    /// </summary>
    public static int[] searchStIndexNeighbor(int my, int mx)
    {
        int[] array = null;
        int st = searchStIndex(my - 1, mx - 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my - 1 , mx);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my - 1 , mx + 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my, mx - 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my, mx);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my , mx + 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my + 1, mx - 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my + 1, mx);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my + 1, mx + 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        return array;
    }

    public static void setRI(int fo, int i, int v)
    {
        m_ari[fo * 2 + i] = (short)v;
    }

    public static void setRP(int fo, int i, long v)
    {
        m_arp[fo * 2 + i] = v;
    }

    public static int size()
    {
        return m_st.Length;
    }
}
