/// <summary>
/// Holds a size as signed width and height, with four unsigned edge values.
/// </summary>
internal
sealed
class
LayoutInfo
{
    /// <summary>
    /// Signed, unlike the edges, so a negative width or height can be stored here.
    /// </summary>
    private
    int
    width;

    public
    int
    GetWidth()
    {
        return width;
    }

    public
    void
    SetWidth(int @as)
    {
        width =
            @as;
    }

    private
    int
    height;

    public
    int
    GetHeight()
    {
        return height;
    }

    public
    void
    SetHeight(int @as)
    {
        height =
            @as;
    }

    /// <summary>
    /// Unsigned, so edge values cannot be negative.
    /// </summary>
    private
    uint
    left;

    public
    uint
    GetLeft()
    {
        return
            left;
    }

    public
    void
    SetLeft(uint @as)
    {
        left =
            @as;
    }

    private
    uint
    top;

    public
    uint
    GetTop()
    {
        return
            top;
    }

    public
    void
    SetTop(uint @as)
    {
        top =
            @as;
    }

    private
    uint
    right;

    public
    uint
    GetRight()
    {
        return
            right;
    }

    public
    void
    SetRight(uint @as)
    {
        right =
            @as;
    }

    private
    uint
    bottom;

    public
    uint
    GetBottom()
    {
        return
            bottom;
    }

    public
    void
    SetBottom(uint @as)
    {
        bottom =
            @as;
    }
}
