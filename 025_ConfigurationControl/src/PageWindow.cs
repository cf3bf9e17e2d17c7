/// <summary>
/// Maps between local indices on numbered pages and absolute values. With n = Last - First + 1, a
/// wrapping ComputeRange gives page p the span (p-1)*n+First to p*n+First-1; for First 1, Last 8
/// and page 2 that is 9 to 16. A non-wrapping window always uses First to Last. ToValue turns an
/// index inside the span into Current + index - RangeStart and gives 0 otherwise. ToLocalIndex
/// reverses this for values from Current up to Limit, which must first be set, for example by
/// ClampLimitTo, to one below another window's Current and not below 0.
/// </summary>
internal sealed class PageWindow
{
	public PageWindow(int current, int first, int last, bool wrapping)
	{
		SetCurrent(current);
		SetFirst(first);
		SetLast(last);
		SetWrapping(wrapping);
	}

    public int GetCurrent()
    {
        return m_Current;
    }

    internal void SetCurrent(int value)
    {
        m_Current = value;
    }

    public int GetLimit()
    {
        return m_Limit;
    }

    internal void SetLimit(int value)
    {
        m_Limit = value;
    }

    public int GetFirst()
    {
        return m_First;
    }

    internal void SetFirst(int value)
    {
        m_First = value;
    }

    public int GetLast()
    {
        return m_Last;
    }

    internal void SetLast(int value)
    {
        m_Last = value;
    }

    public int GetRangeStart()
    {
        return m_RangeStart;
    }

    internal void SetRangeStart(int value)
    {
        m_RangeStart = value;
    }

    public int GetRangeEnd()
    {
        return m_RangeEnd;
    }

    internal void SetRangeEnd(int value)
    {
        m_RangeEnd = value;
    }

    public bool IsWrapping()
    {
        return m_Wrapping;
    }

    internal void SetWrapping(bool value)
    {
        m_Wrapping = value;
    }

    public void ComputeRange(int page)
    {
        if (page == 0)
        {
            SetRangeStart(0);
            SetRangeEnd(0);
        }

        if (IsWrapping())
        {
            SetRangeStart((page - 1) * (GetLast() - GetFirst() + 1) + GetFirst());
            SetRangeEnd((page * (GetLast() - GetFirst() + 1)) + GetFirst() - 1);
        }
        else
        {
            SetRangeStart(GetFirst());
            SetRangeEnd(GetLast());
        }
    }

    public bool IsIndexOnPage(int page, int index)
    {
        ComputeRange(page);

        return ((index >= GetRangeStart()) & (index <= GetRangeEnd()));
    }

    public bool ContainsValue(int value)
    {
        if (GetCurrent() < 0)
        {
            return ((value >= GetFirst()) & (value <= GetLast()));
        }
        else
        {
            return ((value >= GetCurrent()) & (value <= (GetCurrent() + GetLast() - GetFirst())));
        }
    }

    public int ToValue(int page, int index)
    {
        if (index == 0)
        {
            return 0;
        }
        else
        {
            ComputeRange(page);

            if (((index >= GetRangeStart()) & (index <= GetRangeEnd())))
            {
                return (GetCurrent() + index - GetRangeStart());
            }
            else
            {
                return 0;
            }
        }
    }

    public int ToLocalIndex(int page, int value)
    {
        ComputeRange(page);
        if (GetCurrent() < 0)
        {
            return 0;
        }
        else
        {
            if ((value >= GetCurrent()) & (value <= GetLimit()))
            {
                return (value - GetCurrent() + GetRangeStart());
            }
            else
            {
                return 0;
            }
        }
    }

    public void ClampLimitTo(PageWindow other)
    {
        SetLimit(other.GetCurrent() - 1);
        if (GetLimit() < 0)
        {
            SetLimit(0);
        }
    }

    private int m_Current;

    private int m_Limit;

    private int m_First;

    private int m_Last;

    private int m_RangeStart;

    private int m_RangeEnd;

    private bool m_Wrapping;
}
