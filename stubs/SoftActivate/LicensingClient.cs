// Stand-in for the licensing SDK's LicensingClient (the SDK can't be had here): offline validation of a
// stored activation and online activation of a key. Without the SDK nothing can be verified and no
// licence server is contacted, so this stand-in refuses: IsLicenseValid() is false with a refusing
// LicenseStatus, and BeginAcquireLicense() always ends in OnLicensingException, raised from another
// thread, as a server's refusal would arrive.
using System;
using System.IO;
using System.Threading;

namespace SoftActivate.Licensing
{
    public class LicensingClient
    {
#pragma warning disable 0067 // activation never completes here
        public event LicensingCompleteEventHandler OnLicensingComplete;
#pragma warning restore 0067
        public event LicensingExceptionEventHandler OnLicensingException;

        public TIME_VALIDATION_METHOD TimeValidationMethod { get; set; }
        public LICENSE_STATUS LicenseStatus { get; private set; } = LICENSE_STATUS.Invalid;
        public DateTime LicenseExpirationDate { get; private set; }
        public string HardwareId { get; private set; }
        public string ActivationKey { get; private set; }

        // Offline: validates a stored activation.
        public LicensingClient(LicenseTemplate template, string licenseKey, Stream asymKeyStore, string hardwareId, string activationKey)
        {
            HardwareId = hardwareId;
            ActivationKey = activationKey;
        }

        // Online: activates licenseKey for productId on this computer.
        public LicensingClient(string serviceUrl, LicenseTemplate template, string licenseKey, Stream asymKeyStore, int productId)
        {
            HardwareId = KeyHelper.GetCurrentHardwareId(false);
        }

        public bool IsLicenseValid()
        {
            LicenseStatus = LICENSE_STATUS.Invalid;
            return false;
        }

        public void BeginAcquireLicense()
        {
            new Thread(Refuse) { IsBackground = true }.Start();
        }

        private void Refuse()
        {
            LicenseStatus = LICENSE_STATUS.Invalid;
            OnLicensingException?.Invoke(new Exception("The license key was refused by the licensing service."));
        }
    }
}
