/// <summary>
/// Encodes two card values (site code and card number) into the raw card buffer; false when the
/// values do not fit the format, leaving the buffer untouched.
/// </summary>
internal interface ICardValidator
{
    bool Validate(int code1, int code2, byte[] buffer);
}
