using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CommonCustomControlLib.CustomDateTimePicker
{
    public delegate void DeleGotFocus();

    /// <summary>
    /// Text field of fixed-width parts (time "HH:mm:ss" or date "yyyy-MM-dd") stepped part by part:
    /// the part under the caret goes up or down by one, wrapping within its range.
    /// </summary>
    public abstract class SpinTextField : UserControl
    {
        public event DeleGotFocus MyGotFocus;

        protected TextBox _TextBox = new TextBox();

        protected SpinTextField()
        {
            _TextBox.BorderStyle = BorderStyle.FixedSingle;
            _TextBox.Dock = DockStyle.Left;
            _TextBox.GotFocus += (s, e) => { if (MyGotFocus != null) MyGotFocus(); };
            Controls.Add(_TextBox);
        }

        /// <summary>
        /// Index of the part the caret is in: each part and its separator take three characters
        /// in a time, and "yyyy-" takes five in a date.
        /// </summary>
        protected abstract int PartAtCaret();

        protected abstract void Step(int nPart, int nDelta);

        public void StepAtCaret(int nDelta)
        {
            int nCaret = _TextBox.SelectionStart;
            Step(PartAtCaret(), nDelta);
            _TextBox.SelectionStart = Math.Min(nCaret, _TextBox.Text.Length);
        }
    }

    /// <summary>
    /// Time field "HH:mm:ss" with its own spin pair, which a host may hide to step it from outside.
    /// </summary>
    public class CustomDateTimePicker : SpinTextField
    {
        private TimeSpan _Time = TimeSpan.Zero;
        private Button _SpinUp = new Button();
        private Button _SpinDown = new Button();

        public Image[] SpinUpBackgroundImageSet { get; set; }
        public Image[] SpinDownBackgroundImageSet { get; set; }
        public int Style { get; set; }

        public CustomDateTimePicker()
        {
            _TextBox.Width = 60;
            _SpinUp.Size = _SpinDown.Size = new Size(23, 11);
            _SpinUp.Location = new Point(59, 0);
            _SpinDown.Location = new Point(59, 11);
            _SpinUp.Click += (s, e) => DateSpinUp();
            _SpinDown.Click += (s, e) => DateSpinDown();
            Controls.Add(_SpinUp);
            Controls.Add(_SpinDown);
            ShowTime();
        }

        public Point SpinDownLocation
        {
            get { return _SpinDown.Location; }
            set { _SpinDown.Location = value; }
        }

        public Size SpinUpBtSize
        {
            get { return _SpinUp.Size; }
            set { _SpinUp.Size = value; }
        }

        public void VisibleSpinUpDownBtn(bool bVisible)
        {
            _SpinUp.Visible = _SpinDown.Visible = bVisible;
        }

        public void SetCurrentTime(int nHour, int nMinute, int nSecond)
        {
            _Time = new TimeSpan(nHour, nMinute, nSecond);
            ShowTime();
        }

        public void DateSpinUp()
        {
            StepAtCaret(1);
        }

        public void DateSpinDown()
        {
            StepAtCaret(-1);
        }

        /// <summary>
        /// The date given with the time of this field.
        /// </summary>
        public DateTime GetDateTime(DateTime date)
        {
            return date.Date + _Time;
        }

        protected override int PartAtCaret()
        {
            return Math.Min(_TextBox.SelectionStart / 3, 2);
        }

        protected override void Step(int nPart, int nDelta)
        {
            int[] parts = { _Time.Hours, _Time.Minutes, _Time.Seconds };
            int nRange = nPart == 0 ? 24 : 60;
            parts[nPart] = (parts[nPart] + nDelta + nRange) % nRange;
            SetCurrentTime(parts[0], parts[1], parts[2]);
        }

        private void ShowTime()
        {
            _TextBox.Text = string.Format("{0:00}:{1:00}:{2:00}", _Time.Hours, _Time.Minutes, _Time.Seconds);
        }
    }

    /// <summary>
    /// Date field "yyyy-MM-dd". The counters note how many digits were typed into each part.
    /// </summary>
    public class CustomCalendarPicker : SpinTextField
    {
        private DateTime _Date = DateTime.Today;

        public int m_nYearCount;
        public int m_nMonthCount;
        public int m_nDayCount;

        public CustomCalendarPicker()
        {
            _TextBox.Width = 74;
            ShowDate();
        }

        public void SetCurrentCalendar(int nYear, int nMonth, int nDay)
        {
            _Date = new DateTime(nYear, nMonth, nDay);
            ShowDate();
        }

        /// <summary>
        /// Takes a date text "yyyy-MM-dd"; another text leaves the date as it is.
        /// </summary>
        public void SetCalendarText(string strDate)
        {
            DateTime date;
            if (DateTime.TryParseExact(strDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                SetCurrentCalendar(date.Year, date.Month, date.Day);
        }

        public DateTime GetCurrentDate()
        {
            return _Date;
        }

        public void FocusTextBox()
        {
            _TextBox.Focus();
        }

        public void CalUpBtn()
        {
            StepAtCaret(1);
        }

        public void CalDownBtn()
        {
            StepAtCaret(-1);
        }

        protected override int PartAtCaret()
        {
            int nCaret = _TextBox.SelectionStart;
            return nCaret < 5 ? 0 : (nCaret < 8 ? 1 : 2);
        }

        protected override void Step(int nPart, int nDelta)
        {
            _Date = nPart == 0 ? _Date.AddYears(nDelta) : (nPart == 1 ? _Date.AddMonths(nDelta) : _Date.AddDays(nDelta));
            ShowDate();
        }

        private void ShowDate()
        {
            _TextBox.Text = _Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
