/// <summary>
/// Keeps one sbyte state per signal, where -1 marks a free slot. add reuses the lowest free slot or
/// grows by one, and starts the state at 5.
/// </summary>
internal class Signal
{
    public static sbyte[] m_st;

    public static int add()
    {
        int n = 0;
        while (n < size() && isValid(n) != 0)
        {
            n++;
        }
        if (n == size())
        {
            resize(n + 1);
        }
        m_st[n] = 5;
        return n;
    }

    public static byte isValid(int n)
    {
        if (n < 0 || n >= size())
        {
            return 0;
        }
        if (m_st[n] != -1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Frees any in-range slot, even one already free, and returns 1.
    /// </summary>
    public static byte remove(int n)
    {
        if (n < 0 || n >= size())
        {
            return 0;
        }
        m_st[n] = -1;
        return 1;
    }

    public static void resize(int n)
    {
        m_st = TUJLib.arrayresize(m_st, n, -1);
    }

    public static void setSt(int n, int v)
    {
        if (isValid(n) != 0)
        {
            m_st[n] = (sbyte)v;
        }
    }

    public static int size()
    {
        return m_st == null ? 0 : m_st.Length;
    }
}
