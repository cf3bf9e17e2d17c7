using System;


using System.Linq;


/// <summary>
/// Pairs an index with its display text.
/// </summary>
internal sealed class LabeledIndex

{
    private string mText;
    private int mIndex;
    public LabeledIndex(int iIndex, string iText)
    {
        this.Label(iText);

        this.Index(iIndex);
    }



    /// <summary>

    /// Accessor for <see cref="mText"/>.

    /// </summary>

    /// <returns>Time range description.</returns>

    public string Label()
    {

        return mText;

    }



    /// <summary>

    /// Mutator for <see cref="mText"/>.

    /// </summary>

    /// <param name="iText">Time range description.</param>

    public void Label(string iText)
    {

        mText = iText;

    }



    /// <summary>

    /// Accessor for <see cref="mIndex"/>

    /// </summary>

    /// <returns>Time range index.</returns>

    public int Index()
    {

        return mIndex;

    }



    /// <summary>

    /// Mutator for <see cref="mIndex"/>

    /// </summary>

    /// <param name="iIndex">Time range index.</param>

    public void Index(int iIndex)
    {

        mIndex = iIndex;

    }



    /// <summary>

    /// <see cref="object.ToString()"/>

    /// </summary>

    /// <returns>Time range description.</returns>

    public override string ToString()
    {

        // Lists and combo boxes show the label through this override.
        return Label();

    }

}
