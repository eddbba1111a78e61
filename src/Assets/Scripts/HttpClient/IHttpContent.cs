/*
 * Request content: its read mode, length, content type, and body as bytes or a stream.
 */
using System.IO;

namespace CI.HttpClient
{
    public interface IHttpContent
    {
        ContentReadAction ContentReadAction { get; }
        long GetContentLength();
        string GetContentType();
        byte[] ReadAsByteArray();
        Stream ReadAsStream();
    }
}
