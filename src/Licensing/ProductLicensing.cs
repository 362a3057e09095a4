/*
 * Validates the license for one product. Validate takes a lock shared by all instances and clears
 * IsReady. Then, unless a pass is already running, it checks the hardware id, re-activates a
 * stored license key and starts Validate_worker on a pool thread through the delegate's
 * BeginInvoke. The worker checks the stored license key, activation key and hardware id with
 * LicensingClient, and writes the outcome to CurrentLicenseIsValid and to the family's
 * RegistrationStatus. Its callback marks the pass ready on success; on failure it shows the
 * activation dialog and runs the worker once more, after which IsReady is set whatever the result.
 */
using TelreVan;
using TelreVan.Forms;
using System;
using System.Windows.Forms;
using SoftActivate.Licensing;

namespace TelreVan.Licensing
{
    public sealed class ProductLicensing
    {
        private readonly static string INVALID_LICENSE = "INVALID LICENSE ";

        /// <summary>
        /// Static, so one lock serialises Validate across every product. It covers only starting a
        /// pass, not the worker that runs afterwards.
        /// </summary>
        private static object objectLock = new object();

        private readonly static string UNABLE_GET_HARDWARE_ID = "Could not obtain a hardware id for this computer. Please contact support. ";

        private bool currentLicenseValid;

        private LicenseTemplate licenseTemplate;

        private bool licensingReady;

        private ProductFamilyLicensing productFamilyLicensing;

        /// <summary>
        /// Stops passes from overlapping; set in Validate_ and cleared only by the completion
        /// callbacks.
        /// </summary>
        private bool licensingValidating = false;

        private string name;

        private int productId;

        private int features;

        private string activatedMessage;

        public bool CurrentLicenseIsValid
        {
            get
            {
                return this.currentLicenseValid;
            }
            private set
            {
                this.currentLicenseValid = value;
            }
        }

