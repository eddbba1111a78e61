/*
 * Handles the add-playlist cell: it creates a playlist from the typed name, then resizes and
 * reloads the scroll view that Start found by the tag "scrollPl".
 */
using Assets.MIO.Scripts.Model;
using OneP.Samples;
using UnityEngine;
using UnityEngine.UI;

// item playlist con la scritta aggiungi.
public class PlaylistScrollItemAdd : MonoBehaviour
{
    public Text nomePlaylist;

    private OneP.InfinityScrollView.InfinityScrollView infinit;

    // aggiunti una playlist cun nome scelto
    public void aggiungiPlaylist()
    {
        // Only names longer than two characters are accepted.
        if (this.nomePlaylist.text.Length > 2)
        {
            FactoryPlaylist.createPlaylist(this.nomePlaylist.text);
            // Resetting with the new count gives the view a cell for the added playlist.
            infinit.Reset(FactoryPlaylist.getPlaylist().Count);

            if (FactoryPlaylist.getPlaylist().Count > 0)
            {
                infinit.InternalReload();
            }

            SingletonMono<RiempiListaRisultati>.Instance.getGmnx().settaInfo("ADD PLAYLIST", 1f);
        }
    }

    void Start()
    {
        infinit = GameObject.FindGameObjectWithTag("scrollPl").GetComponent<OneP.InfinityScrollView.InfinityScrollView>();
    }

    void Update()
    {

    }
}
