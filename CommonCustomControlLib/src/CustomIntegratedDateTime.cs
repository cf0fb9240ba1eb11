/*
 * Combines a date (calendar) picker and a time picker behind one shared pair of up/down buttons.
 * Each picker's MyGotFocus event records which one was focused last, and the buttons step that
 * picker. The constructor hides the time picker's own spin buttons and lays the shared pair over
 * its right edge. GetDate merges the two pickers into one value, and SetTime splits a DateTime
 * between them.
 */
namespace CommonCustomControlLib
{
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using CommonCustomControlLib;
using CommonCustomControlLib.CustomDateTimePicker;



public partial class CustomIntegratedDateTime: System.Windows.Forms.UserControl
{
	public CustomIntegratedDateTime()
	{
		InitializeComponent();
		customDateTimePicker1.VisibleSpinUpDownBtn(false);
		m_btnDown.BringToFront();
		// Recomputes the designer positions from the calendar's bounds: calendar at X=3, width 74
		// puts the time picker at X=80, and its width 84 puts both buttons at 80+84-23-2=139, with
		// down stacked one button-height below up.
		customDateTimePicker1.Location = new Point(customCalendarPicker1.Location.X + customCalendarPicker1.Width + 3, customCalendarPicker1.Location.Y);
		m_btnUp.Location = new Point(customDateTimePicker1.Location.X + customDateTimePicker1.Width - m_btnDown.Width - 2, customDateTimePicker1.Location.Y);
		m_btnDown.Location = new Point(customDateTimePicker1.Location.X + customDateTimePicker1.Width - m_btnDown.Width - 2, customDateTimePicker1.Location.Y + m_btnUp.Height);
		customCalendarPicker1.MyGotFocus += customCalendarPicker1_MyGotFocus;
		customDateTimePicker1.MyGotFocus += customDateTimePicker1_MyGotFocus;
	}

	/// <summary>
	/// Starts false, so the buttons step the time picker until the calendar reports focus.
	/// </summary>
	bool m_bIsCalendarFocused = false;
	void customDateTimePicker1_MyGotFocus()
	{
		m_bIsCalendarFocused = false;
	}
	void customCalendarPicker1_MyGotFocus()
	{
		m_bIsCalendarFocused = true;
	}

	private void BtnUp_Click(object sender, EventArgs e)
	{
		if(m_bIsCalendarFocused)
		{
			customCalendarPicker1.FocusTextBox();
			customCalendarPicker1.m_nYearCount =0;
			customCalendarPicker1.m_nMonthCount = 0;
			customCalendarPicker1.m_nDayCount = 0;
			customCalendarPicker1.CalUpBtn();
		}
		else
		{
			this.customDateTimePicker1.Focus();
			customDateTimePicker1.DateSpinUp();
		}
	}

	private void BtnDown_Click(object sender, EventArgs e)
	{
		if(m_bIsCalendarFocused)
		{
			this.customCalendarPicker1.Focus();
			customCalendarPicker1.m_nYearCount =0;
			customCalendarPicker1.m_nMonthCount = 0;
			customCalendarPicker1.m_nDayCount = 0;
			customCalendarPicker1.CalDownBtn();
		}
		else
		{
			this.customDateTimePicker1.Focus();
			customDateTimePicker1.DateSpinDown();
		}
	}

	public DateTime GetDate()
	{
		// The calendar supplies the date part, and the time picker returns it combined with its
		// own time.
		return customDateTimePicker1.GetDateTime(this.customCalendarPicker1.GetCurrentDate());
	}

	public void SetCalTime(int year, int month, int day)
	{
		customCalendarPicker1.SetCurrentCalendar(year, month, day);
	}

	public void SetCalTime(string str)
	{
		customCalendarPicker1.SetCalendarText(str);
	}

	public void SetDateTime(int hour, int min, int sec)
	{
		customDateTimePicker1.SetCurrentTime(hour, min, sec);
	}

	public void SetTime(DateTime dt)
	{
		// Year, month and day go only to the calendar; hour, minute and second go only to the time
		// picker.
		SetCalTime(dt.Year, dt.Month, dt.Day);
		SetDateTime(dt.Hour, dt.Minute, dt.Second);
	}

	private void Calendar_MouseClick(object sender, MouseEventArgs e)
	{
	}

	private void DateTime_MouseClick(object sender, MouseEventArgs e)
	{
	}

}
}
