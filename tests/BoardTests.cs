/*
 * Tests that drive the main board through its own controls on a Ui thread. Each test starts a
 * frmMainBoard and waits until its frmMain child shows the Run panel. It then acts through clicks,
 * simulated mouse events or answered message boxes, checks visibility, parent links or disposal,
 * and disposes the board. Private fields and protected handlers are reached by reflection, so the
 * field and control names used here must match those in the forms.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace iSetupCom.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Pumps messages until the board's private fMain field is set and its Run panel is
        /// visible, and fails if Until's default wait runs out.
        /// </summary>
        internal static frmMain Start(frmMainBoard board)
        {
            board.Show();
            Assert.True(Ui.Until(() => Ui.Get<frmMain>(board, "fMain") != null && Ui.Get<frmMain>(board, "fMain").fView.Visible));
            return Ui.Get<frmMain>(board, "fMain");
        }

        /// <summary>
        /// Calls the protected OnMouseDown or OnMouseMove by name, which raises the event much as
        /// real input would; x and y are in the control's own coordinates.
        /// </summary>
        private static void Mouse(Control c, string on, int x, int y)
        {
            typeof(Control).GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void BoardStartsWithTitleBarAndRunPanel()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = Start(board);
                Assert.Same(board, main.MdiParent);
                Assert.Same(board, main.fView.MdiParent);
                Assert.Same(board, main.fSearch.MdiParent);
                Assert.Same(board, main.fSetup.MdiParent);
                Assert.True(main.fView.Visible);
                Assert.False(main.fSearch.Visible);
                Assert.False(main.fSetup.Visible);
                board.Dispose();
            });
        }

        [Fact]
        public void DragMovesBoardCloseHidesAndTrayRestoresSamePanel()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = Start(board);
                int left = board.Left, top = board.Top;
                Label title = Ui.Get<Label>(main, "label1");
                // A press at (10,5) followed by a move to (25,8) must shift the board by the
                // difference, 15 right and 3 down, so the drag follows the pointer relative to
                // where it was pressed.
                Mouse(title, "OnMouseDown", 10, 5);
                Mouse(title, "OnMouseMove", 25, 8);
                Assert.Equal(left + 15, board.Left);
                Assert.Equal(top + 3, board.Top);

                // The panel chosen before closing must be the one shown again after the tray menu
                // restores the board.
                Ui.Click(main, "lblMnuSearch");
                Assert.True(main.fSearch.Visible);
                // Close must hide the board and its panel without ending the program.
                Ui.Click(main, "btnClose");
                Assert.False(board.Visible);
                Assert.False(main.fSearch.Visible);
                Ui.Get<ToolStripMenuItem>(main, "iSetupComToolStripMenuItem").PerformClick();
                Assert.True(board.Visible);
                Assert.True(main.fSearch.Visible);
                Assert.False(main.fView.Visible);
                board.Dispose();
            });
        }

        [Fact]
        public void HelpOpensDialogAndOkClosesIt()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = Start(board);
                // OK is clicked on the help box, and the text it shows must include frmMain's
                // title and the version line.
                List<string> said = Ui.Answer("OK", () => Ui.Click(main, "lblMnuHelp"));
                Assert.Contains(Ui.Get<Label>(main, "label1").Text, said);
                // The expected version is built from frmMain's assembly informational version, so
                // the dialog's ProductVersion text must match it.
                Assert.Contains("Version " + typeof(frmMain).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, said);
                Assert.False(main.fAbout.Visible);
                Assert.True(board.Visible);
                Assert.True(main.fView.Visible);
                board.Dispose();
            });
        }

        [Fact]
        public void ExitAskedYesEndsTheProgram()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = Start(board);
                // The exit prompt must contain (Yes/No), and answering Yes must dispose the board.
                List<string> said = Ui.Answer("Yes", () => Ui.Click(main, "lblMnuExit"));
                Assert.Contains(said, s => s.Contains("(Yes/No)"));
                Assert.True(board.IsDisposed);
            });
        }
    }
}
