namespace Caltador.Model
{
    /// <summary>
    /// The data of a broad_list request; useof 1 asks for the wins to show in play.
    /// </summary>
    public class BroadListReqData
    {
        public int useof;
    }
}
