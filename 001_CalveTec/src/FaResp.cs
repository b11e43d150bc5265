/*
 * Parses only the shared UID and status, through the base constructor.
 */
namespace CalveTec
{
    public class FaResp : FaBase
    {
        public FaResp(string[] data) : base(data)
        {
            
        }
    }
}
