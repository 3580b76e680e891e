/*
 * Holds four public string fields of client data, each starting empty rather than null.
 */
namespace GALVAFEN
{
    public class ClientInfo
    {
        public string nhversion = "";
        public string channel = "";
        public string language = "";
        public string useid = "";


    }
}
