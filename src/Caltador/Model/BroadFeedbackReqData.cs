namespace Caltador.Model
{
    /// <summary>
    /// The data of a broad_result_get request: the player's broadcast win to read the likes of.
    /// </summary>
    public class BroadFeedbackReqData
    {
        public string broad_id;
    }
}
