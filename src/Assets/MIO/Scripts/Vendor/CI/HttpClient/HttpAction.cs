/*
 * HTTP methods a request can use: DELETE, GET, PATCH, POST, PUT.
 */
namespace CI.HttpClient
{
    public enum HttpAction
    {
        Delete,
        Get,
        Patch,
        Post,
        Put
    }
}
