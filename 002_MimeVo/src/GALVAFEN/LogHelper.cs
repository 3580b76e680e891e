using log4net;

namespace GALVAFEN
{
    public class LogHelper
    {
        public LogHelper()
        {

        }
        public static readonly ILog Loginfo = LogManager.GetLogger("loginfo");
    }
}
