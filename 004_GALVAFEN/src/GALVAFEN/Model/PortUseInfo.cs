/*
 * Pairs a port number with a process id; ToString prints them space-separated.
 */
namespace GALVAFEN.Model
{
    public class PortUseInfo
    {
        public int Port { get; set; }
        public int Pid { get; set; }

        public override string ToString()
        {
            return $"{Port} {Pid}";
        }
    }
}
