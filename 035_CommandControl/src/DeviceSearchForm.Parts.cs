// The rest of DeviceSearchForm's column and row classes, written from the form's calls: a column's
// database name, text and default tick, the list of columns, and a result row's fields as properties
// (the search's SQL and column names are hidden, ResourceDecoder, so it stops at its query).
using System.Collections.Generic;

internal sealed partial class DeviceSearchForm
{
    private sealed partial class ColumnDefinition
    {
        internal string DbName => dbName;

        internal string Text => text;

        internal bool Checked => isChecked;

        internal static IEnumerable<ColumnDefinition> Enumerate() => all;
    }

    private sealed partial class ResultRow
    {
        public int ID { get => id; set => id = value; }
        public int Number { get => number; set => number = value; }
        public string Text1 { get => text1; set => text1 = value; }
        public string Text2 { get => text2; set => text2 = value; }
        public string Text3 { get => text3; set => text3 = value; }
        public string Text4 { get => text4; set => text4 = value; }
        public string Text5 { get => text5; set => text5 = value; }
        public string Text6 { get => text6; set => text6 = value; }
        public string Text7 { get => text7; set => text7 = value; }
        public string Text8 { get => text8; set => text8 = value; }
        public string Text9 { get => text9; set => text9 = value; }
        public string Text10 { get => text10; set => text10 = value; }
        public string Text11 { get => text11; set => text11 = value; }
        public string Text12 { get => text12; set => text12 = value; }
    }
}
