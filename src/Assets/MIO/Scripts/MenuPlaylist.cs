using Assets.MIO.Scripts.Factory;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// definisce il comportamento delle tre icone del panell relativo alla playlist.

public class MenuPlaylist : MonoBehaviour {

    // pulsante che chiude il panello sperngendosi.
    public Button buttonClose;

    // rimanda la scemata al gameobject buttonClose
    public GameObject targeBt;

    // controllo del menu.
    public gameManagerMixTube gmMixtube;

    // panno di controllo del tempo button ingranaggio.
    public GameObject panelTime;

    // è l 'indice della playlist.
    public int indexPlaylist;

    // toggle del tempo
    public Toggle togTime;

    // toggle del pubblico se è disponibile online
    public Toggle togPublic;

    // testo di controllo su quanti elementi ci sono nella cache.
    public Text cacheText;

    // oggetto che legge i dati di Youtube.
    private YoutubeVideo youtube;

    // id del video youtube.
    public string youtubeVideoIdOrUrl;

    // link della canzone scaricata.
    private string link;

    // se true parte il thread di ricerca.
    private bool ricerca = false;

    // fa vedere il nome della canzone mentre scarica la cache.
    public string nomeCanzoneCache;

    // posizione button close
    private Vector3 posizioneBk;

    // campo di input dove si inserisce il tempo di aggancio per gioco 2.
    public InputField TextTempoInserito;

    // conta quante canzoni sono state cachate 
    private int posizioneCache;

    // serve a far attendere che la canzone venga scaricata.
    private bool attendi = false;

    // testa se devo scaricare canzoni.
    private bool scarica = false;

    // thread che legge i dati da youtube.
    private Thread threadLink;

    // scaricamento in corso della canzone.
    private Coroutine scaricamento;

    // attivo mentre scarica la cache. 
    public GameObject panelDown;

    void Start()
    {
        youtube = new YoutubeVideo();
        // Saved before spostaBt moves the button, so chiudiSpostaButtonClose can return it here.
        posizioneBk = buttonClose.transform.position;
        contaCache();
        spostaBt();
    }

    // chiama lo youtube video 
    public void cercaLink()
    {
        print("PARTO su " + youtubeVideoIdOrUrl);
        int qualita = 144;
        switch (FactoryUtils.sceltaAttuale)
        {
            case FactoryUtils.qualityScelta.trecentosesanta:
                qualita = 360;
                break;
            case FactoryUtils.qualityScelta.quattro:
                qualita = 460;
                break;
        }

        try
        {
            link = youtube.RequestVideo(youtubeVideoIdOrUrl, qualita);
        }
        catch (Exception)
        {
            link = null;
        }
        print(" TROVATO " + link);
        ricerca = true;
    }

    // conta quante canzoni sono in cache.
    void contaCache()
    {
        int cont = 0;
        foreach (ResultYt y in FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni)
        {
            // Cached files are named by song id inside persistentDataPath, the same path Scarica
            // writes.
            if (File.Exists(Application.persistentDataPath + "\\" + y.id))
            {
                cont++;
            }
        }

        cacheText.text = "Cache " + cont + "/" + FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni.Count;
    }

    // mette il menu lontano fino a chè button close entra in panello sucessivamente si sposta.
    void spostaBt()
    {
        // While the menu is open, the close button closes this menu; chiudiSpostaButtonClose
        // restores the listener that closes the playlist list.
        buttonClose.transform.DOMove(targeBt.transform.position, 1);
        buttonClose.onClick.RemoveAllListeners();
        buttonClose.onClick.AddListener(() => { chiudiSpostaButtonClose(); });
        togTime.isOn = FactoryPlaylist.getPlaylist()[indexPlaylist].intro;
        // The public toggle is shown only when a token is present.
        if (FactoryServer.collegatoServer() == FactoryServer.statoCollegamento.collegato)
        {
            togPublic.gameObject.SetActive(true);
            togPublic.isOn = FactoryPlaylist.getPlaylist()[indexPlaylist].pubblica;
        }
        else
        {
            togPublic.gameObject.SetActive(false);
        }
        // A tempoIntro of 0 or less shows an empty field.
        if (FactoryPlaylist.getPlaylist()[indexPlaylist].tempoIntro > 0)
        {
            TextTempoInserito.text = FactoryPlaylist.getPlaylist()[indexPlaylist].tempoIntro + string.Empty;
        }
        else
        {
            TextTempoInserito.text = string.Empty;
        }
    }

    /// <summary>
    /// Runs again on every opening, so the panel reflects whichever playlist indexPlaylist now
    /// points to.
    /// </summary>
    private void OnEnable()
    {
        this.spostaBt();
        this.contaCache();
    }

    // se playlist è piubblica verso i vari endpoint
    public void setPublic()
    {
        print("tog " + togPublic.isOn);
        FactoryPlaylist.getPlaylist()[indexPlaylist].pubblica = togPublic.isOn;
        FactoryPlaylist.salvaCambiamentiPlaylist();
        gmMixtube.settaCambiamenti(0f, FactoryPlaylist.getPlaylist()[indexPlaylist]);
    }

    // attiva e disattiva toggle tempo
    public void setTime()
    {
        panelTime.SetActive(togTime.isOn);
        if (indexPlaylist < FactoryPlaylist.getPlaylist().Count)
        {
            FactoryPlaylist.getPlaylist()[indexPlaylist].intro = togTime.isOn;
            FactoryPlaylist.salvaCambiamentiPlaylist();
            gmMixtube.settaCambiamenti(0f, FactoryPlaylist.getPlaylist()[indexPlaylist]);
        }
    }

