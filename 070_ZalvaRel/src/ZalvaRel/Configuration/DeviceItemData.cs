/*
 * Mutable data holder for one device item. It stores a caption, index and id, plus Model,
 * FwVersion, SerialNo, DBVersion, Language and an optional Protocol. The three-argument
 * constructor fills only caption, index and id. Every other field stays null or zero until it is
 * set, and the parameterless constructor leaves all of them that way. Protocol is nullable, so an
 * unset value can be told apart from zero. ToString produces (Index,"Caption"), the same shape
 * that DeviceDataCollection writes for each entry, but without the trailing comma.
 */
namespace ZalvaRel.Configuration
{
    public sealed class DeviceItemData
    {
        private string _caption;
        private int _index;
        private int _id;
        private int _model;
        private string _fwVersion;
        private string _serialNo;
        private int _dbversion;
        private int _language;
        private int? _protocol;

        public DeviceItemData()
        {
        }

        public DeviceItemData(string caption, int index, int id)
        {
            Caption = caption;
            Index = index;
            Id = id;
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string FwVersion
        {
            get { return _fwVersion; }
            set { _fwVersion = value; }
        }

        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        public int DBVersion
        {
            get { return _dbversion; }
            set { _dbversion = value; }
        }

        public int Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public int? Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }

        public override string ToString()
        {
            return string.Format("({0},\"{1}\")", Index, Caption);
        }
    }
}
