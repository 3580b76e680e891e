/*
 * Plain holder for a device query result: SN, Wuliao, hardware version and software version
 * strings.
 */
namespace GALVAFEN.Model
{
    public class QueryInfoResult
    {
        public string SN { get; set; }
        public string Wuliao { get; set; }
        public string HardwareVersion { get; set; }

        public string SoftwareVersion { get; set; }

    }

}
