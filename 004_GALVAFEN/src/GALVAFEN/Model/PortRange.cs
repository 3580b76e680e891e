/*
 * Port span tagged with a socket protocol type, with an inclusive membership test and a
 * space-separated text form.
 */
using System.Net.Sockets;

namespace GALVAFEN.Model
{
    public class PortRange
    {
        public int StartPort { get; set; }
        public int EndPort { get; set; }

        /// <summary>
        /// Both ends count, so with 5000 to 5010, ports 5000 and 5010 pass; if StartPort exceeds
        /// EndPort, nothing passes.
        /// </summary>
        public bool IsBetween(int port)
        {
            return port >= StartPort && port <= EndPort;
        }

        public ProtocolType Protocol { get; set; }

        public override string ToString()
        {
            return $"{StartPort} {EndPort} {Protocol}";
        }
    }
}
