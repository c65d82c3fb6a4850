using LitJson;

namespace Caltador.Net
{
    /// <summary>
    /// The server's answer: data is the body as text, json the body read as JSON (null without a body).
    /// </summary>
    public class CFHTTPResponse
    {
        public bool isSuccess;
        public string data;
        public JsonData json;
    }
}
