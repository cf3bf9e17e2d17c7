/// <summary>
/// Holds a width, a height and four edge values, each behind a get/set pair that stores and returns
/// the value with no checks. Nothing ties width to right minus left or height to bottom minus top,
/// so SetLeft(10) with SetRight(5) is accepted as is.
/// </summary>
internal
sealed
class
LayoutInfo
{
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
    SetWidth(int value)
    {
        width =
            value;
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
    SetHeight(int value)
    {
        height =
            value;
    }

    /// <summary>
    /// The edges are uint, unlike the int width and height, so a negative edge can't be stored.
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
    SetLeft(uint value)
    {
        left =
            value;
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
    SetTop(uint value)
    {
        top =
            value;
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
    SetRight(uint value)
    {
        right =
            value;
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
    SetBottom(uint value)
    {
        bottom =
            value;
    }
}
