/*
 * Dialog that shows the product picture and whether the product is activated, and lets the user
 * ask again. Activate calls back into the shared ITGAS instance, whose runNormeVia both returns
 * the server's reply and sets IsActivated, so the flag is read only after that call; the trial
 * button closes the dialog with Cancel through its DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace evviLio
{
    /// <summary>
    /// Activation wizard shown by ITGAS.RunITGASWizard. Activate asks the activation server again
    /// through NormeVia; the other button goes on in trial.
    /// </summary>
    public class ITGASWizard : System.Windows.Forms.Form
    {
        private PictureBox pictureProduct;
        private Label labelStatus;
        private Button btnActivate;
        private Button btnTrial;
        private ITGAS itgas;

        private void InitializeComponent()
        {
            this.pictureProduct = new System.Windows.Forms.PictureBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.btnActivate = new System.Windows.Forms.Button();
            this.btnTrial = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureProduct)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureProduct
            // 
            this.pictureProduct.Location = new System.Drawing.Point(12, 12);
            this.pictureProduct.Name = "pictureProduct";
            this.pictureProduct.Size = new System.Drawing.Size(160, 120);
            this.pictureProduct.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureProduct.TabIndex = 0;
            this.pictureProduct.TabStop = false;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(180, 12);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(200, 120);
            this.labelStatus.TabIndex = 1;
            // 
            // btnActivate
            // 
            this.btnActivate.Location = new System.Drawing.Point(180, 140);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(97, 23);
            this.btnActivate.TabIndex = 2;
            this.btnActivate.Text = "&Activate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // btnTrial
            // 
            this.btnTrial.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnTrial.Location = new System.Drawing.Point(283, 140);
            this.btnTrial.Name = "btnTrial";
            this.btnTrial.Size = new System.Drawing.Size(97, 23);
            this.btnTrial.TabIndex = 3;
            this.btnTrial.Text = "Continue &Trial";
            this.btnTrial.UseVisualStyleBackColor = true;
            // 
            // ITGASWizard
            // 
            this.AcceptButton = this.btnActivate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnTrial;
            this.ClientSize = new System.Drawing.Size(392, 175);
            this.Controls.Add(this.pictureProduct);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.btnTrial);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ITGASWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.pictureProduct)).EndInit();
            this.ResumeLayout(false);
        }

        public ITGASWizard(ITGAS itgas, string productName, string picturePath)
        {
            this.itgas = itgas;
            InitializeComponent();

            this.Text = productName;
            // Image.FromFile throws when the picture is missing or is not an image, so the wizard
            // cannot be built without a readable picture.
            this.pictureProduct.Image = Image.FromFile(picturePath);
            this.labelStatus.Text = productName + (itgas.IsActivated ? " is activated." : " is not activated.");
        }

        /// <summary>
        /// Runs NormeVia synchronously on the dialog's thread, so the window does not respond until
        /// NormeVia exits.
        /// </summary>
        private void btnActivate_Click(object sender, EventArgs e)
        {
            // Shows what the activation server answered. The wizard closes once activated.
            string reply = itgas.runNormeVia();
            // runNormeVia returns an empty string both when NormeVia prints nothing and when it
            // cannot be started.
            this.labelStatus.Text = reply.Length > 0 ? reply : "No reply from the activation server.";

            if (itgas.IsActivated)
                this.DialogResult = DialogResult.OK;
        }
    }
}
