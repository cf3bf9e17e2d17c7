internal sealed partial class EventTable : TableBase {
    private readonly string title;
    private readonly System.DateTime timestamp;
    private readonly string source;
    private readonly string details;
    /// <summary>
    /// The base gets a fixed string-table entry and the records. The title, timestamp, source and
    /// details are kept for the cell sequence.
    /// </summary>
    public EventTable(string title, System.DateTime timestamp, string source, string details, System.Collections.Generic.IEnumerable<LogRecord> records) : base(StringTable.ki(-700308893), records) {
        this.title = title;
        this.timestamp = timestamp;
        this.source = source;
        this.details = details;
    }
    /// <summary>
    /// Columns 0 and 1 have their own styles; all other columns use the base style.
    /// </summary>
    protected override string GetColumnStyle(int column) {
        switch (column) {
        case 0:
            return StringTable.ki(-700308616);
        case 1:
            return StringTable.ki(-700308622);
        default:
            return base.GetColumnStyle(column);
        }
    }
    /// <summary>
    /// Cells come from a CellSequence tied to this table, not from the base.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<ZalvaRel.OO.TableCell> GetCells() {
        return new CellSequence(-2) { np = this };
    }
}
