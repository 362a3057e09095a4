/*
 * Gets the time over the Daytime protocol on TCP port 13. It reads the whole reply, checks that it
 * has at least six space-separated fields and that field 5 matches a string table entry, then
 * builds a DateTime from fields 1 and 2. Every failure, including exceptions, returns FOFPmmSYPc.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using jcPJ3HPHtOti8mqny7B;

namespace TimeSync.Daytime
{
    internal class DaytimeTimeSource : jO9envP24Ux96XKRvsI
    {
        public DaytimeTimeSource(string server, int timeout, ManualResetEvent signal)
            : base(server, timeout, signal)
        {
        }

        protected override System.DateTime Dw7MGTtHoW()
        {
            try
            {
                // The host is c4UMyegcyd(), and kqCMTQUumo() sets both timeouts.
                var tcpClient = new TcpClient(c4UMyegcyd(), 13);
                tcpClient.ReceiveTimeout = kqCMTQUumo();
                tcpClient.SendTimeout = kqCMTQUumo();

                string time;
                using (var reader = new StreamReader(tcpClient.GetStream()))
                {
                    // ReadToEnd returns only once the server closes the stream.
                    time = reader.ReadToEnd();
                }

                if (string.IsNullOrEmpty(time))
                {
                    return jO9envP24Ux96XKRvsI.FOFPmmSYPc;
                }

                var rawTime = time.Split(new char[] { ' ' });
                if (rawTime.Length < 6)
                {
                    return jO9envP24Ux96XKRvsI.FOFPmmSYPc;
                }

                if (rawTime[5] != StringTable.Messages.Hus9GvbjwV(45616))
                {
                    return jO9envP24Ux96XKRvsI.FOFPmmSYPc;
                }

                // Field 1 is split on '-' into year, month and day, and field 2 on ':' into hours,
                // minutes and seconds. Missing or non-numeric parts throw, which the catch
                // handles.
                var date = rawTime[1].Split(new char[] { '-' });
                var timeRaw = rawTime[2].Split(new char[] { ':' });

                // The year field is taken as years after 2000, so 24 becomes 2024.
                return new DateTime(
                    Convert.ToInt32(date[0]) + 2000,     // year
                    Convert.ToInt32(date[1]),            // month
                    Convert.ToInt32(date[2]),            // day
                    Convert.ToInt32(timeRaw[0]),         // hours
                    Convert.ToInt32(timeRaw[1]),         // minutes
                    Convert.ToInt32(timeRaw[2])          // seconds
                    );
            }
            catch (Exception)
            {
                return jO9envP24Ux96XKRvsI.FOFPmmSYPc;
            }
        }
    }
}
