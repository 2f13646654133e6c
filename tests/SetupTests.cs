/*
 * Checks that edits in the Setup panel's grid reach the DeviceParam table, and that the Run panel
 * rebuilds its bridges from that table when View is opened again.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace iSetupCom.Tests
{
    public class SetupTests
    {
        [Fact]
        public void SavedSetupRowIsWhatRunBuildsItsBridgeFrom()
        {
            using (Ui ui = new Ui())
            {
                ui.Sql("Insert into DeviceParam Values('COM3','19200','8','NONE','1','127.0.0.1','4001','','TCP','Client','Enable','','','','')");
                int port = SearchTests.Port();
                ui.Run(() =>
                {
                    frmMainBoard board = new frmMainBoard();
                    frmMain main = BoardTests.Start(board);
                    // The pre-stored Client row already yields one bridge at start-up, and opening
                    // Setup removes it.
                    Assert.Equal("Client", main.fView.Controls.OfType<objComNet>().Single().sNetMode);
                    Ui.Click(main, "lblMnuSetup");
                    Assert.Empty(main.fView.Controls.OfType<objComNet>());
                    DataGridView grid = Ui.Get<DataGridView>(main.fSetup, "DataGridView1");
                    Assert.Equal("COM3", grid.Rows[0].Cells[0].Value);
                    // In the Setup grid, cell 6 holds the port and cell 8 the mode.
                    grid.Rows[0].Cells[6].Value = port.ToString();
                    grid.Rows[0].Cells[8].Value = "Server";
                    Assert.Contains("Save the settings have been completed.", Ui.Answer("OK", () => Ui.Click(main.fSetup, "btnSave")));
                    Ui.Click(main, "lblMnuView");
                    objComNet bridge = main.fView.Controls.OfType<objComNet>().Single();
                    Assert.Equal("Server", bridge.sNetMode);
                    Assert.Equal(port.ToString(), bridge.sPort);
                    board.Dispose();
                });
                // Exactly one row remains, so saving an existing COM updates its row instead of
                // adding another.
                Assert.Single(ui.Rows("Select * from DeviceParam"));
            }
        }

        [Fact]
        public void NewComIsInsertedAndEmptyComIsNotWritten()
        {
            using (Ui ui = new Ui()) ui.Run(() =>
            {
                frmMainBoard board = new frmMainBoard();
                frmMain main = BoardTests.Start(board);
                Ui.Click(main, "lblMnuSetup");
                DataGridView grid = Ui.Get<DataGridView>(main.fSetup, "DataGridView1");
                // Setup grid rows have ten cells and no MAC, and the saved row gets an empty MAC
                // column. The row with an empty COM is skipped, and com4 is stored as COM4.
                grid.Rows.Add("", "9600", "8", "NONE", "1", "127.0.0.1", "4002", "TCP", "Client", "Enable");
                grid.Rows.Add("com4", "9600", "8", "ODD", "2", "127.0.0.1", "4003", "TCP", "Server", "Disable");
                Ui.Answer("OK", () => Ui.Click(main.fSetup, "btnSave"));
                Assert.Equal(new[] { "COM4|9600|8|ODD|2|127.0.0.1|4003||TCP|Server|Disable||||" }, ui.Rows("Select * from DeviceParam"));
                board.Dispose();
            });
        }
    }
}
