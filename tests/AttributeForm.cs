using System.Linq;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>Fills and closes the attribute form (FrmXrecord): one grid row per field, name then value.</summary>
    public static class AttributeForm
    {
        public static DataGridViewRow Row(Form form, string field) =>
            Ui.Find<DataGridView>(form, "DGVEditAttributes").Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == field);

        public static string Value(Form form, string field) => System.Convert.ToString(Row(form, field).Cells[1].Value);
        public static string Error(Form form, string field) => Row(form, field).Cells[1].ErrorText;

        /// <summary>Sets fields from name, value pairs.</summary>
        public static void Set(Form form, params string[] pairs)
        {
            for (int i = 0; i + 1 < pairs.Length; i += 2) Row(form, pairs[i]).Cells[1].Value = pairs[i + 1];
        }

        /// <summary>Clicks the field's value cell, picks the date in the picker shown over it and ends the cell's edit.</summary>
        public static void PickDate(Form form, string field, System.DateTime date)
        {
            var grid = Ui.Find<DataGridView>(form, "DGVEditAttributes");
            grid.CurrentCell = Row(form, field).Cells[1];
            Ui.Invoke(form, "DGVEditAttributes_CellClick", new DataGridViewCellEventArgs(1, grid.CurrentCell.RowIndex));
            grid.Controls.OfType<DateTimePicker>().Single().Value = date;
            grid.EndEdit();
        }

        public static void Submit(Form form) => Ui.Find<Button>(form, "btnSubmit").PerformClick();
        public static void Cancel(Form form) => Ui.Find<Button>(form, "btnCancel").PerformClick();

        /// <summary>A handler for Ui.Answer that sets the fields (name, value pairs) and presses Submit.</summary>
        public static System.Action<Form> Submitting(params string[] pairs) => f => { Set(f, pairs); Submit(f); };
    }
}
