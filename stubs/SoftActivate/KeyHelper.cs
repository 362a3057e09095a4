// Stand-in for the licensing SDK's KeyHelper (the SDK can't be had here): log, this computer's hardware
// id, and the clock check. The SDK's clock check is not available, so this stand-in always reports
// clock manipulation (a licence is never let through by it).
using System;
using System.Diagnostics;

namespace SoftActivate.Licensing
{
    public static class KeyHelper
    {
        public static void Log(string message)
        {
            Trace.WriteLine("Licensing: " + message);
        }

        public static string GetCurrentHardwareId(bool throwOnError)
        {
            // A stable id of this computer, made from its name and processor count.
            string machine = Environment.MachineName + "/" + Environment.ProcessorCount;
            uint hash = 2166136261;
            foreach (char c in machine)
                hash = (hash ^ c) * 16777619;
            return hash.ToString("X8");
        }

        public static bool DetectClockManipulation(DateTime expirationDate)
        {
            return true;
        }
    }
}