    // controlla il valore dell' input field pe il tempo.
    public void controlloValoreInserito()
    {
        print("TESTO " + TextTempoInserito.text);
        float tempo = 0f;

        // Unparsable text leaves tempo at 0 and falls through to the else branch.
        float.TryParse(TextTempoInserito.text, out tempo);
        print("TEMPO " + tempo);

        if (tempo > 0f)
        {
            TextTempoInserito.text = tempo + string.Empty;
            FactoryPlaylist.getPlaylist()[indexPlaylist].tempoIntro = tempo;
            FactoryPlaylist.salvaCambiamentiPlaylist();
        }
        else
        {
            print("SCRIVO 0 " + tempo);
            TextTempoInserito.text = string.Empty;
            // Empty or non-positive input stores 1, while the field is shown empty.
            FactoryPlaylist.getPlaylist()[indexPlaylist].tempoIntro = 1;
            FactoryPlaylist.salvaCambiamentiPlaylist();

        }
        gmMixtube.settaCambiamenti(2, FactoryPlaylist.getPlaylist()[indexPlaylist]);
    }

    // salva la playlist nel database online
    public void savePlaylist()
    {
        gmMixtube.salvaPlaylist(indexPlaylist);
    }

    // cancella la playlist.
    public void cancellaPlaylist()
    {
        if (indexPlaylist < FactoryPlaylist.getPlaylist().Count)
        {
            FactoryPlaylist.cancellaPlaylist(FactoryPlaylist.getPlaylist()[indexPlaylist], gmMixtube);
            this.chiudiSpostaButtonClose();
            gmMixtube.ricaricaListaPlaylist();
        }
    }

    // mostra il panello delle cache dove sarano visibili le video pervenute
    // salva le cache
    public void SaveStore()
    {
        // Ignored while a download pass is running. The counter is reset so the pass starts from
        // the first song.
        if (!scarica)
        {
            panelDown.SetActive(true);
            posizioneCache = 0;
            scarica = true;
            attendi = false;
        }
    }

    // riposiziona il pulsante di close
    private void chiudiSpostaButtonClose()
    {
        buttonClose.transform.DOMove(posizioneBk, 1);
        buttonClose.onClick.RemoveAllListeners();
        buttonClose.onClick.AddListener(() => { gmMixtube.chiudiListaPlaylist(); });
        this.gameObject.SetActive(false);
    }

    // chiude tutte i pannelli.
    public void chiudiTutto()
    {
        // Stops the lookup thread and the download, and clears every flag so Update takes no
        // further step.
        if (threadLink != null && threadLink.IsAlive)
        {
            threadLink.Abort();
        }
        if (scaricamento != null)
        {
            StopCoroutine(scaricamento);
        }
        scarica = false;
        attendi = false;
        ricerca = false;
        panelDown.SetActive(false);

    }

    // cancella la cache della playlist.
    public void CancellaCache()
    {
        foreach (ResultYt y in FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni)
        {
            if (File.Exists(Application.persistentDataPath + "\\" + y.id))
            {
                File.Delete(Application.persistentDataPath + "\\" + y.id);
            }
        }
        contaCache();
    }

    // scarica la cache.
    IEnumerator Scarica()
    {
        // A null link means the lookup failed. Clearing attendi lets Update move on to the next
        // song.
        if (link == null)
        {
            attendi = false;
            yield break;
        }
        WWW www = new WWW(link);
        yield return www;
        try
        {
            // Named after youtubeVideoIdOrUrl, which Update set to the song id, so contaCache
            // counts this file. Write errors are swallowed, and attendi is cleared either way.
            string percorso = Application.persistentDataPath + "\\" + youtubeVideoIdOrUrl;
            print("F PATH " + percorso);
            if (www.error == null)
            {
                File.WriteAllBytes(percorso, www.bytes);
                print("SCRITTO ");
            }
        }
        catch (Exception) { }
        attendi = false;
    }

    /// <summary>
    /// Downloads one song at a time. While scarica is set and attendi is clear, the next song is
    /// checked; a missing one starts a lookup thread and sets attendi. ricerca, raised by that
    /// thread, starts Scarica on the main thread, and Scarica clears attendi.
    /// </summary>
    void Update()
    {

        if (scarica)
        {
            if (!attendi)
            {
                print("Chiedi VIDEO ");
                // Reset here so that only the thread started below can trigger the next download.
                ricerca = false;
                contaCache();
                // Compared against the current song count each step, so the pass ends once every
                // index has been visited.
                if (posizioneCache >= FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni.Count)
                {
                    scarica = false;
                    panelDown.SetActive(false);
                    return;
                }
                else {
                    if (!File.Exists(Application.persistentDataPath + "\\" + FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni[posizioneCache].id))
                    {
                        // Tell it to download this single video
                        nomeCanzoneCache = FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni[posizioneCache].titolo;
                        youtubeVideoIdOrUrl = FactoryPlaylist.getPlaylist()[indexPlaylist].listacanzoni[posizioneCache].id;
                        threadLink = new Thread(this.cercaLink);
                        threadLink.Start();
                        attendi = true;
                    }
                    // Advances even for songs already cached, so they are skipped without a
                    // lookup.
                    posizioneCache++;
                }
            }
        }

        if (ricerca)
        {
            ricerca = false;
            scaricamento = StartCoroutine(Scarica());

        }
    }
}
