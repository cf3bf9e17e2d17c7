/*
 * Runs a drop-down picker that lists words from a BaseWords source and returns the ID of the word
 * the user double-clicks. Only words with an ID below 1000 are shown. Typing in the filter box
 * narrows the list by a case-insensitive substring match. A double-click stores the chosen ID and
 * closes the drop-down through the editor service, after which the caller reads SelectedWord or
 * ResultString.
 */
namespace Classic.ConfigurationControl.Classic.Editor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using global::Classic.Utilities.Common;

    public class BaseWordSingleEditor : Form
    {
        protected BaseWords words;

        protected IWindowsFormsEditorService edSvc;

        /// <summary>
        /// Stays -1 until a double-click picks a word.
        /// </summary>
        int selectedWord;

        private IContainer components;

        private TextBox filterTB;

        private ListBox wordList;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseWordSingleEditor));
            this.filterTB = new System.Windows.Forms.TextBox();
            this.wordList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // filterTB
            // 
            resources.ApplyResources(this.filterTB, "filterTB");
            this.filterTB.Name = "filterTB";
            this.filterTB.TextChanged += new System.EventHandler(this.FilterTB_TextChanged);
            // 
            // wordList
            // 
            this.wordList.FormattingEnabled = true;
            resources.ApplyResources(this.wordList, "wordList");
            this.wordList.Name = "wordList";
            this.wordList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.WordList_MouseDoubleClick);
            // 
            // BaseWordSingleEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wordList);
            this.Controls.Add(this.filterTB);
            this.Name = "BaseWordSingleEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public BaseWordSingleEditor(BaseWords words, IWindowsFormsEditorService edSvc)
        {
            this.words = words;
            this.edSvc = edSvc;

            // Runs before InitializeComponent so SelectedWord reads -1 if the drop-down closes
            // without a pick.
            Selected(-1);

            InitializeComponent();

            // Sorted stays on, so every item added later, including filter results, is placed in
            // order by its display text.
            wordList.Sorted = true;
            wordList.Items.AddRange(Sort(words.GetAll()));
        }

        public int SelectedWord
        {
            get { return selectedWord; }
        }

        private void Selected(int value)
        {
            selectedWord = value;
        }

        public string ResultString
        {
            get
            {
                // For example, ID 12 gives the text "<12> " followed by words.GetWord(12).
                return string.Concat("<", SelectedWord.ToString(), "> ", words.GetWord(SelectedWord));
            }
        }

        /// <summary>
        /// Filters rather than orders, keeping words with an ID below 1000 in their input order;
        /// the ListBox does the ordering.
        /// </summary>
        private BaseWord[] Sort(BaseWord[] array)
        {
            List<BaseWord> back = new List<BaseWord>();

            foreach (var item in array)
            {
                if (item.ID < 1000)
                {
                    back.Add(item);
                }
            }

            return back.ToArray();
        }

        private void FilterTB_TextChanged(object sender, EventArgs e)
        {
            var words = Sort(this.words.GetAll());
            wordList.Items.Clear();

            foreach (var item in words)
            {
                // Upper-casing both sides makes the match case-insensitive, and an empty filter
                // matches every word.
                if (item.Word.ToUpper().Contains(filterTB.Text.ToUpper()))
                {
                    wordList.Items.Add(item);
                }
            }
        }

        private void WordList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click on empty space with no selected item leaves the current choice and
            // keeps the drop-down open.
            if (wordList.SelectedIndex == -1)
            {
                return;
            }

            Selected(((BaseWord)wordList.SelectedItem).ID);

            edSvc.CloseDropDown();
        }
    }
}
