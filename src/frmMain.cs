/*
 * Runs a borderless title-bar window that hosts three panel forms (setup, search and run view) and
 * keeps the current one docked directly below it. The integer iWinStatus selects the current
 * panel, and every reposition, show, hide and bring-to-front handler switches on it. The panels
 * are created in Load, so the handlers that touch them depend on Load having run first. Dragging,
 * minimising, exiting, and hiding to or restoring from the notification-area icon are also
 * reported to subscribers through the evtMain events.
 */
namespace iSetupCom
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class frmMain : Form
	{
		private IContainer components = null;
		private Button btnMin;
		private Button btnClose;
		private Label label1;
		/// <summary>
		/// Set when the setup panel is opened; the next switch to the run view calls fView.InitView
		/// once and clears it.
		/// </summary>
		private bool bonSetup;
		/// <summary>
		/// Mouse position inside the form or label1 at the last button press, used as the drag
		/// origin.
		/// </summary>
		private int iMouX;
		private int iMouY;
		private Label lblMnuExit;
		private Label lblMnuSetup;
		private Label lblMnuSearch;
		private Label lblMnuView;
		private Label lblMnuHelp;
		private Label lblTitle;
		private Timer timer1;
		private NotifyIcon notifyIcon1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem iSetupComToolStripMenuItem;

		/// <summary>
		/// Current panel: 1 setup, 2 search, 3 run view; 0 makes LocateChang dispose the forms and
		/// any other value does nothing.
		/// </summary>
		private int iWinStatus;
		public frmSearch fSearch;
		public frmSetup fSetup;
		public frmView fView;
		public frmAbout fAbout;

		public event evtExit evtMainExit;

		public event evtMinWin evtMainMin;

		public event evtMove evtMainMove;

		public event evtHideWin evtMainHide;

		public event evtShowWin evtMainShow;

		public frmMain()
		{
			// Starts on the run view, matching what Load shows.
			this.iWinStatus = 3;
			this.InitializeComponent();
		}

		public void OOS()
		{
		}

		/// <summary>
		/// The components container owns the timer, tray icon and context menu, which are not in
		/// Controls, so they are released here.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				this.DisposeComponents();
			}
			base.Dispose(Disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager manager = new ComponentResourceManager(typeof(frmMain));
			this.btnMin = new Button();
			this.btnClose = new Button();
			this.label1 = new Label();
			this.lblMnuExit = new Label();
			this.lblMnuSetup = new Label();
			this.lblMnuSearch = new Label();
			this.lblMnuView = new Label();
			this.lblMnuHelp = new Label();
			this.lblTitle = new Label();
			this.timer1 = new Timer(this.components);
			this.notifyIcon1 = new NotifyIcon(this.components);
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.iSetupComToolStripMenuItem = new ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			base.SuspendLayout();
			this.btnMin.BackgroundImage = (Image)manager.GetObject("btnMin.BackgroundImage");
			this.btnMin.BackgroundImageLayout = ImageLayout.Stretch;
			this.btnMin.Location = new Point(428, 13);
			this.btnMin.Margin = new Padding(2);
			this.btnMin.Name = "btnMin";
			this.btnMin.Size = new Size(36, 34);
			this.btnMin.TabIndex = 1;
			this.btnMin.UseVisualStyleBackColor = true;
			this.btnMin.MouseMove += new MouseEventHandler(this.btnMin_MouseMove);
			this.btnMin.Click += new EventHandler(this.btnMin_Click);
			this.btnClose.BackgroundImage = (Image)manager.GetObject("btnClose.BackgroundImage");
			this.btnClose.BackgroundImageLayout = ImageLayout.Stretch;
			this.btnClose.Location = new Point(478, 13);
			this.btnClose.Margin = new Padding(2);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(36, 34);
			this.btnClose.TabIndex = 2;
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.MouseMove += new MouseEventHandler(this.btnClose_MouseMove);
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			this.label1.AutoSize = true;
			this.label1.BackColor = Color.Transparent;
			this.label1.Font = new Font("新細明體", 18f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.label1.ForeColor = Color.Black;
			this.label1.Location = new Point(99, 20);
			this.label1.Margin = new Padding(2, 0, 2, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(245, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "Calrivio VirtualCom";
			this.label1.MouseMove += new MouseEventHandler(this.label1_MouseMove);
			this.label1.Click += new EventHandler(this.label1_Click);
			this.label1.MouseDown += new MouseEventHandler(this.label1_MouseDown);
			this.lblMnuExit.BackColor = Color.Transparent;
			this.lblMnuExit.Font = new Font("新細明體", 13.8f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.lblMnuExit.ForeColor = Color.Blue;
			this.lblMnuExit.Location = new Point(47, 67);
			this.lblMnuExit.Margin = new Padding(2, 0, 2, 0);
			this.lblMnuExit.Name = "lblMnuExit";
			this.lblMnuExit.Size = new Size(86, 31);
			this.lblMnuExit.TabIndex = 9;
			this.lblMnuExit.Text = "Exit";
			this.lblMnuExit.TextAlign = ContentAlignment.MiddleCenter;
			this.lblMnuExit.MouseMove += new MouseEventHandler(this.lblMnuExit_MouseMove);
			this.lblMnuExit.Click += new EventHandler(this.lblMnuExit_Click);
			this.lblMnuSetup.BackColor = Color.Transparent;
			this.lblMnuSetup.Font = new Font("新細明體", 13.8f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.lblMnuSetup.ForeColor = Color.Blue;
			this.lblMnuSetup.Location = new Point(141, 67);
			this.lblMnuSetup.Margin = new Padding(2, 0, 2, 0);
			this.lblMnuSetup.Name = "lblMnuSetup";
			this.lblMnuSetup.Size = new Size(86, 31);
			this.lblMnuSetup.TabIndex = 10;
			this.lblMnuSetup.Text = "Setup";
			this.lblMnuSetup.TextAlign = ContentAlignment.MiddleCenter;
			this.lblMnuSetup.MouseMove += new MouseEventHandler(this.lblMnuSetup_MouseMove);
			this.lblMnuSetup.Click += new EventHandler(this.lblMnuSetup_Click);
			this.lblMnuSearch.BackColor = Color.Transparent;
			this.lblMnuSearch.Font = new Font("新細明體", 13.8f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.lblMnuSearch.ForeColor = Color.Blue;
			this.lblMnuSearch.Location = new Point(234, 67);
			this.lblMnuSearch.Margin = new Padding(2, 0, 2, 0);
			this.lblMnuSearch.Name = "lblMnuSearch";
			this.lblMnuSearch.Size = new Size(86, 31);
			this.lblMnuSearch.TabIndex = 11;
			this.lblMnuSearch.Text = "Search";
			this.lblMnuSearch.TextAlign = ContentAlignment.MiddleCenter;
			this.lblMnuSearch.MouseMove += new MouseEventHandler(this.lblMnuSearch_MouseMove);
			this.lblMnuSearch.Click += new EventHandler(this.lblMnuSearch_Click);
			this.lblMnuView.BackColor = Color.Transparent;
			this.lblMnuView.Font = new Font("新細明體", 13.8f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.lblMnuView.ForeColor = Color.Blue;
			this.lblMnuView.Location = new Point(326, 67);
			this.lblMnuView.Margin = new Padding(2, 0, 2, 0);
			this.lblMnuView.Name = "lblMnuView";
			this.lblMnuView.Size = new Size(86, 31);
			this.lblMnuView.TabIndex = 12;
			this.lblMnuView.Text = "Run";
			this.lblMnuView.TextAlign = ContentAlignment.MiddleCenter;
			this.lblMnuView.MouseMove += new MouseEventHandler(this.lblMnuView_MouseMove);
			this.lblMnuView.Click += new EventHandler(this.lblMnuView_Click);
			this.lblMnuHelp.BackColor = Color.Transparent;
			this.lblMnuHelp.Font = new Font("新細明體", 13.8f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.lblMnuHelp.ForeColor = Color.Blue;
			this.lblMnuHelp.Location = new Point(419, 67);
			this.lblMnuHelp.Margin = new Padding(2, 0, 2, 0);
			this.lblMnuHelp.Name = "lblMnuHelp";
			this.lblMnuHelp.Size = new Size(86, 31);
			this.lblMnuHelp.TabIndex = 13;
			this.lblMnuHelp.Text = "Help";
			this.lblMnuHelp.TextAlign = ContentAlignment.MiddleCenter;
			this.lblMnuHelp.MouseMove += new MouseEventHandler(this.lblMnuHelp_MouseMove);
			this.lblMnuHelp.Click += new EventHandler(this.lblMnuHelp_Click);
			this.lblTitle.BackColor = Color.Transparent;
			this.lblTitle.Font = new Font("新細明體", 18f, FontStyle.Bold, GraphicsUnit.Point, 136);
			this.lblTitle.ForeColor = Color.Black;
			this.lblTitle.Location = new Point(127, 108);
			this.lblTitle.Margin = new Padding(2, 0, 2, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new Size(299, 40);
			this.lblTitle.TabIndex = 14;
			this.lblTitle.Text = "Setup Com";
			this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
			this.timer1.Interval = 50;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
			this.notifyIcon1.Icon = (Icon)manager.GetObject("notifyIcon1.Icon");
			this.notifyIcon1.Text = "iSetupCom";
			this.notifyIcon1.Visible = true;
			ToolStripItem[] itemArray = new ToolStripItem[] { this.iSetupComToolStripMenuItem };
			this.contextMenuStrip1.Items.AddRange(itemArray);
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new Size(158, 48);
			this.iSetupComToolStripMenuItem.Name = "iSetupComToolStripMenuItem";
			this.iSetupComToolStripMenuItem.Size = new Size(157, 22);
			this.iSetupComToolStripMenuItem.Text = "Show iVirtualCom";
			this.iSetupComToolStripMenuItem.Click += new EventHandler(this.iSetupComToolStripMenuItem_Click);
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.BackgroundImage = (Image)manager.GetObject("$this.BackgroundImage");
			this.BackgroundImageLayout = ImageLayout.None;
			this.ClientSize = new Size(550, 160);
			base.Controls.Add(this.lblTitle);
			base.Controls.Add(this.lblMnuHelp);
			base.Controls.Add(this.lblMnuView);
			base.Controls.Add(this.lblMnuSearch);
			base.Controls.Add(this.lblMnuSetup);
			base.Controls.Add(this.lblMnuExit);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.btnClose);
			base.Controls.Add(this.btnMin);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			base.Name = "frmMain";
			this.Text = "Setup Com";
			base.StyleChanged += new EventHandler(this.frmMain_StyleChanged);
			base.MinimumSizeChanged += new EventHandler(this.frmMain_MinimumSizeChanged);
			base.Deactivate += new EventHandler(this.frmMain_Deactivate);
			base.Load += new EventHandler(this.frmMain_Load);
			base.Activated += new EventHandler(this.frmMain_Activated);
			base.Click += new EventHandler(this.frmMain_Click);
			base.MouseDown += new MouseEventHandler(this.frmMain_MouseDown);
			base.MouseMove += new MouseEventHandler(this.frmMain_MouseMove);
			base.LocationChanged += new EventHandler(this.frmMain_LocationChanged);
			base.ResizeEnd += new EventHandler(this.frmMain_ResizeEnd);
			this.contextMenuStrip1.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void frmMain_Load(object sender, EventArgs e)
		{
			// Mono raises Load again each time the window is re-created (as MdiParent and
			// ShowInTaskbar do), so the panels are made on the first Load only.
			if (this.fView != null) return;
			// The run view is shown straight away and placed at Top + Height, so it sits flush
			// under the 160-pixel-high bar.
			this.Width = 550;
			this.Height = 160;
			this.Visible = true;
			this.iWinStatus = 3;
			this.fSetup = new frmSetup();
			this.fSetup.ShowInTaskbar = false;
			this.fSetup.Visible = false;
			this.fView = new frmView();
			this.bonSetup = false;
			this.fSearch = new frmSearch();
			this.fSearch.Visible = false;
			this.fSearch.ShowInTaskbar = false;
			this.fView.Visible = true;
			this.fView.Show();
			// For example, with the bar at Top 100 the view's Top becomes 260.
			this.fView.Top = this.Top + this.Height;
			this.fView.Left = this.Left;
			this.fView.ShowInTaskbar = false;
			this.fView.Visible = true;
			this.lblTitle.Text = "Run";
		}

		private void systemsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fSetup.Dispose();
			this.fView.Dispose();
			this.Dispose();
		}

		/// <summary>
		/// Performs the same setup-to-run handoff as lblMnuView_Click, but without changing
		/// iWinStatus or the title.
		/// </summary>
		private void viewVToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.bonSetup)
			{
				this.bonSetup = false;
				this.fView.InitView();
			}
			this.fView.Visible = true;
			this.fSetup.Visible = false;
		}

		private void helpHToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fAbout = new frmAbout();
			this.fAbout.ShowDialog();
			this.fAbout.Dispose();
		}

		private void comToTCPToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.bonSetup = true;
			this.fView.Visible = false;
			// Calls objClose on the run view before setup is shown; bonSetup makes the next return
			// to Run call InitView.
			this.fView.objClose();
			this.fSetup.Visible = true;
		}

		private void searchDeviceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.fView.Visible)
			{
				this.fView.Visible = false;
			}
			if (this.fSetup.Visible)
			{
				this.fSetup.Visible = false;
			}
			this.fSearch.Visible = true;
		}

		/// <summary>
		/// Hides the current panel and this bar, then shows the tray icon so the tray menu can
		/// restore both.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			switch (this.iWinStatus)
			{
			case 1:
				this.fSetup.Visible = false;
				break;

			case 2:
				this.fSearch.Visible = false;
				break;

			case 3:
				this.fView.Visible = false;
				break;
			}
			this.Visible = false;
			this.raise_evtMainHide();
			this.notifyIcon1.Visible = true;
		}

		/// <summary>
		/// Raises the offset from the press point rather than a screen position, e.g. pressing at
		/// (10,5) and moving to (30,8) raises (20,3).
		/// </summary>
		private void frmMain_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.raise_evtMainMove(e.X - this.iMouX, e.Y - this.iMouY);
			}
		}

		private void frmMain_MouseDown(object sender, MouseEventArgs e)
		{
			this.iMouX = e.X;
			this.iMouY = e.Y;
		}

		/// <summary>
		/// Docks the current panel under the bar and shows it. Before Load the panel fields are
		/// null, and the resulting exception is swallowed by the empty catch.
		/// </summary>
		private void LocateChang()
		{
			try
			{
				switch (this.iWinStatus)
				{
				// Status 0 disposes the panels and this form instead of positioning anything.
				case 0:
					this.fSetup.Dispose();
					this.fView.Dispose();
					this.Dispose();
					return;

				case 1:
					this.fSetup.Top = this.Top + this.Height;
					this.fSetup.Left = this.Left;
					this.fSetup.Visible = true;
					return;

				case 2:
					this.fSearch.Top = this.Top + this.Height;
					this.fSearch.Left = this.Left;
					this.fSearch.Visible = true;
					return;

				case 3:
					this.fView.Top = this.Top + this.Height;
					this.fView.Left = this.Left;
					this.fView.Visible = true;
					break;

				default:
					return;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Keeps the docked panel following the bar whenever the bar moves.
		/// </summary>
		private void frmMain_LocationChanged(object sender, EventArgs e)
		{
			this.LocateChang();
		}

		private void btnMin_Click(object sender, EventArgs e)
		{
			this.raise_evtMainMin();
		}

		private void HideFrm()
		{
			this.fSetup.Visible = false;
			this.fView.Visible = false;
			this.fSearch.Visible = false;
		}

		private void lblMnuExit_Click(object sender, EventArgs e)
		{
			// Exit is refused while checkComOpenStu on the run view reports a nonzero value.
			if (this.fView.checkComOpenStu() == 0)
			{
				if(MessageBox.Show("Exit Calrivio VirtualCom ?(Yes/No)", "Question", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					// The panels are disposed and evtMainExit is raised before this form disposes
					// itself, so subscribers run while the form still exists.
					this.fSetup.Dispose();
					this.fView.Dispose();
					this.raise_evtMainExit();
					this.Dispose();
				}
			}
			else
			{
				MessageBox.Show("Serial Port is open,close application then try again.");
			}
		}

		/// <summary>
		/// Switching panels follows the same order each time: set iWinStatus, hide all three
		/// panels, then let LocateChang dock and show the chosen one. LocateChang runs before
		/// objClose here.
		/// </summary>
		private void lblMnuSetup_Click(object sender, EventArgs e)
		{
			this.lblTitle.Text = "Setup";
			this.bonSetup = true;
			this.iWinStatus = 1;
			this.HideFrm();
			this.LocateChang();
			this.fView.objClose();
			this.fSetup.Visible = true;
			this.fSetup.Top = this.Top + this.Height;
			this.fSetup.Left = this.Left;
			this.fSetup.Visible = true;
		}

		private void lblMnuSearch_Click(object sender, EventArgs e)
		{
			this.lblTitle.Text = "Search";
			this.iWinStatus = 2;
			this.HideFrm();
			this.LocateChang();
			this.fSearch.Visible = true;
			this.fSearch.Top = this.Top + this.Height;
			this.fSearch.Left = this.Left;
			this.fSearch.Visible = true;
		}

		private void lblMnuView_Click(object sender, EventArgs e)
		{
			this.lblTitle.Text = "Run";
			// Reinitialises the run view only when coming back from setup.
			if (this.bonSetup)
			{
				this.bonSetup = false;
				this.fView.InitView();
			}
			this.iWinStatus = 3;
			this.HideFrm();
			this.LocateChang();
			this.fView.Visible = true;
			this.fView.Top = this.Top + this.Height;
			this.fView.Left = this.Left;
		}

		private void lblMnuHelp_Click(object sender, EventArgs e)
		{
			this.fAbout = new frmAbout();
			this.fAbout.TopMost = true;
			this.fAbout.ShowDialog();
			this.fAbout.Dispose();
		}

		private void frmMain_Deactivate(object sender, EventArgs e)
		{
			// Deactivation resets the shared Module1 flag to 0.
			Module1.ibonDeActive = 0;
		}

		private void frmMain_Activated(object sender, EventArgs e)
		{
			// Sets the low bit of Module1.cni the first time through and zeroes Module1.cnh; if
			// that assignment does not complete, the finally block clears the bit so a later
			// activation retries.
			if ((Module1.cni & 1u) == 0u)
			{
				Module1.cni = Module1.cni | 1u;
				bool done = false;
				try
				{
					Module1.cnh = 0;
					done = true;
				}
				finally
				{
					if (!done)
					{
						Module1.cni = Module1.cni & 0xFFFFFFFEu;
					}
				}
			}
			// When activated while minimised, the current panel is brought back in front.
			if (this.WindowState == FormWindowState.Minimized)
			{
				switch (this.iWinStatus)
				{
				case 1:
					// Setting TopMost true, showing, then setting it false brings the panel to the
					// front without leaving it always on top.
					this.fSetup.TopMost = true;
					this.fSetup.Visible = true;
					this.fSetup.TopMost = false;
					return;

				case 2:
					this.fSearch.TopMost = true;
					this.fSearch.Visible = true;
					this.fSearch.TopMost = false;
					return;

				case 3:
					this.fView.TopMost = true;
					this.fView.Visible = true;
					this.fView.TopMost = false;
					break;
				}
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Disables itself first, so each enabling gives a single 50 ms one-shot that clears
			// TopMost on the bar and on the current panel.
			this.timer1.Enabled = false;
			this.TopMost = false;
			switch (this.iWinStatus)
			{
			case 1:
				this.fSetup.TopMost = false;
				return;

			case 2:
				this.fSearch.TopMost = false;
				return;

			case 3:
				this.fView.TopMost = false;
				break;
			}
		}

		private void lblMnuExit_MouseMove(object sender, MouseEventArgs e)
		{
			this.lblMnuExit.Cursor = Cursors.Hand;
		}

		private void lblMnuSetup_MouseMove(object sender, MouseEventArgs e)
		{
			this.lblMnuSetup.Cursor = Cursors.Hand;
		}

		private void lblMnuSearch_MouseMove(object sender, MouseEventArgs e)
		{
			this.lblMnuSearch.Cursor = Cursors.Hand;
		}

		private void lblMnuView_MouseMove(object sender, MouseEventArgs e)
		{
			this.lblMnuView.Cursor = Cursors.Hand;
		}

		private void lblMnuHelp_MouseMove(object sender, MouseEventArgs e)
		{
			this.lblMnuHelp.Cursor = Cursors.Hand;
		}

		private void btnMin_MouseMove(object sender, MouseEventArgs e)
		{
			this.btnMin.Cursor = Cursors.Hand;
		}

		private void btnClose_MouseMove(object sender, MouseEventArgs e)
		{
			this.btnClose.Cursor = Cursors.Hand;
		}

		/// <summary>
		/// Reverses btnClose_Click: shows the panel and bar, returns the bar to the taskbar, raises
		/// evtMainShow and hides the tray icon.
		/// </summary>
		private void iSetupComToolStripMenuItem_Click(object sender, EventArgs e)
		{
			switch (this.iWinStatus)
			{
			case 1:
				this.fSetup.Visible = true;
				break;

			case 2:
				this.fSearch.Visible = true;
				break;

			case 3:
				this.fView.Visible = true;
				break;
			}
			this.Visible = true;
			this.ShowInTaskbar = true;
			this.raise_evtMainShow();
			this.notifyIcon1.Visible = false;
		}

		private void frmMain_StyleChanged(object sender, EventArgs e)
		{
		}

		private void frmMain_MinimumSizeChanged(object sender, EventArgs e)
		{
			// Re-shows the current panel only while the bar itself is visible, without raising it
			// to the front.
			if (this.Visible)
			{
				switch (this.iWinStatus)
				{
				case 1:
					this.fSetup.Visible = true;
					return;

				case 2:
					this.fSearch.Visible = true;
					return;

				case 3:
					this.fView.Visible = true;
					break;
				}
			}
		}

		private void frmMain_ResizeEnd(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				switch (this.iWinStatus)
				{
				case 1:
					this.fSetup.Visible = true;
					return;

				case 2:
					this.fSearch.Visible = true;
					return;

				case 3:
					this.fView.Visible = true;
					break;
				}
			}
		}

		/// <summary>
		/// Clicking the bar raises the current panel to the front, so it is not left behind other
		/// windows.
		/// </summary>
		private void frmMain_Click(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				switch (this.iWinStatus)
				{
				case 1:
					this.fSetup.TopMost = true;
					this.fSetup.Visible = true;
					this.fSetup.TopMost = false;
					return;

				case 2:
					this.fSearch.TopMost = true;
					this.fSearch.Visible = true;
					this.fSearch.TopMost = false;
					return;

				case 3:
					this.fView.TopMost = true;
					this.fView.Visible = true;
					this.fView.TopMost = false;
					break;
				}
			}
		}

		/// <summary>
		/// Performs the same raise as frmMain_Click, but without the Visible check.
		/// </summary>
		private void label1_Click(object sender, EventArgs e)
		{
			switch (this.iWinStatus)
			{
			case 1:
				this.fSetup.TopMost = true;
				this.fSetup.Visible = true;
				this.fSetup.TopMost = false;
				return;

			case 2:
				this.fSearch.TopMost = true;
				this.fSearch.Visible = true;
				this.fSearch.TopMost = false;
				return;

			case 3:
				this.fView.TopMost = true;
				this.fView.Visible = true;
				this.fView.TopMost = false;
				return;
			}
		}

		private void label1_MouseDown(object sender, MouseEventArgs e)
		{
			this.iMouX = e.X;
			this.iMouY = e.Y;
		}

		private void label1_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.raise_evtMainMove(e.X - this.iMouX, e.Y - this.iMouY);
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		protected void raise_evtMainExit()
		{
			// Copying the delegate to a local before the null check means a handler removed in
			// between cannot cause a call on null. The other raise methods follow the same
			// pattern.
			evtExit evtExit = this.evtMainExit;
			if (evtExit != null)
			{
				evtExit.Invoke();
			}
		}

		protected void raise_evtMainHide()
		{
			evtHideWin evtHideWin = this.evtMainHide;
			if (evtHideWin != null)
			{
				evtHideWin.Invoke();
			}
		}

		protected void raise_evtMainMin()
		{
			evtMinWin evtMinWin = this.evtMainMin;
			if (evtMinWin != null)
			{
				evtMinWin.Invoke();
			}
		}

		protected void raise_evtMainMove(int x, int y)
		{
			evtMove evtMove = this.evtMainMove;
			if (evtMove != null)
			{
				evtMove.Invoke(x, y);
			}
		}

		protected void raise_evtMainShow()
		{
			evtShowWin evtShowWin = this.evtMainShow;
			if (evtShowWin != null)
			{
				evtShowWin.Invoke();
			}
		}
	}
}
