using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using DS = DeviceServer.DeviceServer;

namespace iSetupCom.Tests
{
    public class SearchTests
    {
        private static readonly Random rnd = new Random();
        /// <summary>
        /// Random.Next's upper bound is exclusive, so ports fall between 20000 and 31999. RunTests
        /// and SetupTests use this helper too.
        /// </summary>
        internal static int Port() { return rnd.Next(20000, 32000); }

        /// <summary>
        /// Runs Search Device in the program's Search panel, with two devices served; given
        /// false, both devices report port 0.
        /// </summary>
        private static void Search(Ui ui, Action<frmMain, DataGridView> then, bool portsKnown = true)
        {
            // Device ports are p1 and p1 + 1, or both 0 when portsKnown is false. Each device line
            // gives MAC, IP, name, model and port, in that order.
            int p1 = portsKnown ? Port() : 0, p2 = portsKnown ? p1 + 1 : 0;
            using (new DS(new[] { "00-11-22-33-44-55,127.0.0.1,DEV1,ModelA," + p1, "00-11-22-33-44-66,127.0.0.1,DEV2,ModelB," + p2 }))
                ui.Run(() =>
                {
                    frmMainBoard board = new frmMainBoard();
                    frmMain main = BoardTests.Start(board);
                    Ui.Click(main, "lblMnuSearch");
                    Ui.Click(main.fSearch, "btnSearch");
                    DataGridView grid = Ui.Get<DataGridView>(main.fSearch, "DataGridView1");
                    Assert.Equal(2, grid.Rows.Count);
                    if (portsKnown) Assert.Equal(p1.ToString(), grid.Rows[0].Cells[4].Value);
                    then(main, grid);
                    board.Dispose();
                });
        }

        private static string[] Cells(DataGridViewRow row)
        {
            // Convert.ToString turns a null cell into an empty string, so empty COM cells compare
            // equal to "".
            return row.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray();
        }

        [Fact]
        public void SearchListsBothDevicesWithStoredCom()
        {
            using (Ui ui = new Ui())
            {
                // The stored COM5 row carries the second device's MAC, so only row 1 shows a COM.
                ui.Sql("Insert into DeviceParam Values('COM5','19200','8','NONE','1','127.0.0.1','0','00-11-22-33-44-66','TCP','Client','Enable','','','DEV2','')");
                Search(ui, (main, grid) =>
                {
                    Assert.Equal(new[] { "00-11-22-33-44-55", "127.0.0.1", "ModelA", "DEV1" }, Cells(grid.Rows[0]).Take(4));
                    Assert.Equal("", Cells(grid.Rows[0])[5]);
                    Assert.Equal(new[] { "00-11-22-33-44-66", "127.0.0.1", "ModelB", "DEV2" }, Cells(grid.Rows[1]).Take(4));
                    Assert.Equal("COM5", Cells(grid.Rows[1])[5]);
                });
            }
        }

        [Fact]
        public void PortReportedAsZeroFallsBackToTheDevicesOwnStoredPortOnly()
        {
            using (Ui ui = new Ui())
            {
                // Only the first device has a stored row, with port 4001. With both devices
                // reporting 0, row 0 shows 4001 and row 1 stays empty rather than taking another
                // row's port.
                ui.Sql("Insert into DeviceParam Values('COM5','19200','8','NONE','1','127.0.0.1','4001','00-11-22-33-44-55','TCP','Client','Enable','','','DEV1','')");
                Search(ui, (main, grid) =>
                {
                    Assert.Equal("4001", Cells(grid.Rows[0])[4]);
                    Assert.Equal("", Cells(grid.Rows[1])[4]);
                }, false);
            }
        }

        [Fact]
        public void ListenerEndsWhenItsClientIsClosed()
        {
            thdUDP_Rec rec = new thdUDP_Rec();
            // Binding to loopback port 0 gives the listener a socket to block on. Dispose must
            // then end ListenUDP within 3 s.
            rec.udpClt.Client.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            Thread listen = new Thread(rec.ListenUDP) { IsBackground = true };
            listen.Start();
            rec.Dispose();
            Assert.True(listen.Join(3000));
        }

        [Fact]
        public void SaveInsertsNewComWithDefaultsAndUpdatesExisting()
        {
            using (Ui ui = new Ui())
            {
                // A COM5 row with non-default settings and another MAC and name.
                ui.Sql("Insert into DeviceParam Values('COM5','9600','7','EVEN','2','10.0.0.9','1','AA','TCP','Server','Enable','','','X','')");
                Search(ui, (main, grid) =>
                {
                    // Lower-case com7 is stored upper-cased as a new row with defaults 19200, 8,
                    // NONE, 1, Client and Enable, taking IP, port, MAC and name from the grid.
                    // Choosing COM5 for the second device updates the existing row instead. IP,
                    // port and MAC come from the device, while baud, data bits, parity, stop bits,
                    // Server and name X are kept.
                    grid.Rows[0].Cells[5].Value = "com7";
                    grid.Rows[1].Cells[5].Value = "COM5";
                    List<string> said = Ui.Answer("OK", () => Ui.Click(main.fSearch, "btnSave"));
                    Assert.Contains("Save the settings have been completed.", said);
                    string p1 = Convert.ToString(grid.Rows[0].Cells[4].Value), p2 = Convert.ToString(grid.Rows[1].Cells[4].Value);
                    Assert.Equal(new[] {
                        "COM5|9600|7|EVEN|2|127.0.0.1|" + p2 + "|00-11-22-33-44-66|TCP|Server|Enable|||X|",
                        "COM7|19200|8|NONE|1|127.0.0.1|" + p1 + "|00-11-22-33-44-55|TCP|Client|Enable|||DEV1|" },
                        ui.Rows("Select * from DeviceParam order by ComPort"));
                });
            }
        }

        [Fact]
        public void EmptyComIsNotSaved()
        {
            using (Ui ui = new Ui())
                Search(ui, (main, grid) =>
                {
                    // Row 0 keeps an empty COM, so only the COM9 row is written.
                    grid.Rows[1].Cells[5].Value = "COM9";
                    Ui.Answer("OK", () => Ui.Click(main.fSearch, "btnSave"));
                    Assert.Equal(new[] { "COM9" }, ui.Rows("Select ComPort from DeviceParam"));
                });
        }

        [Fact]
        public void WithoutDatabaseSearchListsDevicesWithEmptyComAndSaveReportsTheError()
        {
            using (Ui ui = new Ui())
            {
                // Without ComParam.idb the search still lists both devices, with no COM, and
                // saving shows a message that names the file.
                File.Delete(Path.Combine(ui.Dir, "ComParam.idb"));
                Search(ui, (main, grid) =>
                {
                    Assert.Equal("", Cells(grid.Rows[1])[5]);
                    grid.Rows[1].Cells[5].Value = "COM9";
                    List<string> said = Ui.Answer("OK", () => Ui.Click(main.fSearch, "btnSave"));
                    Assert.Contains(said, s => s.Contains("ComParam.idb"));
                });
            }
        }
    }
}
