using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace evviLio
{
    /// <summary>
    /// Activation helper. It asks NormeVia, the activation client that lies beside the program,
    /// whether the activation server accepts the session kept in the activation file.
    /// </summary>
    public class ITGAS
    {
        private string actCode;
        private string actFile;
        private Thread startupThread;
        private Process normeVia;
        private volatile bool isStartingUp = true;
        private volatile bool isActivated;

        public ITGAS(string ActCode, string ActFile)
        {
            actCode = ActCode;
            actFile = ActFile;

            // The first check runs in the background. IsStartingUp tells when it has ended.
            startupThread = new Thread(new ThreadStart(startup));
            startupThread.IsBackground = true;
            startupThread.Start();
        }

        public bool IsStartingUp
        {
            get { return isStartingUp; }
        }

        public bool IsActivated
        {
            get { return isActivated; }
        }

        private void startup()
        {
            try
            {
                runNormeVia();
            }
            finally
            {
                isStartingUp = false;
            }
        }

        /// <summary>
        /// Runs NormeVia with the activation code and the base64 of the activation file's full path,
        /// and returns what it printed. Only "SESSION UPDATED" activates the product.
        /// </summary>
        internal string runNormeVia()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(folder, "NormeVia.exe"),
                actCode + " " + Convert.ToBase64String(Encoding.ASCII.GetBytes(Path.Combine(folder, actFile))));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;

            string reply = "";
            try
            {
                using (Process process = Process.Start(info))
                {
                    normeVia = process;
                    reply = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // NormeVia could not be started: the product stays not activated.
            }
            finally
            {
                normeVia = null;
            }

            isActivated = reply == "SESSION UPDATED";
            return reply;
        }

        public void RunITGASWizard(string productName, string pictureFile)
        {
            using (ITGASWizard wizard = new ITGASWizard(this, productName,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pictureFile)))
            {
                wizard.ShowDialog();
            }
        }

        /// <summary>
        /// Ends the helper's work still under way: the start-up check and a NormeVia still running.
        /// </summary>
        public void Stop()
        {
            Process process = normeVia;
            try
            {
                if (process != null)
                    process.Kill();
            }
            catch (Exception)
            {
                // NormeVia has ended already.
            }

            if (startupThread.IsAlive)
                startupThread.Abort();
        }
    }
}
