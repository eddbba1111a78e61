// Stand-in of the YouTube resolver plugin (YoutubeVideo): asks get_video_info for the video's
// formats and gives the stream URL of the quality asked.
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class YoutubeVideo
{
    public static YoutubeVideo Instance = new YoutubeVideo();

    // l'URL della qualità più alta non sopra quella chiesta, altrimenti della più bassa; null se il video non c'è
    public string RequestVideo(string urlOrId, int quality)
    {
        string id = urlOrId.Contains("v=") ? urlOrId.Substring(urlOrId.IndexOf("v=") + 2) : urlOrId;
        var www = new WWW("https://www.youtube.com/get_video_info?video_id=" + id);
        while (!www.isDone)
        {
            Thread.Sleep(10);
        }
        if (www.error != null)
        {
            return null;
        }
        var formati = JObject.Parse(www.text)["formats"].OrderBy(f => (int)f["quality"]).ToList();
        return (string)(formati.LastOrDefault(f => (int)f["quality"] <= quality) ?? formati.First())["url"];
    }
}
