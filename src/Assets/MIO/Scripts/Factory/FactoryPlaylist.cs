/*
 * Keeps the user's playlists in memory and stores them in PlayerPrefs. Each playlist header is
 * serialized, and the headers are joined with "|-|" under one key. Each playlist's songs are
 * stored separately under a key equal to its guid. The list is loaded lazily by getPlaylist, and
 * each mutating method edits that cached list, then rewrites the header string or the playlist's
 * songs; song edits also call settaCambiamenti on the game manager. Server responses either update
 * a playlist matched by guid, add a new one, or go into a separate "last" list kept only in
 * memory.
 */
using Assets.MIO.Scripts.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FactoryPlaylist
{
    /// <summary>
    /// PlayerPrefs key holding every playlist header joined into one string.
    /// </summary>
    private const string listaplaylist = "listaplaylist";

    /// <summary>
    /// Separator between serialized headers; a header containing this text would split into extra
    /// entries on load.
    /// </summary>
    private const string DELPL = "|-|";

    /// <summary>
    /// Cached list, null until the first getPlaylist call reads it from PlayerPrefs.
    /// </summary>
    private static List<PlaylistYt> listaPlaylist;

    /// <summary>
    /// Filled only by aggiungiPlaylistPresaDaServerLast and never written to PlayerPrefs.
    /// </summary>
    private static List<PlaylistYt> listaPlaylistUltime;

    /// <summary>
    /// Overwrites the local playlist with the same guid only when the server blob holds at least as
    /// many songs as the local copy; for example, 5 local songs against a 3-song blob leaves it
    /// untouched. It returns at the first guid match whether or not it updated.
    /// </summary>
    public static void aggiornaConPlaylistPresaDaServer(gameManagerMixTube.rispostaGetPl.playlist risp, gameManagerMixTube gmnx)
    {
        foreach (PlaylistYt pl in getPlaylist())
        {
            if (pl.guid == risp.guid)
            {
                if (pl.listacanzoni.Count <= pl.contaCanzoni(risp.blob) )
                {
                    pl.intro = risp.intro == 0 ? false : true;
                    pl.nome = risp.nome;
                    pl.tempoIntro = risp.tempointro;
                    // riempiCanzoni appends, so without this clear the old and new songs would
                    // both remain.
                    pl.listacanzoni.Clear();
                    pl.id = risp.id;
                    pl.pubblica = risp.pubblica == 1 ? true : false;
                    pl.proprietario = risp.proprietario;
                    pl.riempiCanzoni(risp.blob);
                    pl.salvaCanzoni();
                    FactoryPlaylist.salvaCambiamentiPlaylist();
                }

                return;
            }
        }
    }


    /// <summary>
    /// Builds a playlist from a server response and appends it without a duplicate check, so
    /// controllaSeEsisteConPlaylistPresaDaServer can be used first to avoid two entries with one
    /// guid.
    /// </summary>
    public static void aggiungiPlaylistPresaDaServer(gameManagerMixTube.rispostaGetPl.playlist risp, gameManagerMixTube gmnx)
    {
        PlaylistYt p = new PlaylistYt();
        p.intro = risp.intro == 0 ? false : true;
        p.nome = risp.nome;
        p.guid = risp.guid;
        p.id = risp.id;
        p.pubblica = risp.pubblica == 1 ? true : false;
        p.proprietario = risp.proprietario;
        
        p.tempoIntro = risp.tempointro;
        p.riempiCanzoni(risp.blob);
        p.salvaCanzoni();
        getPlaylist().Add(p);
        FactoryPlaylist.salvaCambiamentiPlaylist();
    }

    public static void aggiungiPlaylistPresaDaServerLast(gameManagerMixTube.rispostaGetPl.playlist risp)
    {
        PlaylistYt p = new PlaylistYt();
        p.intro = risp.intro == 0 ? false : true;
        p.nome = risp.nome;
        p.guid = risp.guid;
        p.proprietario = risp.proprietario;
        p.id = risp.id;

        p.tempoIntro = risp.tempointro;
        // Adds the playlist only if at least one song parsed and no entry with the same guid is
        // already in the last list.
        if (p.riempiCanzoni(risp.blob) && getPlaylistLast().Where((p2) => p2.guid == p.guid).ToList().Count == 0) {
            getPlaylistLast().Add(p);
        }
    }

    public static bool controllaSeEsisteConPlaylistPresaDaServer(gameManagerMixTube.rispostaGetPl.playlist risp)
    {
        foreach (PlaylistYt pl in getPlaylist())
        {
            if (pl.guid == risp.guid)
            {
                return true;
            }
        }
        return false;
    }

    public static void salvaCambiamentiPlaylist()
    {
        salvaListaPlaylist();    
    }

    // crea una playlist
    public static PlaylistYt createPlaylist(string nome)
    {
        PlaylistYt pl = new PlaylistYt();
        pl.init(nome);
        getPlaylist().Add(pl);
        salvaListaPlaylist();
        // The game manager is looked up in the scene on every call.
        GameObject.FindObjectOfType<gameManagerMixTube>().settaCambiamenti(0f, pl);
        return pl;
    }

    // salva le playlist
    private static void salvaListaPlaylist()
    {
        // Every header is followed by DELPL, including the last one; for two playlists this gives
        // "A|-|B|-|", and the trailing empty piece is dropped on load by RemoveEmptyEntries.
        string plS = string.Empty;
        foreach (PlaylistYt pl in getPlaylist())
        {
            plS = plS + (pl.serializza() + DELPL);
        }
        PlayerPrefs.SetString(listaplaylist, plS);
    }

    // cancella una playlist
    public static void cancellaPlaylist(PlaylistYt remove, gameManagerMixTube gmnx)
    {
        // Removes by reference, because PlaylistYt does not override Equals.
        getPlaylist().Remove(remove);
        salvaListaPlaylist();
        gmnx.deletePlaylist(remove);
    }

    // cambia la posizione della canzone nella playlist
    public static bool cambiaPosizioneCanzone(PlaylistYt pl, int pos, bool su)
    {
        // Swaps the song with its neighbour, where su moves it toward index 0; for example, pos 2
        // with su swaps items 2 and 1. At either end it returns false without saving, and any
        // other out-of-range pos throws.
        if (pos == 0 && su)
        {
            return false;
        }
        if (pos == pl.listacanzoni.Count - 1 && !su)
        {
            return false;
        }
        if (su)
        {
            ResultYt one = pl.listacanzoni[pos];
            ResultYt two = pl.listacanzoni[pos - 1];
            pl.listacanzoni[pos] = two;
            pl.listacanzoni[pos - 1] = one;
        }
        else
        {
            ResultYt one = pl.listacanzoni[pos];
            ResultYt two = pl.listacanzoni[pos + 1];
            pl.listacanzoni[pos] = two;
            pl.listacanzoni[pos + 1] = one;
        }
        pl.salvaCanzoni();
        GameObject.FindObjectOfType<gameManagerMixTube>().settaCambiamenti(0f, pl);
        return true;
    }

    // salva i cambiamenti delle canzoni di una playlsit
    public static void salvaCambiamentiCanzone(PlaylistYt pl, gameManagerMixTube gmnx)
    {
        pl.salvaCanzoni();
        gmnx.settaCambiamenti(0f, pl);
    }

    // aggiunti una canzone alla playlist.
    public static void addCanzonePlaylist(PlaylistYt pl, ResultYt yt, gameManagerMixTube gmnx)
    {
        // Stores a field copy, so later edits to the caller's ResultYt don't reach the playlist;
        // the risultato GameObject is not copied.
        ResultYt y = new ResultYt();
        y.Copia(yt);
        pl.listacanzoni.Add(y);
        pl.salvaCanzoni();
        gmnx.settaCambiamenti(0f, pl);
    }

    // rimuove una canzone dalla playlist
    public static void removeCanzonePlaylist(PlaylistYt pl, ResultYt yt)
    {
        pl.listacanzoni.Remove(yt);
        pl.salvaCanzoni();
        GameObject.FindObjectOfType<gameManagerMixTube>().settaCambiamenti(0f, pl);
    }

    // prendi lista delle playlist.
    public static List<PlaylistYt> getPlaylist()
    {
        if (listaPlaylist == null)
        {
            listaPlaylist = getPlaylistInternal();
        }
        return listaPlaylist;
    }

    public static List<PlaylistYt> getPlaylistLast()
    {
        if (listaPlaylistUltime == null)
        {
            listaPlaylistUltime = new List<PlaylistYt>();
        }
        return listaPlaylistUltime;
    }

    // deserializza le playlist 
    private static List<PlaylistYt> getPlaylistInternal()
    {
        List<PlaylistYt> listaPl = new List<PlaylistYt>();
        string plS = PlayerPrefs.GetString(listaplaylist);
        // An empty or missing key yields an empty array and so an empty list.
        string[] pls = plS.Split(new string[] { DELPL }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < pls.Length; i++)
        {
            PlaylistYt pl = new PlaylistYt();
            // deserializza also loads this playlist's songs from its guid key.
            pl.deserializza(pls[i]);

            listaPl.Add(pl);
        }
        return listaPl;
    }
}
