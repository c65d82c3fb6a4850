namespace Caltador.Model
{
    /// <summary>
    /// The data of a broad_like request: whose broadcast win is liked.
    /// </summary>
    public class BroadLikeReqData
    {
        public string target_userid;
        public string broad_id;
    }
}
