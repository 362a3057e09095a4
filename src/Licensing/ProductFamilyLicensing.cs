/*
 * Coordinates licensing for a family of products. It keeps every product descriptor and one
 * ProductLicensing per descriptor Id, and loads the stored license key, activation key and
 * hardware id from Settings. Validate runs one pass per instance: when all three stored values are
 * present, it finds the product whose public key accepts the license key and hands that
 * ProductLicensing the template to validate. Otherwise it asks the user for a key, activates it
 * through ActivationForm and starts validation after activation. Successful activations are
 * written back through SetActivationResult, and CheckLicense answers whether a given product holds
 * a valid license with matching features.
 */
using TelreVan;
using TelreVan.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SoftActivate.Licensing;

namespace TelreVan.Licensing
{
    public sealed class ProductFamilyLicensing
    {
        public static readonly string Version = "3.0.0";

        private object objectLock = new object();

        /// <summary>
        /// Falls back to the trial product's key when no license key is stored. trialKey stays null
        /// when no descriptor matched the trial id.
        /// </summary>
        public string EffectiveLicenseKey
        {
            get
            {
                if (string.IsNullOrEmpty(LicenseKey))
                    return trialKey;
                else return LicenseKey;
            }
        }

        public string LicenseKey { get; private set; }
        public string ActivationKey { get; private set; }
        public string ActivationHardwareId { get; private set; }

        /// <summary>
        /// Shared status text: every ProductLicensing writes its validation outcome here, so it
        /// shows whichever one wrote last.
        /// </summary>
        public string RegistrationStatus { set; get; }

        private readonly string serviceUrl = "http://license-server.example";

        private Dictionary<int , ProductDescriptor> productDescriptors;
        private Dictionary<int , ProductLicensing> productLicensings;
        private ProductLicensing runningProductLicensing;
        private DbgForm form;
        private Settings settings;
        private string trialKey;

        public ProductLicensing RunningProductLicensing
        {
            get { return runningProductLicensing; }
            private set { runningProductLicensing = value; }
        }

        public ProductFamilyLicensing ( ProductDescriptor[] __productDescriptors , int tiralProductId )
        {
            productDescriptors = new Dictionary<int , ProductDescriptor>();
            productLicensings = new Dictionary<int , ProductLicensing>();

            //Добавляем все продукты и инициализируем продукты для проверки ключа
            foreach ( ProductDescriptor descriptor in __productDescriptors )
            {
                // For duplicate Ids, the first descriptor and its ProductLicensing are kept.
                // trialKey, however, is taken from every matching descriptor, so the last one with
                // the trial id wins.
                if ( !productDescriptors.ContainsKey( descriptor.Id ) )
                    productDescriptors.Add( descriptor.Id , descriptor );

                if ( descriptor.Id == tiralProductId )
                    trialKey = descriptor.TrialLicenseKey;

                if ( !productLicensings.ContainsKey( descriptor.Id ) )
                    productLicensings.Add( descriptor.Id , new ProductLicensing( this , descriptor ) );
            }

            // Stored values are null when the settings file or an entry is missing; the checks
            // below treat null and empty alike.
            settings = new Settings();
            settings.LoadSettings();
            LicenseKey = settings.GetSetting( "LicenseKey" );
            ActivationKey = settings.GetSetting( "ActivationKey" );
            ActivationHardwareId = settings.GetSetting( "ActivationHardwareId" );

        }

        /// <summary>
        /// Shortens a key for logs. A key longer than five characters keeps its first five plus
        /// "...", e.g. "ABCDEFGH" gives "ABCDE...". Five characters or fewer give just "...", and
        /// null or empty is returned as it is.
        /// </summary>
        internal static string MaskKey ( string key )
        {
            if ( string.IsNullOrEmpty( key ) )
                return key;
            return key.Length > 5 ? key.Substring( 0 , 5 ) + "..." : "...";
        }

        //Trial
        private string GetTrialProductName ()
        {
            // Caption for message boxes: the name of the first descriptor the dictionary
            // enumerates, or empty when there are none.
            if ( productDescriptors.Count > 0 )
            {
                return productDescriptors.First().Value.Name;
            }
            return "";
        }

        //ByKey
        public LicenseTemplate GetLicenseTemplateByKey ( string licenseKey , ref int productId , ref int features )
        {
            // Tries each product's public key in turn. The key must pass KeyValidator under that
            // template and carry a ProductId field equal to the descriptor's Id. On the first
            // match, productId is set, and features becomes 1 for products with features
            // (otherwise it keeps the caller's value). With no match the method returns null and
            // leaves both refs unchanged.
            foreach ( KeyValuePair<int , ProductDescriptor> descriptorPair in productDescriptors )
            {
                LicenseTemplate template = MakeLicenseTemplate( descriptorPair.Value.PublicKey );
                KeyValidator keyValidator = new KeyValidator( template , licenseKey );
                if ( keyValidator.IsKeyValid() )
                {
                    int p_id = keyValidator.QueryIntKeyData( "ProductId" );
                    if ( p_id == descriptorPair.Value.Id )
                    {
                        productId = p_id;
                        if ( descriptorPair.Value.HasFeatures )
                            features = ( 0 | 1 );
                        return template;
                    }
                }
            }
            return null;
        }

