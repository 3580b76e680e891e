/*
 * Exposes two named log4net loggers as shared static fields, and WriteLog sends a message with its
 * exception to the error logger.
 */
using log4net;

namespace GALVAFEN
{
    public class LogHelper
    {
        public LogHelper()
        {

        }
        public static readonly ILog Loginfo = LogManager.GetLogger("loginfo");
        public static readonly ILog Logerror = LogManager.GetLogger("logerror");

        public static void WriteLog(string info, System.Exception ex)
        {
            Logerror.Error(info, ex);
        }
    }
}
