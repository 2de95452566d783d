/*
 * Harness builds each test's world: a database in its own temporary folder, created from
 * schema.sql, and optionally a Python portal process on a free loopback port that serves the
 * test's data as JSON. Run fills CnSettings.returnvalue as if from the command line, clicks
 * AGENT's Start button and pumps messages until Start is enabled again. Meanwhile the timer from
 * Answer fills captcha dialogs with the codes the portal prints, picks ChosenAgency in agencygrid
 * and records and closes message boxes. Exec, Value and Column give tests read and write access to
 * the same database, and Dispose kills the portal, disposes all open forms and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Core_class;
using Mono.Data.Sqlite;
using Newtonsoft.Json;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Policies_UpdationModule.Tests
{
    // A fresh database from schema.sql and the portal stand-in on a free port with the test's own
    // data; Run starts a mode as AGENT's Start button does and answers its dialogs.
    sealed class Harness : IDisposable
    {
        static readonly string Root = FindRoot();
        /// <summary>
        /// A new GUID per Harness keeps each test's database and portal JSON apart from other runs.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "polup-" + Guid.NewGuid().ToString("N"));
        readonly Process portal;
        /// <summary>
        /// This list is filled on the process output thread and read on the UI thread, so every
        /// access takes its lock.
        /// </summary>
        readonly List<string> captchas = new List<string>();
        public readonly List<string> Messages = new List<string>();
        public readonly List<string> Status = new List<string>();
        public DataGridView Grid;
        AGENT agent;
        // the agency to pick in agencygrid, and whether the first captcha is answered wrong
        public string ChosenAgency;
        public bool WrongFirstCaptcha;

        public Harness(object data = null)
        {
            Directory.CreateDirectory(folder);
            CnSettings.cnString1 = "Data Source=" + Path.Combine(folder, "policies.db");
            Exec(File.ReadAllText(Path.Combine(Root, "src/Policies_UpdationModule/schema.sql")));
            // Without data, only the database is set up, and portal stays null, which Dispose
            // allows for.
            if (data == null)
            {
                return;
            }
            string file = Path.Combine(folder, "portal.json");
            File.WriteAllText(file, JsonConvert.SerializeObject(data));
            // Binding to port 0 lets the operating system choose a free port; the listener is
            // stopped at once so the portal script can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            CnSettings.licURL = "localhost:" + port;
            // The portal prints "portal listening" once it accepts connections, and the
            // constructor blocks on this event for up to a minute.
            ManualResetEvent ready = new ManualResetEvent(false);
            portal = new Process { StartInfo = new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs/portal/portal.py") + "\" " + port + " \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true } };
            portal.OutputDataReceived += (sender, line) =>
            {
                if (line.Data == null) return;
                // Each "captcha " line is stored without its eight-character prefix, in the order
                // the portal issued the codes.
                if (line.Data.StartsWith("captcha ")) lock (captchas) captchas.Add(line.Data.Substring(8));
                if (line.Data.StartsWith("portal listening")) ready.Set();
            };
            portal.Start();
            portal.BeginOutputReadLine();
            if (!ready.WaitOne(60000)) throw new TimeoutException("the portal stand-in did not start");
        }

        /// <summary>
        /// These anonymous objects are serialized to JSON by Newtonsoft with these property names,
        /// which are the keys the portal reads; every agency gets branch 48A, and club defaults to
        /// CM.
        /// </summary>
        public static object User(string id, string password, string role, params string[] agencies)
        {
            return new { id, password, role, agencies };
        }

        public static object Agency(string code, string appDate, string club = "CM")
        {
            return new { code, name = "Agency " + code, app_date = appDate, branch = "48A", club, licence_expiry = "11/05/2028" };
        }

        public static object Policy(string number, string agency, string dob, string doc, string fup, string mode = "Yearly", bool lapsed = false)
        {
            return new { number, agency, name = "Holder " + number, dob, plan = "814", term = "20", ppt = "20", sum_assured = "1,00,000", premium = "5,000", mode, doc, fup, lapsed, total_premium = "15000", lost_commission = "450" };
        }

        public void Run(string mode, string code, string password, string fromDoc, string toDoc, string fupFrom, string fupTo, bool fullDetail)
        {
            // The array has the program name at index 0, then mode, code, password, DOC range, FUP
            // range and the full-detail flag as text.
            CnSettings.returnvalue = new[] { "Policies_UpdationModule.exe", mode, code, password, fromDoc, toDoc, fupFrom, fupTo, fullDetail ? "true" : "false" };
            // Clearing the current agency, agdt and the message list keeps a second Run on the
            // same Harness from seeing the first run's leftovers.
            CnSettings.CurrentAgency = null;
            CnSettings.agdt.Clear();
            Messages.Clear();
            if (agent == null)
            {
                // AGENT is created once per Harness and reused, so a second Run clicks the same
                // form's Start button.
                agent = new AGENT();
                agent.Show();
            }
            Button start = Find<Button>(agent).Single(b => b.Text == "Start");
            start.PerformClick();
            using (Answer())
            {
                DateTime until = DateTime.Now.AddMinutes(3);
                // The run counts as finished only when Start becomes enabled again; polling with
                // DoEvents lets the form's work and the Answer timer's ticks run on this thread,
                // and after three minutes a TimeoutException is thrown.
                while (!start.Enabled)
                {
                    if (DateTime.Now > until) throw new TimeoutException(mode + " did not end");
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
            Grid = Find<DataGridView>(agent).Single();
            Status.Clear();
            // Status is replaced, not appended, so it holds only what the list box shows after
            // this run.
            Status.AddRange(Find<ListBox>(agent).Single().Items.Cast<string>());
        }

        // Answers the dialogs that this thread's loops show: a captcha from the stand-in's log, the
        // agency to pick; message boxes are noted and closed.
        public System.Windows.Forms.Timer Answer()
        {
            HashSet<Form> answered = new HashSet<Form>();
            int first, captchaForms;
            // Captchas logged before this call are ignored, and captchaForms indexes the next code
            // to hand out, so the n-th captcha dialog receives the n-th new code.
            lock (captchas) first = captchaForms = captchas.Count;
            // a timer, as the captcha and agency dialogs run their own loops on this thread
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // AGENT itself, hidden forms and forms without a handle are skipped, and each
                    // form is handled only once even if it stays open for later ticks.
                    if (form == agent || !form.Visible || !form.IsHandleCreated || answered.Contains(form)) continue;
                    if (form is Frm_captcha)
                    {
                        lock (captchas)
                        {
                            // If the portal has not yet logged a code for this dialog, the form is
                            // left out of answered, so the next tick tries again.
                            if (captchas.Count <= captchaForms) continue;
                            // With WrongFirstCaptcha set, only the first dialog of this call gets
                            // "wrong"; later dialogs take their codes by index.
                            Find<TextBox>(form).Single().Text = WrongFirstCaptcha && captchaForms == first ? "wrong" : captchas[captchaForms];
                        }
                        captchaForms++;
                        // BeginInvoke queues the click so it runs after this tick returns, instead
                        // of inside the loop over open forms.
                        form.BeginInvoke((MethodInvoker)Find<Button>(form).Single().PerformClick);
                    }
                    else if (form is agencygrid)
                    {
                        DataGridView grid = Find<DataGridView>(form).Single();
                        // Single throws unless exactly one row's Agency-Code matches ChosenAgency,
                        // so an unset or unknown choice fails the test here.
                        grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["Agency-Code"].Value.ToString() == ChosenAgency).Cells[0];
                        form.BeginInvoke((MethodInvoker)Find<Button>(form).Single().PerformClick);
                    }
                    else
                    {
                        // Every other form is treated as a message box; its private msgbox_text
                        // field is read through reflection when present, and the form caption is
                        // used otherwise.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Messages.Add(text != null ? (string)text.GetValue(form) : form.Text);
                        form.BeginInvoke((MethodInvoker)form.Close);
                    }
                    answered.Add(form);
                }
            };
            timer.Start();
            return timer;
        }

        // the policy numbers of the grid's rows that the run coloured red
        public string[] RedRows()
        {
            // Rows are picked by an exact match of their default foreground colour to Color.Red,
            // and the POLICY-NO cell gives the number.
            return Grid.Rows.Cast<DataGridViewRow>().Where(r => r.DefaultCellStyle.ForeColor == System.Drawing.Color.Red).Select(r => r.Cells["POLICY-NO"].Value.ToString()).ToArray();
        }

        public static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) yield return (T)child;
                // The search goes depth first into every child control, so controls nested in
                // panels or group boxes are found too.
                foreach (T inner in Find<T>(child)) yield return inner;
            }
        }

        public void Exec(string sql, params object[] values)
        {
            Command(sql, values, cmd => cmd.ExecuteNonQuery());
        }

        // one value, as text; null where no row comes back
        public string Value(string sql, params object[] values)
        {
            object value = Command(sql, values, cmd => cmd.ExecuteScalar());
            // ExecuteScalar gives null when no row comes back. A DateTime is formatted as
            // yyyy-MM-dd so it compares with stored text, and DBNull becomes an empty string
            // through ToString.
            return value == null ? null : value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : value.ToString();
        }

        public List<string> Column(string sql, params object[] values)
        {
            return Command(sql, values, cmd =>
            {
                List<string> column = new List<string>();
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) column.Add(reader.GetValue(0).ToString());
                }
                return column;
            });
        }

        T Command<T>(string sql, object[] values, Func<SqliteCommand, T> run)
        {
            // Each call opens and closes its own connection to the current cnString1, so no
            // connection stays open while the program under test writes.
            using (SqliteConnection connection = new SqliteConnection(CnSettings.cnString1))
            using (SqliteCommand cmd = new SqliteCommand(sql, connection))
            {
                connection.Open();
                // Parameters are named by position, so the first value is bound to @p0 and the
                // second to @p1.
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                return run(cmd);
            }
        }

        public void Dispose()
        {
            // Forms are disposed after the portal is killed, and the folder is deleted last,
            // including the database file.
            if (portal != null && !portal.HasExited) portal.Kill();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
            Directory.Delete(folder, true);
        }

        static string FindRoot()
        {
            // The search climbs parent folders from the test binaries until it finds the one
            // holding stubs/portal/portal.py; trimming the trailing slash makes GetDirectoryName
            // step up a level instead of returning the same folder.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/portal/portal.py"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }
}
