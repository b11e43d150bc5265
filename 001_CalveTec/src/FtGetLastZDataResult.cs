/*
 * Keeps the reply fields unparsed, storing the caller's array reference itself.
 */
namespace CalveTec
{
    public class FtGetLastZDataResult
    {
        public string[] Data { get; private set; }
        public FtGetLastZDataResult(string[] data)
        {
            Data = data;
        }
    }
}
