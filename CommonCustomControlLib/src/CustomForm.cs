using System;
using System.Drawing;
using System.Windows.Forms;

using CommonLib;
using CommonLib.IManager;
using WeifenLuo.WinFormsUI.Docking;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Borderless form base that owns its header, body and caption buttons and implements moving,
    /// resizing and maximizing itself rather than through a system frame. Much of its state is
    /// shared between the mouse handlers, so the order of press, move and release events matters.
    /// </summary>
    public class CustomForm : BaseFormMan
    {

        #region API functions & Class & Message define

        //Const
        public const int WM_NCLBUTTONDOWN = 0xA1;
        /// <summary>
        /// Paired with WM_NCLBUTTONDOWN in the header handlers so that Windows sees a matching
        /// release on the caption area.
        /// </summary>
        public const int WM_NCLBUTTONUP = 0xA2;
        /// <summary>
        /// Hit-test code for the caption, passed as wParam so that a press on FormHeader is handled
        /// by Windows as a press on a title bar.
        /// </summary>
        public const int HTCAPTION = 2;
        /// <summary>
        /// Serves as the default and the smallest allowed header height, the top band in which a
        /// double-click toggles maximize and MouseMove picks mode 0x09, and the fixed top of
        /// FormBody in floating layout.
        /// </summary>
        private const int MIN_HEADER_HEIGHT = 29;
        /// <summary>
        /// Win32 window style bits written in decimal; CreateParams ORs the clip-children,
        /// system-menu and minimize bits into the borderless style and adds or clears the maximize
        /// bit.
        /// </summary>
        private const int WS_THICKFRAME = 262144;
        private const int WS_MAXIMIZEBOX = 65536;
        private const int WS_MINIMIZEBOX = 131072;
        private const int WS_SYSMENU = 524288;
        private const int WS_CLIPCHILDREN = 33554432;

        #endregion


        #region Original Codes

        /// <summary>
        /// Set by SetManTypeDelegate; its value decides whether the title panel is shown in the
        /// header.
        /// </summary>
        private MAN_TYPE Check_ManType;
        private CommonLib.IManager.DeleRequest Del_Request;

        private bool m_useShowViewer;

        /// <summary>
        /// When false, UpdateControlState only swaps the maximize and restore buttons and leaves
        /// the visibility of minimize and close unchanged.
        /// </summary>
        public bool m_bHideUpperIcons = true;

        /// <summary>
        /// The two panels fill the client area between them; CustomForm_SizeChanged or
        /// ReDrawFloatWindowForm sets their bounds every time the layout inputs change.
        /// </summary>
        public Panel FormHeader;
        public Panel FormBody;
        /// <summary>
        /// Point of the last press in form coordinates. During a live resize MouseMove moves it
        /// forward after every step, so each new delta covers only the movement since the previous
        /// event.
        /// </summary>
        Point MouseDownPoint = Point.Empty;

        /// <summary>
        /// Created in InitializeComponent and placed inside FormHeader; FormHeader_SizeChanged
        /// positions them and UpdateControlState shows or hides them.
        /// </summary>
        public CustomButton CloseButton;
        public CustomButton MaximizeButton;
        public CustomButton RestoreButton;
        public CustomButton MinimizeButton;


        /// <summary>
        /// Resize mode picked by the MouseMove hit test: 0x01 top-left, 0x02 bottom-left, 0x03
        /// bottom-right, 0x04 top-right corner, 0x05 left, 0x06 bottom, 0x07 right, 0x08 top edge,
        /// 0x09 the header band, 0x00 none. It is held fixed while the button is down, because
        /// hit-testing runs only when MouseDownState is false.
        /// </summary>
        int WindowMoveMode = 0x00;
        /// <summary>
        /// True between a press and a release seen by the form's handlers. MouseMove resizes while
        /// it is true and hit-tests the edges while it is false, and MouseLeave keeps the current
        /// mode while it is true.
        /// </summary>
        bool MouseDownState = false;
        /// <summary>
        /// Set once in the constructor from the difference between window and client width.
        /// BorderSize stores and reports values relative to it.
        /// </summary>
        int BorderMargin;
        int HeaderMargin;

        /// <summary>
        /// Stored as the requested border minus BorderMargin; the layout code uses this reduced
        /// value as the inset of both panels on every side.
        /// </summary>
        int _BorderSize;
        /// <summary>
        /// Height given to FormHeader in the docked layout; the HeaderSize setter never lets it
        /// drop below MIN_HEADER_HEIGHT.
        /// </summary>
        int _HeaderSize = MIN_HEADER_HEIGHT;
        /// <summary>
        /// When false, layout treats the border as 0 so the panels reach the client edges, whatever
        /// _BorderSize holds.
        /// </summary>
        bool _BorderVisible = true;
        bool m_bHeaderVisible = true;
        /// <summary>
        /// Backs MaximizeBox; read by CreateParams for the window style and by
        /// FormHeader_SizeChanged to decide where the minimize button sits.
        /// </summary>
        bool _MaximizeBox = true;
        bool _MinimizeBox = true;
        bool _CloseBox = true;
        /// <summary>
        /// Gates the eight edge and corner checks in MouseMove; when false, only mode 0x09 or 0x00
        /// can be chosen.
        /// </summary>
        bool _Resizable = true;

        /// <summary>
        /// Pixel offsets used by FormHeader_SizeChanged: the gap between adjacent buttons, their
        /// distance from the header top, and the close button's distance from the header's right
        /// edge.
        /// </summary>
        int _ControlButtonsGap = 4;
        int _ControlButtonsTop = 5;
        int _ControlButtonsRight = 10;

        /// <summary>
        /// Search mode adds m_nFormHeaderMargin of space above FormBody in the layout and always
        /// uses the darker lower band in DrawBottomBackground.
        /// </summary>
        bool m_bSearchMode;
        int m_nFormHeaderMargin;
        
        public uint m_nScreenID;

        /// <summary>
        /// When true, MouseMove and the double-click handler return at once, so neither resizing,
        /// cursor changes nor maximize toggling happen.
        /// </summary>
        bool m_bUILock;
        public bool IsUILock
        {
            set { m_bUILock = value; }
            get { return m_bUILock; }
        }

        /// <summary>
        /// Created in InitializeComponent but only added to FormHeader by SetiPOLiSTiltleImage.
        /// </summary>
        public Panel iPOLiSTitle;

        /// <summary>
        /// Reset to (-1, -1) on press and release. The right-edge preview in MouseMove treats -1 as
        /// "no frame drawn yet since the press".
        /// </summary>
        private Point ptLast = new Point();

        /// <summary>
        /// Set on every accepted press; MouseUp clears it only on the path that applies a final
        /// resize, and it also gates the full-screen early return in MouseMove.
        /// </summary>
        bool m_bMouseDown = false;
        /// <summary>
        /// Chooses between two ways of handling the mouse. When on, the header handlers stop
        /// sending caption messages and the form's own edge resize and dashed preview run. When
        /// off, MouseUp only clears state, and MouseMove does nothing while the button is held.
        /// </summary>
        bool m_bSizeChangeOn = false;

        public bool SizeChangeMode
        {
            get { return m_bSizeChangeOn; }
            set { m_bSizeChangeOn = value; }
        }

        public bool IsClosed = false;

        /// <summary>
        /// When true, CustomForm_SizeChanged hands layout to ReDrawFloatWindowForm. It also lets
        /// the mouse handlers run for a form that is a docking child.
        /// </summary>
        private bool m_bFloatWindow;
        public bool bFloatWindow
        {
            get { return m_bFloatWindow; }
            set { m_bFloatWindow = value; }
        }

        /// <summary>
        /// With bFloatWindow false, the form's MouseDown, MouseUp and MouseMove handlers return
        /// immediately, so a docked child never resizes or hit-tests itself.
        /// </summary>
        public bool bDockingChild { get; set; }
        
        public CustomForm()
        {
            // Must run first: it creates FormHeader, FormBody and the buttons that the following
            // lines use.
            InitializeComponent();

            //Parent Property Setting
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            m_bSearchMode = false;
            m_nFormHeaderMargin = 0;

            // Half of the width the window adds around its client area; for example, a window 8
            // pixels wider than its client gives 4.
            BorderMargin = (this.Width - this.ClientRectangle.Width) / 2;
            // Total extra height of the window over its client area, minus one side's border.
            HeaderMargin = (this.Height - this.ClientRectangle.Height) - BorderMargin;

            // Subscribed after InitializeComponent attached the ChildeControl handlers to
            // FormHeader, so on a header press the form's MouseDown state is recorded before the
            // caption message starts the system drag.
            FormHeader.MouseDown += new MouseEventHandler(FormHeader_MouseDown);
            FormHeader.MouseUp += new MouseEventHandler(FormHeader_MouseUp);

            FormHeader.BackgroundImage = CommonCustomControlLib.Properties.Resources.top_window_bg_active;
        }

        /// <summary>
        /// Mirrors FormHeader_MouseDown with a caption release, under the same left-button and
        /// SizeChangeMode-off conditions.
        /// </summary>
        void FormHeader_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_bSizeChangeOn == false && e.Button == MouseButtons.Left)
            {
                Win32API.ReleaseCapture();
                Win32API.SendMessage(this.Handle, WM_NCLBUTTONUP, HTCAPTION, 0);
            }
        }

        /// <summary>
        /// Releases mouse capture so that Windows can take the pointer, then sends WM_NCLBUTTONDOWN
        /// with HTCAPTION. Windows then runs its own window-move loop as if the title bar had been
        /// pressed. This is skipped while SizeChangeMode is on, so the form's edge logic keeps the
        /// mouse.
        /// </summary>
        void FormHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_bSizeChangeOn == false && e.Button == MouseButtons.Left)
            {
                Win32API.ReleaseCapture();
                Win32API.SendMessage(this.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
        }
        
        /// <summary>
        /// When true, MouseUp applies no resize, and MouseMove returns while a press recorded by
        /// m_bMouseDown is active.
        /// </summary>
        private bool m_bFullScreen;
        public bool bFullScreen
        {
            set { m_bFullScreen = value; }
            get { return m_bFullScreen; }
        }


        public void SetScreenID(uint nScreenID)
        {
            m_nScreenID = nScreenID;
        }

        /// <summary>
        /// Wraps one ShowViewer payload, carrying the manager type and the show flag, in a
        /// REQ_SHOW_VIEWER request and sends it through Request. Request returns 0 itself, so the
        /// value returned here is the result code the request object holds after the call, cast to
        /// int.
        /// </summary>
        public int ShowViewer(MAN_TYPE nViewMan, bool bShow)
        {
            RequestObj ReqObj = new RequestObj(REQ_TYPE.REQ_SHOW_VIEWER);
           

            CommonLib.Control.ShowViewer showViewer = new CommonLib.Control.ShowViewer();
            showViewer.m_nManType = nViewMan;
            showViewer.m_bShow = bShow;

            ReqObj.m_lstData.Add(showViewer);

            Request(ref ReqObj);

            return (int)ReqObj.m_nResCode;
        }

        #endregion

        
        #region IBaseMan

        /// <summary>
        /// IBaseMan Request
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public override int Request(ref RequestObj ReqObj)
        {
            // Forwards the request to the inherited RequestEx, tagged with MAN_TYPE.ENTRY as the
            // sender. It returns 0 whenever RequestEx returns, so callers read the outcome from
            // the ReqObj passed by reference.
            RequestEx(ref ReqObj, MAN_TYPE.ENTRY);
            return 0;
        }
        #endregion

        /// <summary>
        /// Virtual hook; the base form has no dock panel and returns null.
        /// </summary>
        public virtual DockPanel GetDockPanel()
        {  
            return null;
        }
        /// <summary>
        /// Records the manager type and, for the eight listed types, shows the title panel in the
        /// header through SetiPOLiSTiltleImage. For any other type the header keeps just its
        /// background image.
        /// </summary>
        public void SetManTypeDelegate(bool useshowviewer, MAN_TYPE Man, DeleRequest send_request)
        {
            Check_ManType = Man;

            if (Check_ManType == MAN_TYPE.ANLS_INDEX || Check_ManType == MAN_TYPE.LAB_TYPE_SETTING ||
                Check_ManType == MAN_TYPE.PARTICLE_SETTING || Check_ManType == MAN_TYPE.PARTICLE_SETTING_REVIEW ||
                Check_ManType == MAN_TYPE.LOGIN || Check_ManType == MAN_TYPE.IMAGELOG ||
                Check_ManType == MAN_TYPE.MEMORY_SEARCH || Check_ManType == MAN_TYPE.PARTICLE_IMAGE)
            {
                SetiPOLiSTiltleImage();
            }
        }

        /// <summary>
        /// Adds the title panel to FormHeader in front of the buttons at (15, 10), 118 by 10
        /// pixels, over a transparent background. Its mouse events are routed through the
        /// ChildeControl handlers, so pressing it acts like pressing the form. Each call subscribes
        /// the seven handlers again, so a second call makes each event run its handler twice.
        /// </summary>
        public void SetiPOLiSTiltleImage()
        {
            FormHeader.BackgroundImage = CommonCustomControlLib.Properties.Resources.top_window_bg_active;                     

            FormHeader.Controls.Add(iPOLiSTitle);
            FormHeader.Controls.SetChildIndex(iPOLiSTitle, 0);
            iPOLiSTitle.Location = new System.Drawing.Point(15, 10);
            iPOLiSTitle.Name = "iPOLiSTitle";
            iPOLiSTitle.Size = new System.Drawing.Size(118, 10);
            iPOLiSTitle.TabIndex = 0;
           
            iPOLiSTitle.BackgroundImage = CommonCustomControlLib.Properties.Resources.window_title_cm;
           
            iPOLiSTitle.MouseClick += new MouseEventHandler(ChildeControl_MouseClick);
            iPOLiSTitle.MouseDoubleClick += new MouseEventHandler(ChildeControl_MouseDoubleClick);
            iPOLiSTitle.MouseDown += new MouseEventHandler(ChildeControl_MouseDown);
            iPOLiSTitle.MouseEnter += new EventHandler(ChildeControl_MouseEnter);
            iPOLiSTitle.MouseLeave += new EventHandler(ChildeControl_MouseLeave);           
            iPOLiSTitle.MouseMove += new MouseEventHandler(ChildeControl_MouseMove);
            iPOLiSTitle.MouseUp += new MouseEventHandler(ChildeControl_MouseUp);

            iPOLiSTitle.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// The style is read when the window handle is created. A later change to MaximizeBox
        /// changes only the button and the field, not this bit, until the handle is created again.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= WS_CLIPCHILDREN | WS_SYSMENU | WS_MINIMIZEBOX;
                if (_MaximizeBox)
                {
                    cp.Style |= WS_MAXIMIZEBOX;
                }
                else
                {
                    cp.Style &= ~WS_MAXIMIZEBOX;
                }
                return cp;
            }
        }

        /// <summary>
        /// A system maximize command, such as one from the system menu, is routed to the hiding
        /// WindowState setter and not passed to the base, so the working-area limit is applied
        /// there too.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // WM_SYSCOMMAND / SC_MAXIMIZE
            if (m.Msg == 0x0112 && m.WParam.ToInt32() == 0xF030)
            {
                WindowState = FormWindowState.Maximized;
                return;
            }

            // Base processing runs first so that, by the time WM_SIZE is checked, WindowState
            // already reports the new state for UpdateControlState.
            base.WndProc(ref m);

            // WM_SIZE
            if (m.Msg == 0x0005)
            {
                UpdateControlState();
            }
        }


        
        #region Properties

        /// <summary>
        /// Hides Form.WindowState rather than overriding it, so code that holds the form as a plain
        /// Form reference sets the base property and skips the MaximizedBounds step. Setting the
        /// current value again returns before anything changes.
        /// </summary>
        public new FormWindowState WindowState
        {
            get
            {
                return base.WindowState;
            }
            set
            {
                if (base.WindowState == value)
                {
                    return;
                }

                if (value == FormWindowState.Maximized)
                {
                    // On a screen the same size as the primary one, MaximizedBounds becomes the
                    // working area relative to that screen's origin. For example, a 1920 by 1080
                    // screen at (1920, 0) with a 40-pixel bar at the bottom gives (0, 0, 1920,
                    // 1040). On a screen of any other size the bounds are set to an empty
                    // rectangle.
                    Rectangle screenBounds = Screen.GetBounds(this);
                    Rectangle workingArea = Screen.GetWorkingArea(this);
                    if (screenBounds.Size == Screen.PrimaryScreen.Bounds.Size)
                    {
                        MaximizedBounds = new Rectangle(workingArea.X - screenBounds.X, workingArea.Y - screenBounds.Y, workingArea.Width, workingArea.Height);
                    }
                    else
                    {
                        MaximizedBounds = new Rectangle(0, 0, 0, 0);
                    }
                }

                base.WindowState = value;
            }
        }

        /// <summary>
        /// The getter returns the stored value plus BorderMargin. The setter ignores values below
        /// BorderMargin and stores the rest minus it: with BorderMargin 4, setting 6 stores 2 and
        /// reading gives 6. An accepted change lays the panels out again at once.
        /// </summary>
        public int BorderSize
        {
            get
            {
                return _BorderSize + BorderMargin;
            }
            set
            {
                if (value >= BorderMargin && _BorderSize != value)
                {
                    _BorderSize = value - BorderMargin;
                    CustomForm_SizeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Values under MIN_HEADER_HEIGHT (29) or equal to the current height are ignored; any
        /// other value relays the panels immediately.
        /// </summary>
        public int HeaderSize
        {
            get
            {
                return _HeaderSize;
            }
            set
            {
                if (value >= MIN_HEADER_HEIGHT && _HeaderSize != value)
                {
                    _HeaderSize = value;
                    CustomForm_SizeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only a real change triggers a relayout; with the border hidden, both panels reach the
        /// client edges.
        /// </summary>
        public bool BorderVisible
        {
            get
            {
                return _BorderVisible;
            }
            set
            {
                if (_BorderVisible != value)
                {
                    _BorderVisible = value;
                    CustomForm_SizeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Hiding the header moves FormBody up to the border (plus the search margin), and
        /// FormHeader_SizeChanged stops repositioning the buttons.
        /// </summary>
        public bool HeaderVisible
        {
            get
            {
                return m_bHeaderVisible;
            }
            set
            {
                if (m_bHeaderVisible != value)
                {
                    m_bHeaderVisible = value;
                    CustomForm_SizeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The setter ignores the value given and forces the base style to None, so the form can
        /// never get a system frame through this property.
        /// </summary>
        public new FormBorderStyle FormBorderStyle
        {
            get
            {
                return base.FormBorderStyle;
            }
            set
            {
                base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            }
        }

        /// <summary>
        /// Always reports true and forces the base ControlBox to true, whatever is assigned;
        /// InitializeComponent's assignment of false therefore ends as true.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public new bool ControlBox
        {
            get
            {
                return true;
            }
            set
            {
                base.ControlBox = true;
            }
        }

        /// <summary>
        /// Pinned to false both ways; assignments have no effect.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public new bool HelpButton
        {
            get
            {
                return false;
            }
            set
            {
                base.HelpButton = false;
            }
        }

        /// <summary>
        /// Pinned to null; the form never registers a main menu strip.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public new System.Windows.Forms.MenuStrip MainMenuStrip
        {
            get
            {
                return null;
            }
            set
            {
                base.MainMenuStrip = null;
            }
        }

        /// <summary>
        /// Setting it enables or disables the maximize button. Visibility follows later, on the
        /// next UpdateControlState, which hides both maximize and restore while the button is
        /// disabled.
        /// </summary>
        [System.ComponentModel.DefaultValue(0x08)]
        public bool MaximizeBox
        {
            get
            {
                return _MaximizeBox;
            }
            set
            {
                _MaximizeBox = value;
                MaximizeButton.Enabled = _MaximizeBox;
            }
        }

        /// <summary>
        /// Enables or disables the minimize button; UpdateControlState then makes its visibility
        /// match, unless m_bHideUpperIcons is false.
        /// </summary>
        [System.ComponentModel.DefaultValue(0x04)]
        public bool MinimizeBox
        {
            get
            {
                return _MinimizeBox;
            }
            set
            {
                _MinimizeBox = value;
                MinimizeButton.Enabled = _MinimizeBox;
            }
        }

        /// <summary>
        /// Enables or disables the close button; visibility follows in UpdateControlState under the
        /// same m_bHideUpperIcons rule.
        /// </summary>
        [System.ComponentModel.DefaultValue(0x10)]
        public bool CloseBox
        {
            get
            {
                return _CloseBox;
            }
            set
            {
                _CloseBox = value;
                CloseButton.Enabled = _CloseBox;
            }
        }

        /// <summary>
        /// Read only by the MouseMove hit test; changing it takes effect on the next mouse move
        /// without a press.
        /// </summary>
        [System.ComponentModel.DefaultValue(0x20)]
        public bool Resizable
        {
            get
            {
                return _Resizable;
            }
            set
            {
                _Resizable = value;
            }
        }
        #region Button images
        /// <summary>
        /// These four properties read and write the fourth slot of the button's four-entry
        /// BackgroundImageSet created in InitializeComponent; the other three slots are not
        /// reachable through them.
        /// </summary>
        public Image MinimizeButtonImageSet
        {
            get
            {
                return MinimizeButton.BackgroundImageSet[3];
            }
            set
            {
                MinimizeButton.BackgroundImageSet[3] = value;
            }
        }

        public Image MaximizeButtonImageSet
        {
            get
            {
                return MaximizeButton.BackgroundImageSet[3];
            }
            set
            {
                MaximizeButton.BackgroundImageSet[3] = value;
            }
        }

        public Image RestoreButtonImageSet
        {
            get
            {
                return RestoreButton.BackgroundImageSet[3];
            }
            set
            {
                RestoreButton.BackgroundImageSet[3] = value;
            }
        }

        public Image CloseButtonImageSet
        {
            get
            {
                return CloseButton.BackgroundImageSet[3];
            }
            set
            {
                CloseButton.BackgroundImageSet[3] = value;
            }
        }

        #endregion

        /// <summary>
        /// Each of these three setters stores the value and reruns FormHeader_SizeChanged, so the
        /// buttons move at once, provided the header is visible.
        /// </summary>
        [System.ComponentModel.DefaultValue(0x04)]
        public int ControlButtonsGap
        {
            get
            {
                return _ControlButtonsGap;
            }
            set
            {
                _ControlButtonsGap = value;
                FormHeader_SizeChanged(this, new EventArgs());
            }
        }

        [System.ComponentModel.DefaultValue(0x05)]
        public int ControlButtonsTop
        {
            get
            {
                return _ControlButtonsTop;
            }
            set
            {
                _ControlButtonsTop = value;
                FormHeader_SizeChanged(this, new EventArgs());
            }
        }

        [System.ComponentModel.DefaultValue(0x0A)]
        public int ControlButtonsRight
        {
            get
            {
                return _ControlButtonsRight;
            }
            set
            {
                _ControlButtonsRight = value;
                FormHeader_SizeChanged(this, new EventArgs());
            }
        }

        #endregion

        /// <summary>
        /// Reruns layout whenever the form becomes visible, so changes made while it was hidden,
        /// such as SetSearchMode, take effect when it is shown.
        /// </summary>
        private void CustomForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible == true)
            {
                CustomForm_SizeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs after every WM_SIZE. Maximize and restore share one spot and swap according to
        /// WindowState. With m_bHideUpperIcons true, any caption button that is disabled is also
        /// hidden, and a disabled maximize hides restore as well.
        /// </summary>
        public void UpdateControlState()
        {
            if (m_bHideUpperIcons == false)
            {
                RestoreButton.Visible = (WindowState == FormWindowState.Maximized);
                MaximizeButton.Visible = (WindowState != FormWindowState.Maximized);

                return;
            }

            if (MaximizeButton.Enabled == true)
            {
                RestoreButton.Visible = (WindowState == FormWindowState.Maximized);
                MaximizeButton.Visible = (WindowState != FormWindowState.Maximized);
            }
            else
            {
                MaximizeButton.Visible = false;
                RestoreButton.Visible = false;
            }
            

            MinimizeButton.Visible = MinimizeButton.Enabled;

            CloseButton.Visible = CloseButton.Enabled;
        }

        /// <summary>
        /// Only stores the flag and margin; nothing moves until the next layout pass, such as a
        /// size change, becoming visible or a border or header property change.
        /// </summary>
        public void SetSearchMode(bool bMode, int nMargine)
        {
            m_bSearchMode = bMode;
            m_nFormHeaderMargin = nMargine;
        }

        /// <summary>
        /// Docked layout: the header spans the width inside the border at height _HeaderSize, and
        /// the body fills the rest. For example, a 475 by 344 client with a border of 2 and header
        /// 29 gives a header of (2, 2, 471, 29) and a body at y 31 with height 344 - 29 - 4 = 311.
        /// A search margin of 10 moves the body to y 41 and reduces it to 301.
        /// </summary>
        private void CustomForm_SizeChanged(object sender, EventArgs e)
        {
            int bs = _BorderVisible ? _BorderSize : 0;

            if (bFloatWindow == false)
            {
                if (m_bSearchMode)
                {
                    if (m_bHeaderVisible)
                    {
                        FormHeader.Visible = true;
                        FormHeader.SetBounds(bs, bs, ClientRectangle.Width - bs * 2, _HeaderSize);
                        FormBody.SetBounds(bs, FormHeader.Bottom + m_nFormHeaderMargin,
                            ClientRectangle.Width - bs * 2, ClientRectangle.Height - FormHeader.Height - bs * 2 - m_nFormHeaderMargin);
                    }
                    else
                    {
                        FormHeader.Visible = false;
                        FormBody.SetBounds(bs, bs + m_nFormHeaderMargin, ClientRectangle.Width - bs * 2, ClientRectangle.Height - bs * 2 - m_nFormHeaderMargin);
                    }
                }
                else
                {
                    if (m_bHeaderVisible)
                    {
                        FormHeader.Visible = true;
                        FormHeader.SetBounds(bs, bs, ClientRectangle.Width - bs * 2, _HeaderSize);
                        FormBody.SetBounds(bs, FormHeader.Bottom, ClientRectangle.Width - bs * 2, ClientRectangle.Height - FormHeader.Height - bs * 2);
                    }
                    else
                    {
                        FormHeader.Visible = false;
                        FormBody.SetBounds(bs, bs, ClientRectangle.Width - bs * 2, ClientRectangle.Height - bs * 2);
                    }
                }
            }
            else
            {
                ReDrawFloatWindowForm();
            }
        }

        /// <summary>
        /// Floating layout: the body top is fixed at MIN_HEADER_HEIGHT rather than the header's
        /// bottom. With a border of 2 on a 344-pixel-high client, the body starts at y 29 with
        /// height 344 - 4 - 29 = 311. Called with bFloatWindow false, it hides the header and lets
        /// the body fill the area inside the border.
        /// </summary>
        public void ReDrawFloatWindowForm()
        {
            int bs = _BorderVisible ? _BorderSize : 0;
            int nHeight;
            if (bFloatWindow == true)
            {
                nHeight = nHeight = MIN_HEADER_HEIGHT;

                FormHeader.Visible = true;
                FormHeader.SetBounds(bs, bs, ClientRectangle.Width - bs * 2, _HeaderSize);
                FormBody.SetBounds(bs, nHeight, ClientRectangle.Width - bs * 2, ClientRectangle.Height - bs * 2 - nHeight);
            }
            else
            {   
                FormHeader.Visible = false;
                FormBody.SetBounds(bs, bs, ClientRectangle.Width - bs * 2, ClientRectangle.Height - bs * 2);
            }
        }

        /// <summary>
        /// Paints straight onto FormBody through CreateGraphics, so the result lasts only until the
        /// panel next paints itself. It fills the body with the base grey, then paints everything
        /// from nPos down in a second shade, for example rows 100 to 299 of a 300-pixel body when
        /// nPos is 100. It then draws black lines along the bottom and both sides.
        /// </summary>
        public void DrawBottomBackground(int nPos, bool bDraw)
        {
            // Search mode and bDraw both choose the darker lower band; only when both are false is
            // the lighter shade used.
            if (m_bSearchMode)
            {
                Graphics g = FormBody.CreateGraphics();
                using (SolidBrush br = new SolidBrush(Color.FromArgb(56, 56, 56)))
                {
                    g.FillRectangle(br, FormBody.ClientRectangle);
                }

                using (SolidBrush br = new SolidBrush(Color.FromArgb(39, 39, 39)))
                {
                    g.FillRectangle(br, 0, nPos, FormBody.Width, FormBody.Height - nPos);
                }

                g.Dispose();
            }
            else if (bDraw)
            {
                Graphics g = FormBody.CreateGraphics();
                using (SolidBrush br = new SolidBrush(Color.FromArgb(56, 56, 56)))
                {
                    g.FillRectangle(br, FormBody.ClientRectangle);
                }

                using (SolidBrush br = new SolidBrush(Color.FromArgb(39, 39, 39)))
                {
                    g.FillRectangle(br, 0, nPos, FormBody.Width, FormBody.Height - nPos);
                }

                g.Dispose();
            }
            else
            {
                Graphics g = FormBody.CreateGraphics();
                using (SolidBrush br = new SolidBrush(Color.FromArgb(56, 56, 56)))
                {
                    g.FillRectangle(br, FormBody.ClientRectangle);
                }

                using (SolidBrush br = new SolidBrush(Color.FromArgb(59, 59, 59)))
                {
                    g.FillRectangle(br, 0, nPos, FormBody.Width, FormBody.Height - nPos);
                }

                g.Dispose();
            }

            Graphics g1 = FormBody.CreateGraphics();

            using (Pen pn = new Pen(Color.Black, 1))
            {
                g1.DrawLine(pn, new Point(0, FormBody.Height), new Point(FormBody.Width, FormBody.Height));
                g1.DrawLine(pn, new Point(0, FormBody.Height - 1), new Point(FormBody.Width, FormBody.Height - 1));

                g1.DrawLine(pn, new Point(0, 0), new Point(0, Height));
                g1.DrawLine(pn, new Point(FormBody.Width - 1, 0), new Point(FormBody.Width - 1, FormBody.Height));
            }

            g1.Dispose();
        }

        /// <summary>
        /// Ignored for a docked child that is not floating. It records the press point in form
        /// coordinates, clears the preview marker and arms both press flags for MouseMove and
        /// MouseUp.
        /// </summary>
        private void CustomForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (bDockingChild == true && bFloatWindow == false)
            { return; }

            MouseDownState = true;
            MouseDownPoint = e.Location;
            ptLast.X = -1;
            ptLast.Y = -1;

            m_bMouseDown = true;
        }

        /// <summary>
        /// Ends a press. With SizeChangeMode off, it only clears the press point and marker.
        /// Otherwise, unless no press was armed, the form is full screen or it is maximized, it
        /// applies the offset between the release point and MouseDownPoint. MouseMove keeps that
        /// point moving with each step, so usually only the movement since the last move is left.
        /// </summary>
        private void CustomForm_MouseUp(object sender, MouseEventArgs e)
        {
            if (bDockingChild == true && bFloatWindow == false)
            { return; }

            MouseDownState = false;

            if (m_bSizeChangeOn == false)
            {
                MouseDownPoint = Point.Empty;
                ptLast.X = -1;
                ptLast.Y = -1;
                return;
            }

            if (m_bMouseDown == false || m_bFullScreen == true
                || this.WindowState == FormWindowState.Maximized)
            {
                return;
            }


            m_bMouseDown = false;

            int iDiffX = e.X - MouseDownPoint.X;
            int iDiffY = e.Y - MouseDownPoint.Y;
            switch (WindowMoveMode)
            {
                case 0x01:
                    #region 01
                    // If shrinking from the top would pass the minimum height, both deltas are
                    // replaced so the form goes exactly to MinimumSize with its bottom-right
                    // corner fixed. For example, 400 by 300 with minimum 200 by 150 and iDiffY 200
                    // gives deltas of -200 and -150, so SetBounds(Left + 200, Top + 150, 200,
                    // 150).
                    if (Height - iDiffY >= this.MinimumSize.Height)
                    {
                        SetBounds(Left + iDiffX, Top + iDiffY, Width - iDiffX, Height - iDiffY);
                    }
                    else
                    {
                        iDiffX = this.MinimumSize.Width - Width;
                        iDiffY = this.MinimumSize.Height - Height;
                        SetBounds(Left - iDiffX, Top - iDiffY, Width + iDiffX, Height + iDiffY);
                    }
                    #endregion
                    break;
                case 0x02:
                    #region 02
                    // Bottom-left corner: the left edge moves with the cursor and the height grows
                    // by iDiffY. If the width would fall below its minimum, the left edge is moved
                    // only as far as MinimumSize.Width allows.
                    if (Width - iDiffX >= this.MinimumSize.Width)
                    {
                        SetBounds(Left + iDiffX, Top, Width - iDiffX, Height + iDiffY);
                    }
                    else
                    {
                        iDiffX = this.MinimumSize.Width - Width;
                        SetBounds(Left - iDiffX, Top, Width + iDiffX, Height + iDiffY);
                    }
                    #endregion
                    break;
                case 0x03:
                    #region 03
                    // The bottom-right corner grows or shrinks the window without moving its
                    // origin; no minimum check is applied on this path.
                    SetBounds(Left, Top, Width + iDiffX, Height + iDiffY);
                    #endregion
                    break;
                case 0x04:
                    #region 04
                    // Top-right corner: the top edge moves and the width grows. If the new height
                    // would fall below the minimum, the top is moved so the height becomes exactly
                    // MinimumSize.Height.
                    if (Height - iDiffY >= this.MinimumSize.Height)
                    {
                        SetBounds(Left, Top + iDiffY, Width + iDiffX, Height - iDiffY);
                    }
                    else
                    {
                        iDiffY = this.MinimumSize.Height - Height;
                        SetBounds(Left, Top - iDiffY, Width + iDiffX, Height + iDiffY);
                    }
                    #endregion
                    break;
                case 0x05:
                    #region 05
                    // Left edge: moves the left side and keeps the right side fixed, clamping the
                    // width to MinimumSize.Width.
                    if (Width - iDiffX >= this.MinimumSize.Width)
                    {
                        SetBounds(Left + iDiffX, Top, Width - iDiffX, Height);
                    }
                    else
                    {
                        iDiffX = this.MinimumSize.Width - Width;
                        SetBounds(Left - iDiffX, Top, Width + iDiffX, Height);
                    }
                    #endregion
                    break;
                case 0x06:
                    #region 06
                    // Bottom and right edges only change the size, so the origin stays where it
                    // is.
                    SetBounds(Left, Top, Width, Height + iDiffY);
                    #endregion
                    break;
                case 0x07:
                    #region 07
                    SetBounds(Left, Top, Width + iDiffX, Height);
                    #endregion
                    break;
                case 0x08:
                    #region 08
                    // Top edge: moves the top and keeps the bottom fixed, clamping the height to
                    // MinimumSize.Height.
                    if (Height - iDiffY >= this.MinimumSize.Height)
                    {
                        SetBounds(Left, Top + iDiffY, Width, Height - iDiffY);
                    }
                    else
                    {
                        iDiffY = this.MinimumSize.Height - Height;
                        SetBounds(Left, Top - iDiffY, Width, Height + iDiffY);
                    }
                    #endregion
                    break;
                case 0x09:
                    #region 09
                    // Header band: the residual delta moves the whole window without resizing it.
                    SetBounds(Left + iDiffX, Top + iDiffY, Width, Height);
                    #endregion
                    break;
                default:
                    break;
            }

            ptLast.X = -1;
            ptLast.Y = -1;
        }

        /// <summary>
        /// Static, so a single lock is shared by every CustomForm instance. MouseMove takes it with
        /// the ref-flag overload of Monitor.Enter and releases it in finally only if it was taken,
        /// including on the early return inside the try.
        /// </summary>
        static object m_MouseMoveLocker = new object();
        /// <summary>
        /// Returns early for a docked non-floating child, a UI lock, a press while full screen, or
        /// a maximized window. Otherwise it draws the dashed preview when SizeChangeMode is on,
        /// then either resizes live while pressed or, when not pressed, hit-tests the edges to set
        /// WindowMoveMode and the cursor.
        /// </summary>
        private void CustomForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (bDockingChild == true && bFloatWindow == false)
            { return; }
            
            if (m_bUILock)
            {
                return;
            }

            if (m_bMouseDown == true && m_bFullScreen == true)
            {
                return;
            }

            if (this.WindowState == FormWindowState.Maximized)
            {
                return;
            }

            // Only the right-edge preview uses this point, storing it in ptLast to mark that a
            // frame has been drawn since the press.
            Point lp = new Point(e.X, e.Y);
            PointToScreen(lp);
            
            int iDiffX;
            int iDiffY;
            // Preview frames use ControlPaint.DrawReversibleFrame, which inverts screen pixels, so
            // drawing the same rectangle a second time restores what was there. Most branches draw
            // each rectangle twice in a row and draw only when their own size test holds. The
            // right-edge branch draws one frame per move, preceded by a second copy once ptLast
            // has been set.
            if(m_bSizeChangeOn == true)
            {
                #region Resize frame preview
                iDiffX = e.X - MouseDownPoint.X;
                iDiffY = e.Y - MouseDownPoint.Y;
                
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    if (MouseDownState)
                    {
                        if (WindowMoveMode == 0x01)
                        {
                            if ((Width + iDiffX < MinimumSize.Width) && (Height + iDiffY < MinimumSize.Height))
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top + iDiffY, 1, Height - iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top + iDiffY, 1, Height - iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top + iDiffY, Width - iDiffX, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top + iDiffY, Width - iDiffX, 1), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x02)
                        {
                            if ((Width + iDiffX < MinimumSize.Width) && (Height + iDiffY > MinimumSize.Height))
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top, 1, Height + iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top, 1, Height + iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Bottom + iDiffY, Width - iDiffX, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Bottom + iDiffY, Width - iDiffX, 1), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x03)
                        {
                            if ((Height + iDiffY > MinimumSize.Height) && (Width + iDiffX > MinimumSize.Width))
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Right + iDiffX, Top, 1, Height + iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Right + iDiffX, Top, 1, Height + iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Bottom + iDiffY, Width + iDiffX, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Bottom + iDiffY, Width + iDiffX, 1), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x04)
                        {
                            if ((Height + iDiffY < MinimumSize.Height) && (Width + iDiffX > MinimumSize.Width))
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Top + iDiffY, Width + iDiffX, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Top + iDiffY, Width + iDiffX, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Right + iDiffX, Top + iDiffY, 1, Height - iDiffY), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Right + iDiffX, Top + iDiffY, 1, Height - iDiffY), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x05)
                        {
                            if (Width + iDiffX < MinimumSize.Width)
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top, 1, Height), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top, 1, Height), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x06)
                        {
                            if (Height + iDiffY > MinimumSize.Height)
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Bottom + iDiffY, Width, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Bottom + iDiffY, Width, 1), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x07)
                        {
                            if (Width + iDiffX > MinimumSize.Width)
                            {
                                if (ptLast.X != -1)
                                {
                                    ControlPaint.DrawReversibleFrame(new Rectangle(Right + iDiffX, Top, 1, Height), Color.Black, FrameStyle.Dashed);
                                }
                                
                                ptLast = lp;

                                ControlPaint.DrawReversibleFrame(new Rectangle(Right + iDiffX, Top, 1, Height), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x08)
                        {
                            if (Height + iDiffY < MinimumSize.Height)
                            {
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Top + iDiffY, Width, 1), Color.Black, FrameStyle.Dashed);
                                ControlPaint.DrawReversibleFrame(new Rectangle(Left, Top + iDiffY, Width, 1), Color.Black, FrameStyle.Dashed);
                            }
                        }
                        else if (WindowMoveMode == 0x09)
                        {
                            ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top + iDiffY, Width, Height), Color.Black, FrameStyle.Dashed);
                            ControlPaint.DrawReversibleFrame(new Rectangle(Left + iDiffX, Top + iDiffY, Width, Height), Color.Transparent, FrameStyle.Dashed);
                        }
                    }
                }
                #endregion
            }
            
            bool tLock = false;

            try
            {
                System.Threading.Monitor.Enter(m_MouseMoveLocker, ref tLock);

                // Live resize runs only while a press is active and SizeChangeMode is on; without
                // SizeChangeMode, the held button leaves the form as it is here.
                if (MouseDownState)
                {
                    if (m_bSizeChangeOn == false)
                    {
                        return;
                    }
            
                    iDiffX = e.X - MouseDownPoint.X;
                    iDiffY = e.Y - MouseDownPoint.Y;

                    // Re-base first, then correct below: any change made to a delta is mirrored
                    // into MouseDownPoint so the next event measures from where the edge really
                    // ended up.
                    MouseDownPoint = e.Location;

                    if (this.WindowState == FormWindowState.Normal)
                    {
                        // Right-side modes clamp growth so the width never goes below the minimum.
                        // For example, width 210, minimum 200 and a -30 move give iDiffX = -10 and
                        // leave MouseDownPoint.X 20 pixels right of the cursor. The cursor must
                        // therefore come back 20 pixels before the edge follows again.
                        if (WindowMoveMode == 0x03 || WindowMoveMode == 0x04 || WindowMoveMode == 0x07)
                        {
                            if (Width + iDiffX < this.MinimumSize.Width)
                            {
                                MouseDownPoint.X -= iDiffX;
                                iDiffX = this.MinimumSize.Width - Width;
                                MouseDownPoint.X += iDiffX;
                            }
                        }
                        // Left-side modes shrink as the cursor moves right. For example, width
                        // 250, minimum 200 and a +80 move clamp iDiffX to 50, so the left edge
                        // moves 50 and the width becomes exactly 200.
                        if (WindowMoveMode == 0x01 || WindowMoveMode == 0x02 || WindowMoveMode == 0x05)
                        {
                            if (Width - iDiffX < this.MinimumSize.Width)
                            {
                                MouseDownPoint.X -= iDiffX;
                                iDiffX = Width - this.MinimumSize.Width;
                                MouseDownPoint.X += iDiffX;
                            }
                        }
                        // The bottom-side modes and the top-side modes below apply the same
                        // clamping to the height, with the sign depending on whether the bottom or
                        // the top edge moves.
                        if (WindowMoveMode == 0x02 || WindowMoveMode == 0x03 || WindowMoveMode == 0x06)
                        {
                            if (Height + iDiffY < this.MinimumSize.Height)
                            {
                                MouseDownPoint.Y -= iDiffY;
                                iDiffY = this.MinimumSize.Height - Height;
                                MouseDownPoint.Y += iDiffY;
                            }
                        }
                        if (WindowMoveMode == 0x01 || WindowMoveMode == 0x04 || WindowMoveMode == 0x08)
                        {
                            if (Height - iDiffY < this.MinimumSize.Height)
                            {
                                MouseDownPoint.Y -= iDiffY;
                                iDiffY = Height - this.MinimumSize.Height;
                                MouseDownPoint.Y += iDiffY;
                            }
                        }
                        // Cases that move Left or Top also subtract the applied delta from
                        // MouseDownPoint. Moving the form's origin shifts the client coordinates
                        // of later events by that same amount, so without this the next delta
                        // would be counted twice.
                        switch (WindowMoveMode)
                        {
                            case 0x00:
                                break;
                            case 0x01:
                                #region 01
                                if ((iDiffX == 0) && (iDiffY == 0))
                                {
                                    break;
                                }
                                MouseDownPoint.X -= iDiffX;
                                MouseDownPoint.Y -= iDiffY;
                                SetBounds(Left + iDiffX, Top + iDiffY, Width - iDiffX, Height - iDiffY);
                                #endregion
                                break;
                            case 0x02:
                                #region 02
                                if ((iDiffX == 0) && (iDiffY == 0))
                                {
                                    break;
                                }
                                MouseDownPoint.X -= iDiffX;
                                SetBounds(Left + iDiffX, Top, Width - iDiffX, Height + iDiffY);
                                #endregion
                                break;
                            case 0x03:
                                #region 03
                                if ((iDiffX == 0) && (iDiffY == 0))
                                {
                                    break;
                                }
                                SetBounds(Left, Top, Width + iDiffX, Height + iDiffY);
                                #endregion
                                break;
                            case 0x04:
                                #region 04
                                if ((iDiffX == 0) && (iDiffY == 0))
                                {
                                    break;
                                }
                                MouseDownPoint.Y -= iDiffY;
                                SetBounds(Left, Top + iDiffY, Width + iDiffX, Height - iDiffY);
                                #endregion
                                break;
                            case 0x05:
                                #region 05
                                if (iDiffX == 0)
                                {
                                    break;
                                }
                                MouseDownPoint.X -= iDiffX;
                                SetBounds(Left + iDiffX, Top, Width - iDiffX, Height);
                                #endregion
                                break;
                            case 0x06:
                                #region 06
                                if (iDiffY == 0)
                                {
                                    break;
                                }
                                SetBounds(Left, Top, Width, Height + iDiffY);
                                #endregion
                                break;
                            case 0x07:
                                #region 07
                                if (iDiffX == 0)
                                {
                                    break;
                                }
                                SetBounds(Left, Top, Width + iDiffX, Height);
                                #endregion
                                break;
                            case 0x08:
                                #region 08
                                if (iDiffY == 0)
                                {
                                    break;
                                }
                                MouseDownPoint.Y -= iDiffY;
                                SetBounds(Left, Top + iDiffY, Width, Height - iDiffY);
                                #endregion
                                break;
                            // The header band changes no bounds here; only MouseDownPoint is
                            // shifted, and any move is applied on release.
                            case 0x09:
                                #region 09
                                if ((iDiffX == 0) && (iDiffY == 0))
                                {
                                    break;
                                }
                                
                                MouseDownPoint.X -= iDiffX;
                                MouseDownPoint.Y -= iDiffY;
                                #endregion
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Hit-test order matters: the four corners are checked before the edges, so a
                    // point within 3 pixels of two edges gets the diagonal mode. On a 475 by 344
                    // client, (1, 1) gives 0x01 and (474, 100) gives 0x07. A point in the top 29
                    // rows away from the edges gives 0x09, even when the form is not resizable.
                    if (this.WindowState == FormWindowState.Normal)
                    {
                        if (this.Resizable &&
                            e.X < 3 &&
                            e.Y < 3)
                        {
                            WindowMoveMode = 0x01;
                            Cursor = Cursors.SizeNWSE;
                        }
                        else if (this.Resizable &&
                            e.X < 3 &&
                            e.Y >= ClientRectangle.Height - 3)
                        {
                            WindowMoveMode = 0x02;
                            Cursor = Cursors.SizeNESW;
                        }
                        else if (this.Resizable &&
                            e.X >= ClientRectangle.Width - 3 &&
                            e.Y >= ClientRectangle.Height - 3)
                        {
                            WindowMoveMode = 0x03;
                            Cursor = Cursors.SizeNWSE;
                        }
                        else if (this.Resizable &&
                            e.X >= ClientRectangle.Width - 3 &&
                            e.Y < 3)
                        {
                            WindowMoveMode = 0x04;
                            Cursor = Cursors.SizeNESW;
                        }
                        else if (this.Resizable &&
                            e.X < 3)
                        {
                            WindowMoveMode = 0x05;
                            Cursor = Cursors.SizeWE;
                        }
                        else if (this.Resizable &&
                            e.Y >= ClientRectangle.Height - 3)
                        {
                            WindowMoveMode = 0x06;
                            Cursor = Cursors.SizeNS;
                        }
                        else if (this.Resizable &&
                            e.X >= ClientRectangle.Width - 3)
                        {
                            WindowMoveMode = 0x07;
                            Cursor = Cursors.SizeWE;
                        }
                        else if (this.Resizable &&
                            e.Y < 3)
                        {
                            WindowMoveMode = 0x08;
                            Cursor = Cursors.SizeNS;
                        }
                        else if (e.Y < MIN_HEADER_HEIGHT)
                        {
                            WindowMoveMode = 0x09;
                            Cursor = Cursors.Default;
                            
                        }
                        else
                        {
                            WindowMoveMode = 0x00;
                            Cursor = Cursors.Default;
                        }
                    }
                }
            }
            finally
            {
                if (tLock)
                {
                    System.Threading.Monitor.Exit(m_MouseMoveLocker);
                }
            }
        }

        /// <summary>
        /// Clears the resize mode and cursor only when no press is active, so a drag that leaves
        /// the form keeps its mode until release.
        /// </summary>
        private void CustomForm_MouseLeave(object sender, EventArgs e)
        {
            if (MouseDownState == false)
            {
                WindowMoveMode = 0x00;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// A double-click in the top MIN_HEADER_HEIGHT rows (in form coordinates) toggles maximize
        /// only while the maximize button is enabled. It goes through the button handlers so the
        /// working-area bounds apply.
        /// </summary>
        private void CustomForm_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (m_bUILock)
            {
                return;
            }

            WindowMoveMode = 0x00;
            
            if (MaximizeButton.Enabled == true && e.Y < MIN_HEADER_HEIGHT)
            {
                if (this.WindowState == FormWindowState.Normal)
                {
                    MaximizeButton_Click(this, new EventArgs());
                }
                else
                {
                    RestoreButton_Click(this, new EventArgs());
                }

            }
        }

        #region Child control mouse events
        /// <summary>
        /// Each level adds the sender's Left and Top to the point and passes it to the parent until
        /// the direct child of the form is reached, which then calls the form's handler. For
        /// example, a press at (5, 3) on the title panel at (15, 10) in a header at (2, 2) arrives
        /// as (22, 15). If a parent is missing, the chain ends at the null check and the event is
        /// dropped.
        /// </summary>
        protected void ChildeControl_MouseDown(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;

            if (c != null)
            {
                MouseEventArgs nEvt = new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
                if ((c.Parent != null) && (c.Parent.Equals(this)))
                {
                    CustomForm_MouseDown(this, nEvt);
                }
                else
                {
                    ChildeControl_MouseDown(c.Parent, nEvt);
                }
            }
        }

        /// <summary>
        /// Same upward conversion as the MouseDown relay, ending in the form's MouseUp handler so a
        /// release over a panel still finishes a resize.
        /// </summary>
        protected void ChildeControl_MouseUp(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;

            if (c != null)
            {
                MouseEventArgs nEvt = new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
                if ((c.Parent != null) && (c.Parent.Equals(this)))
                {
                    CustomForm_MouseUp(this, nEvt);
                }
                else
                {
                    ChildeControl_MouseUp(c.Parent, nEvt);
                }
            }
        }

        /// <summary>
        /// Relays moves over the panels to the form's MouseMove handler. Because the panels cover
        /// almost the whole client area, this is what lets the edge hit test work at all.
        /// </summary>
        protected void ChildeControl_MouseMove(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;

            if (c != null)
            {
                MouseEventArgs nEvt = new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
                if ((c.Parent != null) && (c.Parent.Equals(this)))
                {
                    CustomForm_MouseMove(this, nEvt);
                }
                else
                {
                    ChildeControl_MouseMove(c.Parent, nEvt);
                }
            }
        }

        protected void ChildeControl_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Used by the title panel; leaving it resets the form's resize mode and cursor, unless a
        /// press is active.
        /// </summary>
        protected void ChildeControl_MouseLeave(object sender, EventArgs e)
        {
            CustomForm_MouseLeave(sender, e);
        }

        /// <summary>
        /// Converts coordinates on the way up like the other relays, but stops at the form's direct
        /// child without calling anything, so clicks have no effect at the form level.
        /// </summary>
        protected void ChildeControl_MouseClick(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;

            if (c != null)
            {
                MouseEventArgs nEvt = new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
                if ((c.Parent != null) && (c.Parent.Equals(this)))
                {
                    return;
                }
                else
                {
                    ChildeControl_MouseClick(c.Parent, nEvt);
                }
            }
        }

        /// <summary>
        /// Relays double-clicks to the form's handler, so a double-click on the header or title
        /// toggles maximize.
        /// </summary>
        protected void ChildeControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;

            if (c != null)
            {
                MouseEventArgs nEvt = new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
                if ((c.Parent != null) && (c.Parent.Equals(this)))
                {
                    CustomForm_MouseDoubleClick(this, nEvt);
                }
                else
                {
                    ChildeControl_MouseDoubleClick(c.Parent, nEvt);
                }
            }
        }
        #endregion

        /// <summary>
        /// Right-aligns the buttons inside the header, and skips the work while the header is
        /// hidden. For example, a 471-pixel header with 17-pixel buttons, right offset 10 and gap 4
        /// puts close at x 444, maximize and restore together at 423, and minimize at 402. With
        /// MaximizeBox off, minimize takes x 423 instead.
        /// </summary>
        private void FormHeader_SizeChanged(object sender, EventArgs e)
        {
            if (m_bHeaderVisible)
            {
                CloseButton.SetBounds(FormHeader.Width - CloseButton.Width - _ControlButtonsRight, _ControlButtonsTop, 0, 0, BoundsSpecified.Location);
                MaximizeButton.SetBounds(CloseButton.Left - _ControlButtonsGap - MaximizeButton.Width, _ControlButtonsTop, 0, 0, BoundsSpecified.Location);
                RestoreButton.SetBounds(CloseButton.Left - _ControlButtonsGap - RestoreButton.Width, _ControlButtonsTop, 0, 0, BoundsSpecified.Location);
                MinimizeButton.SetBounds(MaximizeButton.Left - _ControlButtonsGap - MaximizeButton.Width, _ControlButtonsTop, 0, 0, BoundsSpecified.Location);
                if (MaximizeBox)
                {
                    MinimizeButton.SetBounds(MaximizeButton.Left - _ControlButtonsGap - MaximizeButton.Width, _ControlButtonsTop, 0, 0, BoundsSpecified.Location);
                }
                else
                {
                    MinimizeButton.SetBounds(CloseButton.Left - _ControlButtonsGap - CloseButton.Width, _ControlButtonsTop, 0, 0, BoundsSpecified.Location);
                }
            }
        }

        /// <summary>
        /// These caption-button handlers set the hiding WindowState property, so maximizing always
        /// picks up the working-area bounds.
        /// </summary>
        private void MinimizeButton_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void MaximizeButton_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Only a maximized form is restored; from any other state the click does nothing.
        /// </summary>
        private void RestoreButton_Click(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Closes through Form.Close, so the form's normal closing events still run.
        /// </summary>
        protected void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Creates the panels, the four buttons and the title panel, and wires the relay handlers
        /// to both panels. The form's ControlBox and FormBorderStyle assignments go through the
        /// hiding properties, so they end as true and None. The panels' starting bounds are
        /// replaced once CustomForm_SizeChanged runs, and the title panel is not added to any
        /// parent here.
        /// </summary>
        private void InitializeComponent()
        {
            this.FormHeader = new Panel();
            this.FormBody = new Panel();
            //
            this.RestoreButton = new CustomButton();
            this.CloseButton = new CustomButton();
            this.MaximizeButton = new CustomButton();
            this.MinimizeButton = new CustomButton();
            this.iPOLiSTitle = new Panel();
            this.FormHeader.SuspendLayout();
            this.SuspendLayout();

            //
            // FormHeader
            //
            this.FormHeader.BackColor = System.Drawing.SystemColors.Control;
            this.FormHeader.Controls.Add(this.RestoreButton);
            this.FormHeader.Controls.Add(this.CloseButton);
            this.FormHeader.Controls.Add(this.MaximizeButton);
            this.FormHeader.Controls.Add(this.MinimizeButton);
            this.FormHeader.Location = new System.Drawing.Point(31, MIN_HEADER_HEIGHT);
            this.FormHeader.Name = "FormHeader";
            this.FormHeader.Size = new System.Drawing.Size(113, 63);
            this.FormHeader.TabIndex = 0;
            this.FormHeader.MouseMove += new MouseEventHandler(this.ChildeControl_MouseMove);
            this.FormHeader.MouseDoubleClick += new MouseEventHandler(this.ChildeControl_MouseDoubleClick);
            this.FormHeader.MouseClick += new MouseEventHandler(this.ChildeControl_MouseClick);
            this.FormHeader.MouseDown += new MouseEventHandler(this.ChildeControl_MouseDown);
            this.FormHeader.MouseUp += new MouseEventHandler(this.ChildeControl_MouseUp);
            this.FormHeader.SizeChanged += new EventHandler(this.FormHeader_SizeChanged);
            // 
            // FormBody
            // 
            this.FormBody.BackColor = System.Drawing.Color.FromArgb(56, 56, 56);
            this.FormBody.Location = new System.Drawing.Point(31, 126);
            this.FormBody.Name = "FormBody";
            this.FormBody.Size = new System.Drawing.Size(113, 65);
            this.FormBody.TabIndex = 0;
            this.FormBody.MouseMove += new MouseEventHandler(this.ChildeControl_MouseMove);
            this.FormBody.MouseDoubleClick += new MouseEventHandler(this.ChildeControl_MouseDoubleClick);
            this.FormBody.MouseClick += new MouseEventHandler(this.ChildeControl_MouseClick);
            this.FormBody.MouseDown += new MouseEventHandler(this.ChildeControl_MouseDown);
            this.FormBody.MouseUp += new MouseEventHandler(this.ChildeControl_MouseUp);
            // 
            // RestoreButton
            // 
            this.RestoreButton.BackgroundImageSet = new System.Drawing.Image[] {
                null,
                null,
                null,
                null};
            this.RestoreButton.BtnSelected = false;
            this.RestoreButton.ButtonState = CommonCustomControlLib.CustomButton.ButtonStates.Released;
            this.RestoreButton.ButtonToggled = false;
            this.RestoreButton.Location = new System.Drawing.Point(62, 22);
            this.RestoreButton.ManualStateChange = false;
            this.RestoreButton.Name = "RestoreButton";
            this.RestoreButton.Size = new System.Drawing.Size(17, 18);
            this.RestoreButton.TabIndex = 1;
            this.RestoreButton.ToolTipText = "";
            this.RestoreButton.Click += new System.EventHandler(this.RestoreButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.BackgroundImageSet = new System.Drawing.Image[] {
                null,
                null,
                null,
                null};
            this.CloseButton.BtnSelected = false;
            this.CloseButton.ButtonState = CommonCustomControlLib.CustomButton.ButtonStates.Released;
            this.CloseButton.ButtonToggled = false;
            this.CloseButton.Location = new System.Drawing.Point(81, 3);
            this.CloseButton.ManualStateChange = false;
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(17, 17);
            this.CloseButton.TabIndex = 0;
            this.CloseButton.ToolTipText = "";
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // MaximizeButton
            // 
            this.MaximizeButton.BackgroundImageSet = new System.Drawing.Image[] {
                null,
                null,
                null,
                null};
            this.MaximizeButton.BtnSelected = false;
            this.MaximizeButton.ButtonState = CommonCustomControlLib.CustomButton.ButtonStates.Released;
            this.MaximizeButton.ButtonToggled = false;
            this.MaximizeButton.Location = new System.Drawing.Point(62, 3);
            this.MaximizeButton.ManualStateChange = false;
            this.MaximizeButton.Name = "MaximizeButton";
            this.MaximizeButton.Size = new System.Drawing.Size(17, 17);
            this.MaximizeButton.TabIndex = 0;
            this.MaximizeButton.ToolTipText = "";
            this.MaximizeButton.Click += new System.EventHandler(this.MaximizeButton_Click);
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.BackgroundImageSet = new System.Drawing.Image[] {
                null,
                null,
                null,
                null};
            this.MinimizeButton.BtnSelected = false;
            this.MinimizeButton.ButtonState = CommonCustomControlLib.CustomButton.ButtonStates.Released;
            this.MinimizeButton.ButtonToggled = false;
            this.MinimizeButton.Location = new System.Drawing.Point(45, 3);
            this.MinimizeButton.ManualStateChange = false;
            this.MinimizeButton.Name = "MinimizeButton";
            this.MinimizeButton.Size = new System.Drawing.Size(17, 17);
            this.MinimizeButton.TabIndex = 0;
            this.MinimizeButton.ToolTipText = "";
            this.MinimizeButton.Click += new System.EventHandler(this.MinimizeButton_Click);
            // 
            // CustomForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(475, 344);
            this.ControlBox = false;
            this.Controls.Add(this.FormBody);
            this.Controls.Add(this.FormHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "CustomForm";
            this.MouseUp += new MouseEventHandler(this.CustomForm_MouseUp);
            this.MouseDoubleClick += new MouseEventHandler(this.CustomForm_MouseDoubleClick);
            this.SizeChanged += new EventHandler(this.CustomForm_SizeChanged);
            this.VisibleChanged += new EventHandler(this.CustomForm_VisibleChanged);
            this.MouseDown += new MouseEventHandler(this.CustomForm_MouseDown);
            this.MouseLeave += new EventHandler(this.CustomForm_MouseLeave);
            this.MouseMove += new MouseEventHandler(this.CustomForm_MouseMove);
            this.FormHeader.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
