/*
 * A DataGridView that ignores key, wheel and mouse-button input while m_bIsAbleSelect is false;
 * WndProc checks that flag before passing those messages to the base grid. The container
 * constructor also applies a borderless-header, double-buffered look with row headers hidden.
 * SetStyle swaps the default row cell style.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;

namespace CommonCustomControlLib
{
    public class DataListView : DataGridView
    {

        /// <summary>
        /// Only SetStyle and the container constructor assign it; the parameterless constructor
        /// leaves it null.
        /// </summary>
        DataGridViewCellStyle mCommonStyle = null;

        /// <summary>
        /// Read by WndProc on every input message it filters; setting it to false makes the grid
        /// drop those messages.
        /// </summary>
        public bool m_bIsAbleSelect = true;
        public int m_nEmptyCount = 0;
        public int m_nBeforeWidth = 0;
        public bool m_bLockKeyDown = false;
        public DataListView() { InitializeComponent(); }

        /// <summary>
        /// Adding this grid to the container ties its disposal to that container. The styling below
        /// runs only for this constructor, not for the parameterless one.
        /// </summary>
        public DataListView(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();

            this.mCommonStyle = new System.Windows.Forms.DataGridViewCellStyle();

            this.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.ColumnHeadersDefaultCellStyle.Font = new Font("Tahoma", 8.0f);

            this.RowHeadersVisible = false;

            this.Invalidate();
        }

        /// <summary>
        /// Overloads Control.SetStyle by parameter type. The given style object itself becomes
        /// RowsDefaultCellStyle, and Refresh repaints the grid at once.
        /// </summary>
        public void SetStyle(DataGridViewCellStyle cellstyle)
        {
            mCommonStyle = cellstyle;
            this.RowsDefaultCellStyle = mCommonStyle;

            this.Refresh();

        }

        public bool m_bIsChoiceSelect = false;

        protected override void OnLostFocus(EventArgs e)
        {
            DataGridViewRow Row = CurrentRow;
            base.OnLostFocus(e);
        }

        protected override void OnBorderStyleChanged(EventArgs e)
        {
            // Clears the current row's highlight whenever the border style changes.
            base.OnBorderStyleChanged(e);
            if (CurrentRow != null)
                CurrentRow.Selected = false;
        }

        /// <summary>
        /// The six listed messages reach the base grid only while m_bIsAbleSelect is true. With it
        /// false, the grid ignores keys, wheel scrolling, left clicks and double clicks, and
        /// right-button presses. Every other message, such as painting, always passes through.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_KEYDOWN = 0x0100;
            const int WM_MOUSEWHEEL = 0x020A;
            const int WM_LBUTTONDBLCLK = 0x0203;
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_LBUTTONUP = 0x0202;
            const int WM_RBUTTONDOWN = 0x0204;

            switch (m.Msg)
            {
                //키누름
                case WM_KEYDOWN:
                    if (m_bIsAbleSelect == true)
                        base.WndProc(ref m);
                    break;
                case WM_MOUSEWHEEL:
                    if (m_bIsAbleSelect == true)
                        base.WndProc(ref m);
                    break;
                case WM_LBUTTONDBLCLK:
                    if (m_bIsAbleSelect == true)
                        base.WndProc(ref m);
                    break;
                case WM_LBUTTONDOWN:
                    if (m_bIsAbleSelect == true)
                        base.WndProc(ref m);
                    break;
                case WM_LBUTTONUP:
                    if (m_bIsAbleSelect == true)
                        base.WndProc(ref m);
                    break;
                case WM_RBUTTONDOWN:
                    if (m_bIsAbleSelect == true)
                        base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent before disposing the base grid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