        public void Validate ()
        {
            // After one pass, later calls return at once, even when that pass found nothing;
            // IsReady also requires this flag.
            if ( requsted )
                return;
            if ( RunningProductLicensing != null && RunningProductLicensing.IsReady ) // for NT8
                return;
            int productId;

            //если ещё не валидированны и ActivationKey и ActivationHardwareId и LicenseKey вычисляем пройдены ли они
            if (
                !string.IsNullOrEmpty( ActivationKey ) &&
                !string.IsNullOrEmpty( ActivationHardwareId ) &&
                !string.IsNullOrEmpty( LicenseKey )
                )
            {
                int pdFeatures = 0;
                int _ProductId = 0;
                KeyHelper.Log(
                    string.Format(
                        "Version {0}. Getting license template by license key: {1}",
                        ProductFamilyLicensing.Version,
                        MaskKey( LicenseKey )
                        )
                    );
                // _ProductId and pdFeatures start at 0 and receive the matched product's id and
                // feature bits. They are used only when a template is returned.
                LicenseTemplate template = GetLicenseTemplateByKey( LicenseKey , ref _ProductId , ref pdFeatures );
                if ( template != null )
                {
                    // licensing ready for product with ProductID
                    if ( productLicensings.ContainsKey( _ProductId ) )
                    {
                        //проверка лицензии только для этого продукта
                        RunningProductLicensing = productLicensings[_ProductId];
                        // Passing the matched template on lets the product's worker skip its own
                        // lookup.
                        RunningProductLicensing.AssignTemplate( template , _ProductId , pdFeatures );
                        RunningProductLicensing.Validate();
                    }
                }
                else
                {
                    // An unrecognised stored key ends the pass with a message and no
                    // ProductLicensing chosen, so IsReady stays false.
                    requsted = true;
                    KeyHelper.Log( string.Format( "Can't find license template for license key: {0}" , MaskKey( LicenseKey ) ) );
                    MessageBox.Show( string.Format( "Invalid license key '{0}'." , LicenseKey ) , GetTrialProductName() , MessageBoxButtons.OK , MessageBoxIcon.Hand );
                }
            }
            else
            {
                productId = 0; //showActivationDialog will assign him another value
                ShowActivationDialog( ref productId ); //с этого ключа произойдёт старт валидации ProductLicensing[productId]
                // productId is set only by the template lookup inside the dialog. A cancelled
                // dialog or a rejected key leaves it at 0, so no product is chosen unless a
                // descriptor has Id 0. A valid key whose activation failed still picks its
                // product, and the validation that follows reports the failure.
                if ( productLicensings.ContainsKey( productId ) ) //for NT8
                {
                    RunningProductLicensing = productLicensings[productId];
                    productLicensings[productId].ValidateLicenseAfterActivation();
                }
            }
            requsted = true;
        }

        /// <summary>
        /// Re-activates the stored LicenseKey through the modal ActivationForm; ProductLicensing
        /// calls this before validating whenever a key is stored. productId comes in from the
        /// caller and is overwritten only when the key matches a product.
        /// </summary>
        public void Activate ( ref int productId )
        {
            int pdFeatures = 0;
            LicenseTemplate template;

            try
            {
                template = GetLicenseTemplateByKey( LicenseKey , ref productId , ref pdFeatures );
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message , GetTrialProductName() , MessageBoxButtons.OK , MessageBoxIcon.Hand );
                return;
            }

            if ( productDescriptors.ContainsKey( productId ) )
            {
                //Передаём ключ для активации.

                ActivationForm activationForm = new ActivationForm( serviceUrl , productId , LicenseKey , "Checking license..." );
                // Blocks until the dialog closes. On failure the form's ActivationKey and
                // HardwareId are still null, so SetActivationResult clears the in-memory
                // activation values and writes nothing to settings.
                activationForm.ActivateLicense( template );


                //form closed and assigned license to prodid
                SetActivationResult( activationForm.LicenseKey , activationForm.ActivationKey , activationForm.HardwareId );
            }
            else
            {
                MessageBox.Show( string.Format( "The license key is not for this product {0}" , LicenseKey ) , GetTrialProductName() , MessageBoxButtons.OK , MessageBoxIcon.Hand );
            }
        }

