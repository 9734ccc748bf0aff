/*
 * Modal about box whose title and two labels are filled from the product attribute and the version
 * of the assembly that holds this class; OK closes it through its DialogResult.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace LORVARENPhotoResizer
{
    /// <summary>
    /// About box: the product's name and version as the program's assembly gives them.
    /// </summary>
    public class LORVARENAboutBox : System.Windows.Forms.Form
    {
        private Label labelProductName;
        private Label labelVersion;
        private Button okButton;

        private void InitializeComponent()
        {
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProductName
            // 
            this.labelProductName.Location = new System.Drawing.Point(12, 12);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new System.Drawing.Size(268, 17);
            this.labelProductName.TabIndex = 0;
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(12, 35);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(268, 17);
            this.labelVersion.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(205, 62);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // LORVARENAboutBox
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 97);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LORVARENAboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        public LORVARENAboutBox()
        {
            InitializeComponent();

            // Read from this assembly rather than the entry one, so the box names the converter
            // whichever program hosts it.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Requires the assembly to carry an AssemblyProductAttribute, since GetCustomAttribute
            // gives null when there is none.
            string product = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;

            this.Text = "About " + product;
            this.labelProductName.Text = product;
            // The version prints in four parts, major.minor.build.revision, for example 1.0.0.0.
            this.labelVersion.Text = "Version " + assembly.GetName().Version.ToString();
        }
    }
}
