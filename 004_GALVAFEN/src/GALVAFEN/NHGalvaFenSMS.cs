/*
 * Plain data classes for ad entries: each NHGalvaFenSMS holds an id, jump URL, picture URL,
 * language, status and long time values, and AdMsg wraps a response code, a version and the list
 * of entries.
 */
using System.Collections.Generic;

namespace GALVAFEN
{
    public class NHGalvaFenSMS
    {
        public long createtime { get; set; }
        public string id { get; set; }
        public string jumpurl { get; set; }
        public string language { get; set; }
        public long offlinetime { get; set; }
        public long onlinetime { get; set; }
        public string picurl { get; set; }
        public int status { get; set; }
    }
    /// <summary>
    /// The NHGalvaFenSMS list is null until it is assigned.
    /// </summary>
    public class AdMsg
    {
        public string responseCode { get; set; }
        public string nhversion { get; set; }
        public List<NHGalvaFenSMS> NHGalvaFenSMS { get; set; }
    }
}