        /// <summary>
        /// Means the latest pass has finished, not that the license is valid.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return this.licensingReady;
            }
            private set
            {
                this.licensingReady = value;
            }
        }

        public string RegistrationStatus
        {
            get
            {
                return this.productFamilyLicensing.RegistrationStatus;
            }
        }

        public LicenseTemplate Template
        {
            get
            {
                return this.licenseTemplate;
            }
            private set
            {
                this.licenseTemplate = value;
            }
        }

        public int ProductId
        {
            get { return productId; }
        }

        public int Features
        {
            get { return features; }
        }

        /// <summary>
        /// Each new instance resets the family's shared status to "NOT ACTIVATED". productId and
        /// features stay 0 until AssignTemplate or the worker's template lookup fills them.
        /// </summary>
        public ProductLicensing ( ProductFamilyLicensing familyLicensing , ProductDescriptor productDescriptor )
        {
            this.productFamilyLicensing = familyLicensing;
            this.name = productDescriptor.Name;
            this.activatedMessage = productDescriptor.ActivatedMessage;
            familyLicensing.RegistrationStatus = "NOT ACTIVATED";
            this.CurrentLicenseIsValid = false;
            this.IsReady = false;
        }

        /// <summary>
        /// Called by ProductFamilyLicensing.Validate before it starts this product's validation.
        /// </summary>
        public void AssignTemplate ( LicenseTemplate template , int productId , int features )
        {
            this.Template = template;
            this.productId = productId;
            this.features = features;
        }

        private void Validate_worker ()
        {
            // Starts as invalid, so every early return and every failed check leaves the license
            // invalid.
            CurrentLicenseIsValid = false;
            DateTime expirationDate = new DateTime( );

            // Without all three stored values, nothing is checked and the license stays invalid;
            // the status text is left as it was.
            if (
                !string.IsNullOrEmpty( productFamilyLicensing.ActivationKey ) &&
                !string.IsNullOrEmpty( productFamilyLicensing.ActivationHardwareId ) &&
                !string.IsNullOrEmpty( productFamilyLicensing.LicenseKey )
                )
            {
                KeyHelper.Log(
                    string.Format(
                        "Version {0}. Starting license validation ...",
                        ProductFamilyLicensing.Version
                        ) );

                // The lookup writes straight into productId and features when it finds a match.
                if ( Template == null )
                {
                    KeyHelper.Log(
                        string.Format(
                            "Getting license template by license key: {0}",
                            ProductFamilyLicensing.MaskKey( productFamilyLicensing.LicenseKey )
                            ) );
                    Template = productFamilyLicensing.GetLicenseTemplateByKey( productFamilyLicensing.LicenseKey , ref this.productId , ref this.features );
                }

                if ( Template == null )
                {
                    KeyHelper.Log(
                        string.Format(
                            "License template not found. License key was {0}",
                            ProductFamilyLicensing.MaskKey( productFamilyLicensing.LicenseKey )
                            ) );
                    return;
                }

                //создаём проверяльщик ключей
                LicensingClient licensingClient = new LicensingClient(
                                        Template
                                        , productFamilyLicensing.LicenseKey
                                        , null // asymKeyStore properties stream
                                        , productFamilyLicensing.ActivationHardwareId
                                        , productFamilyLicensing.ActivationKey
                                        );

                // The client is built from the stored hardware id and activation key rather than
                // the service URL. Its time for expiry checks prefers internet time.
                licensingClient.TimeValidationMethod = TIME_VALIDATION_METHOD.PreferInternetTime;


                bool is_license_valid = false;

                KeyHelper.Log(
                    string.Format(
                            "Validating license. License key: {0}, Hardware Id: {1}, Activation key: {2}",
                            ProductFamilyLicensing.MaskKey( productFamilyLicensing.LicenseKey ),
                            productFamilyLicensing.ActivationHardwareId,
                            ProductFamilyLicensing.MaskKey( productFamilyLicensing.ActivationKey )
                        )
                    );

                // Errors from the check are logged with message, source and stack, then raised
                // again out of the worker.
                try
                {
                    is_license_valid = licensingClient.IsLicenseValid();
                }
                catch ( Exception ex )
                {
                    KeyHelper.Log(
                        string.Format(
                            "Licensing client Exception: {0} Source: {1} Stack: {2}",
                            ex.Message, ex.Source, ex.StackTrace
                            )
                        );
                    throw ex;
                }

                if ( is_license_valid )
                {
                    CurrentLicenseIsValid = true;

                    expirationDate = licensingClient.LicenseExpirationDate;
                    // DateTime.MinValue means no expiry and gives an empty status. Otherwise the
                    // remaining whole days are counted up by one: an expiry 10.5 days after UtcNow
                    // gives 10 + 1, shown as " (11 days remaining)".
                    productFamilyLicensing.RegistrationStatus = expirationDate == DateTime.MinValue ? "" : string.Format( " ({0} days remaining)" , ( 1 + ( expirationDate - DateTime.UtcNow ).Days ) );

                    KeyHelper.Log( "License validated successfully" );
                    return;
                }
                else
                {
                    // The status starts with INVALID_LICENSE, and one reason is appended from the
                    // client's LicenseStatus. Unlisted statuses read "(unknown reason)".
                    productFamilyLicensing.RegistrationStatus = INVALID_LICENSE;
                    switch ( licensingClient.LicenseStatus )
                    {
                        case LICENSE_STATUS.InvalidHardwareId:
                            productFamilyLicensing.RegistrationStatus += string.Format( "(invalid hardware id: {0})" , licensingClient.HardwareId );
                            break;
                        case LICENSE_STATUS.Expired:
                            productFamilyLicensing.RegistrationStatus += string.Format( "(expired on {0}/{1}/{2})" , licensingClient.LicenseExpirationDate.Month , licensingClient.LicenseExpirationDate.Day , licensingClient.LicenseExpirationDate.Year );
                            break;
                        case LICENSE_STATUS.InvalidActivationKey:
                            productFamilyLicensing.RegistrationStatus += string.Format( "(invalid activation key: {0})" , licensingClient.ActivationKey );
                            break;
                        default:
                            productFamilyLicensing.RegistrationStatus += "(unknown reason)";
                            break;
                    }

                    KeyHelper.Log( string.Format( "License was not validated: {0}" , productFamilyLicensing.RegistrationStatus ) );
                }
            }

            if (CurrentLicenseIsValid)
            {
                CurrentLicenseIsValid = !KeyHelper.DetectClockManipulation( expirationDate );
                if (!CurrentLicenseIsValid)
                {
                    productFamilyLicensing.RegistrationStatus += "(expiration detected on " + expirationDate.Month + "/" + expirationDate.Day + "/" + expirationDate.Year + ")";
                    KeyHelper.Log( string.Format( "Clock manipulation detected: {0}" , productFamilyLicensing.RegistrationStatus ) );
                }
            }

            // Logs the status for every invalid outcome, including the early cases where the
            // status was not rewritten.
            if ( !CurrentLicenseIsValid )
            {
                //Вывести информацию об ошибке в лог
                KeyHelper.Log( productFamilyLicensing.RegistrationStatus );
            }
        }

        /// <summary>
        /// Public entry point: IsReady is cleared under the lock before the new pass begins.
        /// </summary>
        public void Validate ()
        {
            lock ( objectLock )
            {
                IsReady = false;
                Validate_();
            }
        }

        private delegate void WorkerDelegate ();

        //валидует текущий ключ, если таковой есть, иначе открывает диалог требуя ключ активации
        private void Validate_ ()
        {
            // If a pass is already in flight, this call does nothing; IsReady, just cleared by
            // Validate, is set again by that pass's callback.
            if ( this.licensingValidating )
                return;

            this.licensingValidating = true;

            //Checking necessary data
            CheckCurrentHardwareID();

            //If license key accessible
            if ( !string.IsNullOrEmpty( this.productFamilyLicensing.LicenseKey ) )//нужно валидировать
            {
                // Re-activates the stored key through a modal ActivationForm before validating, so
                // this call blocks until that dialog closes. It may also replace productId.
                productFamilyLicensing.Activate( ref this.productId );
            }

            //"Validate_worker" being called in another thread
            //in order not to block the current thread and UI.
            WorkerDelegate caller = new WorkerDelegate( Validate_worker );
            // Validate_ returns right after queueing the worker, so the lock in Validate is
            // released before validation runs.
            caller.BeginInvoke(
                new AsyncCallback( Validate_helper ),
                null );

        }

        /// <summary>
        /// Starts a worker whose callback marks the pass ready whatever the result. It is used
        /// after an activation dialog, including by ProductFamilyLicensing after it activated a key
        /// itself.
        /// </summary>
        public void ValidateLicenseAfterActivation ()
        {
            WorkerDelegate caller = new WorkerDelegate( Validate_worker );
            caller.BeginInvoke(
            new AsyncCallback( Validate_helper_AfterActivation ),
            null );
        }

        //запускается после проверки лицензии
        private void Validate_helper ( IAsyncResult asyncResult )
        {
            // Runs on the worker's pool thread once the worker ends; CurrentLicenseIsValid holds
            // that pass's result.
            if ( CurrentLicenseIsValid )
            {
                licensingValidating = false;
                IsReady = true;
            }
            else
            {
                // On failure, the modal activation dialog is shown from this pool thread. The
                // second worker run ends the pass even if it fails again, so this path shows the
                // dialog at most once per pass.
                productFamilyLicensing.ShowActivationDialog( ref this.productId );
                ValidateLicenseAfterActivation();
            }
        }

        /// <summary>
        /// Also clears licensingValidating, since this path can finish a pass that Validate_ began.
        /// </summary>
        private void Validate_helper_AfterActivation ( IAsyncResult asyncResult )
        {
            licensingValidating = false;
            IsReady = true;
        }


        /// <summary>
        /// Asks for the current hardware id only to show a failure to the user. The result is
        /// discarded, and validation goes on regardless.
        /// </summary>
        private void CheckCurrentHardwareID ()
        {
            try
            {
                KeyHelper.Log( "Checking current Hardware Id..." );
                KeyHelper.GetCurrentHardwareId( true );//true - просто не перехватывать ошибку
            }
            catch ( Exception exception )
            {
                MessageBox.Show( UNABLE_GET_HARDWARE_ID + exception.Message );
            }
        }
    }
}
