using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelreVan.Forms
{
    /// <summary>
    /// Asks the user for a license key. DbgInfo is the typed key; IsTestMode asks for the trial key
    /// in its place.
    /// </summary>
    public class DbgForm : Form
    {
        private IContainer components;

        private Label keyLabel;
        private TextBox keyTextBox;
        private CheckBox testModeCheckBox;
        private Button okButton;
        private Button cancelButton;

        public string DbgInfo
        {
            get { return keyTextBox.Text.Trim(); }
            set { keyTextBox.Text = value; }
        }

        public bool IsTestMode
        {
            get { return testModeCheckBox.Checked; }
            set { testModeCheckBox.Checked = value; }
        }

        public DbgForm ()
        {
            InitializeComponent();
        }

        protected override void Dispose ( bool disposing )
        {
            if ( disposing && ( null != this.components ) )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent ()
        {
            this.keyLabel = new System.Windows.Forms.Label();
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.testModeCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.keyLabel.AutoSize = true;
            this.keyLabel.Location = new System.Drawing.Point(7 , 5);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.TabIndex = 0;
            this.keyLabel.Text = "Enter your license key:";

            this.keyTextBox.Location = new System.Drawing.Point(7 , 25);
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new System.Drawing.Size(254 , 20);
            this.keyTextBox.TabIndex = 1;

            this.testModeCheckBox.AutoSize = true;
            this.testModeCheckBox.Location = new System.Drawing.Point(7 , 52);
            this.testModeCheckBox.Name = "testModeCheckBox";
            this.testModeCheckBox.TabIndex = 2;
            this.testModeCheckBox.Text = "Use the trial key";

            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(105 , 78);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75 , 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";

            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(186 , 78);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75 , 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";

            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F , 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(270 , 110);
            this.Controls.Add(this.keyLabel);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.testModeCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DbgForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "License Key";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
