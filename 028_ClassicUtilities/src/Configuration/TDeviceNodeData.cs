/*
 * Describes one configurable item of a device as a mutable bag of settings: caption, type, hint,
 * limits, editor, category, order, default value and display flags. Every property is a plain
 * pass-through to its private field, with no validation, conversion or change notification, so
 * values are kept exactly as set, including null. The three boolean flags that have explicit
 * initializers start false, the same as an unset bool.
 */
using System.Collections.Generic;
using ZalvaRel.Configuration;

namespace Classic.Utilities.Configuration
{


    public class TDeviceNodeData
    {
        private string _id;
        private string _caption;
        private string _type;
        private string _hint;
        /// <summary>
        /// Min and Max are kept as text, not numbers; any parsing or comparison of the limits is
        /// left to the code that reads them.
        /// </summary>
        private string _min;
        private string _max;
        private string _editor;
        private string _category;
        /// <summary>
        /// The only integer setting; it is stored as given, with no range check.
        /// </summary>
        private int _ord;
        /// <summary>
        /// Typed as object so a default of any kind fits; nothing here checks it against Type or
        /// the Min/Max text.
        /// </summary>
        private object _default;
        private bool _isReadOnly;
        /// <summary>
        /// Independent of _isReadOnly: neither setter touches the other flag, so a caller that
        /// wants both must set both.
        /// </summary>
        private bool _isPermanentReadOnly = false;
        /// <summary>
        /// Stored verbatim; this class never runs or checks the text.
        /// </summary>
        private string _readSQL;
        private bool _hide = false;
        private string _dataTypeConv;
        private string _dropDownEditor;
        private bool _upperCase = false;

        /// <summary>
        /// The three public fields bypass properties and are never created here, so they are null
        /// until a caller assigns them and readers must test for null.
        /// </summary>
        public TUIEditorData extEditorData;
        /// <summary>
        /// Keyed by an int, each key mapping to a list; a key can appear only once because
        /// Dictionary rejects a duplicate on Add.
        /// </summary>
        public Dictionary<int, List<NameDefValue>> grayOutData;
        public Dictionary<int, List<NameType>> typeModifierData;

        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public string Caption
        {
            get
            {
                return this._caption;
            }
            set
            {
                this._caption = value;
            }
        }

        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        public string Hint
        {
            get
            {
                return this._hint;
            }
            set
            {
                this._hint = value;
            }
        }

        public string Min
        {
            get
            {
                return this._min;
            }
            set
            {
                this._min = value;
            }
        }

        public string Max
        {
            get
            {
                return this._max;
            }
            set
            {
                this._max = value;
            }
        }

        public string Editor
        {
            get
            {
                return this._editor;
            }
            set
            {
                this._editor = value;
            }
        }

        public string Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
            }
        }

        public int Ord
        {
            get
            {
                return this._ord;
            }
            set
            {
                this._ord = value;
            }
        }

        public object Default
        {
            get
            {
                return this._default;
            }
            set
            {
                this._default = value;
            }
        }

        public bool PermanentReadOnly
        {
            get
            {
                return this._isPermanentReadOnly;
            }
            set
            {
                this._isPermanentReadOnly = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return this._isReadOnly;
            }
            set
            {
                this._isReadOnly = value;
            }
        }
        public string ReadSQL
        {
            get
            {
                return this._readSQL;
            }
            set
            {
                this._readSQL = value;
            }
        }
        public bool Hide
        {
            get
            {
                return this._hide;
            }
            set
            {
                this._hide = value;
            }
        }
        public string DataTypeConv
        {
            get
            {
                return this._dataTypeConv;
            }
            set
            {
                this._dataTypeConv = value;
            }
        }
        public string DropDownEditor
        {
            get
            {
                return this._dropDownEditor;
            }
            set
            {
                this._dropDownEditor = value;
            }
        }
        public bool UpperCase
        {
            get
            {
                return this._upperCase;
            }
            set
            {
                this._upperCase = value;
            }
        }
    }
}
