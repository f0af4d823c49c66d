internal partial class Station
{
    /// <summary>
    /// m_Y and m_X hold each station's anchor cell, with -1 in m_Y marking a free slot. m_sName
    /// holds 18 bytes per station.
    /// </summary>
    public static short[] m_Y;
    public static short[] m_X;
    public static int[] m_PDH;
    public static int[] m_PDO;
    public static int[] m_PLM;
    public static int[] m_PTM;
    public static sbyte[] m_sName;

    public static int addFoBuild(int[] ria, int my, int mx, int rz)
    {
        return Form.addFoBuild(getStIndexNeighbor(my, mx), ria, my, mx, rz);
    }

    public static int addStBuild(int my, int mx)
    {
        return StBuild.add(my, mx, getStIndexNeighbor(my, mx));
    }

    public static J_String getName(int my, int mx)
    {
        return getName(searchStIndex(my, mx));
    }

    public static J_String getName_Form(int n)
    {
        return getName((int)Form.m_st[n]);
    }

    /// <summary>
    /// With no neighbouring station a new one is created, one result is used as is, and several are
    /// merged. The list can hold one station many times, once per cell and from both StBuild and
    /// Form. integrate may then run with a single station and merges nothing.
    /// </summary>
    public static int getStIndexNeighbor(int my, int mx)
    {
        int[] array = searchStIndexNeighbor(my, mx);
        if (array == null)
        {
            return add(my, mx);
        }
        int st;
        if (array.Length != 1)
        {
            st = integrate(my, mx);
        }
        else
            st = array[0];
        return st;
    }

    /// <summary>
    /// Merges neighbouring stations into the lowest index. For [5, 2, 5], min is 2: the buildings
    /// and forms of station 5 move to 2, and station 5 is freed twice, which is harmless.
    /// </summary>
    public static int integrate(int my, int mx)
    {
        int[] array = searchStIndexNeighbor(my, mx);
        int min = int.MaxValue;
        for (int i = 0; i < array.Length; i++)
        {
            if (min > array[i])
            {
                min = array[i];
            }
        }
        for (int j = 0; j < array.Length; j++)
        {
            if (min != array[j])
            {
                StBuild.changeStation(array[j], min);
                Form.changeStation(array[j], min);
                remove(array[j]);
            }
        }
        return min;
    }

    /// <summary>
    /// Returns 1 only when the cell has a station building whose station is anchored on this same
    /// cell.
    /// </summary>
    public static byte isOriginStBuild(int my, int mx)
    {
        int st = StBuild.searchStIndex(my, mx);
        if (st == -1)
        {
            return 0;
        }

        if (st == searchIndex(my, mx))
        {
            return 1;
        }
        return 0;
    }

    public static byte isValid(int i)
    {
        if (i < 0 || size() <= i)
        {
            return 0;
        }
        if (m_Y[i] != -1)
        {
            return 1;
        }
        return 0;
    }

    public static int remove(int y, int x)
    {
        int index = searchIndex(y, x);
        return remove(index) == 0 ? -1 : index;
    }

    public static byte remove(int i)
    {
        if (i < 0 || i >= size())
        {
            return 0;
        }
        m_Y[i] = -1;
        return 1;
    }

    /// <summary>
    /// If a station was anchored on this cell, changeStation re-anchors or frees it.
    /// </summary>
    public static int removeFoBuild(int rz, int my, int mx)
    {
        int result = Form.removeFoBuild(rz, my, mx);
        int index = searchIndex(my, mx);
        if (index >= 0)
        {
            changeStation(index);
        }
        return result;
    }

    public static void removeStBuild(int my, int mx)
    {
        int st = StBuild.remove(my, mx);
        // Re-anchors only when the removed building's cell was its station's anchor.
        if (st == -1 || m_Y[st] != my || m_X[st] != mx)
        {
            return;
        }
        changeStation(st);
    }

    /// <summary>
    /// Moves the anchor to the station's first remaining building, else to the first FoBuild of its
    /// first form, else frees the station.
    /// </summary>
    public static void changeStation(int n)
    {
        int[] array = null;
        int build = StBuild.searchStation(n);
        if (build != -1)
        {
            m_Y[n] = StBuild.m_my[build];
            m_X[n] = StBuild.m_mx[build];
        }
        else
        {
            array = Form.searchFoBuild_Station(n);
            if (array != null)
            {
                m_Y[n] = FoBuild.m_my[array[0]];
                m_X[n] = FoBuild.m_mx[array[0]];
            }
            else
                remove(n);
        }
    }

    public static void resize(int i)
    {
        m_Y = TUJLib.arrayresize(m_Y, i);
        m_X = TUJLib.arrayresize(m_X, i);
        m_PDH = TUJLib.arrayresize(m_PDH, i);
        m_PDO = TUJLib.arrayresize(m_PDO, i);
        m_PLM = TUJLib.arrayresize(m_PLM, i);
        m_PTM = TUJLib.arrayresize(m_PTM, i);
        m_sName = TUJLib.arrayresize(m_sName, i * 18);
    }

    public static int searchIndex(int y, int x)
    {
        for (int i = 0; i < size(); i++)
        {
            if (m_Y[i] == y && m_X[i] == x)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Checks anchors first, then station buildings, then forms.
    /// </summary>
    public static int searchStIndex(int my, int mx)
    {
        int st = searchIndex(my, mx);
        if (st != -1)
        {
            return st;
        }
        st = StBuild.searchStIndex(my, mx);
        if (st != -1)
        {
            return st;
        }
        st = Form.searchStIndex(my, mx);
        return st;
    }

    public static int[] searchStIndexNeighbor(int my, int mx)
    {
        return TUJLib.arrayadd(StBuild.searchStIndexNeighbor(my, mx), Form.searchStIndexNeighbor(my, mx));
    }

    /// <summary>
    /// Stores a copy of s in the station's 18-byte slot of m_sName.
    /// </summary>
    public static void setName(int n, J_String s)
    {
        J_String name = new J_String(s);
        TUJLib.toByteAryNull(m_sName, n * 18, name, 18);
    }

    public static int size()
    {
        return m_Y.Length;
    }
}
