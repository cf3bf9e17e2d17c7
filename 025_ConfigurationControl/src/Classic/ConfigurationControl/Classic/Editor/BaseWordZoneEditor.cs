/*
 * Edits a four-part mask for one or more zones: each part is a word picked in a combo box plus a
 * number typed in a text box. The constructor loads the panel's word ID range and its words from
 * the database. It binds each combo box to its own view of the words in scope, then fills the
 * controls from the zones' stored masks. Every edit rebuilds the summary text and decides whether
 * OK may be enabled. Typing a word that is not in the list enables that slot's add button, which
 * inserts the word under the next free ID in the range. SaveData writes the chosen IDs and numbers
 * for one zone.
 */
using Classic.Config;
using Classic.Utilities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.Classic.Editor
{
    public partial class BaseWordZoneEditor
       : Form
    {
        /// <summary>
        /// Word collection reloaded from the database by each call to InitializeMask(IDbCommand);
        /// every ID lookup goes through it.
        /// </summary>
        readonly BaseWords baseWords;
        /// <summary>
        /// Kept for adding new words after construction; SaveData takes its own command instead.
        /// </summary>
        readonly IDbCommand dbCommand;
        readonly int panelId;
        /// <summary>
        /// Inclusive ID range for the panel, read from the config loader; it limits both the words
        /// offered and the IDs given to new words. IsInWordScope treats null as no range, so then
        /// only model words are offered.
        /// </summary>
        readonly IndexPair wordRange;

        /// <summary>
        /// InitializeComponent must run before either InitializeMask overload, because they use the
        /// controls it creates. The word lists are bound first and the stored mask values are
        /// applied second, so SelectedValue can find its item.
        /// </summary>
        public BaseWordZoneEditor(BaseWords words, IList<long> zones, int panelID, IDbCommand command, System.Windows.Forms.Design.IWindowsFormsEditorService edSvc)
        {
            this.baseWords = words;
            this.dbCommand = command;
            this.panelId = panelID;

            // GetPanelFromZone turns the panel ID into the key the config loader uses to look up
            // the range.
            wordRange = new DGP.ConfigLoader(new LoaderStream(StringTable.ni(-593035072)))
                .GetRange(GetPanelFromZone(command, panelID));

            InitializeComponent();
            InitializeMask(command);
            InitializeMask(GetMask(zones, command));
            RefreshSummary();

            // Setting the mask values fires the text handlers, which can already enable OK and
            // mark the form changed, so both are reset once loading ends.
            this.btnOK.Enabled = false;

            this.isChanged = false;
        }

        /// <summary>
        /// Summary built by RefreshSummary, kept untrimmed with its trailing space; the text box
        /// shows the trimmed form.
        /// </summary>
        string resultText;
        public String ResultText
        { get { return this.resultText; } }
        private void StoreResultText(string text)
        { this.resultText = text; }


        bool isChanged;
        public bool ChangedValue
        { get { return this.isChanged; } }
        private void ChangedTo(bool value)
        { this.isChanged = value; }
        /// <summary>
        /// Returns the mask shared by all zones. The first zone's eight values are taken, and any
        /// later zone that differs at any index gives eight zeros instead. For example, masks
        /// {5,2,0,…} and {5,2,0,…} give {5,2,0,…}, but {5,2,…} and {5,3,…} give all zeros. An empty
        /// list gives null. foreach converts each long ID to int.
        /// </summary>
        int[] GetMask(IList<long> zones, IDbCommand command)
        {
            int[] maskValues = null;
            foreach (int zone in zones)
            {
                int[] tempValues = GetMask(zone, command);
                if (maskValues == null)
                    maskValues = tempValues;
                else
                {
                    for (int i = 0; i < maskValues.Length; i++)
                    {
                        if (maskValues[i] == tempValues[i])
                            continue;
                        return new int[tempValues.Length];
                    }
                }
            }
            return maskValues;
        }
        /// <summary>
        /// Reads the first row of the zone's query and takes its first eight columns. Even indices
        /// hold word IDs and odd indices hold numbers, as InitializeMask(int[]) reads them. A value
        /// that does not parse as int becomes 0. At least one row with eight columns is expected.
        /// </summary>
        int[] GetMask(int zone, IDbCommand command)
        {
            List<object[]> zoneMask = DBMgr.GetArray(command, string.Format(StringTable.ni(-593035210), zone));

            int[] maskValues = new int[8];
            for (int i = 0; i < maskValues.Length; i++)
            {
                if (!int.TryParse(zoneMask[0][i].ToString(), out maskValues[i]))
                    maskValues[i] = 0;
            }

            return maskValues;
        }
        /// <summary>
        /// An empty text counts as valid and means no number. Otherwise the text must parse as a
        /// byte other than 0, so "1" and "255" pass, while "0", "256" and "-1" fail.
        /// </summary>
        private static bool IsValidValue(String text)
        { return String.IsNullOrEmpty(text) || ((byte.TryParse(text, out byte result) && result != 0)); }

        /// <summary>
        /// Runs the panel query and returns the first value of its result as a string.
        /// </summary>
        static string GetPanelFromZone(IDbCommand command, int panelID)
            => DBMgr.GetSingleValuesArray(command, string.Format(StringTable.ni(-593034819), panelID))[0].ToString();
        /// <summary>
        /// OK needs a change since loading, non-blank text in all four combo boxes, and no add
        /// button enabled, since an enabled add button means a typed word is not yet stored. All
        /// four numbers must also pass IsValidValue.
        /// </summary>
        void ValidInput()
        {
            this.btnOK.Enabled = ChangedValue
                && !String.IsNullOrWhiteSpace(this.cmbMaskOne.Text) && !String.IsNullOrWhiteSpace(this.cmbMaskTwo.Text)
                && !String.IsNullOrWhiteSpace(this.cmbMaskThree.Text) && !String.IsNullOrWhiteSpace(this.cmbMaskFour.Text)
                && !this.btnAddToFavorite4.Enabled && !this.btnAddToFavorite3.Enabled
                && !this.btnAddToFavorite2.Enabled && !this.btnAddToFavorite1.Enabled
                && IsValidValue(this.txtMaskOne.Text)
                && IsValidValue(this.txtMaskTwo.Text)
                && IsValidValue(this.txtMaskThree.Text)
                && IsValidValue(this.txtMaskFour.Text);
        }
        /// <summary>
        /// Reloads the words, then rebinds each combo box with its partner add button: one with 4,
        /// two with 3, three with 2, four with 1. The tags 1, 3, 5 and 7 on the text boxes match
        /// the mask indices that hold their numbers.
        /// </summary>
        void InitializeMask(IDbCommand command)
        {
            this.baseWords.LoadDataFromDatabase(command, this.panelId);
            InitializeCommboBock(this.cmbMaskOne, this.btnAddToFavorite4);
            this.txtMaskOne.Tag = 1;
            InitializeCommboBock(this.cmbMaskTwo, this.btnAddToFavorite3);
            this.txtMaskTwo.Tag = 3;
            InitializeCommboBock(this.cmbMaskThree, this.btnAddToFavorite2);
            this.txtMaskThree.Tag = 5;
            InitializeCommboBock(this.cmbMaskFour, this.btnAddToFavorite1);
            this.txtMaskFour.Tag = 7;
        }
        /// <summary>
        /// The words offered for the zones: the panel model's words and the ones added in the panel's own range.
        /// </summary>
        bool IsInWordScope(BaseWord word)
        {
            // Both bounds are inclusive: with a range of 100 to 110, IDs 100 and 110 are in scope.
            return word.IsModel || (wordRange != null && word.ID >= wordRange.GetFirst() && word.ID <= wordRange.GetSecond());
        }

        /// <summary>
        /// Builds a new table on each call, so each combo box gets its own DataView and a RowFilter
        /// set on one box does not narrow another. A word with ID 0 gets an empty string in the
        /// fourth column.
        /// </summary>
        DataView BuildWordScope()
        {
            DataTable table = new DataTable();
            {
                table.Columns.Add(StringTable.ni(-593034758), typeof(String));
                table.Columns.Add(StringTable.ni(-593034763), typeof(String));
                table.Columns.Add(StringTable.ni(-593034784), typeof(int));
                table.Columns.Add(StringTable.ni(-593034788), typeof(String));
            }
            
            foreach (BaseWord word in from bw in this.baseWords.GetAll() where IsInWordScope(bw) select bw)
            {
                DataRow row = table.NewRow();
                {
                    row[StringTable.ni(-593034758)] = word.Word;
                    row[StringTable.ni(-593034784)] = word.ID;
                    row[StringTable.ni(-593034763)] = word.ToString();
                    row[StringTable.ni(-593034788)] = word.ID == 0 ? String.Empty : word.ToString();
                }
                    
                table.Rows.Add(row);
            }

            return new DataView(table) { Sort = StringTable.ni(-593034806) };
        }
        /// <summary>
        /// The current SelectedValue is saved before the DataSource is replaced and set again
        /// afterwards, so a rebinding after a word is added keeps each box's choice. The
        /// ComboBinding goes into both the box's Tag and the button's Tag, so handlers on either
        /// control reach the same view.
        /// </summary>
        void InitializeCommboBock(ComboBox comboBox, Button button)
        {
            DataView dv = BuildWordScope();

            var val = comboBox.SelectedValue;
            comboBox.SelectedIndex = -1;

            // The data binding settings have to be done before box's other settings, like 'tag', 'enabled' and value assignment.
            comboBox.DataSource = dv;
            comboBox.ValueMember = StringTable.ni(-593034784);
            comboBox.DisplayMember = StringTable.ni(-593034763);

            ComboBinding cbi = new ComboBinding(dv, button, comboBox);
            comboBox.Tag = button.Tag = cbi;
            if (val != null)
                comboBox.SelectedValue = val;
        }

        /// <summary>
        /// Word IDs outside 0 to 999, or with no matching word, give a null selection. A stored
        /// number of 0 shows as an empty text box, which IsValidValue accepts and SaveData writes
        /// back as 0.
        /// </summary>
        void InitializeMask(int[] values)
        {
            this.cmbMaskOne.SelectedValue = GetWordByID(values[0])?.ID;
            this.txtMaskOne.Text = values[1] == 0 ? String.Empty : values[1].ToString();
            this.cmbMaskTwo.SelectedValue = GetWordByID(values[2])?.ID;
            this.txtMaskTwo.Text = values[3] == 0 ? String.Empty : values[3].ToString();
            this.cmbMaskThree.SelectedValue = GetWordByID(values[4])?.ID;
            this.txtMaskThree.Text = values[5] == 0 ? String.Empty : values[5].ToString();
            this.cmbMaskFour.SelectedValue = GetWordByID(values[6])?.ID;
            this.txtMaskFour.Text = values[7] == 0 ? String.Empty : values[7].ToString();
        }

        /// <summary>
        /// Besides the 0 to 999 bound, a word returned with a different ID from the one asked for
        /// is rejected.
        /// </summary>
        BaseWord GetWordByID(int id)
        {
            if (id < 0 || id > 999)
                return null;

            BaseWord word = this.baseWords.GetBaseWord(id);
            if (word == null || word.ID != id)
                return null;

            return word;
        }

        /// <summary>
        /// For each slot, a slot whose add button is disabled shows the selected word's text, or
        /// nothing if no word is selected. A slot whose add button is enabled shows a fixed
        /// placeholder, and an invalid number is also replaced by a placeholder. For example, word
        /// "North" with number "3" and three empty slots gives "North 3" plus trailing spaces,
        /// which are trimmed for display.
        /// </summary>
        internal void RefreshSummary()
        {
            String text = ((!this.btnAddToFavorite4.Enabled
                                ? GetWordByID((this.cmbMaskOne.SelectedValue is int) ? (int)this.cmbMaskOne.SelectedValue : -1)?.Word
                                : StringTable.ni(-593034948))
                         ?? String.Empty) + ' ' + (IsValidValue(this.txtMaskOne.Text) ? this.txtMaskOne.Text : StringTable.ni(-593034954)) + ' '
                        + ((!this.btnAddToFavorite3.Enabled
                                ? GetWordByID((this.cmbMaskTwo.SelectedValue is int) ? (int)this.cmbMaskTwo.SelectedValue : -1)?.Word
                                : StringTable.ni(-593034948))
                         ?? String.Empty) + ' ' + (IsValidValue(this.txtMaskTwo.Text) ? this.txtMaskTwo.Text : StringTable.ni(-593034954)) + ' '
                        + ((!this.btnAddToFavorite2.Enabled
                                ? GetWordByID((this.cmbMaskThree.SelectedValue is int) ? (int)this.cmbMaskThree.SelectedValue : -1)?.Word
                                : StringTable.ni(-593034948))
                         ?? String.Empty) + ' ' + (IsValidValue(this.txtMaskThree.Text) ? this.txtMaskThree.Text : StringTable.ni(-593034954)) + ' '
                        + ((!this.btnAddToFavorite1.Enabled
                                ? GetWordByID((this.cmbMaskFour.SelectedValue is int) ? (int)this.cmbMaskFour.SelectedValue : -1)?.Word
                                : StringTable.ni(-593034948))
                         ?? String.Empty) + ' '
                        + (IsValidValue(this.txtMaskFour.Text) ? this.txtMaskFour.Text : StringTable.ni(-593034954)) + ' ';

            this.txtPanelMask.Text = text.Trim();
            this.StoreResultText(text);
        }


        /// <summary>
        /// Runs when the user commits a list choice. A selected ID of 0 or less, or no int value,
        /// counts as no stored word, so non-blank text then enables the add button. ChangedTo runs
        /// before ValidInput because ValidInput reads ChangedValue.
        /// </summary>
        void InitializeCommboBock(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            int index = (comboBox.SelectedValue is int i) ? i : -1;
            Button button = (comboBox.Tag as ComboBinding).Add;
            button.Enabled = index <= 0 && !String.IsNullOrWhiteSpace(comboBox.Text);

            RefreshSummary();
            this.ChangedTo(true);
            this.ValidInput();
        }

        /// <summary>
        /// Also handles TextChanged of the four number text boxes.
        /// </summary>
        private void cmb_TextUpdate(object sender, EventArgs e)
        {
            RefreshSummary();
            this.ChangedTo(true);
            this.ValidInput();
        }

        /// <summary>
        /// Each combo box must hold an int SelectedValue, since it is cast directly. A value of -1
        /// and an empty number are both written as 0, and the eight values follow zoneid in the
        /// query format.
        /// </summary>
        public void SaveData(IDbCommand command, int zoneid)
        {
            int one = (int)cmbMaskOne.SelectedValue, two = (int)cmbMaskTwo.SelectedValue,
                three = (int)cmbMaskThree.SelectedValue, four = (int)cmbMaskFour.SelectedValue;

            command.CommandText = string.Format(
                StringTable.ni(-593034962),
                zoneid,
                one == -1 ? 0 : one, String.IsNullOrEmpty(this.txtMaskOne.Text) ? 0 : short.Parse(this.txtMaskOne.Text),
                two == -1 ? 0 : two, String.IsNullOrEmpty(this.txtMaskTwo.Text) ? 0 : short.Parse(this.txtMaskTwo.Text),
                three == -1 ? 0 : three, String.IsNullOrEmpty(this.txtMaskThree.Text) ? 0 : short.Parse(this.txtMaskThree.Text),
                four == -1 ? 0 : four, String.IsNullOrEmpty(this.txtMaskFour.Text) ? 0 : short.Parse(this.txtMaskFour.Text));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Captures keyboard input, to detect whether the user intends
        /// to modify content through keyboard input or mouse selection.
        /// </summary>
        private void cmb_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marks the next TextChanged on this box as typed input, so that cmb_TextChanged
            // filters the list only after a key press.
            ComboBox combo = sender as ComboBox;
            if (!(combo.Tag is ComboBinding control))
                return;

            control.KeyIn = true;
        }
        /// <summary>
        /// Takes effect only when the current intent is
        /// to change the content.
        /// </summary>
        void cmb_TextChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (!(comboBox.Tag is ComboBinding))
                return;

            ComboBinding info = comboBox.Tag as ComboBinding;

            // try not redirect the 'next selection' while
            // only a single restricted selection left in the list.
            int pos = comboBox.SelectionStart;
            string text = comboBox.Text;

            // Changes not preceded by a key press, such as ones set from code or by a list pick,
            // skip the filtering.
            if ((comboBox.Tag as ComboBinding).KeyIn)
            {
                if (String.IsNullOrWhiteSpace(comboBox.Text) || comboBox.Text.Contains(StringTable.ni(-593035114)) || comboBox.Text.Contains(StringTable.ni(-593033496)))
                {
                    info.Add.Enabled = false;
                    info.View.RowFilter = String.Empty;
                }
                else
                {
                    try
                    {
                        // The typed text is placed inside a RowFilter expression. If the text
                        // breaks the expression syntax, the catch falls back to showing all rows.
                        info.View.RowFilter = StringTable.ni(-593033504) + comboBox.Text + StringTable.ni(-593033517);
                    }
                    catch (Exception)
                    {
                        info.View.RowFilter = String.Empty;
                    }

                    // The add button is enabled for any non-blank text, whether or not it matches
                    // a word; a committed list choice later disables it again in
                    // InitializeCommboBock.
                    DataTable dataTable = info.View.ToTable();
                    info.Add.Enabled = true;

                    // no item left in the list: show the whole list again.
                    if (dataTable.Rows.Count == 0)
                        info.View.RowFilter = String.Empty;
                }

                // restore editing status.
                comboBox.Text = text;
                // Changing RowFilter alters the bound list and can replace the box's text and
                // caret, so both are put back as typed.
                comboBox.SelectionStart = pos;

                // without 'no-matching-result' or 'without-valid-selection', 
                if (!comboBox.Text.Contains(StringTable.ni(-593035114)) || !comboBox.Text.Contains(StringTable.ni(-593033496)))
                {
                    //  - redirect next-selection.
                    comboBox.DroppedDown = true;
                    //  - rest the cursor.
                    Cursor.Current = Cursors.Default;
                }
            }

            (comboBox.Tag as ComboBinding).KeyIn = false;
        }

        /// <summary>
        /// It redirects the cursor position while the help window pops up.
        /// </summary>
        private void RedirectCursorAfterPopup(object sender, EventArgs e)
        {
            // Runs on Shown: it puts the caret after the first character of each combo box and
            // clears the selection in the read-only summary.
            cmbMaskOne.SelectionStart = 1;
            cmbMaskOne.SelectionLength = 0;
            cmbMaskTwo.SelectionStart = 1;
            cmbMaskTwo.SelectionLength = 0;
            cmbMaskThree.SelectionStart = 1;
            cmbMaskThree.SelectionLength = 0;
            cmbMaskFour.SelectionStart = 1;
            cmbMaskFour.SelectionLength = 0;
            txtPanelMask.SelectionStart = 0;
            txtPanelMask.SelectionLength = 0;
        }

        private void cmb_Leave(object sender, EventArgs e) { }

        /// <summary>
        /// Cancelling the confirmation puts the box back on its currently selected word, clears the
        /// filter and disables the button. A successful add disables the button, which also fires
        /// AddToFavorite_EnabledChanged.
        /// </summary>
        void AddToFavorite(object sender, EventArgs e)
        {
            Button button = sender as Button;

            // collect basic info.
            ComboBinding cbi = (button.Tag as ComboBinding);
            string maskword = cbi.ComboBox.Text;
            if (String.IsNullOrWhiteSpace(maskword))
            {
                button.Enabled = false;
                return;
            }


            // confirm with hessitation
            if (DialogResult.OK != MessageBox.Show(StringTable.ni(-593033524) + maskword + StringTable.ni(-593033677)
                , StringTable.ni(-593033689), MessageBoxButtons.OKCancel))
            {
                // return to prior state.
                BaseWord bw = GetWordByID((cbi.ComboBox.SelectedValue is int selected) ? selected : -1);
                cbi.ComboBox.SelectedValue = bw?.ID;
                cbi.View.RowFilter = String.Empty;
                button.Enabled = false;
                return;
            }

            bool added = AddToDatabase(maskword, cbi);
            if (added)
            {
                button.Enabled = false;
                RefreshSummary();
                this.ValidInput();
            }
        }

        /// <summary>
        /// Returns false and writes nothing when the range has no free ID. Single quotes are
        /// doubled so the word can sit inside a quoted SQL literal. All four lists are then
        /// reloaded so the new word appears in every box before this box selects it.
        /// </summary>
        private bool AddToDatabase(string content, ComboBinding cbi)
        {
            var newID = GetNewID();
            if (!newID.HasValue)
                return false;
            DBMgr.ModifyData(this.dbCommand, string.Format(
                StringTable.ni(-593033706), this.panelId, newID, content.Replace("'", "''")));

            InitializeMask(this.dbCommand);
            BaseWord word = GetWordByID(newID.Value);
            cbi.ComboBox.Text = word.ToString();
            cbi.ComboBox.SelectedValue = word.ID;
            return true;
        }

        /// <summary>
        /// Returns the lowest ID in the range wordRange that is not used yet. An empty result gives the
        /// first ID of the range. For example, with a range of 100 to 110 and 100 and 101 taken, it
        /// returns 102. It returns null when every ID in the range is taken.
        /// </summary>
        private int? GetNewID()
        {
            // The first column of each row must be a boxed int, since it is cast directly.
            List<object[]> record = DBMgr.GetArray(this.dbCommand, string.Format(
                StringTable.ni(-593033282), this.panelId, wordRange.GetFirst(), wordRange.GetSecond()));
      
            if (record.Count == 0)
                return this.wordRange.GetFirst();

            Dictionary<int, int> idsettle = new Dictionary<int, int>();
            foreach (object[] re in record)
                idsettle.Add((int)re[0], (int)re[0]);

            // Scans the inclusive range in order, so the lowest gap wins.
            for (int i = wordRange.GetFirst(); i <= wordRange.GetSecond(); i++)
                if (!idsettle.ContainsKey(i))
                    return i;

            return null;
        }

        #region  Initializer
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }



        /// <summary>
        /// All four combo boxes share the same handlers, and the number text boxes reuse
        /// cmb_TextUpdate. OK and Cancel set DialogResult, which closes the form when it is shown
        /// modally.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseWordZoneEditor));
            this.panel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnAddToFavorite1 = new System.Windows.Forms.Button();
            this.btnAddToFavorite2 = new System.Windows.Forms.Button();
            this.btnAddToFavorite3 = new System.Windows.Forms.Button();
            this.txtPanelMask = new System.Windows.Forms.TextBox();
            this.cmbMaskOne = new System.Windows.Forms.ComboBox();
            this.txtMaskOne = new System.Windows.Forms.TextBox();
            this.cmbMaskTwo = new System.Windows.Forms.ComboBox();
            this.txtMaskTwo = new System.Windows.Forms.TextBox();
            this.cmbMaskThree = new System.Windows.Forms.ComboBox();
            this.cmbMaskFour = new System.Windows.Forms.ComboBox();
            this.txtMaskThree = new System.Windows.Forms.TextBox();
            this.txtMaskFour = new System.Windows.Forms.TextBox();
            this.btnAddToFavorite4 = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, StringTable.ni(-593032608));
            this.panel1.Controls.Add(this.btnAddToFavorite1, 1, 4);
            this.panel1.Controls.Add(this.btnAddToFavorite2, 1, 3);
            this.panel1.Controls.Add(this.btnAddToFavorite3, 1, 2);
            this.panel1.Controls.Add(this.txtPanelMask, 0, 0);
            this.panel1.Controls.Add(this.cmbMaskOne, 0, 1);
            this.panel1.Controls.Add(this.txtMaskOne, 2, 1);
            this.panel1.Controls.Add(this.cmbMaskTwo, 0, 2);
            this.panel1.Controls.Add(this.txtMaskTwo, 2, 2);
            this.panel1.Controls.Add(this.cmbMaskThree, 0, 3);
            this.panel1.Controls.Add(this.cmbMaskFour, 0, 4);
            this.panel1.Controls.Add(this.txtMaskThree, 2, 3);
            this.panel1.Controls.Add(this.txtMaskFour, 2, 4);
            this.panel1.Controls.Add(this.btnAddToFavorite4, 1, 1);
            this.panel1.Name = StringTable.ni(-593032608);
            // 
            // btnAddToFavorite1
            // 
            resources.ApplyResources(this.btnAddToFavorite1, StringTable.ni(-593033275));
            this.btnAddToFavorite1.Name = StringTable.ni(-593033275);
            this.btnAddToFavorite1.UseVisualStyleBackColor = true;
            this.btnAddToFavorite1.EnabledChanged += new System.EventHandler(this.AddToFavorite_EnabledChanged);
            this.btnAddToFavorite1.Click += new System.EventHandler(this.AddToFavorite);
            // 
            // btnAddToFavorite2
            // 
            resources.ApplyResources(this.btnAddToFavorite2, StringTable.ni(-593033429));
            this.btnAddToFavorite2.Name = StringTable.ni(-593033429);
            this.btnAddToFavorite2.UseVisualStyleBackColor = true;
            this.btnAddToFavorite2.EnabledChanged += new System.EventHandler(this.AddToFavorite_EnabledChanged);
            this.btnAddToFavorite2.Click += new System.EventHandler(this.AddToFavorite);
            // 
            // btnAddToFavorite3
            // 
            resources.ApplyResources(this.btnAddToFavorite3, StringTable.ni(-593033455));
            this.btnAddToFavorite3.Name = StringTable.ni(-593033455);
            this.btnAddToFavorite3.UseVisualStyleBackColor = true;
            this.btnAddToFavorite3.EnabledChanged += new System.EventHandler(this.AddToFavorite_EnabledChanged);
            this.btnAddToFavorite3.Click += new System.EventHandler(this.AddToFavorite);
            // 
            // txtPanelMask
            // 
            this.panel1.SetColumnSpan(this.txtPanelMask, 3);
            resources.ApplyResources(this.txtPanelMask, StringTable.ni(-593035129));
            this.txtPanelMask.Name = StringTable.ni(-593035129);
            this.txtPanelMask.ReadOnly = true;
            // 
            // cmbMaskOne
            // 
            resources.ApplyResources(this.cmbMaskOne, StringTable.ni(-593033465));
            this.cmbMaskOne.FormattingEnabled = true;
            this.cmbMaskOne.Name = StringTable.ni(-593033465);
            this.cmbMaskOne.SelectionChangeCommitted += new System.EventHandler(this.InitializeCommboBock);
            this.cmbMaskOne.TextUpdate += new System.EventHandler(this.cmb_TextUpdate);
            this.cmbMaskOne.TextChanged += new System.EventHandler(this.cmb_TextChanged);
            this.cmbMaskOne.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmb_KeyPress);
            this.cmbMaskOne.Leave += new System.EventHandler(this.cmb_Leave);
            // 
            // txtMaskOne
            // 
            resources.ApplyResources(this.txtMaskOne, StringTable.ni(-593033365));
            this.txtMaskOne.Name = StringTable.ni(-593033365);
            this.txtMaskOne.TextChanged += new System.EventHandler(this.cmb_TextUpdate);
            // 
            // cmbMaskTwo
            // 
            resources.ApplyResources(this.cmbMaskTwo, StringTable.ni(-593033377));
            this.cmbMaskTwo.FormattingEnabled = true;
            this.cmbMaskTwo.Name = StringTable.ni(-593033377);
            this.cmbMaskTwo.SelectionChangeCommitted += new System.EventHandler(this.InitializeCommboBock);
            this.cmbMaskTwo.TextUpdate += new System.EventHandler(this.cmb_TextUpdate);
            this.cmbMaskTwo.TextChanged += new System.EventHandler(this.cmb_TextChanged);
            this.cmbMaskTwo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmb_KeyPress);
            this.cmbMaskTwo.Leave += new System.EventHandler(this.cmb_Leave);
            // 
            // txtMaskTwo
            // 
            resources.ApplyResources(this.txtMaskTwo, StringTable.ni(-593033405));
            this.txtMaskTwo.Name = StringTable.ni(-593033405);
            this.txtMaskTwo.TextChanged += new System.EventHandler(this.cmb_TextUpdate);
            // 
            // cmbMaskThree
            // 
            resources.ApplyResources(this.cmbMaskThree, StringTable.ni(-593034057));
            this.cmbMaskThree.FormattingEnabled = true;
            this.cmbMaskThree.Name = StringTable.ni(-593034057);
            this.cmbMaskThree.SelectionChangeCommitted += new System.EventHandler(this.InitializeCommboBock);
            this.cmbMaskThree.TextUpdate += new System.EventHandler(this.cmb_TextUpdate);
            this.cmbMaskThree.TextChanged += new System.EventHandler(this.cmb_TextChanged);
            this.cmbMaskThree.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmb_KeyPress);
            this.cmbMaskThree.Leave += new System.EventHandler(this.cmb_Leave);
            // 
            // cmbMaskFour
            // 
            resources.ApplyResources(this.cmbMaskFour, StringTable.ni(-593034085));
            this.cmbMaskFour.FormattingEnabled = true;
            this.cmbMaskFour.Name = StringTable.ni(-593034085);
            this.cmbMaskFour.SelectionChangeCommitted += new System.EventHandler(this.InitializeCommboBock);
            this.cmbMaskFour.TextUpdate += new System.EventHandler(this.cmb_TextUpdate);
            this.cmbMaskFour.TextChanged += new System.EventHandler(this.cmb_TextChanged);
            this.cmbMaskFour.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmb_KeyPress);
            this.cmbMaskFour.Leave += new System.EventHandler(this.cmb_Leave);
            // 
            // txtMaskThree
            // 
            resources.ApplyResources(this.txtMaskThree, StringTable.ni(-593034097));
            this.txtMaskThree.Name = StringTable.ni(-593034097);
            this.txtMaskThree.TextChanged += new System.EventHandler(this.cmb_TextUpdate);
            // 
            // txtMaskFour
            // 
            resources.ApplyResources(this.txtMaskFour, StringTable.ni(-593033997));
            this.txtMaskFour.Name = StringTable.ni(-593033997);
            this.txtMaskFour.TextChanged += new System.EventHandler(this.cmb_TextUpdate);
            // 
            // btnAddToFavorite4
            // 
            resources.ApplyResources(this.btnAddToFavorite4, StringTable.ni(-593034009));
            this.btnAddToFavorite4.Name = StringTable.ni(-593034009);
            this.btnAddToFavorite4.UseVisualStyleBackColor = true;
            this.btnAddToFavorite4.EnabledChanged += new System.EventHandler(this.AddToFavorite_EnabledChanged);
            this.btnAddToFavorite4.Click += new System.EventHandler(this.AddToFavorite);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, StringTable.ni(-593034035));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = StringTable.ni(-593034035);
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, StringTable.ni(-593034192));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = StringTable.ni(-593034192);
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // BaseWordZoneEditor
            // 
            resources.ApplyResources(this, StringTable.ni(-593032327));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.ni(-593034193);
            this.Shown += new System.EventHandler(this.RedirectCursorAfterPopup);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// A button's enabled state decides both the summary placeholder and whether OK may be
        /// enabled, so both are recomputed.
        /// </summary>
        void AddToFavorite_EnabledChanged(object sender, EventArgs e)
        {
            RefreshSummary();
            this.ValidInput();
        }

        /// <summary>
        /// Dispose frees only this container; InitializeComponent never assigns it, so it stays
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel panel1;
        private System.Windows.Forms.TextBox txtPanelMask;
        private System.Windows.Forms.ComboBox cmbMaskOne;
        private System.Windows.Forms.TextBox txtMaskOne;
        private System.Windows.Forms.ComboBox cmbMaskTwo;
        private System.Windows.Forms.TextBox txtMaskTwo;
        private System.Windows.Forms.ComboBox cmbMaskThree;
        private System.Windows.Forms.ComboBox cmbMaskFour;
        private System.Windows.Forms.TextBox txtMaskThree;
        private System.Windows.Forms.TextBox txtMaskFour;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnAddToFavorite4;
        private System.Windows.Forms.Button btnAddToFavorite3;
        private System.Windows.Forms.Button btnAddToFavorite1;
        private System.Windows.Forms.Button btnAddToFavorite2;

        /// <summary>
        /// Links a combo box to its own DataView and its add button. KeyIn is set by KeyPress and
        /// cleared at the end of each TextChanged.
        /// </summary>
        sealed class ComboBinding
        {
            public ComboBox ComboBox { get; }
            public DataView View { get; }
            public Button Add { get; }
            public bool KeyIn { get; set; }
            public ComboBinding(DataView view, Button add, ComboBox comboBox)
            {
                this.ComboBox = comboBox;
                this.View = view;
                this.Add = add;
                this.KeyIn = false;
            }
        }
        #endregion
    }
}
