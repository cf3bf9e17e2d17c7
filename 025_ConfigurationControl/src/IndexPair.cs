/// <summary>
/// Holds two integers that are set only by the constructor and read through GetFirst and GetSecond,
/// so an instance cannot change once built.
/// </summary>
internal sealed class IndexPair
{
    #region private members
    private int m_first;
    private int m_second;
    #endregion

    public IndexPair(int first, int second)
    {
        SetFirst(first);
        SetSecond(second);
    }

    public int GetFirst()
    {
        return m_first;
    }

    private void SetFirst(int first)
    {
        m_first = first;
    }

    public int GetSecond()
    {
        return m_second;
    }

    private void SetSecond(int second)
    {
        m_second = second;
    }
}
