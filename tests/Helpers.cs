/*
 * Test support for the UI tests. Ui gives each test a temporary folder, holding a copy of
 * ComParam.idb, as the current directory. It runs the test body on an STA thread with a 60-second
 * limit and rethrows the body's exception to the caller. Static helpers pump messages until a
 * condition holds, read fields, click controls and answer modal boxes. Instance helpers start
 * socat terminal pairs and run SQL on the copied database. Dispose kills the socat processes and
 * deletes the folder. Test parallelism is turned off because the current directory is shared by
 * the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iSetupCom.Tests
{
    /// <summary>
    /// Runs a test's forms on an STA thread of its own, in a fresh working folder holding
    /// ComParam.idb (unless the test removes it), as the program runs in the folder of its data.
    /// </summary>
    public class Ui : IDisposable
    {
        /// <summary>
        /// A GUID-named folder under the temp path keeps each test's files apart from every other
        /// test's.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "isc-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> socats = new List<Process>();

        public Ui()
        {
            Directory.CreateDirectory(Dir);
            // The database is copied from beside the test assembly; if that file is missing,
            // File.Copy throws and the test fails in the constructor.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ComParam.idb"), Path.Combine(Dir, "ComParam.idb"));
            // The program opens ComParam.idb by a relative path, so the working directory must be
            // this folder.
            Environment.CurrentDirectory = Dir;
        }

        public void Run(Action body)
        {
            Exception error = null;
            // The body's exception is caught on its own thread and rethrown by Run as the inner
            // exception, so the failure reaches xUnit on the calling thread.
            Thread t = new Thread(() => { try { body(); } catch (Exception ex) { error = ex; } });
            // The forms run on an STA thread, matching the [STAThread] on Program.Main.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // After 60 seconds Run throws a timeout, but the body's thread is not stopped.
            if (!t.Join(60000)) throw new TimeoutException("UI body did not end");
            if (error != null) throw new Exception("UI body failed", error);
        }

        /// <summary>Pumps messages until the condition holds; false after the time runs out.</summary>
        public static bool Until(Func<bool> done, int ms = 8000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Each pass checks the condition, then DoEvents lets queued messages and timers run on
            // this thread so the condition can change. With the default 8000 ms and 10 ms sleeps,
            // that allows roughly 800 passes.
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static T Get<T>(object o, string name)
        {
            // The named field is looked up on the object's runtime type, public or not. An unknown
            // name gives a null FieldInfo and throws a NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>Clicks a control of a form as a user would, through its Click wiring.</summary>
        public static void Click(object form, string control)
        {
            Control c = Get<Control>(form, control);
            // Buttons use PerformClick; other controls, such as the menu labels, get the protected
            // OnClick invoked, which raises their Click event.
            if (c is Button) ((Button)c).PerformClick();
            else typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// While the action runs, answers each modal box that opens by clicking the named button,
        /// and returns what the boxes said (their string fields and labels).
        /// </summary>
        public static List<string> Answer(string button, Action action)
        {
            List<string> said = new List<string>();
            // A WinForms timer ticks on this thread's message loop, so it still fires while a
            // modal box runs its own loop inside the action.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot of the modal forms first, since clicking or closing one
                // changes OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // String fields are gathered from the box's class and each base class up to,
                    // but not including, Form.
                    for (Type ty = f.GetType(); ty != typeof(Form); ty = ty.BaseType)
                        said.AddRange(ty.GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                            .Where(fi => fi.FieldType == typeof(string)).Select(fi => (string)fi.GetValue(f)).Where(v => v != null));
                    said.AddRange(f.Controls.OfType<Label>().Select(l => l.Text));
                    // A button matches when its text, with & removed, equals the name, so &Yes
                    // matches Yes; when no button matches, the box is just closed.
                    Button b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == button);
                    if (b != null) b.PerformClick(); else f.Close();
                }
            };
            timer.Start();
            // The timer is disposed even if the action throws, so it cannot answer boxes later.
            try { action(); } finally { timer.Dispose(); }
            return said;
        }

        /// <summary>A virtual COM pair: ./name for the user's end and ./nameX for the program's.</summary>
        public Process Pair(string name)
        {
            // socat links two raw pseudo-terminals with echo off, named name and nameX in the test
            // folder, so bytes written to one end come out of the other.
            Process p = Process.Start(new ProcessStartInfo("socat", "pty,link=" + name + ",raw,echo=0 pty,link=" + name + "X,raw,echo=0")
            { UseShellExecute = false, WorkingDirectory = Dir });
            socats.Add(p);
            // Waits up to 5 seconds for both links to appear before the pair is returned.
            Assert.True(Until(() => File.Exists(Path.Combine(Dir, name)) && File.Exists(Path.Combine(Dir, name + "X")), 5000));
            return p;
        }

        public void Sql(string sql, params object[] values)
        {
            // Opens the copied database directly through SQLite, outside the program's OLE DB
            // layer, and adds the values as unnamed parameters in the order given.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(Dir, "ComParam.idb")))
            {
                conn.Open();
                SqliteCommand cmd = new SqliteCommand(sql, conn);
                foreach (object v in values) cmd.Parameters.Add(new SqliteParameter { Value = v });
                cmd.ExecuteNonQuery();
            }
        }

        public List<string> Rows(string sql)
        {
            List<string> rows = new List<string>();
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(Dir, "ComParam.idb")))
            {
                conn.Open();
                SqliteDataReader dr = new SqliteCommand(sql, conn).ExecuteReader();
                while (dr.Read())
                    rows.Add(string.Join("|", Enumerable.Range(0, dr.FieldCount).Select(i => Convert.ToString(dr.GetValue(i)))));
            }
            return rows;
        }

        public void Dispose()
        {
            // Each socat is killed and given up to 2 seconds to exit, and any error from this is
            // ignored.
            foreach (Process p in socats) { try { p.Kill(); p.WaitForExit(2000); } catch (Exception) { } }
            // The working directory is moved out of the test folder before the folder is deleted,
            // and a failed delete is ignored.
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }
    }
}
