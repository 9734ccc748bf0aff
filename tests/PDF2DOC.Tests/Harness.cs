/*
 * Shared test scaffolding: an activation server process started once for the converter collection,
 * plus helpers that read private fields by reflection, pump window messages, answer dialogs as a
 * user would, and build PDF files. Parallel runs are turned off for the whole assembly because the
 * tests share the http_proxy variable, the activation file and the list of open forms.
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
using PDF2DOC;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDF2DOC.Tests
{
    /// <summary>
    /// Starts the activation server's stand-in (stubs/activation_server.py) on a free loopback port
    /// and points http_proxy at it, so that every NormeVia the tests start reaches it.
    /// </summary>
    public class ActivationServer : IDisposable
    {
        private Process server;
        private List<string> received = new List<string>();

        public ActivationServer()
        {
            int port = FreePort();
            // -u keeps python's output unbuffered, so each logged line reaches received as soon as
            // it is printed.
            ProcessStartInfo info = new ProcessStartInfo("python3", "-u \"" + Path.Combine(findStubs(AppDomain.CurrentDomain.BaseDirectory), "activation_server.py") + "\" " + port);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            server = Process.Start(info);
            // The handler runs on a pool thread, so received is locked both here and in Received.
            server.OutputDataReceived += (s, e) => { lock (received) if (e.Data != null) received.Add(e.Data); };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Set in this process's environment, so every NormeVia started later inherits it.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            Harness.PumpUntil(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
        }

        public string[] Received
        {
            // Hands out a copy taken under the lock, so callers can enumerate it while lines keep
            // arriving.
            get { lock (received) return received.ToArray(); }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system choose a free port; the listener is stopped so the server can
            // bind that port.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string findStubs(string dir)
        {
            // Walks up from the build folder until it finds a folder named stubs; the trailing
            // slash is trimmed so that GetDirectoryName yields the parent and not the same folder.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return Path.Combine(dir, "stubs");
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    [CollectionDefinition("converter")]
    public class ConverterCollection : ICollectionFixture<ActivationServer>
    {
    }

    public static class Harness
    {
        public static readonly string ActivationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "itgpdf.itgas");

        public static T Field<T>(object owner, string name)
        {
            // Finds only non-public instance fields declared on the owner's own runtime type.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Pumps the window messages until the condition holds; fails after 30 seconds.</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents keeps this thread's message loop running, so Answer's timers fire and forms
            // update while the test waits.
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 30, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Answers the next windows (as many as times) that open and that the test picks, as a user
        /// would: the reply runs on that window's own thread. The windows are handed back to the test.
        /// </summary>
        public static List<Form> Answer(Func<Form, bool> pick, Action<Form> reply, int times = 1)
        {
            List<Form> answered = new List<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                // answered keeps a form from being picked again on later ticks.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !answered.Contains(f) && pick(f));
                if (form != null)
                {
                    answered.Add(form);
                    // The timer stops after times forms; if fewer forms appear, it keeps polling.
                    if (answered.Count == times)
                        timer.Stop();
                    // BeginInvoke posts the reply to the form's message queue, so the tick returns
                    // at once and the reply runs inside the dialog's own loop.
                    form.BeginInvoke(new MethodInvoker(() => reply(form)));
                }
            };
            timer.Start();
            return answered;
        }

        public static Button Button(Control owner, string text)
        {
            // Matches the caption with mnemonic ampersands removed, so "&OK" is found as "OK";
            // Single throws when no button or several buttons match.
            return owner.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == text);
        }

        public static bool IsMessageBox(Form form)
        {
            return form.GetType().Name == "MessageBoxForm";
        }

        public static string MessageText(Form messageBox)
        {
            return Field<string>(messageBox, "msgbox_text");
        }

        /// <summary>The converter as Program builds it; its start-up wizard is closed to go on in trial.</summary>
        public static ITGPDFConverter OpenConverter()
        {
            // The wizard appears during the constructor, so the answerer must be set up first;
            // Assert.Single then checks that exactly one wizard was shown.
            List<Form> wizards = Answer(f => f.Name == "ITGASWizard", f => Button(f, "Continue Trial").PerformClick());
            ITGPDFConverter converter = new ITGPDFConverter();
            Assert.Single(wizards);
            converter.Show();
            return converter;
        }

        /// <summary>Add Documents, answering the file dialog with the given files.</summary>
        public static void AddDocuments(ITGPDFConverter converter, params string[] paths)
        {
            Answer(f => f.Text == "Open", f =>
            {
                // The file dialog's second combo box is used as the file name box; several paths
                // are given quoted and separated by spaces.
                f.Controls.OfType<ComboBox>().ElementAt(1).Text = string.Join(" ", paths.Select(p => "\"" + p + "\""));
                Button(f, "Open").PerformClick();
            });
            Field<Button>(converter, "btnAdd").PerformClick();
        }

        /// <summary>Select Output Directory, answering the folder dialog with the given folder.</summary>
        public static void SelectOutput(ITGPDFConverter converter, string folder)
        {
            // The folder is set on the dialog beforehand, so the reply only needs to press OK.
            Field<FolderBrowserDialog>(converter, "OpenFolderDlg").SelectedPath = folder;
            Answer(f => f.Text == "Browse For Folder", f => Button(f, "OK").PerformClick());
            Field<Button>(converter, "btnSelect").PerformClick();
        }

        /// <summary>A click on a format box, as a user gives it.</summary>
        public static void Click(CheckBox box)
        {
            // CheckBox has no PerformClick, so the protected OnClick is invoked instead; the check
            // box's own override toggles Checked before raising Click, as a mouse click would.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
        }

        public static string Status(ITGPDFConverter converter, int row)
        {
            return Field<ListView>(converter, "fileList").Items[row].SubItems[3].Text;
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pdf2doc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes a PDF whose page n holds the word "Marker" and n.</summary>
        public static string MakePdf(string folder, string name, int pages)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // Each page is A4 with one 12 pt Helvetica text run at (50, 700), so the text of page
            // n is exactly Marker followed by n.
            for (int n = 1; n <= pages; n++)
                builder.AddPage(PageSize.A4).AddText("Marker" + n, 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }
    }
}
