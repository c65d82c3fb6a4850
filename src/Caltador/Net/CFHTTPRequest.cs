using System.Collections;

namespace Caltador.Net
{
    /// <summary>
    /// One request to the game server: param goes out as the JSON body to path (a full address under
    /// Constants.HTTP_URL); proto names what is asked.
    /// </summary>
    public class CFHTTPRequest
    {
        public Hashtable param;
        public string proto;
        public string sessID;
        public string path;
    }
}
