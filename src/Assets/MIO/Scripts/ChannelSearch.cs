using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// cerca i video su YouTube (Data API v3) con il testo della ricerca e li passa alla lista dei risultati.
public class ChannelSearch : MonoBehaviour
{
    // chiave delle API di YouTube.
    public string key = string.Empty;

    public void YoutubeV3Call(string pageToken)
    {
        StartCoroutine(chiamataYoutube(pageToken));
    }

    private IEnumerator chiamataYoutube(string pageToken)
    {
        gameManagerMixTube gmMixtb = FindObjectOfType<gameManagerMixTube>();
        string url = "https://www.googleapis.com/youtube/v3/search?part=snippet&type=video&q=" + Uri.EscapeDataString(gmMixtb.searchInput.GetComponent<InputField>().text) + "&key=" + key;
        // An empty pageToken asks for the first page; any other token is appended as given.
        if (pageToken.Length > 0)
        {
            url += "&pageToken=" + pageToken;
        }
        print("URL " + url);

        WWW www = new WWW(url);
        yield return www;

        // On a failed request the results list keeps what it had, and only the info panel shows
        // the error.
        if (www.error != null)
        {
            gmMixtb.panelInfo.gameObject.SetActive(true);
            gmMixtb.panelInfo.setText("Error, please retry");
            yield break;
        }
        gmMixtb.riempiLista.setRisultati(JSON.Parse(www.text)["items"]);
    }
}
