using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Text cell of the skinned grids.
    /// </summary>
    public class CustomDataGridViewTextBoxCell : DataGridViewTextBoxCell
    {
    }

    /// <summary>
    /// Column of progress cells; each cell's Tag is "percent#label".
    /// </summary>
    public class CustomDataGridViewProgressBarColumn : DataGridViewImageColumn
    {
        public CustomDataGridViewProgressBarColumn()
        {
            this.CellTemplate = new CustomDataGridViewProgressBarCellEx();
            this.ReadOnly = true;
            this.DefaultCellStyle.NullValue = null;
        }
    }

    /// <summary>
    /// Column of check-box cells that the row selection ticks.
    /// </summary>
    public class CustomDataGridViewCheckBoxColumn2 : DataGridViewImageColumn
    {
        public CustomDataGridViewCheckBoxColumn2()
        {
            this.CellTemplate = new CustomDataGridViewCheckBoxCell();
            this.ReadOnly = true;
            this.DefaultCellStyle.NullValue = null;
        }
    }
}
