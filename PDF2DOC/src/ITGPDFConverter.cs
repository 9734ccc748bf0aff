/*
 * Runs the main window of a batch PDF converter that drives Acrobat through its COM interface. The
 * user adds PDF files to a checkable list, picks an output folder and one or more formats, and
 * Start launches convertProcessor on a separate thread. That worker walks the list by index and
 * reads each row's path and status through Invoke-based helpers, writing status back the same way.
 * For each file it saves every checked format through the document's JavaScript saveAs. The Start,
 * Remove and Add controls are re-enabled from the list contents, the checked rows, the folder
 * label and the format checkboxes, and during a run the Start button becomes Stop. An activation
 * helper created in the constructor decides whether the trial limits on file count and pages
 * apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using Acrobat;

namespace PDF2DOC
{
    /// <summary>
    /// Main window of the batch converter. It holds the file list, the output folder and format
    /// choices, and runs the conversion on a background thread that talks to the list only through
    /// the Invoke-based helpers below.
    /// </summary>
    public class ITGPDFConverter : System.Windows.Forms.Form
    {
        /// <summary>
        /// Designer container. InitializeComponent never assigns it, so it stays null and Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MenuStrip MainMenu;
        private ToolStripMenuItem MainMenuFile;
        private ToolStripMenuItem MainMenuAdd;
        private ToolStripMenuItem MainMenuRemove;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem MainMenuSelect;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem MainMenuProcess;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem MainMenuExit;
        private ToolStripMenuItem MainMenuAbout;
        private ToolStripMenuItem MainMenuActivate;
        private GroupBox groupFileList;
        private GroupBox groupControl;
        /// <summary>
        /// Each row holds name, directory, size and status in SubItems 0 to 3. The status text, one
        /// of "ready", "processing", "done" or "error", decides whether the worker converts the
        /// row.
        /// </summary>
        private ListView fileList;
        private ColumnHeader clmnFileName;
        private ColumnHeader clmnDirectory;
        private ColumnHeader clmnFileSize;
        private Button btnProcess;
        private Button btnRemove;
        private Button btnSelect;
        private Button btnAdd;
        private StatusStrip MainStatusStrip;
        /// <summary>
        /// Besides showing the folder, its text is compared with "Output Directory: unselected" to
        /// tell whether an output folder has been chosen.
        /// </summary>
        private ToolStripStatusLabel labelOutput;
        private ColumnHeader clmnStatus;
        private OpenFileDialog OpenFileDlg;
        /// <summary>
        /// SelectedPath is the output folder the worker writes into. The worker reads the dialog
        /// directly, not the label.
        /// </summary>
        private FolderBrowserDialog OpenFolderDlg;
        private GroupBox groupSettings;
        /// <summary>
        /// The nine format checkboxes are read by the worker while it runs. Each checked one adds
        /// one saveAs call per file.
        /// </summary>
        private CheckBox checkEPS;
        private CheckBox checkDOC;
        private CheckBox checkTXT;
        private CheckBox checkRTF;
        private CheckBox checkTIFF;
        private CheckBox checkXML;
        private CheckBox checkPNG;
        private CheckBox checkJPG;
        private CheckBox checkHTML;
        /// <summary>
        /// Activation helper, created in the constructor and stopped in FormClosing. Its
        /// IsActivated flag controls the trial limits in convertProcessor and the Activate menu
        /// item.
        /// </summary>
        private evviLio.ITGAS itgas;
        /// <summary>
        /// Worker thread running convertProcessor. It is null before the first run and after a
        /// stop. IsAlive tells ItemChecked, Start and FormClosing whether a run is in progress.
        /// </summary>
        private Thread convertThread;
        /// <summary>
        /// Number of rows that reached "done" since the form was created. Only setFileState
        /// increments it, on the UI thread, and convertProcessor compares it with 10.
        /// </summary>
        private int convertedFileCount;

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose. Base disposal always
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires events. Menu items share handlers with the matching buttons,
        /// Remove and Start begin disabled, checkDOC begins checked, and check_CheckedChanged is
        /// attached to every checkbox's Click, to checkDOC's CheckedChanged and to the form's own
        /// Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITGPDFConverter));
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.MainMenuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenuAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MainMenuSelect = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.MainMenuProcess = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.MainMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenuActivate = new System.Windows.Forms.ToolStripMenuItem();
            this.groupFileList = new System.Windows.Forms.GroupBox();
            this.fileList = new System.Windows.Forms.ListView();
            this.clmnFileName = new System.Windows.Forms.ColumnHeader();
            this.clmnDirectory = new System.Windows.Forms.ColumnHeader();
            this.clmnFileSize = new System.Windows.Forms.ColumnHeader();
            this.clmnStatus = new System.Windows.Forms.ColumnHeader();
            this.groupControl = new System.Windows.Forms.GroupBox();
            this.btnProcess = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.MainStatusStrip = new System.Windows.Forms.StatusStrip();
            this.labelOutput = new System.Windows.Forms.ToolStripStatusLabel();
            this.OpenFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.OpenFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
            this.groupSettings = new System.Windows.Forms.GroupBox();
            this.checkTXT = new System.Windows.Forms.CheckBox();
            this.checkRTF = new System.Windows.Forms.CheckBox();
            this.checkTIFF = new System.Windows.Forms.CheckBox();
            this.checkXML = new System.Windows.Forms.CheckBox();
            this.checkPNG = new System.Windows.Forms.CheckBox();
            this.checkJPG = new System.Windows.Forms.CheckBox();
            this.checkHTML = new System.Windows.Forms.CheckBox();
            this.checkEPS = new System.Windows.Forms.CheckBox();
            this.checkDOC = new System.Windows.Forms.CheckBox();
            this.MainMenu.SuspendLayout();
            this.groupFileList.SuspendLayout();
            this.groupControl.SuspendLayout();
            this.MainStatusStrip.SuspendLayout();
            this.groupSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu
            // 
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MainMenuFile,
            this.MainMenuAbout,
            this.MainMenuActivate});
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(775, 24);
            this.MainMenu.TabIndex = 0;
            this.MainMenu.Text = "menuStrip1";
            // 
            // MainMenuFile
            // 
            this.MainMenuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MainMenuAdd,
            this.MainMenuRemove,
            this.toolStripSeparator1,
            this.MainMenuSelect,
            this.toolStripSeparator2,
            this.MainMenuProcess,
            this.toolStripSeparator3,
            this.MainMenuExit});
            this.MainMenuFile.Name = "MainMenuFile";
            this.MainMenuFile.Size = new System.Drawing.Size(37, 20);
            this.MainMenuFile.Text = "&File";
            // 
            // MainMenuAdd
            // 
            this.MainMenuAdd.Name = "MainMenuAdd";
            this.MainMenuAdd.Size = new System.Drawing.Size(203, 22);
            this.MainMenuAdd.Text = "&Add Documents";
            this.MainMenuAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // MainMenuRemove
            // 
            this.MainMenuRemove.Enabled = false;
            this.MainMenuRemove.Name = "MainMenuRemove";
            this.MainMenuRemove.Size = new System.Drawing.Size(203, 22);
            this.MainMenuRemove.Text = "&Remove Documents";
            this.MainMenuRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(200, 6);
            // 
            // MainMenuSelect
            // 
            this.MainMenuSelect.Name = "MainMenuSelect";
            this.MainMenuSelect.Size = new System.Drawing.Size(203, 22);
            this.MainMenuSelect.Text = "&Select Output Directory";
            this.MainMenuSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(200, 6);
            // 
            // MainMenuProcess
            // 
            this.MainMenuProcess.Enabled = false;
            this.MainMenuProcess.Name = "MainMenuProcess";
            this.MainMenuProcess.Size = new System.Drawing.Size(203, 22);
            this.MainMenuProcess.Text = "Start &Converting Process";
            this.MainMenuProcess.Click += new System.EventHandler(this.btnProcess_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // MainMenuExit
            // 
            this.MainMenuExit.Name = "MainMenuExit";
            this.MainMenuExit.Size = new System.Drawing.Size(203, 22);
            this.MainMenuExit.Text = "&Exit";
            this.MainMenuExit.Click += new System.EventHandler(this.MainMenuExit_Click);
            // 
            // MainMenuAbout
            // 
            this.MainMenuAbout.Name = "MainMenuAbout";
            this.MainMenuAbout.Size = new System.Drawing.Size(52, 20);
            this.MainMenuAbout.Text = "&About";
            this.MainMenuAbout.Click += new System.EventHandler(this.MainMenuAbout_Click);
            // 
            // MainMenuActivate
            // 
            this.MainMenuActivate.Name = "MainMenuActivate";
            this.MainMenuActivate.Size = new System.Drawing.Size(101, 20);
            this.MainMenuActivate.Text = "&Activate Product";
            this.MainMenuActivate.Click += new System.EventHandler(this.MainMenuActivate_Click);
            // 
            // groupFileList
            // 
            this.groupFileList.Controls.Add(this.fileList);
            this.groupFileList.Location = new System.Drawing.Point(13, 28);
            this.groupFileList.Name = "groupFileList";
            this.groupFileList.Size = new System.Drawing.Size(531, 444);
            this.groupFileList.TabIndex = 1;
            this.groupFileList.TabStop = false;
            this.groupFileList.Text = "File List";
            // 
            // fileList
            // 
            this.fileList.CheckBoxes = true;
            this.fileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmnFileName,
            this.clmnDirectory,
            this.clmnFileSize,
            this.clmnStatus});
            this.fileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileList.FullRowSelect = true;
            this.fileList.GridLines = true;
            this.fileList.Location = new System.Drawing.Point(3, 16);
            this.fileList.MultiSelect = false;
            this.fileList.Name = "fileList";
            this.fileList.Size = new System.Drawing.Size(525, 425);
            this.fileList.TabIndex = 0;
            this.fileList.UseCompatibleStateImageBehavior = false;
            this.fileList.View = System.Windows.Forms.View.Details;
            this.fileList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.fileList_ItemChecked);
            // 
            // clmnFileName
            // 
            this.clmnFileName.Text = "FileName";
            this.clmnFileName.Width = 140;
            // 
            // clmnDirectory
            // 
            this.clmnDirectory.Text = "Directory";
            this.clmnDirectory.Width = 194;
            // 
            // clmnFileSize
            // 
            this.clmnFileSize.Text = "File Size";
            this.clmnFileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.clmnFileSize.Width = 74;
            // 
            // clmnStatus
            // 
            this.clmnStatus.Text = "Status";
            this.clmnStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.clmnStatus.Width = 88;
            // 
            // groupControl
            // 
            this.groupControl.Controls.Add(this.btnProcess);
            this.groupControl.Controls.Add(this.btnRemove);
            this.groupControl.Controls.Add(this.btnSelect);
            this.groupControl.Controls.Add(this.btnAdd);
            this.groupControl.Location = new System.Drawing.Point(550, 28);
            this.groupControl.Name = "groupControl";
            this.groupControl.Size = new System.Drawing.Size(213, 152);
            this.groupControl.TabIndex = 2;
            this.groupControl.TabStop = false;
            this.groupControl.Text = "Control Panel";
            // 
            // btnProcess
            // 
            this.btnProcess.Enabled = false;
            this.btnProcess.Location = new System.Drawing.Point(6, 123);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new System.Drawing.Size(200, 23);
            this.btnProcess.TabIndex = 0;
            this.btnProcess.Text = "Start Converting Process";
            this.btnProcess.UseVisualStyleBackColor = true;
            this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(7, 49);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(200, 23);
            this.btnRemove.TabIndex = 0;
            this.btnRemove.Text = "Remove Documents";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(7, 78);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(200, 23);
            this.btnSelect.TabIndex = 0;
            this.btnSelect.Text = "Select Output Directory";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(7, 20);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(200, 23);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "Add Documents";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // MainStatusStrip
            // 
            this.MainStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelOutput});
            this.MainStatusStrip.Location = new System.Drawing.Point(0, 475);
            this.MainStatusStrip.Name = "MainStatusStrip";
            this.MainStatusStrip.Size = new System.Drawing.Size(775, 22);
            this.MainStatusStrip.SizingGrip = false;
            this.MainStatusStrip.TabIndex = 3;
            this.MainStatusStrip.Text = "statusStrip1";
            // 
            // labelOutput
            // 
            this.labelOutput.Name = "labelOutput";
            this.labelOutput.Size = new System.Drawing.Size(159, 17);
            this.labelOutput.Text = "Output Directory: unselected";
            // 
            // OpenFileDlg
            // 
            this.OpenFileDlg.Filter = "PDF Document|*.pdf";
            this.OpenFileDlg.Multiselect = true;
            // 
            // groupSettings
            // 
            this.groupSettings.Controls.Add(this.checkTXT);
            this.groupSettings.Controls.Add(this.checkRTF);
            this.groupSettings.Controls.Add(this.checkTIFF);
            this.groupSettings.Controls.Add(this.checkXML);
            this.groupSettings.Controls.Add(this.checkPNG);
            this.groupSettings.Controls.Add(this.checkJPG);
            this.groupSettings.Controls.Add(this.checkHTML);
            this.groupSettings.Controls.Add(this.checkEPS);
            this.groupSettings.Controls.Add(this.checkDOC);
            this.groupSettings.Location = new System.Drawing.Point(551, 187);
            this.groupSettings.Name = "groupSettings";
            this.groupSettings.Size = new System.Drawing.Size(212, 282);
            this.groupSettings.TabIndex = 4;
            this.groupSettings.TabStop = false;
            this.groupSettings.Text = "Export Settings";
            // 
            // checkTXT
            // 
            this.checkTXT.AutoSize = true;
            this.checkTXT.Location = new System.Drawing.Point(7, 89);
            this.checkTXT.Name = "checkTXT";
            this.checkTXT.Size = new System.Drawing.Size(100, 17);
            this.checkTXT.TabIndex = 0;
            this.checkTXT.Text = "Plain Text (*.txt)";
            this.checkTXT.UseVisualStyleBackColor = true;
            this.checkTXT.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkRTF
            // 
            this.checkRTF.AutoSize = true;
            this.checkRTF.Location = new System.Drawing.Point(7, 43);
            this.checkRTF.Name = "checkRTF";
            this.checkRTF.Size = new System.Drawing.Size(132, 17);
            this.checkRTF.TabIndex = 0;
            this.checkRTF.Text = "Rich Text Format (*.rtf)";
            this.checkRTF.UseVisualStyleBackColor = true;
            this.checkRTF.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkTIFF
            // 
            this.checkTIFF.AutoSize = true;
            this.checkTIFF.Location = new System.Drawing.Point(7, 250);
            this.checkTIFF.Name = "checkTIFF";
            this.checkTIFF.Size = new System.Drawing.Size(142, 17);
            this.checkTIFF.TabIndex = 0;
            this.checkTIFF.Text = "TIFF Image Format (*.tiff)";
            this.checkTIFF.UseVisualStyleBackColor = true;
            this.checkTIFF.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkXML
            // 
            this.checkXML.AutoSize = true;
            this.checkXML.Location = new System.Drawing.Point(7, 135);
            this.checkXML.Name = "checkXML";
            this.checkXML.Size = new System.Drawing.Size(114, 17);
            this.checkXML.TabIndex = 0;
            this.checkXML.Text = "XML Format (*.xml)";
            this.checkXML.UseVisualStyleBackColor = true;
            this.checkXML.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkPNG
            // 
            this.checkPNG.AutoSize = true;
            this.checkPNG.Location = new System.Drawing.Point(7, 227);
            this.checkPNG.Name = "checkPNG";
            this.checkPNG.Size = new System.Drawing.Size(150, 17);
            this.checkPNG.TabIndex = 0;
            this.checkPNG.Text = "PNG Image Format (*.png)";
            this.checkPNG.UseVisualStyleBackColor = true;
            this.checkPNG.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkJPG
            // 
            this.checkJPG.AutoSize = true;
            this.checkJPG.Location = new System.Drawing.Point(7, 204);
            this.checkJPG.Name = "checkJPG";
            this.checkJPG.Size = new System.Drawing.Size(150, 17);
            this.checkJPG.TabIndex = 0;
            this.checkJPG.Text = "JPEG Image Format (*.jpg)";
            this.checkJPG.UseVisualStyleBackColor = true;
            this.checkJPG.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkHTML
            // 
            this.checkHTML.AutoSize = true;
            this.checkHTML.Location = new System.Drawing.Point(7, 66);
            this.checkHTML.Name = "checkHTML";
            this.checkHTML.Size = new System.Drawing.Size(126, 17);
            this.checkHTML.TabIndex = 0;
            this.checkHTML.Text = "HTML Format (*.html)";
            this.checkHTML.UseVisualStyleBackColor = true;
            this.checkHTML.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkEPS
            // 
            this.checkEPS.AutoSize = true;
            this.checkEPS.Location = new System.Drawing.Point(7, 158);
            this.checkEPS.Name = "checkEPS";
            this.checkEPS.Size = new System.Drawing.Size(115, 17);
            this.checkEPS.TabIndex = 0;
            this.checkEPS.Text = "EPS Format (*.eps)";
            this.checkEPS.UseVisualStyleBackColor = true;
            this.checkEPS.Click += new System.EventHandler(this.check_CheckedChanged);
            // 
            // checkDOC
            // 
            this.checkDOC.AutoSize = true;
            this.checkDOC.Checked = true;
            this.checkDOC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkDOC.Location = new System.Drawing.Point(7, 20);
            this.checkDOC.Name = "checkDOC";
            this.checkDOC.Size = new System.Drawing.Size(167, 17);
            this.checkDOC.TabIndex = 0;
            this.checkDOC.Text = "Microsoft Word Format (*.doc)";
            this.checkDOC.UseVisualStyleBackColor = true;
            this.checkDOC.Click += new System.EventHandler(this.check_CheckedChanged);
            this.checkDOC.CheckedChanged += new System.EventHandler(this.check_CheckedChanged);
            // 
            // ITGPDFConverter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(775, 497);
            this.Controls.Add(this.groupSettings);
            this.Controls.Add(this.MainStatusStrip);
            this.Controls.Add(this.groupControl);
            this.Controls.Add(this.groupFileList);
            this.Controls.Add(this.MainMenu);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.MainMenu;
            this.MaximizeBox = false;
            this.Name = "ITGPDFConverter";
            this.Text = "LORVAREN PDF Converter";
            this.Click += new System.EventHandler(this.check_CheckedChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ITGPDFConverter_FormClosing);
            this.MainMenu.ResumeLayout(false);
            this.MainMenu.PerformLayout();
            this.groupFileList.ResumeLayout(false);
            this.groupControl.ResumeLayout(false);
            this.MainStatusStrip.ResumeLayout(false);
            this.MainStatusStrip.PerformLayout();
            this.groupSettings.ResumeLayout(false);
            this.groupSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs on the UI thread and blocks it while waiting for the helper, so the window is built
        /// only after startup and any activation wizard have finished.
        /// </summary>
        public ITGPDFConverter()
        {
            // Creates the activation helper first, because the constructor reads its state before
            // any control exists.
            itgas = new evviLio.ITGAS("ITGPDF", "itgpdf.itgas");

            // Polls every 200 ms until the helper reports it has started. Reading IsActivated
            // before that point could give a stale answer.
            while (itgas.IsStartingUp)
            {
                Thread.Sleep(200); //wait for ITGAS to startup
            }

            if (!itgas.IsActivated)
            {
                // The wizard runs before InitializeComponent, so when it returns the form is still
                // unbuilt. The activation state is read again afterwards.
                itgas.RunITGASWizard("LORVAREN PDF Converter", "itgpdf.jpg");
            }

            InitializeComponent();

            // The Activate menu item is only usable while the product is not activated.
            MainMenuActivate.Enabled = !itgas.IsActivated;
        }

        private void ITGPDFConverter_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the activation helper when the window closes, whichever way it is closed.
            itgas.Stop();

            // A running worker is aborted like Stop does. Its abort handler still updates its row
            // through Invoke, so messages are pumped until it has ended and the form goes after it.
            if (convertThread != null && convertThread.IsAlive)
            {
                convertThread.Abort();
                // A plain Join would block the UI thread while the worker waits inside Invoke for
                // it, and neither could proceed. Joining in 100 ms slices with DoEvents lets those
                // Invoke calls be serviced.
                while (!convertThread.Join(100))
                    Application.DoEvents();
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // A cancelled dialog or an empty selection leaves the list and the button states
            // untouched.
            if (OpenFileDlg.ShowDialog() == DialogResult.OK && 
                OpenFileDlg.FileNames.Length > 0)
            {
                // Collects the names of skipped duplicates, one per line, for a single message.
                string alreadyExist = "";

                for (int i = 0; i < OpenFileDlg.FileNames.Length; i++)
                {
                    string[] info = new string[4];

                    info[1] = Path.GetDirectoryName(OpenFileDlg.FileNames[i]);
                    // Column order is name, directory, size, status. Other methods read
                    // SubItems[0], [1] and [3] by these positions.
                    info[0] = Path.GetFileName(OpenFileDlg.FileNames[i]);

                    // Size is read once when the file is added. Later changes to the file are not
                    // reflected in the row.
                    FileInfo fi = new FileInfo(OpenFileDlg.FileNames[i]);

                    // Size is shown in megabytes, rounded to two places. For example, 1,572,864
                    // bytes gives "1.5 MB".
                    info[2] = Math.Round((double)fi.Length / 1024 / 1024, 2).ToString() + " MB";
                    // Only rows whose status is "ready" are picked up by the converter.
                    info[3] = "ready";

                    bool add = true;

                    for (int f = 0; f < fileList.Items.Count; f++)
                    {
                        // A file counts as a duplicate when both directory and name match an
                        // existing row by exact, case-sensitive string comparison. Duplicates are
                        // skipped and listed in one message at the end.
                        if (fileList.Items[f].SubItems[1].Text == info[1] &&
                            fileList.Items[f].SubItems[0].Text == info[0])
                        {
                            add = false;
                            alreadyExist += info[0] + "\n";
                            break;
                        }
                    }

                    if (add)
                    {
                        // The four strings become the row's text and subitems in array order,
                        // which fixes the column positions the helpers rely on.
                        fileList.Items.Add(new ListViewItem(info));
                    }
                }

                if (alreadyExist.Length > 0)
                {
                    MessageBox.Show("The following files are already added into File List: \n\n" + alreadyExist,
                        "File Already Added",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }

                // The status label text doubles as the "no output folder yet" marker. Changing
                // that text here without changing it in the other checks breaks the Start button
                // logic.
                btnProcess.Enabled = labelOutput.Text != "Output Directory: unselected" & 
                    (checkDOC.Checked | checkHTML.Checked | checkRTF.Checked | checkTXT.Checked | checkXML.Checked |
                    checkEPS.Checked | checkJPG.Checked | checkPNG.Checked | checkTIFF.Checked);

                // The menu item mirrors the button so both entry points agree.
                MainMenuProcess.Enabled = btnProcess.Enabled;
            }
        }

        private void fileList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // While a conversion runs, the worker itself checks rows through setFileState. The
            // Remove buttons are left alone so rows cannot be removed during the run.
            if (convertThread != null && convertThread.IsAlive)
                return;
            
            // Remove is reset first, then turned on only if the scan below finds a checked row.
            btnRemove.Enabled = false;
            MainMenuRemove.Enabled = false;

            // Remove is enabled as soon as any one row is checked.
            for (int i = 0; i < fileList.Items.Count; i++)
            {
                if (fileList.Items[i].Checked)
                {
                    btnRemove.Enabled = true;
                    MainMenuRemove.Enabled = true;
                    break;
                }
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // After RemoveAt the next row moves into slot i, so i is stepped back to test it too.
            for (int i = 0; i < fileList.Items.Count; i++)
            {
                if (fileList.Items[i].Checked)
                {
                    // Removing only checked rows leaves unchecked ones in place. Rows marked
                    // "done" or "error" are checked by setFileState, so this also clears finished
                    // files.
                    fileList.Items.RemoveAt(i);
                    i--;
                }
            }

            btnRemove.Enabled = false;
            MainMenuRemove.Enabled = false;
            // Start stays enabled only if it already was and rows remain. Emptying the list
            // disables it.
            MainMenuProcess.Enabled = btnProcess.Enabled = btnProcess.Enabled && fileList.Items.Count > 0;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (OpenFolderDlg.ShowDialog() == DialogResult.OK)
            {
                // Once set, the label no longer equals the "unselected" marker that btnAdd_Click
                // and check_CheckedChanged test. Select is disabled during a run, so the folder
                // cannot change under the worker.
                labelOutput.Text = "Output Directory: " + OpenFolderDlg.SelectedPath;
                // | binds tighter than &&, so the result needs a non-empty list and at least one
                // checked format.
                btnProcess.Enabled = fileList.Items.Count > 0 && checkDOC.Checked | checkHTML.Checked |
                    checkRTF.Checked | checkTXT.Checked | checkXML.Checked | checkEPS.Checked | checkJPG.Checked |
                    checkPNG.Checked | checkTIFF.Checked;

                MainMenuProcess.Enabled = btnProcess.Enabled;
            }
        }

        private void btnProcess_Click(object sender, EventArgs e)
        {
            // btnSelect being enabled is what tells "start" apart from "stop". It is disabled for
            // the whole run and re-enabled by enableButtons.
            if (btnSelect.Enabled)
            {
                // The same button and menu item now act as Stop. The else branch below handles the
                // second click.
                MainMenuProcess.Text = "Stop Converting &Process";
                btnProcess.Text = "Stop Converting Process";
                groupSettings.Enabled = MainMenuSelect.Enabled = btnSelect.Enabled = btnAdd.Enabled = MainMenuAdd.Enabled = false;
                // No row may be removed from under the worker. enableButtons turns Remove back on.
                btnRemove.Enabled = MainMenuRemove.Enabled = false;

                // Any earlier worker still alive is aborted before a new one starts, so only one
                // worker runs at a time.
                if (convertThread != null && convertThread.IsAlive)
                    convertThread.Abort();

                // A new thread is created for each run. The thread is not marked as background, so
                // a running conversion keeps the process alive until FormClosing aborts it.
                convertThread = new Thread(new ThreadStart(convertProcessor));
                convertThread.Start();
            }
            else
            {
                // The current label text is kept so the folder display comes back after the
                // temporary "Finishing" message.
                string finishing = labelOutput.Text;
                labelOutput.Text = "Finishing Current Task...";
                // The form is disabled while the abort is issued, then the saved label text is
                // restored.
                this.Enabled = false;

                // Abort raises ThreadAbortException in the worker. Its handler closes the open
                // document and puts the current row back to "ready".
                if (convertThread != null && convertThread.IsAlive)
                    convertThread.Abort();

                // Abort does not wait for the worker to end. Its catch handler's Invoke calls are
                // serviced once this handler returns to the message loop.
                convertThread = null;

                this.Enabled = true;
                labelOutput.Text = finishing;

                // Needed here because an aborted worker never reaches its own enableButtons call.
                enableButtons();
            }
        }

        /// <summary>
        /// Matches setFileState, so the method can re-enter itself on the UI thread through Invoke.
        /// </summary>
        delegate void setFileStateCallback(int index, string state);

        /// <summary>
        /// Called from the worker thread. It marshals to the UI thread with a blocking Invoke, so
        /// the worker waits until the row is updated.
        /// </summary>
        private void setFileState(int index, string state)
        {
            if (this.fileList.InvokeRequired)
            {
                setFileStateCallback d = new setFileStateCallback(setFileState);
                // Invoke blocks the worker until the UI thread has run the update, so status
                // changes appear in the order the worker makes them.
                this.Invoke(d, new object[] { index, state });
            }
            else
            {
                // The index is the row's position when the run started. Remove is disabled during
                // a run, so positions stay stable.
                this.fileList.Items[index].SubItems[3].Text = state;

                // Finished rows, whether "done" or "error", are checked so Remove can clear them
                // afterwards. Because they no longer read "ready", a later run skips them.
                if (state == "done" || state == "error")
                    this.fileList.Items[index].Checked = true;

                // Only successful files count toward the trial limit. The counter is never reset
                // here, so it keeps growing across runs.
                if (state == "done")
                    this.convertedFileCount++;
            }
        }

        /// <summary>
        /// Parameterless delegate, so enableButtons can be re-entered through Invoke.
        /// </summary>
        delegate void enableButtonsCallback();

        /// <summary>
        /// Restores the idle UI after a run or a stop. It can be called from either thread.
        /// </summary>
        private void enableButtons()
        {
            if (this.btnProcess.InvokeRequired)
            {
                enableButtonsCallback d = new enableButtonsCallback(enableButtons);
                this.Invoke(d, new object[] { });
            }
            else
            {
                this.btnProcess.Text = "Start Converting Process";
                MainMenuProcess.Text = "Start Converting &Process";
                // Every control disabled when a run started is re-enabled here, except Start,
                // which keeps its state.
                this.groupSettings.Enabled = this.MainMenuSelect.Enabled = this.btnSelect.Enabled = this.btnAdd.Enabled = MainMenuAdd.Enabled = true;

                // Remove is enabled only if at least one row is checked. After a run, finished
                // rows are checked, so it is usually enabled.
                bool somethingIsChecked = false;

                for (int i = 0; i < this.fileList.Items.Count; i++)
                {
                    if (this.fileList.Items[i].Checked)
                    {
                        somethingIsChecked = true;
                        break;
                    }
                }

                this.btnRemove.Enabled = MainMenuRemove.Enabled = somethingIsChecked;
            }
        }

        /// <summary>
        /// Returns the status text, so the worker gets a value back across the thread boundary.
        /// </summary>
        delegate string getFileStateCallback(int index);

        /// <summary>
        /// Status column read for the worker. Invoke returns the text to the calling thread.
        /// </summary>
        private string getFileState(int index)
        {
            if (this.fileList.InvokeRequired)
            {
                getFileStateCallback d = new getFileStateCallback(getFileState);
                // Invoke returns the delegate's result as object, and the cast restores the
                // string.
                return (string)this.Invoke(d, new object[] { index });
            }
            else
            {
                // Column 3 is the status column set by btnAdd_Click and setFileState.
                return this.fileList.Items[index].SubItems[3].Text;
            }
        }

        delegate string getFilePathCallback(int index);
        
        /// <summary>
        /// Used by the worker both to open the file and to derive output names. For example,
        /// directory "C:\Docs" and name "report.pdf" give "C:\Docs\report.pdf".
        /// </summary>
        private string getFilePath(int index)
        {
            if (this.fileList.InvokeRequired)
            {
                getFilePathCallback d = new getFilePathCallback(getFilePath);
                // Same blocking Invoke pattern as getFileState. The worker waits for the path.
                return (string)this.Invoke(d, new object[] { index });
            }
            else
            {
                // Rebuilds the full path from the directory and name columns kept by btnAdd_Click.
                return this.fileList.Items[index].SubItems[1].Text + @"\" + this.fileList.Items[index].SubItems[0].Text;
            }
        }

        private void MainMenuExit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which stops the activation helper and any running worker.
            this.Close();
        }

        /// <summary>
        /// The constructor only sets Enabled on this item. Here it is hidden instead once
        /// activation succeeds.
        /// </summary>
        private void MainMenuActivate_Click(object sender, EventArgs e)
        {
            itgas.RunITGASWizard("LORVAREN PDF Converter", "itgpdf.jpg");
            // Hides the Activate item once activation succeeds.
            MainMenuActivate.Visible = !itgas.IsActivated;
        }

        /// <summary>
        /// Worker thread body. It converts each "ready" row into every checked format, writing into
        /// the selected output folder.
        /// </summary>
        private void convertProcessor()
        {

            // Rows are visited in list order. The same index is passed to every get and set helper
            // for that row.
            for (int i = 0; i < this.fileList.Items.Count; i++)
            {
                // Checked before each row. Without activation, the run stops once 10 documents in
                // total have reached "done".
                if (!itgas.IsActivated && convertedFileCount >= 10)
                {
                    MessageBox.Show("LORVAREN PDF Converter Trial Version only allows 10 documents to be converted. Please purchase to remove this limit!",
                        "Trial Version Limit", MessageBoxButtons.OK);
                    break;
                }

                // Declared outside try so both catch blocks can close a document that was opened
                // before the failure.
                CAcroPDDoc cAcroPDDoc = null;

                try
                {
                    // Rows that are "done", "error" or still "processing" are skipped, so running
                    // again converts only newly added or reset files.
                    if (this.getFileState(i) == "ready")
                    {
                        this.setFileState(i, "processing");

                        // A new COM document object is created for each file and closed before the
                        // next row.
                        cAcroPDDoc = new AcroPDDocClass();

                        // Open returns false instead of throwing for a file it cannot open, which
                        // leads to the "error" branch below.
                        if (cAcroPDDoc.Open(this.getFilePath(i)))
                        {
                            // Without activation, pages from index 3 to the last are deleted from
                            // the opened copy before export, keeping the first three. For example,
                            // a 10-page document has indexes 3 to 9 removed.
                            if (!itgas.IsActivated)
                                cAcroPDDoc.DeletePages(3, cAcroPDDoc.GetNumPages() - 1);

                            // The exports go through the document's JavaScript object. saveAs is
                            // called late-bound by name, with a target path and a conversion ID.
                            object objJSO = cAcroPDDoc.GetJSObject();
                            // InvokeMember on a COM object goes through late binding, so saveAs is
                            // resolved by name at call time and needs no compile-time type.
                            Type jsoType = objJSO.GetType();

                            if (checkDOC.Checked)
                            {
                                // Text formats are written straight into the output folder, named
                                // after the source file with the new extension.
                                string destPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".doc";

                                // Each checked format is a separate saveAs on the same open
                                // document. For example, with output folder "D:\Out" and source
                                // "report.pdf", this writes "D:\Out\report.doc".
                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.doc" });
                            }
                            if (checkHTML.Checked)
                            {
                                // Same naming rule as DOC. For example, "D:\Out\report.html".
                                string destPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".html";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.html-4-01-css-1-00" });
                            }
                            if (checkRTF.Checked)
                            {
                                string destPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".rtf";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.rtf" });
                            }
                            if (checkTXT.Checked)
                            {
                                // Plain text uses the same folder-and-name rule, giving
                                // "report.txt" next to the other text outputs.
                                string destPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".txt";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.plain-text" });
                            }
                            if (checkEPS.Checked)
                            {
                                // EPS and the image formats each get their own "<name> FORMAT"
                                // subfolder, created on demand.
                                string dirPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + " EPS";

                                if (!Directory.Exists(dirPath))
                                    Directory.CreateDirectory(dirPath);

                                // For example, source "report.pdf" with output "D:\Out" gives
                                // "D:\Out\report EPS\report.eps".
                                string destPath = dirPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".eps";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.eps" });                                
                            }
                            if (checkXML.Checked)
                            {
                                // XML output goes straight into the output folder like the other
                                // text formats.
                                string destPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".xml";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.xml-1-00" });
                            }
                            if (checkJPG.Checked)
                            {
                                string dirPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + " JPG";

                                if (!Directory.Exists(dirPath))
                                    Directory.CreateDirectory(dirPath);

                                // Same subfolder pattern as EPS. For example, "D:\Out\report
                                // JPG\report.jpg".
                                string destPath = dirPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".jpg";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.jpeg" });
                            }
                            if (checkPNG.Checked)
                            {
                                string dirPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + " PNG";

                                if (!Directory.Exists(dirPath))
                                    Directory.CreateDirectory(dirPath);

                                // For example, "D:\Out\report PNG\report.png".
                                string destPath = dirPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".png";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.png" });
                            }
                            if (checkTIFF.Checked)
                            {
                                string dirPath = this.OpenFolderDlg.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + " TIFF";

                                if (!Directory.Exists(dirPath))
                                    Directory.CreateDirectory(dirPath);

                                // For example, "D:\Out\report TIFF\report.tiff".
                                string destPath = dirPath + "\\" + Path.GetFileNameWithoutExtension(this.getFilePath(i)) + ".tiff";

                                jsoType.InvokeMember("saveAs",
                                                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                                                null,
                                                objJSO,
                                                new object[] { destPath, "com.adobe.acrobat.tiff" });
                            }

                            // The document is closed once all checked formats have been written.
                            cAcroPDDoc.Close();
                        }
                        else
                        {
                            // A file that fails to open is marked "error", and continue skips the
                            // "done" update.
                            this.setFileState(i, "error");
                            // The row moves on without a document to close, since Open did not
                            // succeed.
                            continue;
                        }
                        // Reached only after every checked format was saved without an exception.
                        // Any failure in the saveAs calls lands in the general catch instead.
                        this.setFileState(i, "done");
                    }
                }
                catch (ThreadAbortException)
                {
                    if (cAcroPDDoc != null)
                        cAcroPDDoc.Close();

                    // A stop request leaves the interrupted file as "ready" so the next run
                    // retries it, then ends the loop.
                    this.setFileState(i, "ready");
                    // The runtime raises ThreadAbortException again when this catch ends, so the
                    // thread stops here and the code after the loop does not run.
                    break;
                }
                catch (Exception)
                {
                    // Any other failure marks the row "error", and the loop moves on to the next
                    // file.
                    if (cAcroPDDoc != null)
                        cAcroPDDoc.Close();

                    // Closing first releases the document before the next row creates a new one.
                    this.setFileState(i, "error");
                }                
            }

            // Runs after the loop ends or stops at the trial limit. An abort ends the thread in its catch.
            this.enableButtons();

            // Without activation, the page-limit notice appears after every run.
            if (!itgas.IsActivated)
            {
                // MessageBox.Show on the worker blocks it until the notice is dismissed, so
                // Explorer opens only afterwards.
                MessageBox.Show("LORVAREN PDF Converter Trial Version only allows 3 pages of each document to be converted. Please purchase to remove this limit!",
                        "Trial Version Limit", MessageBoxButtons.OK);
            }            

            // Opens the output folder in Explorer. The path is quoted so folders with spaces open
            // correctly.
            Process.Start("explorer.exe", "\"" + this.OpenFolderDlg.SelectedPath + "\"");
        }

        private void check_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by every format checkbox and by the form's Click event. Start needs an output
            // folder, at least one file and at least one format.
            btnProcess.Enabled = MainMenuProcess.Enabled = labelOutput.Text != "Output Directory: unselected" && fileList.Items.Count > 0 &&
                    (checkDOC.Checked | checkHTML.Checked | checkRTF.Checked | checkTXT.Checked | checkXML.Checked |
                    checkEPS.Checked | checkJPG.Checked | checkPNG.Checked | checkTIFF.Checked);
        }

        private void MainMenuAbout_Click(object sender, EventArgs e)
        {
            LORVARENPhotoResizer.LORVARENAboutBox about = new LORVARENPhotoResizer.LORVARENAboutBox();
            about.ShowDialog();
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
            // disposed explicitly here.
            about.Dispose();
        }
    }
}
