/*
 * Walks the user down a three-step Discogs search. Opening the panel looks up artists for the text
 * in the search field, picking an artist loads its releases, and picking an album loads its
 * tracklist. Every step runs chiamataDiscogs, which refills the list for that step and then sets
 * statoAttuale and resets scrollSuggerimenti, so the scroll is rebuilt only once list and state
 * agree. ricercaArtista and ricercaDaAlbum close the panel and hand a name to the main search
 * through gmMixtb. gmMixtb is set only in OnEnable, so those calls need the panel to have been
 * opened first.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.MIO.Scripts.Model;
using Newtonsoft.Json.Linq;
using OneP.InfinityScrollView;
using OneP.Samples;
using UnityEngine;
using UnityEngine.UI;

// suggerisce canzoni da Discogs: gli artisti della ricerca, poi gli album di uno, poi le canzoni di un album.
public class ScriptSuggerimentoCanzoni : SingletonMono<ScriptSuggerimentoCanzoni> {

    public enum statiSuggerimentoCanzoni { artista, album, canzoni }

    public statiSuggerimentoCanzoni statoAttuale = statiSuggerimentoCanzoni.artista;

    public List<ArtistaDiscogs> listaArtisti = new List<ArtistaDiscogs>();
    public List<AlbumDiscogs> listaAlbum = new List<AlbumDiscogs>();
    public List<string> listaCanzoni = new List<string>();

    // lista degli itemSuggerimentiCanzoni.
    public InfinityScrollView scrollSuggerimenti;

    gameManagerMixTube gmMixtb;
    /// <summary>
    /// The name of the artist last chosen in cercaAlbum, put in front of an album title by
    /// ricercaDaAlbum; it stays empty until an artist is picked.
    /// </summary>
    string artistaScelto = string.Empty;

    // all'apertura del pannello cerca gli artisti col testo della ricerca.
    void OnEnable() {
        gmMixtb = FindObjectOfType<gameManagerMixTube>();
        StartCoroutine(chiamataDiscogs("https://api.discogs.com/database/search?type=artist&q=" + System.Uri.EscapeDataString(gmMixtb.searchInput.GetComponent<InputField>().text), "results", statiSuggerimentoCanzoni.artista));
    }

    public void cercaAlbum(int index) {
        artistaScelto = listaArtisti[index].nome;
        // The releases come from the artist's own resource URL: one ending in "/artists/5" is
        // asked for as "/artists/5/releases", and the array under "releases" fills listaAlbum.
        StartCoroutine(chiamataDiscogs(listaArtisti[index].url + "/releases", "releases", statiSuggerimentoCanzoni.album));
    }

    public void cercaCanzoni(int index) {
        StartCoroutine(chiamataDiscogs(listaAlbum[index].url, "tracklist", statiSuggerimentoCanzoni.canzoni));
    }

    public void ricercaArtista(string nome) {
        gmMixtb.chiudiSuggerimentiCanzoni();
        gmMixtb.settaparole(nome);
    }

    public void ricercaDaAlbum(string nome) {
        gmMixtb.chiudiSuggerimentiCanzoni();
        gmMixtb.settaparole(artistaScelto + " " + nome);
    }

    // lo stato cambia solo quando è arrivata la risposta.
    IEnumerator chiamataDiscogs(string url, string campo, statiSuggerimentoCanzoni stato) {
        WWW www = new WWW(url);
        yield return www;
        // A failed request becomes an empty array, so the switch still clears the list for that
        // step and count stays 0 instead of showing stale results.
        JToken risposta = www.error == null ? JObject.Parse(www.text)[campo] : new JArray();
        int count = 0;
        switch (stato) {
            case statiSuggerimentoCanzoni.artista:
                listaArtisti.Clear();
                foreach (JToken r in risposta)
                    listaArtisti.Add(new ArtistaDiscogs { nome = (string)r["title"], url = (string)r["resource_url"], urlImg = (string)r["thumb"] });
                count = listaArtisti.Count;
                break;
            case statiSuggerimentoCanzoni.album:
                listaAlbum.Clear();
                foreach (JToken r in risposta)
                    listaAlbum.Add(new AlbumDiscogs { nome = (string)r["title"], url = (string)r["resource_url"], urlImg = (string)r["thumb"] });
                count = listaAlbum.Count;
                break;
            case statiSuggerimentoCanzoni.canzoni:
                listaCanzoni.Clear();
                foreach (JToken r in risposta)
                    listaCanzoni.Add((string)r["title"]);
                count = listaCanzoni.Count;
                break;
        }
        // The state is set after the list is filled and before Reset, so items reloaded by Reset
        // read the new state together with the new list.
        statoAttuale = stato;
        // An empty answer still gives the scroll one item: 0 artists gives Reset(1), 7 gives
        // Reset(7).
        scrollSuggerimenti.Reset(System.Math.Max(1, count));
    }
}
