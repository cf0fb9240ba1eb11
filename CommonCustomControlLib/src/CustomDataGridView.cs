/*
 * Extends the WinForms DataGridView so that an integer style code decides its whole column layout.
 * The constructor turns on double buffering, hides the built-in scroll bars and fetches the object
 * returned by Language.GetInstance. GetMax, GetMin and GetValue read the grid's internal vertical
 * scroll bar, and SetValue turns a scroll position back into a first visible row. Assigning Style
 * first applies one shared appearance and stores the code, then clears and rebuilds the columns
 * for codes that have a case; other codes leave the existing columns in place. Only codes 14 and
 * 15 read header captions through the language object.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using CommonLib;

namespace CommonCustomControlLib
{
    /// <summary>
    /// The only state added to the base grid is the language object and the last style code; rows
    /// and cell values are left entirely to callers.
    /// </summary>
    public class CustomDataGridView : DataGridView 
    {
        /// <summary>
        /// Set once in the constructor and read only while captions for styles 14 and 15 are built.
        /// Captions are resolved at the moment Style is assigned, so a later language change shows
        /// in the headers only after Style is assigned again.
        /// </summary>
        private CommonLib.Language CommonLanguage;

        /// <summary>
        /// Prepares painting and scrolling behaviour only; no columns exist until Style is assigned
        /// a code that has a case.
        /// </summary>
        public CustomDataGridView()
        {
            // Double buffering paints into an off-screen buffer first, which cuts flicker when
            // many cells, such as progress cells, repaint often.
            this.DoubleBuffered = true;
            // The built-in bars are hidden, so scroll range and position are reached through
            // GetMax, GetMin, GetValue and SetValue instead.
            this.ScrollBars = ScrollBars.None;

            // The language object must exist before any Style assignment, because styles 14 and 15
            // call GetText on it while building headers.
            CommonLanguage = CommonLib.Language.GetInstance();
         }

        /// <summary>
        /// Returns the Maximum of the grid's internal vertical scroll bar, the upper end of the
        /// range GetValue moves within. Together with GetMin it lets a caller size its own scroll
        /// control to match the grid while the grid's bars are hidden.
        /// </summary>
        public Int32 GetMax()
        {
            return this.VerticalScrollBar.Maximum;
        }

        /// <summary>
        /// Returns the lower end of the internal vertical scroll bar's range, the counterpart of
        /// GetMax.
        /// </summary>
        public Int32 GetMin()
        {
            return this.VerticalScrollBar.Minimum;
        }

        /// <summary>
        /// Returns the current position of the internal vertical scroll bar, a value between GetMin
        /// and GetMax; it is in scroll units, not a row index.
        /// </summary>
        public int GetValue()
        {
            return this.VerticalScrollBar.Value;
        }

        /// <summary>
        /// Scrolls by turning a scroll position into a row index with integer division by 24 and
        /// making that row the first one shown. Example: 50 gives 50 / 24 = 2, so row 2 moves to
        /// the top; 23 gives 0; a negative value such as -30 gives -1, because C# integer division
        /// truncates toward zero.
        /// </summary>
        public void SetValue(Int32 val)
        {
            // Only ArgumentOutOfRangeException is absorbed, and when it is the scroll position
            // stays where it was; any other exception thrown by the row setter reaches the caller.
            try
            {
                // A value of zero takes the second branch and sets row 0 directly.
                if (val != 0)
                {
                    // An index below zero or past the last row makes the grid throw
                    // ArgumentOutOfRangeException, which the catch below absorbs.
                    this.FirstDisplayedScrollingRowIndex = val / 24;
                }
                else
                {
                    this.FirstDisplayedScrollingRowIndex = 0;
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Last code given to Style. It starts at 0, which matches no case, until Style is first
        /// assigned.
        /// </summary>
        private Int32 _Style;
        /// <summary>
        /// Integer code that selects one of the fixed column layouts built in the setter.
        /// </summary>
        public Int32 Style
        {
            // Returns the stored code without checking the columns, so code that edits Columns
            // directly after an assignment leaves this value describing a layout that no longer
            // matches.
            get
            {
                return _Style;
            }
            // Every assignment runs the whole setup, even when the same code is assigned again, so
            // reassigning a code rebuilds its columns from scratch. The shared appearance below is
            // applied before the switch, so even a code with no case, such as 1 or 7, still
            // changes colors, header height and selection mode.
            set
            {
                // Header visual styles have to be off, otherwise the system theme draws the
                // headers and the LightGray back color set next is not shown.
                this.EnableHeadersVisualStyles = false;
                this.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
                // Selected cells draw with an RGB 31, 141, 226 background and white text; because
                // of FullRowSelect below, the whole selected row takes these colors.
                this.DefaultCellStyle.SelectionBackColor = Color.FromArgb(31, 141, 226);
                this.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
                // Row headers are hidden, so no selector strip sits to the left of the first
                // column built in each case.
                this.RowHeadersVisible = false;
                // The mode is set to EnableResizing before the height is assigned, so the fixed
                // height applies even if the mode was left at AutoSize elsewhere. DisableResizing
                // afterwards keeps the 29-pixel height and stops the user from dragging it.
                this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
                this.ColumnHeadersHeight = 29;
                this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                // Fill mode makes the visible columns share the grid's client width; every Width
                // assignment in the cases below is made while this mode is already on.
                this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                // Clicking any cell selects its whole row.
                this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                // The code is stored before the switch, so Style already reports the new value
                // while columns are rebuilt, and still reports it if building a column throws.
                _Style = value;

                // Cases 2 to 6 and 8 to 15 each clear the columns and build a fixed set. Case 7
                // has an empty body and any other value matches no case, so in both situations the
                // columns already present stay as they were.
                switch (_Style)
                {
                        // ListBox Style
                    case 2:
                    {
                        // Clearing the columns also removes the rows, because a grid cannot hold
                        // rows without columns; any rows added directly have to be added again
                        // after a Style assignment.
                        this.Columns.Clear();
                         
                        // Six columns: a check-box column, a radio-button column, two text
                        // columns, a progress-bar column and a last text column, at indices 0 to 5
                        // in the Add order below.
                        CustomDataGridViewCheckBoxColumn 
                            No = new CustomDataGridViewCheckBoxColumn();
                        CustomDataGridViewRadioButtonColumn
                            Select = new CustomDataGridViewRadioButtonColumn();
                        CustomDataGridViewTextBoxColumn 
                            Device = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Version = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewProgressBarColumn  
                            Progress = new CustomDataGridViewProgressBarColumn();
                        CustomDataGridViewTextBoxColumn
                            Status = new CustomDataGridViewTextBoxColumn();

                        // Each column's own HeaderCell style and DefaultCellStyle get the
                        // alignment, so headers and cells are centered whatever the grid-wide
                        // defaults say.
                        No.HeaderCell.Style.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;
 
                        Select.HeaderCell.Style.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Device.HeaderCell.Style.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Version.HeaderCell.Style.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Progress.HeaderCell.Style.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.HeaderCell.Style.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        // Cell alignment is set per column, separately from the header alignment
                        // above; both are needed to center header text and cell content.
                        No.DefaultCellStyle.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Select.DefaultCellStyle.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Device.DefaultCellStyle.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Version.DefaultCellStyle.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Progress.DefaultCellStyle.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.DefaultCellStyle.Alignment = 
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions in this case are fixed English strings, unlike cases 14 and 15,
                        // which look them up through the language object.
                        No.HeaderText = "Select";
                        Select.HeaderText = "Select";
                        Device.HeaderText = "Device";
                        Version.HeaderText = "Version";
                        Progress.HeaderText = "Progress";
                        Status.HeaderText = "Status";

                        // Every column, the check-box and radio-button ones included, is
                        // read-only, so the user cannot change cells through the grid's normal
                        // editing; changed values have to come from code.
                        No.ReadOnly = true;
                        Select.ReadOnly = true;
                        Device.ReadOnly = true;
                        Version.ReadOnly = true;
                        Progress.ReadOnly = true;
                        Status.ReadOnly = true;

                        // The Add order fixes the column indices that the Width lines below rely
                        // on; moving an Add changes which column receives which width.
                        this.Columns.Add(No);
                        this.Columns.Add(Select);
                        this.Columns.Add(Device);
                        this.Columns.Add(Version);
                        this.Columns.Add(Progress);
                        this.Columns.Add(Status);

                        // Assigned widths sum to 85 + 85 + 126 + 133 + 275 + 76 = 780 pixels.
                        this.Columns[0].Width = 85;
                        this.Columns[1].Width = 85;
                        this.Columns[2].Width = 126;
                        this.Columns[3].Width = 133;  
                        this.Columns[4].Width = 275; 
                        this.Columns[5].Width = 76;  

                        // Dispose is called on each local reference only after its column has been
                        // added and sized; the local names are not used again, and the columns are
                        // reached afterwards through Columns.
                        No.Dispose();
                        Select.Dispose();
                        Device.Dispose();
                        Version.Dispose();
                        Progress.Dispose();
                        Status.Dispose();
                    }
                        break;
                        // Device Firmware Upgrade Style
                    case 3:
                    {
                        // Same as case 2 without the radio-button column: a check-box column, then
                        // text, text, progress bar and text, at indices 0 to 4.
                        this.Columns.Clear();

                        CustomDataGridViewCheckBoxColumn
                            Select = new CustomDataGridViewCheckBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Device = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Version = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewProgressBarColumn
                            Progress = new CustomDataGridViewProgressBarColumn();
                        CustomDataGridViewTextBoxColumn
                            Status = new CustomDataGridViewTextBoxColumn();

                        // Headers and cells of all five columns are centered, matching case 2.
                        Select.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Device.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Version.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Progress.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Select.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Device.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Version.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Progress.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions are fixed English strings, the same as the matching columns of
                        // case 2.
                        Select.HeaderText = "Select";
                        Device.HeaderText = "Device";
                        Version.HeaderText = "Version";
                        Progress.HeaderText = "Progress";
                        Status.HeaderText = "Status";

                        // All five columns are read-only, so the check box can only be changed by
                        // code.
                        Select.ReadOnly = true;
                        Device.ReadOnly = true;
                        Version.ReadOnly = true;
                        Progress.ReadOnly = true;
                        Status.ReadOnly = true;

                        // Add order gives the check-box column index 0 and the progress column
                        // index 3.
                        this.Columns.Add(Select);
                        this.Columns.Add(Device);
                        this.Columns.Add(Version);
                        this.Columns.Add(Progress);
                        this.Columns.Add(Status);

                        // Case 2's widths with the 85-pixel radio column removed: 85 + 126 + 133 +
                        // 275 + 76 = 695.
                        this.Columns[0].Width = 85;
                        this.Columns[1].Width = 126;
                        this.Columns[2].Width = 133;
                        this.Columns[3].Width = 275;
                        this.Columns[4].Width = 76;

                        // Local references are disposed after all columns are added and sized; the
                        // columns stay in Columns.
                        Select.Dispose();
                        Device.Dispose();
                        Version.Dispose();
                        Progress.Dispose();
                        Status.Dispose();
                    }
                        break;
                        // Search User Style
                    case 4:
                    {
                        // Four columns: a check-box column at index 0 followed by three text
                        // columns.
                        this.Columns.Clear();

                        CustomDataGridViewCheckBoxColumn
                            No = new CustomDataGridViewCheckBoxColumn();
                        // Inside this block the local variable Name hides the control's inherited
                        // Name property, so Name here refers to the new column and not to the
                        // grid.
                        CustomDataGridViewTextBoxColumn
                            Name = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Group = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Email = new CustomDataGridViewTextBoxColumn();

                        // Every header and cell in this layout is centered.
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Group.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Email.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Group.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Email.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // The check-box column is captioned Select and the three text columns
                        // Name, Group and E-mail Address.
                        No.HeaderText = "Select";
                        Name.HeaderText = "Name";
                        Group.HeaderText = "Group";
                        Email.HeaderText = "E-mail Address";

                        // All four columns are read-only, including the check-box column.
                        No.ReadOnly = true;
                        Name.ReadOnly = true;
                        Group.ReadOnly = true;
                        Email.ReadOnly = true;

                        // Add order puts the check box at index 0 and the e-mail column at index
                        // 3.
                        this.Columns.Add(No);
                        this.Columns.Add(Name);
                        this.Columns.Add(Group);
                        this.Columns.Add(Email);

                        // Widths 40 + 86 + 86 + 145 = 357 pixels.
                        this.Columns[0].Width = 40;
                        this.Columns[1].Width = 86;
                        this.Columns[2].Width = 86;
                        this.Columns[3].Width = 145;

                        // The local references are disposed once the columns are in place.
                        No.Dispose();
                        Name.Dispose();
                        Group.Dispose();
                        Email.Dispose();
                    }
                        break;
                        // Search Device Style
                    case 5:
                    {
                        // Seven text columns only; this layout has no check-box or progress
                        // column.
                        this.Columns.Clear();

                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Model = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn 
                            IP = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Mac = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            DevPort = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            HttpPort = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Status = new CustomDataGridViewTextBoxColumn();

                        // Headers and cells of all seven columns are centered.
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Model.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        IP.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Mac.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        DevPort.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        HttpPort.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Model.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        IP.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Mac.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        DevPort.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        HttpPort.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions are fixed English strings; the column objects and captions
                        // share the same order.
                        No.HeaderText = "No";
                        Model.HeaderText = "Model";
                        IP.HeaderText = "IP";
                        Mac.HeaderText = "MAC Address";
                        DevPort.HeaderText = "Device Port";
                        HttpPort.HeaderText = "HTTP Port";
                        Status.HeaderText = "Status";

                        // All seven columns are read-only.
                        No.ReadOnly = true;
                        Model.ReadOnly = true;
                        IP.ReadOnly = true;
                        Mac.ReadOnly = true;
                        DevPort.ReadOnly = true;
                        HttpPort.ReadOnly = true;
                        Status.ReadOnly = true;

                        // Add order gives indices 0 to 6, from No through Status.
                        this.Columns.Add(No);
                        this.Columns.Add(Model);
                        this.Columns.Add(IP);
                        this.Columns.Add(Mac);
                        this.Columns.Add(DevPort);
                        this.Columns.Add(HttpPort);
                        this.Columns.Add(Status);

                        // Widths 38, 120, 120, 155, 94, 81 and 81, summing to 689 pixels.
                        this.Columns[0].Width = 38;
                        this.Columns[1].Width = 120;
                        this.Columns[2].Width = 120;
                        this.Columns[3].Width = 155;
                        this.Columns[4].Width = 94;
                        this.Columns[5].Width = 81;
                        this.Columns[6].Width = 81;

                        // Local references are disposed after all seven columns are added and
                        // sized.
                        No.Dispose();
                        Model.Dispose();
                        IP.Dispose();
                        Mac.Dispose();
                        DevPort.Dispose();
                        HttpPort.Dispose();
                        Status.Dispose();
                    }
                        break;
                    // Search Storage Style
                    case 6:
                    {
                        // Four text columns, No, Model, IP and Status: case 5 without its MAC
                        // address and two port columns.
                        this.Columns.Clear();

                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Model = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            IP = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Status = new CustomDataGridViewTextBoxColumn();

                        // Headers and cells of all four columns are centered.
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Model.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        IP.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Model.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        IP.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions are fixed English strings matching case 5's.
                        No.HeaderText = "No";
                        Model.HeaderText = "Model";
                        IP.HeaderText = "IP";
                        Status.HeaderText = "Status";

                        // All four columns are read-only.
                        No.ReadOnly = true;
                        Model.ReadOnly = true;
                        IP.ReadOnly = true;
                        Status.ReadOnly = true;

                        // Add order gives No index 0 and Status index 3.
                        this.Columns.Add(No);
                        this.Columns.Add(Model);
                        this.Columns.Add(IP);
                        this.Columns.Add(Status);

                        // The first three widths match case 5, and the last column gets 155: 38 +
                        // 120 + 120 + 155 = 433.
                        this.Columns[0].Width = 38;
                        this.Columns[1].Width = 120;
                        this.Columns[2].Width = 120;
                        this.Columns[3].Width = 155;

                        // The local references are disposed once the columns are added.
                        No.Dispose();
                        Model.Dispose();
                        IP.Dispose();
                        Status.Dispose();
                    }
                        break;
                        // Search Network Style
                    case 8:
                    {
                        // Four text columns: No, IP, Port and Status.
                        this.Columns.Clear();

                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            IP = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Port = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Status = new CustomDataGridViewTextBoxColumn();

                        // Headers and cells of all four columns are centered.
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        IP.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Port.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Status.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        IP.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Port.DefaultCellStyle.Alignment =
                             DataGridViewContentAlignment.MiddleCenter;

                        Status.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions are fixed English strings.
                        No.HeaderText = "No";
                        IP.HeaderText = "IP";
                        Port.HeaderText = "Port";
                        Status.HeaderText = "Status";

                        // All four columns are read-only.
                        No.ReadOnly = true;
                        IP.ReadOnly = true;
                        Port.ReadOnly = true;
                        Status.ReadOnly = true;

                        // Add order gives indices 0 to 3 in caption order.
                        this.Columns.Add(No);
                        this.Columns.Add(IP);
                        this.Columns.Add(Port);
                        this.Columns.Add(Status);

                        // Widths 38 + 120 + 120 + 120 = 398 pixels.
                        this.Columns[0].Width = 38;
                        this.Columns[1].Width = 120;
                        this.Columns[2].Width = 120;
                        this.Columns[3].Width = 120;

                        // Local references are disposed after the columns are added and sized.
                        No.Dispose();
                        IP.Dispose();
                        Port.Dispose();
                        Status.Dispose();
                    }
                        break;

                        // PTZ Preset Style
                    case 9:
                    {
                        // Five text columns: a number, a name and three columns captioned Pan,
                        // Tilt and Zoom.
                        this.Columns.Clear();

                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        // As in case 4, the local Name hides the grid's inherited Name property
                        // inside this block.
                        CustomDataGridViewTextBoxColumn
                            Name = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Pan = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Tilt = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Zoom = new CustomDataGridViewTextBoxColumn();

                        // Headers and cells of all five columns are centered.
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Pan.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Tilt.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Zoom.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Pan.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Tilt.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Zoom.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions are fixed English strings.
                        No.HeaderText = "No";
                        Name.HeaderText = "Name";
                        Pan.HeaderText = "Pan";
                        Tilt.HeaderText = "Tilt";
                        Zoom.HeaderText = "Zoom";

                        // All five columns are read-only.
                        No.ReadOnly = true;
                        Name.ReadOnly = true;
                        Pan.ReadOnly = true;
                        Tilt.ReadOnly = true;
                        Zoom.ReadOnly = true;

                        // Add order gives No index 0 and Zoom index 4.
                        this.Columns.Add(No);
                        this.Columns.Add(Name);
                        this.Columns.Add(Pan);
                        this.Columns.Add(Tilt);
                        this.Columns.Add(Zoom);

                        // One 38-pixel column then four of 70 pixels: 318 in all.
                        this.Columns[0].Width = 38;
                        this.Columns[1].Width = 70;
                        this.Columns[2].Width = 70;
                        this.Columns[3].Width = 70;
                        this.Columns[4].Width = 70;

                        // The local references are disposed once the columns are added.
                        No.Dispose();
                        Name.Dispose();
                        Pan.Dispose();
                        Tilt.Dispose();
                        Zoom.Dispose();
                    }
                        break;

                        // Search Layout Style
                    case 10:
                    {
                        // Two text columns, No and Name; cases 10 and 11 build identical layouts.
                        this.Columns.Clear();

                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        // The local Name hides the grid's inherited Name property inside this
                        // block.
                        CustomDataGridViewTextBoxColumn
                            Name = new CustomDataGridViewTextBoxColumn();

                        // Headers and cells of both columns are centered.
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Captions are fixed English strings.
                        No.HeaderText = "No";
                        Name.HeaderText = "Name";

                        // Both columns are read-only.
                        No.ReadOnly = true;
                        Name.ReadOnly = true;

                        this.Columns.Add(No);
                        this.Columns.Add(Name);

                        // Widths 40 + 80 = 120 pixels.
                        this.Columns[0].Width = 40;
                        this.Columns[1].Width = 80;

                        // Local references are disposed after both columns are added.
                        No.Dispose();
                        Name.Dispose();
                    }
                        break;

                        // Search ePTZ Style
                    case 11:
                    {
                        // Same columns, captions, alignment and widths as case 10; only the stored
                        // Style value differs.
                        this.Columns.Clear();

                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        // As in case 10, the local Name hides the grid's inherited Name property
                        // here.
                        CustomDataGridViewTextBoxColumn
                            Name = new CustomDataGridViewTextBoxColumn();

                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        Name.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        No.HeaderText = "No";
                        Name.HeaderText = "Name";

                        No.ReadOnly = true;
                        Name.ReadOnly = true;

                        this.Columns.Add(No);
                        this.Columns.Add(Name);

                        // Widths 40 + 80 = 120 pixels, the same as case 10.
                        this.Columns[0].Width = 40;
                        this.Columns[1].Width = 80;

                        No.Dispose();
                        Name.Dispose();
                    }
                       break;

                        //PTZ Preset Coordinate Style
                   case 12:
                        {
                            // Five text columns: a number, a device with its preset, and a second
                            // device and preset pair.
                            this.Columns.Clear();

                            CustomDataGridViewTextBoxColumn
                                No = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                                Device = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                                Preset = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                                LinkedDevice = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                                LinkedPreset = new CustomDataGridViewTextBoxColumn();
                            
                            // Headers and cells of all five columns are centered.
                            No.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Device.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Preset.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            LinkedDevice.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            LinkedPreset.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;

                            No.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Device.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Preset.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            LinkedDevice.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            LinkedPreset.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;

                            // Captions are fixed strings set directly rather than looked up.
                            No.HeaderText = "No";
                            Device.HeaderText = "Device / Camera";
                            Preset.HeaderText = "Preset";
                            LinkedDevice.HeaderText = "Lnked Device / Camera";
                            LinkedPreset.HeaderText = "Linked Preset";

                            // All five columns are read-only.
                            No.ReadOnly = true;
                            Device.ReadOnly = true;
                            Preset.ReadOnly = true;
                            LinkedDevice.ReadOnly = true;
                            LinkedPreset.ReadOnly = true;

                            // Add order gives No index 0 and the second preset column index 4.
                            this.Columns.Add(No);
                            this.Columns.Add(Device);
                            this.Columns.Add(Preset);
                            this.Columns.Add(LinkedDevice);
                            this.Columns.Add(LinkedPreset);

                            // Widths 38 + 4 × 70 = 318 pixels, the same as case 9.
                            this.Columns[0].Width = 38;
                            this.Columns[1].Width = 70;
                            this.Columns[2].Width = 70;
                            this.Columns[3].Width = 70;
                            this.Columns[4].Width = 70;

                            // The local references are disposed once the columns are added.
                            No.Dispose();
                            Device.Dispose();
                            Preset.Dispose();
                            LinkedDevice.Dispose();
                            LinkedPreset.Dispose();
                        }
                        break;

                        // Search Group Style
                    case 13:
                        {
                            // A check-box column followed by one Name text column.
                            this.Columns.Clear();

                            CustomDataGridViewCheckBoxColumn
                                Select = new CustomDataGridViewCheckBoxColumn();
                            // The local Name hides the grid's inherited Name property inside this
                            // block.
                            CustomDataGridViewTextBoxColumn
                                Name = new CustomDataGridViewTextBoxColumn();

                            // Headers and cells of both columns are centered.
                            Select.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;

                            Name.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;

                            Select.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;

                            Name.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;

                            // The empty caption leaves the check-box column's header blank.
                            Select.HeaderText = "";
                            Name.HeaderText = "Name";

                            // Both columns are read-only, so the check box is changed only from
                            // code.
                            Select.ReadOnly = true;
                            Name.ReadOnly = true;

                            this.Columns.Add(Select);
                            this.Columns.Add(Name);

                            // Widths 40 + 200 = 240 pixels.
                            this.Columns[0].Width = 40;
                            this.Columns[1].Width = 200;

                            // Local references are disposed after both columns are added and
                            // sized.
                            Select.Dispose();
                            Name.Dispose();
                        }
                        break;

                    // Smart Search Step1 Style
                    case 14:
                        {
                            // Eight columns: a check-box column at index 0, five text columns, a
                            // progress-bar column at index 6 and a text column at index 7.
                            this.Columns.Clear();

                            CustomDataGridViewCheckBoxColumn
                              AllSelection = new CustomDataGridViewCheckBoxColumn();
                            CustomDataGridViewTextBoxColumn
                              No = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                              Stream = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                              StorageName = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                              StartTime = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewTextBoxColumn
                              EndTime = new CustomDataGridViewTextBoxColumn();
                            CustomDataGridViewProgressBarColumn
                              Progress = new CustomDataGridViewProgressBarColumn();
                            CustomDataGridViewTextBoxColumn
                                Status = new CustomDataGridViewTextBoxColumn();

                            // All headers in this layout are centered.
                            AllSelection.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            No.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Stream.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            StorageName.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            StartTime.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            EndTime.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Progress.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Status.HeaderCell.Style.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;


                            // Cell alignment is centered for the first seven columns; the last one
                            // differs below.
                            AllSelection.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            No.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Stream.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            StorageName.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            StartTime.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            EndTime.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            Progress.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleCenter;
                            // The last column is the only one in this file whose cells are aligned
                            // middle-left instead of centered; its header stays centered.
                            Status.DefaultCellStyle.Alignment =
                                DataGridViewContentAlignment.MiddleLeft;

                            // Captions come from CommonLanguage.GetText with the keys shown and
                            // are looked up once, at this assignment. The check-box and last
                            // columns get empty captions, and the progress column carries the
                            // IDS_CMS_STATUS text.
                            AllSelection.HeaderText = "";
                            No.HeaderText = CommonLanguage.GetText("IDS_CMS_NO");
                            Stream.HeaderText = CommonLanguage.GetText("IDS_CMS_CAMERA");
                            StorageName.HeaderText = CommonLanguage.GetText("IDS_CMS_STORAGE");
                            StartTime.HeaderText = CommonLanguage.GetText("IDS_CMS_EVENT_STARTTIME");
                            EndTime.HeaderText = CommonLanguage.GetText("IDS_CMS_EVENT_ENDTIME");
                            Progress.HeaderText = CommonLanguage.GetText("IDS_CMS_STATUS");
                            Status.HeaderText = "";

                            // All eight columns are read-only, the check-box column included.
                            AllSelection.ReadOnly = true;
                            No.ReadOnly = true;
                            Stream.ReadOnly = true;
                            StorageName.ReadOnly = true;
                            StartTime.ReadOnly = true;
                            EndTime.ReadOnly = true;
                            Progress.ReadOnly = true;
                            Status.ReadOnly = true;

                            // Add order fixes the indices 0 to 7 used by the widths below.
                            this.Columns.Add(AllSelection);
                            this.Columns.Add(No);
                            this.Columns.Add(Stream);
                            this.Columns.Add(StorageName);
                            this.Columns.Add(StartTime);
                            this.Columns.Add(EndTime);
                            this.Columns.Add(Progress);
                            this.Columns.Add(Status);

                            // Widths 15, 40, 180, 70, 85, 85, 120 and 70, totaling 665 pixels; the
                            // first column is only 15 pixels wide.
                            this.Columns[0].Width = 15;
                            this.Columns[1].Width = 40;
                            this.Columns[2].Width = 180;
                            this.Columns[3].Width = 70;
                            this.Columns[4].Width = 85;
                            this.Columns[5].Width = 85;
                            this.Columns[6].Width = 120;
                            this.Columns[7].Width = 70;

                            // The local references are disposed after all eight columns are added
                            // and sized.
                            AllSelection.Dispose();
                            No.Dispose();
                            Stream.Dispose();
                            StorageName.Dispose();
                            StartTime.Dispose();
                            EndTime.Dispose();
                            Progress.Dispose();
                            Status.Dispose();
                        }
                        break;

                    // inquiry data backup
                    case 15:
                    {
                        // Fourteen columns, the most of any case, and the only layout in this file
                        // whose columns get Name and DataPropertyName values.
                        Columns.Clear();

                        // This first column is created as CustomDataGridViewCheckBoxColumn2,
                        // whereas every other check-box column in this file is a
                        // CustomDataGridViewCheckBoxColumn.
                        CustomDataGridViewCheckBoxColumn2
                            AllSelection = new CustomDataGridViewCheckBoxColumn2();
                        CustomDataGridViewTextBoxColumn
                            No = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Stream = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            StorageName = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            StartTime = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            EndTime = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewProgressBarColumn
                            Progress = new CustomDataGridViewProgressBarColumn();
                        CustomDataGridViewTextBoxColumn
                            Status = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Date = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Time = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            UID = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Type = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            Key = new CustomDataGridViewTextBoxColumn();
                        CustomDataGridViewTextBoxColumn
                            BackupStatus = new CustomDataGridViewTextBoxColumn();

                        // Every header of the fourteen columns is centered.
                        AllSelection.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        No.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Stream.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        StorageName.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        StartTime.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        EndTime.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Progress.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Status.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Date.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Time.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        UID.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Type.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Key.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        BackupStatus.HeaderCell.Style.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Every column's cells are set to centered here, though three of these
                        // styles are replaced further down.
                        AllSelection.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        No.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Stream.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        StorageName.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        StartTime.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        EndTime.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Progress.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Status.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Date.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Time.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        UID.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Type.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        Key.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;
                        BackupStatus.DefaultCellStyle.Alignment =
                            DataGridViewContentAlignment.MiddleCenter;

                        // Nine captions are looked up through the language object and five are
                        // empty. Both the Progress and BackupStatus columns show the
                        // IDS_CMS_STATUS text.
                        AllSelection.HeaderText = "";
                        No.HeaderText = CommonLanguage.GetText("IDS_CMS_NO");
                        Stream.HeaderText = CommonLanguage.GetText("IDS_CMS_CAMERA");
                        StorageName.HeaderText = CommonLanguage.GetText("IDS_CMS_STORAGE");
                        StartTime.HeaderText = CommonLanguage.GetText("IDS_CMS_EVENT_STARTTIME");
                        EndTime.HeaderText = CommonLanguage.GetText("IDS_CMS_EVENT_ENDTIME");
                        Progress.HeaderText = CommonLanguage.GetText("IDS_CMS_STATUS");
                        Date.HeaderText = "";
                        // The caption joins two looked-up texts, the second in square brackets
                        // with no space: if the two keys return A and B, the header reads A[B].
                        Time.HeaderText = CommonLanguage.GetText("IDS_CMS_EVENT_STARTTIME") + "[" + CommonLanguage.GetText("IDS_CMS_BACKUP") + "]";
                        Status.HeaderText = "";
                        UID.HeaderText = "";
                        Type.HeaderText = CommonLanguage.GetText("IDS_CMS_TYPE3");
                        Key.HeaderText = "";
                        BackupStatus.HeaderText = CommonLanguage.GetText("IDS_CMS_STATUS");

                        // Name is the key for lookups such as Columns["KEY"], which returns the
                        // Key column at index 12, so callers can reach a column by string instead
                        // of by index.
                        AllSelection.Name = "1";
                        No.Name = "2";
                        Stream.Name = "BACKUP_FILENAME";
                        StorageName.Name = "BACKUP_PATH";
                        StartTime.Name = "REC_STARTTIME_DATETIME";
                        EndTime.Name = "REC_ENDTIME_DATETIME";
                        Progress.Name = "7";
                        Date.Name = "8";
                        Time.Name = "BACKUP_STARTTIME";
                        Status.Name = "REC_PROGRESS";
                        UID.Name = "CHANNEL_UID";
                        Type.Name = "BACKUP_TYPE";
                        Key.Name = "KEY";
                        BackupStatus.Name = "BACKUP_STATUS";

                        // DataPropertyName ties each column to the data-source field with that
                        // string once DataSource is set, and each column uses the same string for
                        // both properties. By field, the Stream column reads BACKUP_FILENAME,
                        // StorageName reads BACKUP_PATH and Status reads REC_PROGRESS.
                        AllSelection.DataPropertyName = "1";
                        No.DataPropertyName = "2";
                        Stream.DataPropertyName = "BACKUP_FILENAME";
                        StorageName.DataPropertyName = "BACKUP_PATH";
                        StartTime.DataPropertyName = "REC_STARTTIME_DATETIME";
                        EndTime.DataPropertyName = "REC_ENDTIME_DATETIME";
                        Progress.DataPropertyName = "7";
                        Date.DataPropertyName = "8";
                        Time.DataPropertyName = "BACKUP_STARTTIME";
                        Status.DataPropertyName = "REC_PROGRESS";
                        UID.DataPropertyName = "CHANNEL_UID";
                        Type.DataPropertyName = "BACKUP_TYPE";
                        Key.DataPropertyName = "KEY";
                        BackupStatus.DataPropertyName = "BACKUP_STATUS";

                        // These lines replace the DefaultCellStyle objects given MiddleCenter
                        // alignment above, so StartTime, EndTime and Time have no alignment of
                        // their own and take it from the grid's default cell style. Quoting each
                        // slash makes it literal, so the separator stays a slash in any culture;
                        // the format is applied only when a cell holds a formattable value such as
                        // a DateTime.
                        StartTime.DefaultCellStyle = new DataGridViewCellStyle() { Format = "yyyy'/'MM'/'dd HH:mm:ss" };
                        EndTime.DefaultCellStyle = new DataGridViewCellStyle() { Format = "yyyy'/'MM'/'dd HH:mm:ss" };
                        Time.DefaultCellStyle = new DataGridViewCellStyle() { Format = "yyyy'/'MM'/'dd HH:mm:ss" };

                        // Date and Time are added before Status, giving 0 AllSelection, 1 No, 2
                        // Stream, 3 StorageName, 4 StartTime, 5 EndTime, 6 Progress, 7 Date, 8
                        // Time, 9 Status, 10 UID, 11 Type, 12 Key, 13 BackupStatus, which is not
                        // the order the variables were created in.
                        this.Columns.Add(AllSelection);
                        this.Columns.Add(No);
                        this.Columns.Add(Stream);
                        this.Columns.Add(StorageName);
                        this.Columns.Add(StartTime);
                        this.Columns.Add(EndTime);
                        this.Columns.Add(Progress);
                        this.Columns.Add(Date);
                        this.Columns.Add(Time);
                        this.Columns.Add(Status);
                        this.Columns.Add(UID);
                        this.Columns.Add(Type);
                        this.Columns.Add(Key);
                        this.Columns.Add(BackupStatus);

                        // Only indices 0, 1, 2, 6, 7, 11 and 13 get explicit widths (15, 55, 180,
                        // 80, 40, 55 and 40); columns 3, 4, 5, 8, 9, 10 and 12 keep the width they
                        // were created with.
                        this.Columns[0].Width = 15;
                        this.Columns[1].Width = 55;
                        this.Columns[2].Width = 180;
                        this.Columns[6].Width = 80;
                        this.Columns[7].Width = 40;
                        this.Columns[11].Width = 55;
                        this.Columns[13].Width = 40;


                        // All fourteen local references are disposed after the columns are added
                        // and sized; later access goes through Columns, by index or by Name.
                        AllSelection.Dispose();
                        No.Dispose();
                        Stream.Dispose();
                        StorageName.Dispose();
                        StartTime.Dispose();
                        EndTime.Dispose();
                        Progress.Dispose();
                        Date.Dispose();
                        Time.Dispose();
                        Status.Dispose();
                        UID.Dispose();
                        Type.Dispose();
                        Key.Dispose();
                        BackupStatus.Dispose();

                    }
                    break;

                    // Code 7 has an empty body, so only the shared appearance and the stored value
                    // change, and the columns left by the previous assignment stay as they were.
                    case 7:
                    { 
                   
                    }
                    break;
                }
            }
        }
    }
}
