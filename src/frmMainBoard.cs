using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace iSetupCom
{
	/// <summary>
	/// Summary description for frmMainBoard.
	/// </summary>
	public class frmMainBoard : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;
		/// <summary>
		/// Created in frmMainBoard_Load. The fShow and fMove callbacks read it, so they only work
		/// after Load has run.
		/// </summary>
		private frmMain fMain;

		public frmMainBoard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// frmMainBoard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(555, 760);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.IsMdiContainer = true;
			this.Name = "frmMainBoard";
			this.Text = "frmMainBoard";
			this.Load += new System.EventHandler(this.frmMainBoard_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Disposing the board also tears down the MDI children it hosts, which closes the whole
		/// window set.
		/// </summary>
		private void fExit()
		{
			this.Dispose();
		}
		private void fMin()
		{
			this.WindowState = FormWindowState.Minimized;
		}
		/// <summary>
		/// The offsets are relative. For example, x = 5 and y = -3 moves the board 5 pixels right
		/// and 3 pixels up.
		/// </summary>
		private void fMove(int x,int y)
		{
			
			this.Left += x;
			this.Top += y;
		}
		/// <summary>
		/// A hidden board leaves no taskbar entry. ShowInTaskbar is left as it is: changing it
		/// re-creates the window, and Mono then shows the board again and scatters its children.
		/// </summary>
		private void fHide()
		{
			this.Visible = false;
		}
		/// <summary>
		/// Puts the main child back at the origin and stacks view, search and setup directly under
		/// it. Their Top equals fMain.Height, so with a main height of 120 they all start at y =
		/// 120.
		/// </summary>
		private void fShow()
		{
			this.Visible = true;
			this.ShowInTaskbar = true;
			fMain.Left =0;
			fMain.Top = 0;
			fMain.fView.Left = 0;
			fMain.fView.Top = fMain.Height ;
			
			fMain.fSearch.Left = 0;
			fMain.fSearch.Top = fMain.Height;

			fMain.fSetup.Left = 0;
			fMain.fSetup.Top = fMain.Height;
			
		}

		private void frmMainBoard_Load(object sender, System.EventArgs e)
		{
			
			// fMain must exist before the events are wired and the children are parented, since
			// all of them are reached through fMain.
			fMain = new frmMain();
			fMain.MdiParent = this;
			
			fMain.Visible = true;
			fMain.Left = 0;
			fMain.Top = 0;
			fMain.ShowInTaskbar = false;
			//set callback
			fMain.evtMainExit += new evtExit(fExit);
			fMain.evtMainMin += new evtMinWin(fMin);
			fMain.evtMainMove += new evtMove(fMove);
			fMain.evtMainHide += new evtHideWin(fHide);
			fMain.evtMainShow += new evtShowWin(fShow);

			//set child windows
			fMain.fView.MdiParent = this;
			fMain.fSetup.MdiParent = this;
			fMain.fSearch.MdiParent = this;
			//hide windows
			fMain.fView.Left = 0;
			// Places the view just below the main child, the same spot fShow uses.
			fMain.fView.Top  = fMain.Height;

		
		}
	}
}
