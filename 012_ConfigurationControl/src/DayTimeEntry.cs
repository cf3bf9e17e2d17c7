/*
 * Holds one timed schedule entry (title, minute count, label, weekday, and an optional reason and
 * comment) behind get/set pairs, and renders it as text. ToString gives a compact one-line form.
 * BuildDetailedText and BuildShortText prefix values with localized captions from the culture
 * resources, and include the reason or comment only when their flags are set. Clone copies every
 * field into a new instance.
 */
using System;

/// <summary>
/// Day time entry information.
/// </summary>
internal sealed class DayTimeEntry : ICloneable
{
    #region Constructor

    /// <summary>
    /// Day time entry of a given schedule.
    /// </summary>
    public DayTimeEntry()
    {

    }

    #endregion

    #region Properties.

    /// <summary>
    /// Entry title.
    /// </summary>
    private string mTitle;
    public string GetTitle()
    {
        return (mTitle);
    }
    public void SetTitle(string value)
    {
        mTitle = value;
    }

    /// <summary>
    /// Entry time in minutes.
    /// </summary>
    private int mMinutes;
    /// <summary>
    /// The minute count is stored as given. The text builders split it with integer division into
    /// hours (value / 60) and minutes (value % 60).
    /// </summary>
    public int GetMinutes()
    {
        return (mMinutes);
    }
    public void SetMinutes(int value)
    {
        mMinutes = value;
    }

    /// <summary>
    /// Entry label.
    /// </summary>
    private string mLabel;
    public string GetLabel()
    {
        return (mLabel);
    }
    public void SetLabel(string value)
    {
        mLabel = value;
    }

    /// <summary>
    /// Entry has a comment.
    /// </summary>
    private bool mHasComment;
    /// <summary>
    /// This flag alone decides whether the text builders print the comment. With the flag set and a
    /// null comment, the caption is followed by an empty value.
    /// </summary>
    public bool HasComment()
    {
        return (mHasComment);
    }
    public void SetHasComment(bool value)
    {
        mHasComment = value;
    }

    /// <summary>
    /// Entry comment.
    /// </summary>
    private string mComment;
    public string GetComment()
    {
        return (mComment);
    }
    public void SetComment(string value)
    {
        mComment = value;
    }

    /// <summary>
    /// Entry day of week.
    /// </summary>
    private System.DayOfWeek mDay;
    public System.DayOfWeek GetDay()
    {
        return (mDay);
    }
    public void SetDay(System.DayOfWeek value)
    {
        mDay = value;
    }

    /// <summary>
    /// Entry reason.
    /// </summary>
    private string mReason;
    public string GetReason()
    {
        return (mReason);
    }
    public void SetReason(string value)
    {
        mReason = value;
    }

    /// <summary>
    /// Entry has a reason.
    /// </summary>
    private bool mHasReason;
    /// <summary>
    /// As with the comment, this flag, not the reason string, gates the reason segment in both text
    /// builders.
    /// </summary>
    public bool HasReason()
    {
        return (mHasReason);
    }
    public void SetHasReason(bool value)
    {
        mHasReason = value;
    }

    #endregion
    #region Methods.

    /// <summary>
    /// To string method entry.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Minutes are not zero-padded: 545 minutes gives 545 / 60 = 9 and 545 % 60 = 5, so the
        // result is "Title - 9:5 [Label]".
        return (string.Format("{0} - {1}:{2} [{3}]", GetTitle(), GetMinutes() / 60, GetMinutes() % 60, GetLabel()));
    }

    public string BuildDetailedText()
    {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        // Each segment is a caption, a dash and a value, appended back to back. Only the time
        // segment ends with a space, so the other segments run straight into the next caption.
        str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570699)), GetTitle());
        str.AppendFormat("{0} - {1}:{2} ", EvteTix.Config.CultureResources.GetString("actionOrderId"), GetMinutes() / 60, GetMinutes() % 60);
        str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570802)), GetLabel());

        if (HasReason())
        {
            str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570776)), GetReason());
        }
        if (HasComment())
        {
            str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570346)), GetComment());
        }
        return str.ToString();
    }

    public string BuildShortText()
    {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        // The title follows the time, after a space.
        str.AppendFormat("{0}:{1} {2} ", GetMinutes() / 60, GetMinutes() % 60, GetTitle());
        // From the label on, the short form matches the detailed one; only the leading title and
        // time differ.
        str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570802)), GetLabel());

        if (HasReason())
        {
            str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570776)), GetReason());
        }
        if (HasComment())
        {
            str.AppendFormat("{0} - {1}", EvteTix.Config.CultureResources.GetString(StringLookup.Lookup(653570346)), GetComment());
        }
        return str.ToString();
    }
    #endregion


    #region ICloneable Members

    /// <summary>
    /// Clone the entry.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
        //Create a new entry.
        DayTimeEntry clonedEntry = new DayTimeEntry();

        //Copy data.
        clonedEntry.SetHasComment(HasComment());
        // Strings are immutable, so sharing their references keeps the clone unaffected by later
        // Set calls on the source.
        clonedEntry.SetHasReason(HasReason());
        clonedEntry.SetReason(GetReason());
        clonedEntry.SetComment(GetComment());
        clonedEntry.SetLabel(GetLabel());
        clonedEntry.SetTitle(GetTitle());
        clonedEntry.SetMinutes(GetMinutes());
        clonedEntry.SetDay(GetDay());

        //Return the new entry cloned.
        return (clonedEntry);
    }

    #endregion
}
