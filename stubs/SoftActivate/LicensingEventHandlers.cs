// Stand-in for the licensing SDK's LicensingClient event delegates (the SDK can't be had here).
using System;

namespace SoftActivate.Licensing
{
    public delegate void LicensingCompleteEventHandler();

    public delegate void LicensingExceptionEventHandler(Exception exception);
}
