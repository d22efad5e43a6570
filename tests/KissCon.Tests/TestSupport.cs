using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garrovel.Xmltv.KissCon.Tests
{
    /// <summary>
    /// Puts the program's shared state back before each test: the settings in memory, the files of
    /// the KissCon data folder, the static caches and lists.
    /// </summary>
    public abstract class KissTest : IDisposable
    {
        protected static readonly string Stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
        protected readonly string Work = Path.Combine(Path.GetTempPath(), "kisscon-test-" + Guid.NewGuid().ToString("N"));
        private FormCon _form;
        private readonly System.Net.IWebProxy _proxy = System.Net.WebRequest.DefaultWebProxy;
        private readonly System.Globalization.CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly System.Windows.Forms.Timer _messageBoxWatch = new System.Windows.Forms.Timer {Interval = 100};

        /// <summary>
        /// The answer given to every message box the program shows; their captions and texts are
        /// kept in MessageBoxes.
        /// </summary>
        protected DialogResult Answer = DialogResult.No;
        protected readonly System.Collections.Generic.List<string> MessageBoxes = new System.Collections.Generic.List<string>();

        protected KissTest()
        {
            Directory.CreateDirectory(Work);
            Settings.Default.Reload();
            Settings.Default.UpdateMdb = false;
            Settings.Default.UpdateWithTmDb = false;
            Settings.Default.UseDvbLink = false;
            Settings.Default.CustomClickfinderPath = Work;
            Settings.Default.XmltvPath = Work;
            // An earlier test's movie cache may still save itself from its finalizer.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            FormCon.ApplicationDataInfo.Create();
            foreach (var file in FormCon.ApplicationDataInfo.GetFiles()) file.Delete();
            foreach (var folder in FormCon.ApplicationDataInfo.GetDirectories()) folder.Delete(true);
            ForgetCaches();
            Series.NameReplacements.Clear();
            Category.AllShows.Clear();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            _messageBoxWatch.Tick += (sender, args) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    MessageBoxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box));
                    box.DialogResult = Answer;
                }
            };
            _messageBoxWatch.Start();
        }

        /// <summary>
        /// Drops the local series and movie caches, so that the next use reads their files again.
        /// </summary>
        protected static void ForgetCaches()
        {
            foreach (var type in new[] {typeof(Series), typeof(Movie)})
            foreach (var field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.Name.StartsWith("_local")))
                field.SetValue(null, null);
        }

        public void Dispose()
        {
            System.Net.WebRequest.DefaultWebProxy = _proxy;
            Thread.CurrentThread.CurrentCulture = _culture;
            _messageBoxWatch.Dispose();
            _form?.Dispose();
            Directory.Delete(Work, true);
        }

        /// <summary>
        /// Makes the stand-in ClickFinder database tvdaten.mdb in the work folder from the SQL in
        /// stubs/, with the extra statements given.
        /// </summary>
        protected void MakeDatabase(string extraSql = "")
        {
            var factory = DbProviderFactories.GetFactory("Mono.Data.Sqlite");
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + Path.Combine(Work, "tvdaten.mdb");
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = File.ReadAllText(Path.Combine(Stubs, "tvdaten.sql")) + extraSql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens the main window as the program does, on a Windows Forms synchronization context.
        /// </summary>
        protected FormCon OpenForm(bool batch = false, bool upgrade = false)
        {
            _form = new FormCon(batch, false, upgrade);
            _form.Show();
            Application.DoEvents();
            return _form;
        }

        protected static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, args);
        }

        protected static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        protected static void Pump(Func<bool> done, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "Zeitüberschreitung");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Clicks the generate button and waits until the run has ended; gives the run's text.
        /// </summary>
        protected string Generate(FormCon form)
        {
            var worker = Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorkerTransform");
            var ended = false;
            worker.RunWorkerCompleted += (sender, args) => ended = true;
            Get<Button>(form, "buttonGenerate").PerformClick();
            Pump(() => ended);
            return Get<TextBox>(form, "textBoxProgress").Text;
        }

        protected static string DataPath(string name) => Path.Combine(FormCon.ApplicationDataInfo.FullName, name);

        /// <summary>
        /// Mono's mail client has no Windows default credentials, so the mails go out with a login.
        /// </summary>
        protected static void UseMailServer(LocalServer mail)
        {
            Settings.Default.SmtpHost = "127.0.0.1";
            Settings.Default.SmtpPort = mail.Port;
            Settings.Default.SmtpFrom = "kisscon@localhost";
            Settings.Default.SmtpTo = "admin@localhost";
            Settings.Default.SmtpUseLogin = true;
        }

        /// <summary>
        /// Holds or releases the Shift key in Mono's X11 keyboard state, as Control.ModifierKeys reads it.
        /// </summary>
        protected static void HoldShift(bool down)
        {
            var x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            var keyboard = x11.GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .GetValue(x11.GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            var keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
            keys[(int)Keys.ShiftKey] = (byte)(down ? 0x80 : 0);
        }
    }

    /// <summary>
    /// A helper program of the tests (python3 from stubs/ or the standard library) on a free local
    /// port, with everything it prints.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly System.Diagnostics.Process _process;
        private readonly System.Text.StringBuilder _output = new System.Text.StringBuilder();
        public readonly int Port;

        private LocalServer(string arguments)
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3", string.Format(arguments, Port))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            _process.OutputDataReceived += (sender, args) => { lock (_output) _output.AppendLine(args.Data); };
            _process.ErrorDataReceived += (sender, args) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            for (var i = 0; i < 100; i++)
                try
                {
                    using (new System.Net.Sockets.TcpClient("127.0.0.1", Port)) return;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    Thread.Sleep(100);
                }
        }

        /// <summary>Python's smtpd debugging server: prints every mail it gets.</summary>
        public static LocalServer Mail() => new LocalServer("-u -m smtpd -n -c DebuggingServer 127.0.0.1:{0}");

        /// <summary>The TheMovieDB stand-in of stubs/, answering from the given film file.</summary>
        public static LocalServer TheMovieDb(string movies) =>
            new LocalServer("\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs", "tmdb_server.py") + "\" --port {0} --movies \"" + movies + "\"");

        public string Output
        {
            get
            {
                Thread.Sleep(300);
                lock (_output) return _output.ToString();
            }
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }
}