        /// <param name="productId">productId for which package activate</param>
        public void ShowActivationDialog ( ref int productId )
        {
            int pdFeatures = 0;
            // form doubles as a guard: while a DbgForm is open, a second call returns at once and
            // leaves productId unchanged.
            if ( form != null )
                return; //Checking for last form

            //Запрашиваем новый license ключ
            KeyHelper.Log( "Requesting license key from user" );

            form = new DbgForm();
            try
            {
                if ( form.ShowDialog() == DialogResult.OK )
                {
                    // In test mode, trialKey replaces form.DbgInfo as the key to activate.
                    string key = form.IsTestMode == false ? form.DbgInfo : trialKey;

                    LicenseTemplate template = null;
                    try
                    {
                        template = GetLicenseTemplateByKey( key , ref productId , ref pdFeatures );
                    }
                    catch ( Exception ex )
                    {
                        MessageBox.Show( ex.Message , GetTrialProductName() , MessageBoxButtons.OK , MessageBoxIcon.Hand );
                        form = null;
                        return;
                    }

                    if ( template != null && productDescriptors.ContainsKey( productId ) )
                    {
                        KeyHelper.Log( "Activating ..." );
                        ActivationForm activationForm = new ActivationForm( serviceUrl , productId , key , "Activating product..." );
                        activationForm.ActivateLicense( template );

                        // A failed activation has already shown its error from ActivationForm; in
                        // that case nothing is stored here.
                        if ( activationForm.IsActivated )
                        {
                            KeyHelper.Log( string.Format( "Activated. License key: {0}, Hardware Id: {1}, Activation key: {2}" , MaskKey( activationForm.LicenseKey ) , activationForm.HardwareId , MaskKey( activationForm.ActivationKey ) ) );
                            SetActivationResult( activationForm.LicenseKey , activationForm.ActivationKey , activationForm.HardwareId );
                            MessageBox.Show( this.productDescriptors[productId].ActivatedMessage, GetTrialProductName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                        }
                    }
                    else
                    {
                        KeyHelper.Log( string.Format( "The license key '{0}' is not for this product." , MaskKey( key ) ) );
                        MessageBox.Show( string.Format( "The license key '{0}' is not for this product." , key ) );
                        form = null;
                    }
                }
            }
            finally
            {
                // Cleared on every exit, including the returns above, so the dialog can be shown
                // again later.
                form = null;
            }
        }

        /// <summary>
        /// True only after Validate has run and the chosen product has finished its validation
        /// pass. Readiness alone does not mean the license is valid.
        /// </summary>
        public bool IsReady()
        {
            return requsted && RunningProductLicensing != null && RunningProductLicensing.IsReady;
        }


        private bool requsted = false;
        /// <summary>
        /// Answers for a set of descriptors while holding objectLock. It returns true on the first
        /// known product whose current license is valid and that has no features, was asked about
        /// features 0, or shares a bit with the requested features. With stored Features 1, a
        /// request for 3 matches (1 &amp; 3 = 1), but a request for 2 does not. Unknown ids are
        /// skipped.
        /// </summary>
        public bool CheckLicense ( ProductDescriptor[] __productDescriptors , int features )
        {
            lock ( objectLock )
                foreach ( ProductDescriptor descriptor in __productDescriptors )
                {
                    ProductLicensing productLicensing;
                    if ( productLicensings.TryGetValue( descriptor.Id , out productLicensing ) )
                    {
                        if ( productLicensing.CurrentLicenseIsValid && ( !descriptor.HasFeatures || ( ( productLicensing.Features & features ) > 0 ) || features == 0 ) )
                            return true;
                    }
                }
            return false;
        }

        //Template
        private LicenseTemplate MakeLicenseTemplate ( string publicKey )
        {

            const int dataSize = 16;
            const int signatureSize = 109;

            const int numberOfGroups = 5;

            const int charactersPerGroup = 5;
            LicenseTemplate template = new LicenseTemplate();
            template.NumberOfGroups = numberOfGroups;
            template.CharactersPerGroup = charactersPerGroup;

            template.SetPublicKeyCertificate( publicKey );

            template.SignatureSize = signatureSize;
            template.DataSize = dataSize;

            // These are the fields read back through QueryIntKeyData; their sizes, 4 and 12, add
            // up to dataSize.
            template.AddDataField( "ProductId" , LicenseKeyFieldType.Integer , 4 , 0 );
            template.AddDataField( "Features" , LicenseKeyFieldType.Integer , 12 , 4 );

            return template;
        }

        //каждый раз при удачной активации сохраняем в настройки ключ и код активации, чтобы при след. запуске на компьютере была активированна лицензия.
        public void SetActivationResult ( string licenseKey , string activationKey , string hardwareId )
        {
            // Replaced unconditionally: an empty activationKey leaves ProductLicensing's worker
            // without the three values it needs, so the license counts as invalid.
            LicenseKey = licenseKey;
            ActivationKey = activationKey;
            ActivationHardwareId = hardwareId;

            //if activation key is null, no point to store it
            if ( !string.IsNullOrEmpty( activationKey ) )
            {
                settings.SetSetting( "LicenseKey" , licenseKey );
                settings.SetSetting( "ActivationKey" , activationKey );
                settings.SetSetting( "ActivationHardwareId" , hardwareId );
                // Save swallows write errors, so a failed write only shows up as missing values on
                // the next start.
                settings.Save();
            }
        }
    }
}
