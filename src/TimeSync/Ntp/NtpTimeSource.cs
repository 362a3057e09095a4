/*
 * Gets the time from an NTP server over UDP port 123. It sends a 48-byte client request to the
 * first DNS address, reads the transmit timestamp from the reply and converts it to milliseconds
 * after the NTP epoch. Any exception is traced and returns FOFPmmSYPc.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using jcPJ3HPHtOti8mqny7B;
using System.Diagnostics;

namespace TimeSync.Ntp
{
    internal class NtpTimeSource : jO9envP24Ux96XKRvsI
    {
        public NtpTimeSource(string server, int timeout, ManualResetEvent signal)
            : base(server, timeout, signal)
        {
        }

        protected override DateTime Dw7MGTtHoW()
        {
            try
            {
                var ntpData = new byte[48];

                // 0x1B sets leap indicator 0, version 3 and mode 3 (client).
                ntpData[0] = 0x1B;

                var addresses = Dns.GetHostEntry(c4UMyegcyd()).AddressList;

                var ipEndPoint = new IPEndPoint(addresses[0], 123);
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                socket.Connect(ipEndPoint);

                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();

                // Bytes 40–47 hold the transmit timestamp as big-endian seconds followed by a
                // 32-bit fraction.
                var intPart = (ulong)BitConverter.ToUInt32(ntpData, 40);
                var fractPart = (ulong)BitConverter.ToUInt32(ntpData, 44);

                intPart = NetworkHostOrderInt32(intPart);
                fractPart = NetworkHostOrderInt32(fractPart);

                // The fraction is in units of 1/2^32 second, so 0x80000000 adds 500 ms.
                var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                var d = new DateTime(1900, 1, 1);
                d = d.AddMilliseconds((long)milliseconds);
                return d;
            }
            catch (Exception e) {
                System.Diagnostics.Trace.WriteLine(StringTable.Messages.Hus9GvbjwV(45622) + c4UMyegcyd());
                System.Diagnostics.Trace.WriteLine(e.Message);
                return jO9envP24Ux96XKRvsI.FOFPmmSYPc;
            }

        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits, for example 0x11223344 becomes 0x44332211.
        /// </summary>
        static uint NetworkHostOrderInt32(ulong a)
        {
            return (uint)(((a & 0x000000FF) << 24) + ((a & 0x0000FF00) << 8) + ((a & 0x00FF0000) >> 8) + ((a & 0xFF000000) >> 24));
        }
    }
}
