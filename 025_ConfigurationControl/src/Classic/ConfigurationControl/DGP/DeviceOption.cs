namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// DeviceOption.
/// Represents the device option data.
/// </summary>
internal class DeviceOption
{
    /// <summary>
    /// Represents the device index.
    /// </summary>
    private int mIndex;

    /// <summary>
    /// Represents the caption.
    /// </summary>
    private string mCaption;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DeviceOption"/> class.
    /// </summary>
    /// <param name="index">Device index.</param>
    /// <param name="caption">Device caption.</param>
    public DeviceOption(int index, string caption)
    {
        // Both values are fixed once built; the combo box binds DeviceIndex as value and the
        // caption as text.
        mIndex = index;
        mCaption = caption;
    }

    /// <summary>
    /// Gets Device index.
    /// </summary>
    public int DeviceIndex
    {
        get { return mIndex; }
    }

    /// <summary>
    /// Returns the device caption.
    /// </summary>
    /// <returns>The device caption.</returns>
    public override string ToString()
    {
            // Used as the shown text when the option sits in a list without a display member.
            return mCaption;
    }

    /// <summary>
    /// Gets device caption.
    /// </summary>
    public string Caption
    {
            get { return mCaption; }
    }
}
