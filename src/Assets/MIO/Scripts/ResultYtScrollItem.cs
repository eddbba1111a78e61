using Assets.MIO.Scripts.Model;
using OneP.Samples;
using UnityEngine;
using UnityEngine.UI;

// item della lista dei risultati: un video cercato, una canzone della playlist, una playlist pubblica o una sua canzone.
public class ResultYtScrollItem : OneP.InfinityScrollView.InfinityBaseItem
{
    // testo per il titolo del video o il nome della playlist.
    public Text text;

    // miniatura del video cercato.
    public Image thumb;

    // aggiunge la canzone a una playlist.
    public Button btAdd;

    // spostano su e giù e tolgono la canzone della playlist.
    public Button btSu, btGiu, btRimuovi;

    // lista dei risultati.
    private RiempiListaRisultati lista;

    // riempe l item secondo lo stato della lista.
    public override void Reload(OneP.InfinityScrollView.InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);
        this.lista = SingletonMono<RiempiListaRisultati>.Instance;
        this.StopAllCoroutines();
        bool ricerca = lista.statoAttuale == RiempiListaRisultati.StatoPanelRicerca.ricerca;
        bool playlist = lista.statoAttuale == RiempiListaRisultati.StatoPanelRicerca.playlist;
        bool pubbliche = lista.statoAttuale == RiempiListaRisultati.StatoPanelRicerca.lastplaylist;
        thumb.gameObject.SetActive(ricerca);
        btAdd.gameObject.SetActive(!playlist && !pubbliche);
        btSu.gameObject.SetActive(playlist);
        btGiu.gameObject.SetActive(playlist);
        btRimuovi.gameObject.SetActive(playlist);
        if (pubbliche)
        {
            text.text = FactoryPlaylist.getPlaylistLast()[_index].nome;
            return;
        }
        ResultYt yt = lista.getListaRisultati()[_index];
        text.text = yt.titolo;
        if (ricerca)
        {
            StartCoroutine(lista.DownloadThumbs(yt.tumb, _index, thumb));
        }
    }

    // sposta la canzone e fa vedere il nuovo ordine.
    private void sposta(bool su)
    {
        if (FactoryPlaylist.cambiaPosizioneCanzone(lista.plAtt, Index, su))
        {
            lista.caricaLista();
        }
    }

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => { lista.setSelect(Index); });
        btAdd.onClick.AddListener(() => { lista.addSongBySearch(Index); });
        btSu.onClick.AddListener(() => { sposta(true); });
        btGiu.onClick.AddListener(() => { sposta(false); });
        btRimuovi.onClick.AddListener(() =>
        {
            FactoryPlaylist.removeCanzonePlaylist(lista.plAtt, lista.listaPlaylist[Index]);
            lista.caricaLista();
        });
    }
}
