using DG.Tweening;
using OneP.Samples;
using UnityEngine;
using UnityEngine.UI;
using Assets.MIO.Scripts.Model;
using System;

// item della prima cella della playlsit.
public class PlaylistScrollItem : OneP.InfinityScrollView.InfinityBaseItem
{
    // testo per far vedere il nome della playlist
    public Text text;

    // testo che scrive quanti elemeti ci sono dentro.
    public Text textInfo;

    // indice dell' item
    private int indexInterno;

    // menu della playlist.
    private MenuPlaylist menu;

    // calcola lo spazzio tatale a risposta.
    private string settaInfoTempo(PlaylistYt yt)
    {
        string rs = string.Empty;
        // playlist senza tagli alla fine possono calcolare il tempo.
        if (yt.listacanzoni.Find((x) => x.tempoFine == -99) == null && yt.listacanzoni.Count > 0)
        {
            print("OK LISTA ACCETTABILE PERCHE CON TAGLI ALla fine");
            float total = 0f;
            foreach (ResultYt ry in yt.listacanzoni)
            {
                // Uses the whole-second fields. For example, start 30 and end 210 add 180, and an
                // unset start counts as 0.
                total += (ry.tempoFineS - (ry.tempoInitS == -99 ? 0 : ry.tempoInitS));
            }

            string s = RiempiListaRisultati.tempodaSecondi(total);

            print("TEMPOTOTALE " + total);

            rs = " time: " + s + " s";
        }
        return rs;
    }


    // riempe l item.
    public override void Reload(OneP.InfinityScrollView.InfinityScrollView _infinity, int _index)
    {
        // Items are recycled by the scroll view, so the index is reassigned and coroutines are
        // stopped. An index past the list leaves the previous text shown.
        base.Reload(_infinity, _index);
        this.indexInterno = _index;
        this.StopAllCoroutines();
        if (_index < FactoryPlaylist.getPlaylist().Count)
        {
            text.text = FactoryPlaylist.getPlaylist()[_index].nome;
            textInfo.text = "songs: " + FactoryPlaylist.getPlaylist()[_index].listacanzoni.Count + this.settaInfoTempo(FactoryPlaylist.getPlaylist()[_index]);
        }
    }

    // cancella la playlist.
    public void cancellaPl()
    {
        // Only opens the playlist menu for this row; deletion itself happens from that menu.
        this.menu.indexPlaylist = indexInterno;
        this.menu.gameObject.SetActive(true);
    }

    // restituisci la playlist alla scelta.
    public void OnClickItem()
    {
        print("click " + this.Index);
        SingletonMono<RiempiListaRisultati>.Instance.clickOnItemPlaylist(Index);
    }

    void Start()
    {
        menu = SingletonMono<RiempiListaRisultati>.Instance.menuPlaylistMixTube;
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() =>
            {
                OnClickItem();
            });
        }
    }

    void Update()
    {
    }
}
