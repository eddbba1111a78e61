/*
 * Ways response content can be read: multi, byte array or stream.
 */
namespace CI.HttpClient
{
    public enum ContentReadAction
    {
        Multi = 0,
        ByteArray = 1,
        Stream = 2
    }
}
