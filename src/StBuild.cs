/// <summary>
/// Keeps station buildings as parallel arrays of station index and map cell, with -1 in m_st
/// marking a free slot that add reuses before growing. searchIndex matches on coordinates alone, so
/// a freed entry found there makes searchStIndex report station -1. changeStation and searchStation
/// let Station merge stations and move their anchors.
/// </summary>
internal class StBuild
{
    public static short[] m_st;
    public static short[] m_my;
    public static short[] m_mx;

    /// <summary>
    /// s of -1 is refused since it is the free marker.
    /// </summary>
    public static int add(int y, int x, int s)
    {
        if (s == -1)
        {
            return -1;
        }

        int n = 0;
        while (n < size() && m_st[n] != -1)
        {
            n++;
        }
        if (n == size())
        {
            resize(n + 1);
        }
        m_st[n] = (short)s;
        m_my[n] = (short)y;
        m_mx[n] = (short)x;
        return n;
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

    public static int remove(int my, int mx)
    {
        return remove(searchIndex(my, mx));
    }

    /// <summary>
    /// Returns the station the entry held, so a slot that was already free also yields -1.
    /// </summary>
    public static int remove(int i)
    {
        if (i < 0 || i >= size())
        {
            return -1;
        }
        int before = m_st[i];
        m_st[i] = -1;
        return before;
    }

    public static void resize(int i)
    {
        m_st = TUJLib.arrayresize(m_st, i, -1);
        m_my = TUJLib.arrayresize(m_my, i);
        m_mx = TUJLib.arrayresize(m_mx, i);
    }

    public static int searchIndex(int my, int mx)
    {
        for (int i = 0; i < size(); i++)
        {
            if (m_my[i] == my && m_mx[i] == mx)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first live building of station sn; Station.changeStation uses it as the new
    /// anchor.
    /// </summary>
    public static int searchStation(int sn)
    {
        for (int i = 0; i < size(); i++)
        {
            if (isValid(i) != 0 && m_st[i] == sn)
            {
                return i;
            }
        }
        return -1;
    }

    public static int searchStIndex(int my, int mx)
    {
        int index = searchIndex(my, mx);
        return index == -1 ? -1 : m_st[index];
    }

    /// <summary>
    /// Pre-decrementing moves (my, mx) to the top-left corner, so offsets 0..2 scan the same 3x3
    /// block as Form.searchStIndexNeighbor. Duplicates are kept, and null means no match.
    /// </summary>
    public static int[] searchStIndexNeighbor(int my, int mx)
    {
        int[] array = null;
        int st = searchStIndex(--my, --mx);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my, mx + 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my, mx + 2);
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
        st = searchStIndex(my + 1, mx + 2);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my + 2, mx);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my + 2, mx + 1);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        st = searchStIndex(my + 2, mx + 2);
        if (st != -1)
        {
            array = TUJLib.arrayadd(array, st);
        }
        return array;
    }

    public static int size()
    {
        return m_st == null ? 0 : m_st.Length;
    }
}
