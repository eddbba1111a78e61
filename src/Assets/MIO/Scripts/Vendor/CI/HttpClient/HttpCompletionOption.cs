/*
 * Whether the full response content is read or the content is streamed.
 */
namespace CI.HttpClient
{
    public enum HttpCompletionOption
    {
        AllResponseContent = 0,
        StreamResponseContent = 1
    }
}
