/// <summary>
/// The rest of Station: creating a station and reading its name field.
/// </summary>
internal partial class Station
{
    /// <summary>
    /// A new station at the tile takes the first free slot, growing by one only when none is free.
    /// Its counters start at zero and its name is "Station N" (N = slot + 1).
    /// </summary>
    public static int add(int my, int mx)
    {
        int i = 0;
        while (i < size() && isValid(i) != 0)
        {
            i++;
        }
        if (i == size())
        {
            resize(i + 1);
        }
        m_Y[i] = (short)my;
        m_X[i] = (short)mx;
        m_PDH[i] = 0;
        m_PDO[i] = 0;
        m_PLM[i] = 0;
        m_PTM[i] = 0;
        setName(i, new J_String("Station " + (i + 1)));
        return i;
    }

    public static J_String getName(int n)
    {
        if (n < 0 || n >= size())
        {
            return new J_String();
        }
        return new J_String(m_sName, n * 18, J_String.strlen(m_sName, n * 18, 18));
    }
}
