/*
 * Implements a self-drawn drop-down selector on a PictureBox. The list opens in a separate
 * borderless top-most form, which holds a text box, a panel of ten reusable row labels and a
 * custom vertical scroll bar. Items live in _ObjectList. In style 2, the parallel ItemType and
 * ItemPath lists are kept at the same indices, and the closed control shows the item whose type
 * matches the current MAN_TYPE. Clicking the control toggles the form. SetList fills the rows,
 * optionally filtered by typed text, and sizes the form, while the scroll bar's ValueChanged maps
 * rows back onto item indices. Every state change (_State 0 outside, 1 pointer over or closed, 2
 * open) redraws through UpdateBackgroundImage, which does nothing until the first OnPaint has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CommonLib;

namespace CommonCustomControlLib
{
	/// <summary>
	/// The control hosts lblText as a child, but frmList is a separate form placed at the control's
	/// screen position, so the open list can extend past the parent's bounds.
	/// </summary>
	public class CustomComboBox : PictureBox
	{
		/// <summary>
		/// Raised only by the SelectedIndex setter, and only when the stored index actually
		/// changes.
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Raised with a null sender after a style-2 row is clicked on its close glyph and its item
		/// has been removed.
		/// </summary>
		public event EventHandler DeleteEvent;


		/// <summary>
		/// Raised with a null sender when a style-2 row is clicked and no deletion takes place.
		/// </summary>
		public event EventHandler ExcuteEvent;

		/// <summary>
		/// Raised with the original sender on the ordinary click path, before the list is toggled.
		/// </summary>
		public event EventHandler ComboBoxClickEvent;

		/// <summary>
		/// In style 2 this holds three pieces: left cap, a 1-pixel-wide stretchable middle and a
		/// right cap. In other styles, elements 0 and 1 are strips of four equal frames picked by
		/// _State. Element 1 also sets the label's left offset in CustomComboBox_SizeChanged.
		/// </summary>
		private Image[] _BackgroundImageSet;

		/// <summary>
		/// A quarter of element 0's width gives the drop-button width, with 15 used when element 0
		/// is null. Element 1 is the arrow strip that is drawn.
		/// </summary>
		private Image[] _DropDownAreaImageSet;

		/// <summary>
		/// Strip whose first quarter is the close glyph drawn on deletable style-2 rows.
		/// </summary>
		private Image[] _CloseBtnImageSet;

		/// <summary>
		/// Indexed as [0] list back color, [1] outer border, [2] row separator lines and [3] hover
		/// highlight, so it needs four entries.
		/// </summary>
		private Color[] _DropDownListColor;

		/// <summary>
		/// Element 0 colors the row text. lblText and txtBox are colored by _ForeColorSet[_State],
		/// so at least three entries are needed.
		/// </summary>
		private Color[] _ForeColorSet;

		/// <summary>
		/// Shows the current text while the list is closed and is hidden while txtBox is used for
		/// typing.
		/// </summary>
		public Label lblText;

		/// <summary>
		/// Lives on frmList rather than on this control; frmList_SizeChanged positions it over the
		/// control's own area.
		/// </summary>
		public TextBox txtBox;

		public FormWithoutProcess frmList;

		private Panel pnlListMain;

		private Panel pnlList;

		/// <summary>
		/// Ten fixed rows spaced 25 pixels apart. Tag holds the _ObjectList index shown in the row,
		/// or -1 for an empty row.
		/// </summary>
		private Label[] lblItemList;

		/// <summary>
		/// Enabled only when more items match than there are rows. Its Value is the offset of the
		/// first visible match.
		/// </summary>
		private CustomVScrollBar vScroll;

		/// <summary>
		/// Chooses which ItemType entry's text UpdateText shows in style 2.
		/// </summary>
		private MAN_TYPE m_ManType;

		protected Collection<object> _ObjectList = new Collection<object>();

		private int _HorizontalMargin = 3;

		/// <summary>
		/// Holds the _ObjectList indices matching a non-empty search key, in order. An empty list
		/// means the rows map directly onto _ObjectList.
		/// </summary>
		private Collection<int> _SearchList = new Collection<int>();

		/// <summary>
		/// 0 = pointer outside, 1 = pointer over or list just closed, 2 = list open. Used as the
		/// frame index into the four-frame strips.
		/// </summary>
		private int _State;

		/// <summary>
		/// Set to 1 while the pointer is inside the drop-button strip at the right edge, otherwise
		/// 0.
		/// </summary>
		private int _StateArrow;

		/// <summary>
		/// -1 means no selection, but Clear sets it to 0.
		/// </summary>
		private int _SelectedIndex;

		private bool _SearchEnabled;

		/// <summary>
		/// 0 opens the list below the control; any other value opens it above.
		/// </summary>
		private int _Direction;

		/// <summary>
		/// Stays false until the first OnPaint. UpdateBackgroundImage renders nothing before then.
		/// </summary>
		private bool _StartPaint;

		/// <summary>
		/// Cached rendering of the whole control at its current size, replaced on every redraw.
		/// </summary>
		private Image _ControlImage;

		/// <summary>
		/// When this equals SelectedIndex, a click can turn the control into an editable text field
		/// instead of opening the list.
		/// </summary>
		private int m_EditAbleIndex;

		/// <summary>
		/// Style 2 turns on the type/path lists, the close glyphs and the type-based label text.
		/// </summary>
		protected int m_nStyle;

		private Language CommonLanguage;

		/// <summary>
		/// Distance from pnlList's right edge at which the close glyph starts. The paint handler
		/// and the hit test both use it, so they stay in step.
		/// </summary>
		private readonly int m_nDeleBtnOffset = 10;

		/// <summary>
		/// Written by lblItem_MouseDown and read by lblItem_Click, so it depends on MouseDown
		/// firing before Click on the same row.
		/// </summary>
		private bool m_bDeleBtn;

		/// <summary>
		/// Kept index-aligned with _ObjectList in style 2 by Add(obj, type), Insert(index, obj,
		/// path) and RemoveAt.
		/// </summary>
		private List<string> ItemType = new List<string>();

		/// <summary>
		/// Add(obj, type) stores "NONE" here; only the three-argument Insert stores a real path.
		/// </summary>
		private List<string> ItemPath = new List<string>();

		/// <summary>
		/// Row positions disabled by lblItem_MouseEnter. They are compared against row numbers
		/// 0..9, not against scrolled item indices.
		/// </summary>
		private List<int> DisableItemIndex = new List<int>();

		/// <summary>
		/// Changing the mode immediately refreshes the label text through UpdateText.
		/// </summary>
		public MAN_TYPE CurrentManType
		{
			set
			{
				m_ManType = value;
				UpdateText();
			}
		}

		public int EditAbleIndex
		{
			get
			{
				return m_EditAbleIndex;
			}
			set
			{
				m_EditAbleIndex = value;
			}
		}

		/// <summary>
		/// Passed straight through to the scroll bar.
		/// </summary>
		public bool ExType
		{
			set
			{
				vScroll.ExType = value;
			}
		}

		/// <summary>
		/// Style-2 rows whose Tag is at or below this value are treated as fixed and get no close
		/// glyph. Only the style constructor sets it (to 2); otherwise it stays 0.
		/// </summary>
		public int nMaxDefaultViewer { get; set; }

		/// <summary>
		/// Builds the same child tree as the parameterless constructor. It also gets the Language
		/// instance and the scroll-bar images, and in style 2 it wires the row MouseDown, Paint and
		/// Click handlers.
		/// </summary>
		public CustomComboBox(int Style)
		{
			m_nStyle = Style;
			this.InitializeComponent();
			this.txtBox = new TextBox();
			this.txtBox.BorderStyle = BorderStyle.None;
			this.txtBox.Visible = true;
			this.txtBox.TabIndex = 0;
			this.txtBox.Text = "";
			this.txtBox.ShortcutsEnabled = true;
			this.txtBox.TextAlign = HorizontalAlignment.Left;
			this.txtBox.TextChanged += new EventHandler(txtBox_TextChanged);
			this.txtBox.MouseLeave += new EventHandler(txtBox_MouseLeave);
			this.txtBox.MouseDown += new MouseEventHandler(txtBox_MouseDown);
			this.txtBox.MouseUp += new MouseEventHandler(txtBox_MouseUp);
			this.txtBox.MouseEnter += new EventHandler(txtBox_MouseEnter);
			this.txtBox.KeyDown += new KeyEventHandler(txtBox_KeyDown);
			this.txtBox.MouseWheel += new MouseEventHandler(txtBox_MouseWheel);
			this.txtBox.ReadOnly = false;
			this.pnlList = new Panel();
			this.pnlList.Visible = true;
			this.pnlList.Paint += new PaintEventHandler(pnlList_Paint);
			this.pnlList.Click += new EventHandler(pnlList_Click);
			this.CommonLanguage = Language.GetInstance();
			this.lblItemList = new Label[10];
			for (int i = 0; i < this.lblItemList.Length; i++)
			{
				this.lblItemList[i] = new Label();
				this.lblItemList[i].AutoSize = false;
				this.lblItemList[i].TextAlign = ContentAlignment.MiddleLeft;
				this.lblItemList[i].Text = "";
				this.lblItemList[i].Tag = -1;
				// In style 2, Tag starts as the row position so CustomComboBox_Paint can cast it
				// before SetList first rewrites it with an item index.
				if (m_nStyle == 2)
				{
					this.lblItemList[i].MouseDown += new MouseEventHandler(lblItem_MouseDown);
					this.lblItemList[i].Paint += new PaintEventHandler(CustomComboBox_Paint);
					this.lblItemList[i].Click += new EventHandler(lblItem_Click);
					this.lblItemList[i].Tag = i;
				}
				else
					this.lblItemList[i].Click += new EventHandler(lblItem_Click);


				this.lblItemList[i].MouseEnter += new EventHandler(lblItem_MouseEnter);
				this.lblItemList[i].MouseLeave += new EventHandler(lblItem_MouseLeave);
				// Sets only the location: row i sits at y = 25*i, for example row 3 at y 75. Its
				// size is set later by SetList.
				this.lblItemList[i].SetBounds(0, 25 * i, 0, 0, BoundsSpecified.Location);
				this.pnlList.Controls.Add(this.lblItemList[i]);
			}
			this.vScroll = new CustomVScrollBar();
			this.vScroll.Visible = false;
			this.vScroll.Enabled = false;
			this.vScroll.ScrollVisible = true;
			this.vScroll.ValueChanged += new EventHandler(vScroll_ValueChanged);
			this.vScroll.ScrollAreaImage = global::CommonCustomControlLib.Properties.Resources.scroll_area_bg;
			this.vScroll.ThumbBottomImage = global::CommonCustomControlLib.Properties.Resources.scroll_control_bottom;
			this.vScroll.ThumbBottomSpanImage = global::CommonCustomControlLib.Properties.Resources.scroll_control_bg;
			this.vScroll.ThumbMiddleImage = global::CommonCustomControlLib.Properties.Resources.scroll_control_dot;
			this.vScroll.ThumbTopImage = global::CommonCustomControlLib.Properties.Resources.scroll_control_top;
			this.vScroll.ThumbTopSpanImage = global::CommonCustomControlLib.Properties.Resources.scroll_control_bg;
			this.pnlListMain = new Panel();
			this.pnlListMain.Visible = true;
			this.pnlListMain.Paint += new PaintEventHandler(pnlListMain_Paint);
			this.pnlListMain.SizeChanged += new EventHandler(pnlListMain_SizeChanged);
			this.pnlListMain.Controls.Add(this.pnlList);
			this.pnlListMain.Controls.Add(this.vScroll);
			this.frmList = new FormWithoutProcess();
			this.frmList.Name = "frmList";
			this.frmList.Text = "frmList";
			this.frmList.TopMost = true;
			this.frmList.FormBorderStyle = FormBorderStyle.None;
			this.frmList.AutoScaleMode = AutoScaleMode.None;
			this.frmList.ShowInTaskbar = false;
			this.frmList.StartPosition = FormStartPosition.Manual;
			// Using the back color as the transparency key makes any part of the form not covered
			// by its panels see-through.
			this.frmList.TransparencyKey = this.frmList.BackColor;
			this.frmList.SizeChanged += new EventHandler(frmList_SizeChanged);
			this.frmList.VisibleChanged += new EventHandler(frmList_VisibleChanged);
			this.frmList.Activated += new EventHandler(frmList_Activated);
			this.frmList.Deactivate += new EventHandler(frmList_Deactivate);
			this.frmList.Controls.Add(this.txtBox);
			this.frmList.Controls.Add(this.pnlListMain);
			// Showing the form once at zero opacity and hiding it again creates its window without
			// a visible flash, before opacity is restored.
			this.frmList.Opacity = 0.0;
			this.frmList.Visible = true;
			this.frmList.Visible = false;
			this.frmList.Opacity = 100.0;

			// Only the first quarter of this strip is drawn and hit-tested.
			_CloseBtnImageSet = new Image[] { Properties.Resources.header_livetab_delete_btn };
			nMaxDefaultViewer = 2;
		}

		/// <summary>
		/// Draws the close glyph on rows whose Tag is above nMaxDefaultViewer and is not the last
		/// ItemType index. For example, with nMaxDefaultViewer 2 and six types, rows tagged 3 and 4
		/// get a glyph, while 0–2 and 5 do not.
		/// </summary>
		private void CustomComboBox_Paint(object sender, PaintEventArgs e)
		{
			Label lb = sender as Label;
			if (lb != null)
			{
				// Tag is always an int here; empty rows hold -1 and fail the comparison below.
				int nTag = (int)lb.Tag;
				if (nTag > nMaxDefaultViewer &&
					nTag != ItemType.Count - 1) // bookmark is not except
				{
					// The glyph is drawn 10 pixels in from the list's right edge and 5 down, using
					// one quarter of the strip's width.
					CustomControlCommonLib.DrawImage(e.Graphics, _CloseBtnImageSet[0], 
						this.pnlList.Width - m_nDeleBtnOffset,		//DrawTargetPosition x
						5,	// y
						_CloseBtnImageSet[0].Width / 4,		// size
						_CloseBtnImageSet[0].Height	,			// size
						0, // image position (x, y)
						0, // image position (x, y)
						_CloseBtnImageSet[0].Width / 4,	// image size	
						_CloseBtnImageSet[0].Height);	// image size
				}
			}
		}

		/// <summary>
		/// m_nStyle stays 0 here, so rows use Click only. No Language instance or scroll-bar images
		/// are set, and nMaxDefaultViewer stays 0.
		/// </summary>
		public CustomComboBox()
		{
			this.InitializeComponent();
			this.txtBox = new TextBox();
			this.txtBox.BorderStyle = BorderStyle.None;
			this.txtBox.Visible = true;
			this.txtBox.TabIndex = 0;
			this.txtBox.Text = "";
			this.txtBox.ShortcutsEnabled = true;
			this.txtBox.TextAlign = HorizontalAlignment.Left;
			this.txtBox.TextChanged += new EventHandler(txtBox_TextChanged);
			this.txtBox.MouseLeave += new EventHandler(txtBox_MouseLeave);
			this.txtBox.MouseDown += new MouseEventHandler(txtBox_MouseDown);
			this.txtBox.MouseUp += new MouseEventHandler(txtBox_MouseUp);
			this.txtBox.MouseEnter += new EventHandler(txtBox_MouseEnter);
			this.txtBox.KeyDown += new KeyEventHandler(txtBox_KeyDown);
			this.txtBox.MouseWheel += new MouseEventHandler(txtBox_MouseWheel);
			this.txtBox.ReadOnly = false;
			this.pnlList = new Panel();
			this.pnlList.Visible = true;
			this.pnlList.Paint += new PaintEventHandler(pnlList_Paint);
			this.pnlList.Click += new EventHandler(pnlList_Click);
			this.lblItemList = new Label[10];
			for (int i = 0; i < this.lblItemList.Length; i++)
			{
				this.lblItemList[i] = new Label();
				this.lblItemList[i].AutoSize = false;
				this.lblItemList[i].TextAlign = ContentAlignment.MiddleLeft;
				this.lblItemList[i].Text = "";
				this.lblItemList[i].Tag = -1;
				if (m_nStyle == 2)
					this.lblItemList[i].MouseDown += new MouseEventHandler(lblItem_MouseDown);
				else
					this.lblItemList[i].Click += new EventHandler(lblItem_Click);

				this.lblItemList[i].MouseEnter += new EventHandler(lblItem_MouseEnter);
				this.lblItemList[i].MouseLeave += new EventHandler(lblItem_MouseLeave);
				this.lblItemList[i].SetBounds(0, 25 * i, 0, 0, BoundsSpecified.Location);
				this.pnlList.Controls.Add(this.lblItemList[i]);
			}
			this.vScroll = new CustomVScrollBar();
			this.vScroll.Visible = false;
			this.vScroll.Enabled = false;
			this.vScroll.ScrollVisible = true;
			this.vScroll.ValueChanged += new EventHandler(vScroll_ValueChanged);
			this.pnlListMain = new Panel();
			this.pnlListMain.Visible = true;
			this.pnlListMain.Paint += new PaintEventHandler(pnlListMain_Paint);
			this.pnlListMain.SizeChanged += new EventHandler(pnlListMain_SizeChanged);
			this.pnlListMain.Controls.Add(this.pnlList);
			this.pnlListMain.Controls.Add(this.vScroll);
			this.frmList = new FormWithoutProcess();
			this.frmList.Name = "frmList";
			this.frmList.Text = "frmList";
			this.frmList.TopMost = true;
			this.frmList.FormBorderStyle = FormBorderStyle.None;
			this.frmList.AutoScaleMode = AutoScaleMode.None;
			this.frmList.ShowInTaskbar = false;
			this.frmList.StartPosition = FormStartPosition.Manual;
			this.frmList.TransparencyKey = this.frmList.BackColor;
			this.frmList.SizeChanged += new EventHandler(frmList_SizeChanged);
			this.frmList.VisibleChanged += new EventHandler(frmList_VisibleChanged);
			this.frmList.Activated += new EventHandler(frmList_Activated);
			this.frmList.Deactivate += new EventHandler(frmList_Deactivate);
			this.frmList.Controls.Add(this.txtBox);
			this.frmList.Controls.Add(this.pnlListMain);
			this.frmList.Opacity = 0.0;
			this.frmList.Visible = true;
			this.frmList.Visible = false;
			this.frmList.Opacity = 100.0;



			_CloseBtnImageSet = new Image[] { Properties.Resources.header_livetab_delete_btn };

		}

		public Image[] BackgroundImageSet
		{
			get
			{
				return this._BackgroundImageSet;
			}
			set
			{
				// Each image or color setter redraws through UpdateBackgroundImage, which skips
				// drawing until both image sets exist and the first paint has happened.
				this._BackgroundImageSet = value;
				this.UpdateBackgroundImage();
			}
		}

		public Image[] DropDownAreaImageSet
		{
			get
			{
				return this._DropDownAreaImageSet;
			}
			set
			{
				this._DropDownAreaImageSet = value;
				this.UpdateBackgroundImage();
			}
		}

		public Color[] DropDownListColor
		{
			get
			{
				return this._DropDownListColor;
			}
			set
			{
				this._DropDownListColor = value;
				// A non-null array must have at least one entry, because element 0 becomes the
				// list background.
				if (this._DropDownListColor != null)
				{
					this.pnlList.BackColor = this._DropDownListColor[0];
				}
				this.UpdateBackgroundImage();
			}
		}

		public Color[] ForeColorSet
		{
			get
			{
				return this._ForeColorSet;
			}
			set
			{
				this._ForeColorSet = value;
				// value must be non-null, since element 0 is read for every row.
				for (int i = 0; i < this.lblItemList.Length; i++)
				{
					this.lblItemList[i].ForeColor = this._ForeColorSet[0];
				}
				this.UpdateBackgroundImage();
			}
		}

		public int SelectedIndex
		{
			get
			{
				return this._SelectedIndex;
			}
			set
			{
				// Values outside -1..Count-1 are silently ignored. For example, with 3 items, 3 is
				// dropped. Setting the same value again only refreshes the text and raises no
				// event.
				if (value >= -1 && value < this._ObjectList.Count)
				{
					if (this._SelectedIndex != value)
					{
						this._SelectedIndex = value;
						this.UpdateText();
						if (this.SelectionChanged != null)
						{
							this.SelectionChanged(this, EventArgs.Empty);
						}
					}
					else
					{
						this.UpdateText();
					}
				}
			}
		}

		/// <summary>
		/// In style 2 the label shows the item whose ItemType matches the current mode, not the
		/// selected item itself; the selection only has to be valid. Other styles show the selected
		/// item's ToString, or an empty string for null.
		/// </summary>
		public void UpdateText()
		{
			if (m_nStyle == 2)
			{
				if (_SelectedIndex >= 0 && _SelectedIndex < _ObjectList.Count)
				{
					if (m_ManType == MAN_TYPE.LIVE)	// LIVE
					{
						if (ItemType.Contains("LIVE"))
						{
							// IndexOf returns the first matching type. The bounds check covers an
							// ItemType list that has grown longer than _ObjectList.
							int index = ItemType.IndexOf("LIVE");
							if (index < _ObjectList.Count)
								this.lblText.Text = (string)_ObjectList[index];
						}
						else
						{
							this.lblText.Text = "LIVE";
						}
					}
					else if (m_ManType == MAN_TYPE.EVENT)  //EVENT
					{
						if (ItemType.Contains("EVENT"))
						{
							int index = ItemType.IndexOf("EVENT");
							if (index < _ObjectList.Count)
								this.lblText.Text = (string)_ObjectList[index];
						}
						else
						{
							lblText.Text = "EVENT";
						}
					}
					else if (m_ManType == MAN_TYPE.SEARCH)	//SEARCH
					{
						if (ItemType.Contains("SEARCH"))
						{
							int index = ItemType.IndexOf("SEARCH");
							if (index < _ObjectList.Count)
								this.lblText.Text = (string)_ObjectList[index];
						}
						else
						{
							this.lblText.Text = "SEARCH";
						}
					}
					else if (m_ManType == MAN_TYPE.MAP)	//GMAP
					{
						if (ItemType.Contains("GOOGLE MAP"))
						{
							int index = ItemType.IndexOf("GOOGLE MAP");
							if (index < _ObjectList.Count)
								this.lblText.Text = (string)_ObjectList[index];
						}
						else
						{
							this.lblText.Text = "GOOGLE MAP";
						}
					}
					else if (m_ManType == MAN_TYPE.PLUGIN)    // plugin
					{
						if (ItemType.Contains("PLUG-IN"))
						{
							int index = ItemType.IndexOf("PLUG-IN");
							if (index < _ObjectList.Count)
								this.lblText.Text = (string)_ObjectList[index];
						}
						else
						{
							this.lblText.Text = "PLUG-IN";
						}

						lblText.Text = "PLUG-IN";
					}
				}
			}				
			else if (this._SelectedIndex >= 0 && this._SelectedIndex < this._ObjectList.Count)
			{
				if (this._ObjectList[this._SelectedIndex] != null)
				{
					this.lblText.Text = this._ObjectList[this._SelectedIndex].ToString();
				}
				else
				{
					this.lblText.Text = "";
				}
			}
		}

		public bool SearchEnabled
		{
			get
			{
				return this._SearchEnabled;
			}
			set
			{
				this._SearchEnabled = value;
			}
		}

		public int Direction
		{
			get
			{
				return this._Direction;
			}
			set
			{
				this._Direction = value;
			}
		}

		public int Count
		{
			get
			{
				return this._ObjectList.Count;
			}
		}

		/// <summary>
		/// The selection is reset to 0 rather than -1. Because GetObject checks the range,
		/// GetSelectedObject still returns null until an item is added.
		/// </summary>
		public void Clear()
		{
			this._ObjectList.Clear();
			this.ItemType.Clear();
			this.ItemPath.Clear();
			this.lblText.Text = "";
			this._SelectedIndex = 0;
			DeleteAllDisableItemIndex();
		}

		/// <summary>
		/// Stores the position of the first item with that type. An unknown type stores -1, which
		/// matches no row.
		/// </summary>
		public void AddDisableItemIndex(string strType)
		{
			DisableItemIndex.Add(GetIndex(strType));
		}

		public void DeleteAllDisableItemIndex()
		{
			if (DisableItemIndex.Count > 0)
				DisableItemIndex.Clear();
		}

		/// <summary>
		/// Linear exact-match search over ItemType; returns -1 when the type is absent.
		/// </summary>
		public int GetIndex(string strType)
		{
			for (int i = 0; i < ItemType.Count; i++)
			{
				if (ItemType[i] == strType)
				{
					return i;
				}
			}
			return -1;
		}

		public string GetItemType()
		{					
			if (ItemType.Count == 0 || SelectedIndex < 0 || SelectedIndex >= ItemType.Count)
				return "";
			// Returns "" when SelectedIndex is -1 or past the end of ItemType.
			return ItemType[SelectedIndex];
		}

		public string GetItemPath()
		{
			if (ItemPath.Count == 0 || SelectedIndex < 0 || SelectedIndex >= ItemPath.Count)
				return "";
			return ItemPath[SelectedIndex];
		}

		/// <summary>
		/// An out-of-range index makes the list indexer throw, and the catch turns that into an
		/// empty string.
		/// </summary>
		public string GetItemPath(int index)
		{
			try
			{
				if (ItemPath.Count == 0)
					return "";
				return ItemPath[index];
			}
			catch
			{
				return "";
			}
		}
		/// <summary>
		/// Returns the position of the first item whose type equals the fixed string below, or -1.
		/// </summary>
		public int GetAddPosition()
		{
			for (int i = 0; i < ItemType.Count; i++)
			{
				if (ItemType[i] == "바로가기")
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The single path that extends all three lists together, so style-2 items added here stay
		/// aligned.
		/// </summary>
		public void Add(object obj, string strtype)
		{
			lock (new object())
			{
				ItemType.Add(strtype);
				ItemPath.Add("NONE");
				this._ObjectList.Add(obj);
			}
		}

		/// <summary>
		/// In style 2, an index outside 0..ItemType.Count makes List.Insert throw before the range
		/// check on _ObjectList is reached.
		/// </summary>
		public void Insert(int index, object obj, string _path)
		{
			if (m_nStyle == 2)
			{
				// Only valid in style 2. The type and path are inserted at index, so they shift
				// together with _ObjectList below. The inserted object itself is stored as the
				// type string, so obj must be a string in style 2.
				ItemType.Insert(index, (string)obj);

				ItemPath.Insert(index, _path);
			}

			// _ObjectList is shifted by a real insert, like ItemType and ItemPath above, so in
			// style 2 the three lists stay aligned.
			if (index >= 0 && index <= this._ObjectList.Count)
			{				
				this._ObjectList.Insert(index, obj);
			}
		}

		/// <summary>
		/// Extends only _ObjectList; ItemType and ItemPath are not lengthened.
		/// </summary>
		public void Add(object obj)
		{
			this._ObjectList.Add(obj);
		}

		/// <summary>
		/// 지정된 컨트롤 포인터의 텍스트를 변경한다
		/// </summary>
		/// <param name="nIndex">컨트롤 포인터(0~9)</param>
		/// <param name="strText">바꾸려는 이름</param>
		public void ReplaceText(int nIndex, String strText)
		{
			// nIndex addresses both a row label and the item with the same number, so the two
			// agree only while rows show items from index 0 with no scroll or filter.
			if (this.lblItemList.Length > nIndex)
			{
				if (this._ObjectList.Count > nIndex)
					this._ObjectList[nIndex] = strText;

				this.lblItemList[nIndex].Text = strText;

				if (nIndex == this.SelectedIndex)
					this.lblText.Text = strText;
			}
		}

		/// <summary>
		/// Out-of-range indices are ignored. ItemType, ItemPath and _SelectedIndex are not
		/// adjusted.
		/// </summary>
		public void Insert(int index, object obj)
		{
			if (index >= 0 && index <= this._ObjectList.Count)
			{
				this._ObjectList.Insert(index, obj);
			}
		}

		public int IndexOf(object obj)
		{
			return this._ObjectList.IndexOf(obj);
		}

		/// <summary>
		/// An object not in the list gives IndexOf -1, which RemoveAt ignores.
		/// </summary>
		public void Remove(object obj)
		{
			this.RemoveAt(this.IndexOf(obj));
		}

		/// <summary>
		/// Keeps the selection on the same item. For example, with 5 items and index 3 selected,
		/// removing index 1 moves the selection to 2, and removing index 3 clears the label and
		/// sets it to -1.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index >= 0 && index < this._ObjectList.Count)
			{
				this._ObjectList.RemoveAt(index);
				if (index < this.ItemType.Count)
					this.ItemType.RemoveAt(index);
				if (index < this.ItemPath.Count)
					this.ItemPath.RemoveAt(index);
				if (this.Count == 0)
				{
					this.lblText.Text = "";
					this._SelectedIndex = -1;
				}
				else
				{
					// ItemType and ItemPath were shortened above, so the lists stay aligned.
					if (this._SelectedIndex > index)
					{
						this._SelectedIndex--;
					}
					else if (this._SelectedIndex == index)
					{
						this.lblText.Text = "";
						this._SelectedIndex = -1;
					}
				}
			}
		}

		/// <summary>
		/// Reads and writes only the label; _ObjectList is not changed.
		/// </summary>
		public string SelectedText
		{
			get
			{
				return this.lblText.Text;
			}
			set
			{
				this.lblText.Text = value;
			}
		}

		/// <summary>
		/// Returns null for any index outside the list, including -1.
		/// </summary>
		public object GetObject(int index)
		{
			if (index >= 0 && index < this._ObjectList.Count)
			{
				return this._ObjectList[index];
			}
			return null;
		}

		public object GetSelectedObject()
		{
			return GetObject(this.SelectedIndex);
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// SetList later gives each filled row Tahoma 8 or 9, replacing the row font set
				// here.
				base.Font = value;
				this.lblText.Font = value;
				this.txtBox.Font = value;
				for (int i = 0; i < this.lblItemList.Length; i++)
				{
					this.lblItemList[i].Font = value;
				}
			}
		}

		public int HorizontalMargin
		{
			get
			{
				return this._HorizontalMargin;
			}
			set
			{
				this._HorizontalMargin = value;
				for (int i = 0; i < this.lblItemList.Length; i++)
				{
					// Rows get a left padding of the margin minus 4, and the label layout is
					// recomputed through the size handler.
					this.lblItemList[i].Padding = new Padding(this.HorizontalMargin - 4, 0, 0, 0);
				}
				CustomComboBox_SizeChanged(this, EventArgs.Empty);
			}
		}

		public Image ScrollAreaImage
		{
			get
			{
				return this.vScroll.ScrollAreaImage;
			}
			set
			{
				this.vScroll.ScrollAreaImage = value;
			}
		}

		public Image ThumbTopImage
		{
			get
			{
				return this.vScroll.ThumbTopImage;
			}
			set
			{
				this.vScroll.ThumbTopImage = value;
			}
		}

		public Image ThumbTopSpanImage
		{
			get
			{
				return this.vScroll.ThumbTopSpanImage;
			}
			set
			{
				this.vScroll.ThumbTopSpanImage = value;
			}
		}

		public Image ThumbMiddleImage
		{
			get
			{
				return this.vScroll.ThumbMiddleImage;
			}
			set
			{
				this.vScroll.ThumbMiddleImage = value;
			}
		}

		public Image ThumbBottomImage
		{
			get
			{
				return this.vScroll.ThumbBottomImage;
			}
			set
			{
				this.vScroll.ThumbBottomImage = value;
			}
		}

		public Image ThumbBottomSpanImage
		{
			get
			{
				return this.vScroll.ThumbBottomSpanImage;
			}
			set
			{
				this.vScroll.ThumbBottomSpanImage = value;
			}
		}

		/// <summary>
		/// The first paint only builds the cache. UpdateBackgroundImage then invalidates, so the
		/// bitmap is drawn on the next paint, and later paints simply draw the cached image.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!_StartPaint)
			{
				_StartPaint = true;
				UpdateBackgroundImage();
			}
			else
			{
				base.OnPaintBackground(e);
				e.Graphics.DrawImage(_ControlImage, 0, 0);
			}
		}

		private void UpdateBackgroundImage()
		{
			if (_StartPaint && _BackgroundImageSet != null && _DropDownAreaImageSet != null)
			{
				if (_ControlImage != null)
					_ControlImage.Dispose();
				// The bitmap matches the current size; a zero width or height makes the Bitmap
				// constructor throw.
				_ControlImage = new Bitmap(this.Width, this.Height);
				Graphics memo = Graphics.FromImage(_ControlImage);

				if (_BackgroundImageSet[0] != null &&
					_DropDownAreaImageSet[1] != null)
				{
					if (m_nStyle == 2)
					{
						Image tmp = global::CommonCustomControlLib.Properties.Resources.general_header_tab_live_icon;
						CustomControlCommonLib.DrawImage(memo, tmp, 0, 0, tmp.Width / 4, tmp.Height,
							0, 0, tmp.Width / 4, tmp.Height);

						// Three-piece frame with 10-pixel caps and a middle stretched from a 1x29
						// source. For example, at width 120 the middle covers 100 pixels starting
						// at x 10.
						memo.DrawImage(_BackgroundImageSet[0], new Rectangle(0, 0, 10, 29));
						CustomControlCommonLib.DrawImage(memo, _BackgroundImageSet[1], 10, 0, this.Width - 20, this.Height, 0, 0, 1, 29);
						memo.DrawImage(_BackgroundImageSet[2], new Rectangle(this.Width - 10, 0, 10, 29));

						// The arrow is drawn unscaled, 15 pixels from the right edge and 9 from
						// the top.
						memo.DrawImage(_DropDownAreaImageSet[1], this.Width - 15, 9);
					}
					else
					{
						// StateCount is the width of one frame, and the frame's x is
						// (_State*width)/4. For example, a 200-pixel strip in state 2 draws from x
						// 100 with width 50.
						int StateCount = this._BackgroundImageSet[0].Width / 4;
						int ImageHeight = this._BackgroundImageSet[0].Height;
						int SourceXPos = _State * this._BackgroundImageSet[0].Width / 4;
						CustomControlCommonLib.DrawImage(memo, _BackgroundImageSet[0], 0, 0,
															1, 1,
																	SourceXPos, 0, StateCount, ImageHeight);

						int CenterStateCount = this._BackgroundImageSet[1].Width / 4;
						int CenterImageHeight = this._BackgroundImageSet[1].Height;
						int CenterSourceXPos = _State * this._BackgroundImageSet[1].Width / 4;
						CustomControlCommonLib.DrawImage(memo, _BackgroundImageSet[1], 1, 0,
																		this.Width, this.Height,
																		CenterSourceXPos, 0, CenterStateCount, CenterImageHeight);

						int DropStateCount = this._DropDownAreaImageSet[1].Width / 4; // 4 --> state count
						int DropImageHeight = this._DropDownAreaImageSet[1].Height;
						int DropSourceXPos = _State * this._DropDownAreaImageSet[1].Width / 4;
						// Right-aligns the arrow frame: x is the bitmap width minus one frame's
						// width.
						int dwWidth = _ControlImage.Width - DropStateCount;

						CustomControlCommonLib.DrawImage(memo, _DropDownAreaImageSet[1], dwWidth, 0,
																		DropStateCount, DropImageHeight,
																		DropSourceXPos, 0, DropStateCount, DropImageHeight);
					}


				}
				if (this._ForeColorSet != null)
				{
					// _State can be 2, so a shorter color set would throw here.
					this.lblText.ForeColor = this._ForeColorSet[_State];
					this.txtBox.ForeColor = this._ForeColorSet[_State];
				}
				// Triggers OnPaint so the new cache appears on screen.
				this.Invalidate();
				memo.Dispose();
			}
			// This runs even when nothing was rendered, so any state change refocuses the text box
			// while the editable item is selected.
			if (EditAbleIndex == SelectedIndex)
			{
				txtBox.BringToFront();
				txtBox.Focus();
			}

		}

		private void CustomComboBox_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				this.CustomComboBox_SizeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Requires both image arrays to be set while visible, since they are indexed without a
		/// null check. The label starts at margin-3 plus a quarter of the middle image's width. For
		/// example, with margin 3 and a 4-pixel middle it starts at x 1, and it ends before the
		/// drop button.
		/// </summary>
		private void CustomComboBox_SizeChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				int dropBtnWidth = this._DropDownAreaImageSet[0] != null ? this._DropDownAreaImageSet[0].Width / 4 : 15;
				lblText.SetBounds(this._HorizontalMargin - 3 + (_BackgroundImageSet[1].Width / 4), (this.Height - Font.Height) / 2, 
					 this.Width - 2 * this._HorizontalMargin - dropBtnWidth - (_BackgroundImageSet[1].Width / 4), Font.Height);
				this.UpdateBackgroundImage();
			}
		}

		private void CustomComboBox_MouseDown(object sender, MouseEventArgs e)
		{
			// Any click hides the list first, so each branch decides whether to show it again.
			this.frmList.Visible = false;
			// 주소창에서 곧바로 입력할 수 있어야 될 경우 처리
			if (!txtBox.Visible && EditAbleIndex == SelectedIndex &&
				CommonLib.INI_VALUE.CONSOLE_USEGOPGUI)
			{
				// Editing path: txtBox appears with the current text. SetList(null) sizes the form
				// to cover only the control, with no rows, and the state stays at 1.
				txtBox.Visible = true;
				txtBox.Text = lblText.Text;
				SetList(null);
				frmList.Visible = true;
				lblText.Visible = false;
				_State = 1;
				_StateArrow = 0;
				UpdateBackgroundImage();
				return;


			}
			else
			{
				if (this.ComboBoxClickEvent != null)
				{
					ComboBoxClickEvent(sender, e);
				}

				// Toggles the list: if it is open (2) the click closes it to 1; otherwise it opens
				// to 2. The form is shown only when opening.
				int nNewState = this._State == 2 ? 1 : 2;
				this.txtBox.Visible = false;

				// An empty key lists every item unfiltered and leaves _SearchList empty.
				this.SetList("");

				this.frmList.Visible = nNewState == 2;
				this.lblText.Visible = true;

				this._State = nNewState;
				this._StateArrow = nNewState;
				this.UpdateBackgroundImage();
			}

		}

		private void CustomComboBox_MouseUp(object sender, MouseEventArgs e)
		{
			// Acts only in state 0. It moves to state 1 and flags the arrow when the pointer is in
			// the last dropBtnWidth pixels. For example, at width 120 with a 15-pixel button, this
			// is x 105 to 119.
			if (_State != 1 && _State != 2)
			{
				_State = 1;
				_StateArrow = 0;
				int dropBtnWidth = this._DropDownAreaImageSet[0] != null ? this._DropDownAreaImageSet[0].Width / 4 : 15;
				if (e.X > this.Width - dropBtnWidth - 1 && e.X < this.Width)
				{
					_StateArrow = 1;
				}
				UpdateBackgroundImage();
			}
		}

		private void CustomComboBox_MouseMove(object sender, MouseEventArgs e)
		{
			// Tracks arrow hover while the list is closed and redraws only when the flag actually
			// changes.
			if (_State != 2 && _State != 2)
			{
				int newStateArrow = 0;
				int dropBtnWidth = this._DropDownAreaImageSet[0] != null ? this._DropDownAreaImageSet[0].Width / 4 : 15;
				if (e.X > this.Width - dropBtnWidth - 1 && e.X < this.Width)
				{
					newStateArrow = this._StateArrow == 0 ? 1 : this._StateArrow;
				}
				if (_StateArrow != newStateArrow)
				{
					_StateArrow = newStateArrow;
					UpdateBackgroundImage();
				}
			}
		}

		private void CustomComboBox_MouseEnter(object sender, EventArgs e)
		{
			// Entering moves state 0 to 1; an open list (2) is left alone.
			if (_State != 1 && _State != 2)
			{
				_State = 1;
				UpdateBackgroundImage();
			}
		}

		private void CustomComboBox_MouseLeave(object sender, EventArgs e)
		{
			// Leaving resets to 0 unless the list is open.
			if (_State != 0 && _State != 2)
			{
				_State = 0;
				_StateArrow = 0;
				UpdateBackgroundImage();
			}
		}

		private void CustomComboBox_EnabledChanged(object sender, EventArgs e)
		{
			UpdateBackgroundImage();
		}

		/// <summary>
		/// Leaves a 1-pixel border. With the scroll bar shown, the list gives up 11 pixels and the
		/// 13-pixel bar starts at its right edge. For example, a 200-pixel panel gives a 189-pixel
		/// list and a bar at x 190.
		/// </summary>
		private void pnlListMain_SizeChanged(object sender, EventArgs e)
		{
			if (vScroll.Enabled)
			{
				pnlList.SetBounds(1, 1, pnlListMain.Width - 11, pnlListMain.Height - 2);
				vScroll.SetBounds(pnlList.Right, 1, 13, pnlListMain.Height - 2);
			}
			else
			{
				pnlList.SetBounds(1, 1, pnlListMain.Width - 2, pnlListMain.Height - 2);
			}
		}

		/// <summary>
		/// null key: no rows, and the form only covers the control. "": all items. Any other key: a
		/// case-insensitive substring filter whose matches are recorded in _SearchList. Rows,
		/// widths, scroll range and form size are all worked out here.
		/// </summary>
		private void SetList(string key)
		{
			int width = this.Width - 2;
			int height = this.Height - 1;
			int listCount = 0;
			int offset = 0;
			bool isOver = false;
			this._SearchList.Clear();
			for (int i = 0; i < this.lblItemList.Length; i++)
			{
				this.lblItemList[i].Text = "";
				this.lblItemList[i].Tag = -1;
				this.lblItemList[i].BackColor = Color.Transparent;
				// Requires _ForeColorSet to be set, since every row is reset to its first color.
				this.lblItemList[i].ForeColor = this._ForeColorSet[0];
			}
			if (key != null)
			{
				int maxTextLen = 0;
				for (int i = 0; i < this._ObjectList.Count; i++)
				{
					// Every item is converted with ToString, so items must not be null when a key
					// is given.
					string text = this._ObjectList[i].ToString();
					if (key == "" || text.ToUpper().Contains(key.ToUpper()))
					{
						if (key != "")
							this._SearchList.Add(i);
						// Only the first ten matches fill rows directly. Later matches are only
						// counted and are reached through the scroll bar.
						if (listCount < lblItemList.Length)
						{
							this.lblItemList[listCount].Text = text;
							this.lblItemList[listCount].Tag = i;
							// Any visible match longer than 15 characters adds a 22-pixel offset
							// to the row and form widths.
							if (text.Length > 15)
								isOver = true;
						}
						// Text is measured only when it is at least as long as the longest seen so
						// far. Width grows to the widest such text.
						if (maxTextLen <= text.Length)
						{
							if (width <= CommonLib.CommUtil.MeasureString(text, this.Font).Width)
							{
								width = CommonLib.CommUtil.MeasureString(text, this.Font).Width;
							}
							maxTextLen = text.Length;
						}
						// Rows whose text is longer than 20 characters use a smaller font, so long
						// entries fit the capped width.
						if (text.Length > 20)
						{
							if (listCount < lblItemList.Length)
							{
								lblItemList[listCount].Font = new Font("Tahoma", 8);
							}
						}
						else
						{
							if (listCount < lblItemList.Length)
							{
								lblItemList[listCount].Font = new Font("Tahoma", 9);
							}
						}
						listCount++;
					}
				}
				if (isOver == true)
					offset = 22;
				else
					offset = 0;

				// Scrolling is turned on only when matches exceed ten. For example, 14 matches
				// give Maximum 4 and a thumb rate of 10/14.
				this.vScroll.Enabled = listCount > lblItemList.Length;
				this.vScroll.Visible = this.vScroll.Enabled;
				if (this.vScroll.Enabled)
				{
					if (width < this.Width - 11)
					{
						width = this.Width - 11;
					}
					this.vScroll.Minimum = 0;
					this.vScroll.Maximum = listCount - lblItemList.Length;
					this.vScroll.SmallChange = 1;
					this.vScroll.ThumbSizeRate = (float)lblItemList.Length / listCount;
					// Centers the selection: it is placed 4 rows down, so selecting 7 sets Value
					// to 3. The explicit call remaps the rows even if Value did not change.
					this.vScroll.Value = this._SelectedIndex - (lblItemList.Length - 1) / 2;
					vScroll_ValueChanged(this, EventArgs.Empty);
					if (width < this.Width - 11)
					{
						width = this.Width - 11;
					}
					width += 13;
				}
				else
				{
					if (width < this.Width - 2)
					{
						width = this.Width - 2;
					}
				}

				for (int i = 0; i < lblItemList.Length; i++)
				{
					if ((int)this.lblItemList[i].Tag != -1)
					{
						// Width is capped at 275 before it is applied. Rows are 24 high, which
						// leaves the separator line at 25*i-1 visible.
						if (width >= 275)
						{
							width = 275;
						}
						this.lblItemList[i].SetBounds(0, 0, width + offset, 24, BoundsSpecified.Size);
						// On an unfiltered open, the current selection's row is highlighted.
						// pnlList.Controls[i] is lblItemList[i] because the rows were added in
						// order.
						if (key == "" && (int)this.lblItemList[i].Tag == this._SelectedIndex)
							lblItem_MouseEnter(this.pnlList.Controls[i], EventArgs.Empty);	// select가 hilight되게 한다.
					}
				}
				// The form's height is the control height plus 25 per visible row, with at least
				// one and at most ten rows. For example, at height 29, 4 matches give 129 and 0
				// matches give 54.
				height = this.Height + (listCount == 0 ? 25 : listCount > lblItemList.Length ? 25 * lblItemList.Length : listCount * 25);
			}

			// The extra 9 pixels make room for the scroll bar beyond the 13 already added to
			// width.
			this.frmList.SetBounds(0, 0, width + 2 + offset + (this.vScroll.Enabled ? 9 : 0), height, BoundsSpecified.Size);
		}

		private void txtBox_TextChanged(object sender, EventArgs e)
		{
			// Clearing the text collapses the list to the control area. In editing mode, the label
			// mirrors the typed text.
			SetList(txtBox.Text == "" ? null : txtBox.Text);
			if (EditAbleIndex == SelectedIndex &&
				CommonLib.INI_VALUE.CONSOLE_USEGOPGUI)
				lblText.Text = txtBox.Text;
		}

		private void txtBox_MouseLeave(object sender, EventArgs e)
		{
			this.OnMouseLeave(e);
		}

		/// <summary>
		/// The coordinates are shifted by the sender's Left and Top before being forwarded, so the
		/// control's own handlers, such as the arrow hit test, see control coordinates. lblText
		/// uses this handler too.
		/// </summary>
		private void txtBox_MouseDown(object sender, MouseEventArgs e)
		{
			Control ctrl = (Control)sender;
			this.OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + ctrl.Left, e.Y + ctrl.Top, e.Delta));
		}

		private void txtBox_MouseUp(object sender, MouseEventArgs e)
		{
			Control ctrl = (Control)sender;
			this.OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + ctrl.Left, e.Y + ctrl.Top, e.Delta));
		}

		private void txtBox_MouseEnter(object sender, EventArgs e)
		{
			this.OnMouseEnter(e);
		}

		private void txtBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape leaves editing and closes the list without changing the selection.
			if (e.KeyCode == Keys.Escape)
			{
				lblText.Visible = true;
				txtBox.Visible = false;
				frmList.Visible = false;
			}
		}

		/// <summary>
		/// The text box keeps focus, so wheel input is forwarded to the scroll bar to scroll the
		/// list.
		/// </summary>
		private void txtBox_MouseWheel(object sender, MouseEventArgs e)
		{
			vScroll.SendMouseWheelEvent(sender, e);
		}

		/// <summary>
		/// Selects the row's item and closes the list. In style 2 it then either deletes the item,
		/// if MouseDown hit the close glyph on a deletable row, or raises ExcuteEvent.
		/// </summary>
		private void lblItem_Click(object sender, EventArgs e)
		{
			Control ctrl = (Control)sender;

			if ((int)ctrl.Tag != -1)
			{
				this.SelectedIndex = (int)ctrl.Tag;
				this.pnlList_Click(this, EventArgs.Empty);
			}

			if (m_nStyle == 2)
			{
				if (this.m_bDeleBtn)
				{
					int nTag = (int)ctrl.Tag;

					if (nTag > this.nMaxDefaultViewer &&
						nTag != ItemType.Count - 1)	// bookmark is not except
					{
						// delete list
						_ObjectList.RemoveAt(SelectedIndex);
						if (ItemType.Count > 0 && ItemType.Count > SelectedIndex)
							ItemPath.RemoveAt(SelectedIndex);
						if (ItemType.Count > 0 && ItemType.Count > SelectedIndex)
							ItemType.RemoveAt(SelectedIndex);

						// delete Event
						if (this.DeleteEvent != null)
						{
							this.DeleteEvent(null, EventArgs.Empty);
						}
					}
					else
					{
						if (ExcuteEvent != null)
						{
							this.ExcuteEvent(null, EventArgs.Empty);
						}
					}
				}
				else
				{
					if (ExcuteEvent != null)
					{
						this.ExcuteEvent(null, EventArgs.Empty);
					}
				}
			}
		}

		private void lblItem_MouseDown(object sender, MouseEventArgs e)
		{
			// Uses the same rectangle the paint handler draws the glyph in: one quarter of the
			// strip wide, from 5 pixels down for the glyph's height.
			if (e.X >= pnlList.Width - m_nDeleBtnOffset &&
				e.X <= pnlList.Width - m_nDeleBtnOffset + _CloseBtnImageSet[0].Width / 4 &&
				e.Y >= 5 &&
				e.Y <= 5 + _CloseBtnImageSet[0].Height)
			{
				this.m_bDeleBtn = true;
			}
			else
			{
				this.m_bDeleBtn = false;
			}
		}

		/// <summary>
		/// Applies only when list colors exist. It highlights the entered row if it holds an item,
		/// resets the others, re-enables non-empty rows, and then disables the row positions listed
		/// in DisableItemIndex.
		/// </summary>
		private void lblItem_MouseEnter(object sender, EventArgs e)
		{
			if (this._DropDownListColor != null)
			{
				Control ctrl = (Control)sender;

				for (int i = 0; i < this.lblItemList.Length; i++)
				{
					if (ctrl.Equals(this.lblItemList[i]) && (int)ctrl.Tag != -1)
					{
						this.lblItemList[i].BackColor = this._DropDownListColor[3];
						this.lblItemList[i].ForeColor = Color.White;
					}
					else
					{
						this.lblItemList[i].BackColor = Color.Transparent;
						this.lblItemList[i].ForeColor = this._ForeColorSet[0];
					}
				}

				if (DisableItemIndex.Count > 0)
				{
					for (int index = 0; index < lblItemList.Length; index++)
					{
						if (lblItemList[index].Text != "")
							lblItemList[index].Enabled = true;
					}
					for (int n = 0; n < DisableItemIndex.Count; n++)
					{
						for (int index = 0; index < lblItemList.Length; index++)
						{
							if (DisableItemIndex[n] == index)
							{
								lblItemList[index].Enabled = false;
								break;
							}
						}
					}
				}
				else
				{
					for (int index = 0; index < lblItemList.Length; index++)
					{
						if (lblItemList[index].Text != "")
							lblItemList[index].Enabled = true;
					}
				}
			}
		}

		private void lblItem_MouseLeave(object sender, EventArgs e)
		{
			// Restores normal colors on leave, matching what the enter handler gives
			// non-highlighted rows.
			Control ctrl = (Control)sender;
			ctrl.BackColor = Color.Transparent;
			ctrl.ForeColor = this._ForeColorSet[0];
		}

		private void pnlList_Paint(object sender, PaintEventArgs e)
		{
			if (this._DropDownListColor != null)
			{
				using (Pen penBorder = new Pen(this._DropDownListColor[2], 1))
				{
					for (int i = 1; i < this.lblItemList.Length; i++)
					{
						// Separators fall at y = 25*i-1 for rows 1 to 9, for example 24, 49, 74,
						// in the gap left by 24-pixel rows.
						e.Graphics.DrawLine(penBorder, 0, i * 25 - 1, pnlList.Width, i * 25 - 1);
					}
				}
			}
		}

		/// <summary>
		/// Closes the list, restores the label and hides the text box. Row clicks and form
		/// deactivation both route through here.
		/// </summary>
		private void pnlList_Click(object sender, EventArgs e)
		{
			this.frmList.Visible = false;
			this.lblText.Visible = true;
			this.txtBox.Visible = false;
			this._State = 0;
			this._StateArrow = 0;
			this.UpdateBackgroundImage();
		}

		private void vScroll_ValueChanged(object sender, EventArgs e)
		{
			for (int i = 0; i < this.lblItemList.Length; i++)
			{
				// Row i shows item Value+i when unfiltered, or _SearchList[Value+i] when filtered.
				// For example, with Value 3 and matches [2,5,8,11,...], row 0 shows item 11.
				int index = this._SearchList.Count == 0 ? i + vScroll.Value : this._SearchList[i + vScroll.Value];
				this.lblItemList[i].Text = this._ObjectList[index].ToString();
				this.lblItemList[i].Tag = index;
				if (this._DropDownListColor != null)
				{
					// The content moves under a stationary pointer when scrolling, so the hover
					// highlight is recomputed from the current mouse position.
					Point pt = lblItemList[i].PointToClient(Control.MousePosition);
					Rectangle rt = new Rectangle(0, 0, lblItemList[i].Width, lblItemList[i].Height);

					if(rt.Contains(pt))
					{
						this.lblItemList[i].BackColor = this._DropDownListColor[3];
						this.lblItemList[i].ForeColor = Color.White;
					}
					else
					{
						this.lblItemList[i].BackColor = Color.Transparent;
						this.lblItemList[i].ForeColor = this._ForeColorSet[0];
					}
				}
			}
		}

		private void pnlListMain_Paint(object sender, PaintEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine("[CustomComboBox]pnlListMain_Paint");
			try
			{
				if ((this.IsDisposed == false) && IsHandleCreated == true && pnlListMain != null)
				{
					// Draws a 1-pixel border in color [1]. Any exception, such as a null color
					// set, is traced and swallowed so painting continues.
					Pen penBorder = new Pen(this._DropDownListColor[1], 1);
					e.Graphics.DrawRectangle(penBorder, 0, 0, pnlListMain.Width - 1, pnlListMain.Height - 1);
					penBorder.Dispose();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("[CustomComboBox]pnlListMain_Paint Paint Error : {0} ", ex));
			}
		}

		private void frmList_SizeChanged(object sender, EventArgs e)
		{
			int dropBtnWidth = (this._DropDownAreaImageSet != null && this._DropDownAreaImageSet[0] != null) ? this._DropDownAreaImageSet[0].Width / 4 : 15;
			// Below (0): txtBox sits over the control's area and the list panel starts one pixel
			// above its bottom edge. For example, at height 29 in a 129-high form, the panel is at
			// y 28 with height 101. Otherwise the panel is on top and txtBox is in the bottom
			// strip.
			if (this._Direction == 0)
			{
				this.txtBox.SetBounds(this._HorizontalMargin, (this.Height - txtBox.Height) / 2,
					this.Width - 2 * this._HorizontalMargin - dropBtnWidth, this.txtBox.Height);
				this.pnlListMain.SetBounds(0, this.Height - 1, frmList.Width, frmList.Height - this.Height + 1);
			}
			else
			{
				pnlListMain.SetBounds(0, 0, frmList.Width, frmList.Height - this.Height + 1);
				this.txtBox.SetBounds(this._HorizontalMargin, pnlListMain.Height + (this.Height - txtBox.Height) / 2,
					this.Width - 2 * this._HorizontalMargin - dropBtnWidth, this.txtBox.Height);

			}
		}

		private void frmList_VisibleChanged(object sender, EventArgs e)
		{
			// Checks the combo's own visibility. It places the form at the combo's screen origin,
			// or, when opening upward, so the form's bottom lines up with the combo's bottom.
			if (this.Visible)
			{
				Point location = _Direction == 0 ? this.PointToScreen(new Point(0, 0)) : this.PointToScreen(new Point(0, this.Height - frmList.Height));
				frmList.SetBounds(location.X, location.Y, 0, 0, BoundsSpecified.Location);
			}
		}

		private void frmList_Activated(object sender, EventArgs e)
		{
			// Keeps keyboard input on the text box or the scroll bar whenever the list form takes
			// focus.
			if (txtBox.Visible)
				txtBox.Focus();
			else if (vScroll.Visible)
				vScroll.Focus();
		}

		private void frmList_Deactivate(object sender, EventArgs e)
		{
			// Clicking anywhere outside the list form closes it the same way a row click does.
			pnlList_Click(this, EventArgs.Empty);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// frmList is a separate top-level form, not a child of this control, so it has to be
			// disposed explicitly here.
			if (disposing && this.frmList != null)
			{
				this.frmList.Dispose();
			}

            // The row Paint handler was attached only by the style constructor in style 2;
            // removing a handler that was never added has no effect.
            if (lblItemList.Length > 0)
            {
                for (int i = 0; i < lblItemList.Length; i++)
                    lblItemList[i].Paint -= new PaintEventHandler(CustomComboBox_Paint);
            }
            

            base.Dispose(disposing);
            // Clearing the public events after base disposal drops references to subscribers.
            if (SelectionChanged != null)
            {
                    SelectionChanged = null;
            }
            if (DeleteEvent != null)
            {
                DeleteEvent = null;
            }
            if (ExcuteEvent != null)
            {
               ExcuteEvent = null;
            }
            if (ComboBoxClickEvent != null)
            {
                ComboBoxClickEvent = null;
            }
            // Unhooks the handlers attached in InitializeComponent, then those on each child, in
            // the same pairs they were attached.
            this.MouseLeave -= new EventHandler(CustomComboBox_MouseLeave);
            this.MouseDown -= new MouseEventHandler(CustomComboBox_MouseDown);
            this.MouseUp -= new MouseEventHandler(CustomComboBox_MouseUp);
            this.MouseMove -= new MouseEventHandler(CustomComboBox_MouseMove);
            this.SizeChanged -= new EventHandler(CustomComboBox_SizeChanged);
            this.MouseEnter -= new EventHandler(CustomComboBox_MouseEnter);

            this.VisibleChanged -= new EventHandler(CustomComboBox_VisibleChanged);
            this.EnabledChanged -= new EventHandler(CustomComboBox_EnabledChanged);

            if (this.frmList != null)
            {
                this.frmList.SizeChanged -= new EventHandler(frmList_SizeChanged);
                this.frmList.VisibleChanged -= new EventHandler(frmList_VisibleChanged);
                this.frmList.Activated -= new EventHandler(frmList_Activated);
                this.frmList.Deactivate -= new EventHandler(frmList_Deactivate);
            }

            if (this.pnlListMain != null)
            {
                this.pnlListMain.Paint -= new PaintEventHandler(pnlListMain_Paint);
                this.pnlListMain.SizeChanged -= new EventHandler(pnlListMain_SizeChanged);
            }

            if (this.vScroll != null)
            {
                this.vScroll.ValueChanged -= new EventHandler(vScroll_ValueChanged);
            }

            if (this.pnlList != null)
            {
                this.pnlList.Paint -= new PaintEventHandler(pnlList_Paint);
                this.pnlList.Click -= new EventHandler(pnlList_Click);
            }

            if (this.txtBox != null)
            {
                this.txtBox.TextChanged -= new EventHandler(txtBox_TextChanged);
                this.txtBox.MouseLeave -= new EventHandler(txtBox_MouseLeave);
                this.txtBox.MouseDown -= new MouseEventHandler(txtBox_MouseDown);
                this.txtBox.MouseUp -= new MouseEventHandler(txtBox_MouseUp);
                this.txtBox.MouseEnter -= new EventHandler(txtBox_MouseEnter);
                this.txtBox.KeyDown -= new KeyEventHandler(txtBox_KeyDown);
                this.txtBox.MouseWheel -= new MouseEventHandler(txtBox_MouseWheel);
            }
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblText
			// 
			this.lblText.Visible = true;
			this.lblText.BackColor = Color.Transparent;
			this.lblText.TabIndex = 0;
			this.lblText.Text = "";
			this.lblText.AutoEllipsis = true;
			this.lblText.AutoSize = false;
			this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblText.MouseLeave += new EventHandler(txtBox_MouseLeave);
			this.lblText.MouseDown += new MouseEventHandler(txtBox_MouseDown);
			this.lblText.MouseUp += new MouseEventHandler(txtBox_MouseUp);
			this.lblText.MouseEnter += new EventHandler(txtBox_MouseEnter);
			this.Controls.Add(this.lblText);
			// 
			// CustomComboBox
			// 
			this.MouseLeave += new EventHandler(CustomComboBox_MouseLeave);
			this.MouseDown += new MouseEventHandler(CustomComboBox_MouseDown);
			this.MouseUp += new MouseEventHandler(CustomComboBox_MouseUp);
			this.MouseMove += new MouseEventHandler(CustomComboBox_MouseMove);
			this.SizeChanged += new EventHandler(CustomComboBox_SizeChanged);
			this.MouseEnter += new EventHandler(CustomComboBox_MouseEnter);

			this.VisibleChanged += new EventHandler(CustomComboBox_VisibleChanged);
			this.EnabledChanged += new EventHandler(CustomComboBox_EnabledChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
