using System.ComponentModel;

namespace Cellz
{
    /// <summary>
    /// One cell of the sheet: the text typed into it and the value it shows. The grid binds its
    /// editing box to Text and its shown text to Value, and hears of changes to both.
    /// </summary>
    public class Cell : INotifyPropertyChanged
    {
        internal readonly Sheet sheet;
        internal readonly address address;
        internal string text = "";
        internal string value = "";
        /// <summary>What the last recalculation found: the number the cell counts as in formulas
        /// (null for text), or the reason it shows #ERR.</summary>
        internal double? number;
        internal string error;

        internal Cell(Sheet sheet, address address)
        {
            this.sheet = sheet;
            this.address = address;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Typing text brings every shown value up to date.</summary>
        public string Text
        {
            get { return this.text; }
            set { this.sheet.typed(this, value); }
        }

        public string Value
        {
            get { return this.value; }
        }

        internal void setText(string newText)
        {
            if (newText == this.text) return;
            this.text = newText;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
        }

        internal void show(string shown)
        {
            if (shown == this.value) return;
            this.value = shown;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }
    }

    /// <summary>One grid row: its index, which the row header shows, and its cells, one a column.</summary>
    public class Row
    {
        internal Row(rowIndex index, Cell[] cells)
        {
            this.Index = index;
            this.Cells = cells;
        }

        public rowIndex Index { get; }

        public Cell[] Cells { get; }
    }
}
