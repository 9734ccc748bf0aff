/*
 * Tests activation against the activation server of the shared collection fixture: NormeVia run
 * directly, the start-up check and the wizard inside the converter, and the helper's shutdown by
 * Exit and by Stop. Activation files are written in the base64 form NormeVia reads.
 * server.Received is polled for the lines the server logs, because NormeVia and the server run in
 * their own processes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static PDF2DOC.Tests.Harness;

namespace PDF2DOC.Tests
{
    [Collection("converter")]
    public class ActivationTests
    {
        private ActivationServer server;

        public ActivationTests(ActivationServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Returns the output untrimmed; the one-argument call in the first test compares it
        /// exactly.
        /// </summary>
        private static string runNormeVia(params string[] arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NormeVia.exe"), string.Join(" ", arguments));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
                return process.StandardOutput.ReadToEnd();
        }

        private static void writeActivationFile(string path, string session)
        {
            // The session word lets each test find its own request in the server log; for example,
            // session REFUSED shows up as a line starting "DATA: BACKUP ITGPDF REFUSED NATIVE CSS
            // ".
            File.WriteAllText(path, Convert.ToBase64String(Encoding.ASCII.GetBytes("BACKUP " + session + " NATIVE")));
        }

        [Fact]
        public void NormeViaPrintsTheRefusalAndEmptiesTheActivationFile()
        {
            string file = Path.Combine(TempFolder(), "refused.itgas");
            writeActivationFile(file, "REFUSED");

            // The path is passed base64-encoded, as ITGAS.runNormeVia passes it; after the refusal
            // the activation file must be empty.
            Assert.Equal("INVALID ACTIVATION CODE", runNormeVia("ITGPDF", Convert.ToBase64String(Encoding.ASCII.GetBytes(file))).Trim());
            Assert.Equal(0, new FileInfo(file).Length);
            PumpUntil(() => server.Received.Any(line => line.StartsWith("DATA: BACKUP ITGPDF REFUSED NATIVE CSS ")));

            Assert.Equal("Incorrect Parameter", runNormeVia("ITGPDF"));
        }

        [Fact]
        public void TheStartUpCheckLeavesTheProductInTrialAndActivateShowsTheRefusal()
        {
            // Written before the converter opens, so the start-up check reads this session.
            writeActivationFile(ActivationFile, "STARTUP");
            using (ITGPDFConverter converter = OpenConverter())
            {
                // The server log shows that the start-up check ran; the product must still be in
                // trial afterwards.
                PumpUntil(() => server.Received.Any(line => line.StartsWith("DATA: BACKUP ITGPDF STARTUP NATIVE")));
                Assert.False(Field<evviLio.ITGAS>(converter, "itgas").IsActivated);
                ToolStripMenuItem activate = Field<ToolStripMenuItem>(converter, "MainMenuActivate");
                Assert.True(activate.Enabled);

                writeActivationFile(ActivationFile, "WIZARD");
                string shown = null;
                var wizards = Answer(f => f.Name == "ITGASWizard", f =>
                {
                    Button(f, "Activate").PerformClick();
                    shown = f.Controls.OfType<Label>().Single().Text;
                    Button(f, "Continue Trial").PerformClick();
                });
                // The menu item opens the modal wizard, so this call returns only after the reply
                // has pressed Continue Trial.
                activate.PerformClick();

                Assert.Equal("LORVAREN PDF Converter", wizards.Single().Text);
                Assert.Equal("INVALID ACTIVATION CODE", shown);
                Assert.True(activate.Visible);
            }
        }

        [Fact]
        public void ExitClosesTheWindowAndStopsTheHelper()
        {
            // Not in a using block, because Exit itself must dispose the form.
            ITGPDFConverter converter = OpenConverter();
            evviLio.ITGAS itgas = Field<evviLio.ITGAS>(converter, "itgas");
            Field<ToolStripMenuItem>(converter, "MainMenuExit").PerformClick();
            Assert.True(converter.IsDisposed);
            Assert.False(Field<Thread>(itgas, "startupThread").IsAlive);
        }

        [Fact]
        public void StopEndsAStartUpCheckThatGetsNoAnswer()
        {
            // A server that takes the request and never answers.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            // Pointing http_proxy at the silent listener leaves NormeVia's request hanging, so the
            // start-up check keeps running.
            Environment.SetEnvironmentVariable("http_proxy", "http://" + silent.LocalEndpoint);
            writeActivationFile(ActivationFile, "SILENT");
            evviLio.ITGAS itgas = new evviLio.ITGAS("ITGPDF", "itgpdf.itgas");
            try
            {
                PumpUntil(() => Field<Process>(itgas, "normeVia") != null);
                // The id is kept because the normeVia field is cleared once the process ends.
                int normeVia = Field<Process>(itgas, "normeVia").Id;
                Thread.Sleep(1000);
                Assert.True(itgas.IsStartingUp);

                itgas.Stop();
                // Waits for both effects of Stop: the start-up check has ended and the NormeVia
                // process is gone.
                PumpUntil(() => !itgas.IsStartingUp && Process.GetProcesses().All(p => p.Id != normeVia));
                Assert.False(itgas.IsActivated);
            }
            finally
            {
                // Restores the proxy set by the fixture, so later tests reach the activation
                // server again.
                Environment.SetEnvironmentVariable("http_proxy", proxy);
                silent.Stop();
            }
        }
    }
}
