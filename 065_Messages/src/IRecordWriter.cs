/// <summary>
/// Declares writing an attribute map, reading text and measuring, each against a driver.
/// </summary>
internal interface IRecordWriter
{
    void Write(TableProtocolDriver p0, AttributeMap p1);

    string ReadText(TableProtocolDriver p0);

    int Measure(TableProtocolDriver p0);
}
