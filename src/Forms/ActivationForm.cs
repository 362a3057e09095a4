/*
 * Modal wait dialog that runs one license acquisition against the licensing service. The caller
 * constructs it, then calls ActivateLicense, which builds a LicensingClient, hooks its completion
 * and error events and blocks in ShowDialog. Once the window is shown the request starts, and
 * either event closes the form through Invoke. After ActivateLicense returns, the caller reads
 * IsActivated, ActivationKey, HardwareId and LicenseExpirationDate, which are set only on success.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoftActivate.Licensing;

namespace TelreVan.Forms
{
    public class ActivationForm : Form
    {
        private IContainer components;

        private Label actionLabel;
        private ProgressBar progressBar;

        public string LicenseKey { get; private set; }
        public string ActivationKey { get; private set; }
        public string HardwareId { get; private set; }

        public bool IsActivated { get; private set; }
        public bool ClockManipulationDetected { get; private set; }
        public DateTime LicenseExpirationDate { get; private set; }

        private string serviceUrl;

        private int productId;

        private LicensingClient licensingClient;

        /// <summary>
        /// Only stores the inputs; nothing contacts the service until ActivateLicense runs.
        /// LicenseKey keeps the key passed in, so it can be read even when activation fails.
        /// </summary>
        public ActivationForm ( string serviceUrl , int productId , string licenseKey , string actionText )
        {

            InitializeComponent();
            actionLabel.Text = actionText;
            this.productId = productId;
            this.LicenseKey = licenseKey;
            this.serviceUrl = serviceUrl;
        }

        public void ActivateLicense ( LicenseTemplate template )
        {
            // Reset first so that a failed or aborted run reports not activated.
            IsActivated = false;

            if ( null != licensingClient )
            {
                licensingClient = null;
            }

            licensingClient = new LicensingClient(
                                                    this.serviceUrl ,
                                                    template ,
                                                    LicenseKey ,
                                                    null , // asymKeyStore properties stream
                                                                   productId );

            licensingClient.OnLicensingException +=
                new LicensingExceptionEventHandler( licensingClient_OnLicensingException );

            licensingClient.OnLicensingComplete +=
                new LicensingCompleteEventHandler( licensingClient_OnLicensingComplete );

            // OnShown dereferences licensingClient, so the client must exist before the dialog is
            // shown. The call returns only after one of the event handlers closes the form.
            base.ShowDialog(); //hang on UI thread here
        }

        protected override void OnShown ( EventArgs e )
        {
            base.OnShown( e );
            // The request starts once the window is shown: completion is marshalled through
            // Invoke, which needs the form's handle to exist.
            licensingClient.BeginAcquireLicense();
        }

        /// <summary>
        /// Raised by the client when acquisition succeeds; copies its results before closing.
        /// ClockManipulationDetected is only ever set here, and only to false.
        /// </summary>
        private void licensingClient_OnLicensingComplete ()
        {
            IsActivated = true;
            ActivationKey = this.licensingClient.ActivationKey;
            HardwareId = licensingClient.HardwareId;
            LicenseExpirationDate = licensingClient.LicenseExpirationDate;
            ClockManipulationDetected = false;

            // Close is wrapped in a delegate of the matching parameterless shape so that it runs
            // on the form's UI thread.
            this.Invoke( new LicensingCompleteEventHandler( base.Close ) ); //stop with waiting if valid
        }

        /// <summary>
        /// Leaves the result properties untouched, so on a fresh form ActivationKey and HardwareId
        /// stay null after a failure.
        /// </summary>
        private void licensingClient_OnLicensingException ( Exception exception )
        {
            IsActivated = false;

            this.Invoke( new LicensingExceptionEventHandler( this.response ) , exception );
        }

        /// <summary>
        /// Runs on the UI thread via Invoke: it shows the error text, then closes, so
        /// ActivateLicense returns with IsActivated false.
        /// </summary>
        private void response ( Exception exception )
        {
            MessageBox.Show( "Activation error: " + exception.Message );

            base.Close(); //свернуть активацию, далее - неудача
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
            this.actionLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();

            this.actionLabel.AutoSize = true;
            this.actionLabel.Location = new System.Drawing.Point(7 , 5);
            this.actionLabel.Name = "actionLabel";
            this.actionLabel.Size = new System.Drawing.Size(82 , 13);
            this.actionLabel.TabIndex = 0;
            this.actionLabel.Text = "xxxxxxxxxxxxxxx";

            this.progressBar.Location = new System.Drawing.Point(7 , 25);
            this.progressBar.MarqueeAnimationSpeed = 20;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(254 , 23);
            // Marquee style keeps the bar animating continuously instead of showing a percentage.
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 1;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F , 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(270 , 76);
            // Without a control box there is no close button, so the normal way out is one of the
            // licensing event handlers closing the form.
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.actionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ActivationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Please Wait";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
