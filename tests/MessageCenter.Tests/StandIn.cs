/*
 * Test infrastructure shared by every test class. StandIn is an xUnit assembly fixture,
 * constructed once for the run. It launches a database server process on a free loopback port,
 * points the program's DBConfig.xml at it and keeps the connection string for Exec, Scalar and
 * Message. Tests switch users with Login, which writes temp.xml into the working directory for the
 * program to read. Ui runs each test body on its own STA thread and answers the modal windows the
 * program opens. Parallel runs are turned off because all tests share one database, one temp.xml
 * and static fields.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: AssemblyFixture(typeof(MessageCenter.Tests.StandIn))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MessageCenter.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free port with a fresh database made from MessageCenter.sql,
    /// and writes DBConfig.xml (pointing at it) and temp.xml beside the test exe.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Static and set only by the constructor, so Exec, Scalar and Message work only after the
        /// fixture has been built.
        /// </summary>
        static string connStr;
        readonly Process server;

        public StandIn()
        {
            // Trimming a trailing slash makes each GetDirectoryName call climb one real level. The
            // loop walks up from the test output folder until it finds the folder holding
            // MessageCenter.sln.
            string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            string root = dir;
            while (!File.Exists(Path.Combine(root, "MessageCenter.sln"))) root = Path.GetDirectoryName(root);
            // Binding port 0 lets the system choose a free port. The listener is stopped straight
            // away so the server process can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The database file is named after the port and deleted first, so a file left by an
            // earlier run on the same port is not reused.
            string db = Path.Combine(Path.GetTempPath(), "messagecenter-test-" + port + ".db");
            File.Delete(db);
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format(
                "\"{0}/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll\" --port {1} --db \"{2}\" --init \"{0}/src/MessageCenter/MessageCenter.sql\"",
                root, port, db)) { UseShellExecute = false });
            // Polls with a TCP connect every 200 ms until the server accepts. After about 150
            // retries, roughly 30 seconds, the SocketException is rethrown.
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { if (i > 150) throw; Thread.Sleep(200); }
            }
            var cfg = new XmlDocument();
            cfg.Load(Path.Combine(root, "src/MessageCenter/DBConfig.xml"));
            // Only the IPAdd node is changed, to the "host,port" form a SqlClient data source
            // takes. The rest of the program's configuration is kept.
            cfg.SelectSingleNode("//IPAdd").InnerText = "127.0.0.1," + port;
            cfg.Save(Path.Combine(dir, "DBConfig.xml"));
            // Relative paths such as temp.xml and DBConfig.xml must resolve beside the test exe.
            // SetStrConn is called after the new file is saved so that it reads it.
            Environment.CurrentDirectory = dir;
            connStr = new DBclass().SetStrConn();
        }

        public void Dispose()
        {
            server.Kill();
        }

        /// <summary>Logs in as name (temp.xml) and empties the message tables.</summary>
        public static void Start(string name)
        {
            // Only the four message tables are emptied, and temp.xml is written before them.
            Login(name);
            Exec("delete from MessageList; delete from MessageAccept; delete from MessageRead; delete from ResponseList");
        }

        public static void Login(string name)
        {
            // GH is always written as 1, and the file fully replaces any earlier login.
            File.WriteAllText("temp.xml", "<Temp><Login><Name>" + name + "</Name><GH>1</GH></Login></Temp>");
        }

        public static int Exec(string sql)
        {
            using (var c = new SqlConnection(connStr))
            {
                c.Open();
                // Each call opens its own connection, so no transaction or session state carries
                // over between calls.
                return new SqlCommand(sql, c).ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql)
        {
            using (var c = new SqlConnection(connStr))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }

        /// <summary>Inserts a message (flags as in MessageList) for the receivers; returns its ID.</summary>
        public static int Message(string send, string content, string accept, string isPrivate = "0",
            string remind = "null", string remindEnd = "null", string showBefore = "1", string openCrop = "1", string inside = "总部")
        {
            // Values are spliced into the SQL. Text arguments are quoted here, but remind and
            // remindEnd go in as given, so callers pass either "null" or an already quoted date.
            // SCOPE_IDENTITY in the same batch returns the new ID, and it comes back as a decimal,
            // hence Convert.
            int id = Convert.ToInt32(Scalar(string.Format("insert into MessageList (Type,Content,Send,IsPrivate,NeedResponse,RemindDate,RemindDateEnd,ShowBeforeRemind,OpenCrop,InsideMsg) values('2','{0}','{1}','{2}','1',{3},{4},'{5}','{6}','{7}'); select SCOPE_IDENTITY()",
                content, send, isPrivate, remind, remindEnd, showBefore, openCrop, inside)));
            // Adds one MessageAccept row per comma-separated receiver, with IsRemind '0' and the
            // message's remind window copied.
            foreach (string a in accept.Split(','))
                Exec(string.Format("insert into MessageAccept (ID,Accept,IsRemind,RemindDate,RemindDateEnd,ShowBeforeRemind) values({0},'{1}','0',{2},{3},'{4}')", id, a, remind, remindEnd, showBefore));
            return id;
        }
    }

    static class Ui
    {
        /// <summary>Runs the test's body on a thread of its own, where its forms live; fails after a minute.</summary>
        public static void Run(Action body)
        {
            // The exception is captured because one thrown on another thread would not fail the
            // test. STA is required for WinForms, and a background thread cannot keep the process
            // alive if it hangs.
            Exception error = null;
            var t = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            if (!t.Join(TimeSpan.FromMinutes(1))) throw new TimeoutException("a form was left waiting");
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Answers the modal forms and MessageBoxes that open next, one step each, in order;
        /// returns the titles seen.</summary>
        public static List<string> Answer(params Action<Form>[] steps)
        {
            // A WinForms timer ticks on the calling thread's message loop, which keeps running
            // inside a modal loop. That is why Answer must be set up before the click that opens
            // the window. Each tick takes the newest modal form not yet handled and records its
            // title. It runs that form's step through BeginInvoke, so the step runs after the tick
            // returns. The timer stops once the window count reaches the number of steps.
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && !handled.Contains(x));
                if (f == null) return;
                handled.Add(f);
                seen.Add(f.Text);
                if (seen.Count == steps.Length) timer.Stop();
                Action<Form> step = steps[seen.Count - 1];
                f.BeginInvoke(new Action(() => step(f)));
            };
            timer.Start();
            return seen;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants, and Single throws unless exactly one control has that
            // name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Click(Control parent, string name)
        {
            // PerformClick raises Click synchronously. If the handler opens a modal window, this
            // call returns only after that window closes.
            Find<Button>(parent, name).PerformClick();
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it with that result.
        /// </summary>
        public static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes;
        public static readonly Action<Form> Ok = f => f.DialogResult = DialogResult.OK;
    }
}
