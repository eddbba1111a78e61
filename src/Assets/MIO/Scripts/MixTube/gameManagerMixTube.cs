/*
 * Runs the main screen that handles searching, playlists and video. It moves the search, play,
 * lock and menu buttons between a home layout and a results layout. It turns typed text into
 * suggestion chips and counts presses of the search button, showing an info dialog that is built
 * from four corner pieces. It also exchanges playlists with a server. The login and signup
 * coroutines build the cookie and token that later playlist downloads and saves send back, so
 * those calls depend on one of them succeeding first. Edited playlists are queued by
 * settaCambiamenti and sent one at a time from Update, and many transitions chain Invoke delays
 * that match the tween durations.
 */
using Assets.MIO.Scripts.Factory;
using Assets.MIO.Scripts.Model;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class gameManagerMixTube : MonoBehaviour
{

    public GameObject ricercaBt, playBt, searchInput, metroW, metroW2, panelRisultati, panelLock;

    /// <summary>
    /// Found once in Start with FindObjectOfType; faiRicerca calls it to run a search.
    /// </summary>
    ChannelSearch ytVideo;

    public GameObject lockButton, menuButton, panelVideoTube;

    public RiempiListaRisultati riempiLista;

    public GameObject panelListaPl;

    public OneP.InfinityScrollView.InfinityScrollView ScrollPlaylist;

    public setInfo infoPanel;

    public GameObject panelEsci, btAddSong, imgMixTube;

    /// <summary>
    /// Vertical offset of the search button from the top of the screen, taken in Start; layouts
    /// place the search button at Screen.height / 2 + diff and the play button at Screen.height / 2
    /// - diff.
    /// </summary>
    private float diff;

    private bool ricerca;

    private RectTransform sInptrec;
    /// <summary>
    /// X position of metroW's first child, the spot the search button moves to when search opens.
    /// </summary>
    private float pntSearchbt;

    /// <summary>
    /// Width of metroW2, used as the results panel width in setListaRic.
    /// </summary>
    private float maxpntInputSearch;

    /// <summary>
    /// Height of metroW's parent rect, the base height of the results panel.
    /// </summary>
    private float altezzaLista;

    /// <summary>
    /// Home X positions of the lock and menu buttons, read in Start before they are pushed off
    /// screen, so every layout can return them.
    /// </summary>
    private float lockXPos, menuXPos;


    /// <summary>
    /// Resting positions of the four corner dialog pieces, read in Start before any animation so
    /// they can be reused as targets.
    /// </summary>
    private Vector3 pos1dialogInfo, pos2dialogInfo, pos3dialogInfo, pos4dialogInfo;



    public panelDialogComunicazioni pannelloDialoginfo;

    public List<GameObject> pannelliDialogInfo = new List<GameObject>();

    /// <summary>
    /// Duration in seconds of each corner-piece tween when the info dialog opens or closes.
    /// </summary>
    private float tempodialog = 0.5f;

    /// <summary>
    /// Guards that drop new open or close requests while the matching four-piece animation is still
    /// running.
    /// </summary>
    private bool mostraDInfo, chiudiDInfo;

    /// <summary>
    /// Counts finished corner tweens; opening and closing both reset it, and the action fires when
    /// it reaches 4.
    /// </summary>
    private int countdialoginfo;

    public Dropdown dpQuality;

    public RectTransform hintPanel;

    /// <summary>
    /// True while a video is shown; the results panel is halved only once per video and restored by
    /// cancelVideo.
    /// </summary>
    public bool videoAttivo;

    public bool addSong;

    public GameObject panelTesti;

    public ScrollRect scrollTesti;
    public Text testoTesti;
    public Image imageLock;

    public Sprite lockImg, sblockImg;

    public List<GameObject> listaHint = new List<GameObject>();

    /// <summary>
    /// Button the playlist popup grew from, so chiudiListaPlaylist can shrink it back to the same
    /// place.
    /// </summary>
    private GameObject lastBtPl;

    public bool directBySearch;

    public GameObject frecciaNoLogin;

    /// <summary>
    /// Once true, Update stops showing the no-login arrow; opening search or the main menu sets it.
    /// </summary>
    private bool nologin;

    /// <summary>
    /// Playlists waiting to be saved, sent front first by Update; entries are unique by id.
    /// </summary>
    private List<PlaylistYt> listaPldaAggiornare = new List<PlaylistYt>();

    public GameObject panelMenuMain;

    public Text testoInfoMovimento;

    /// <summary>
    /// Seconds between server connection checks; the first check runs after the 3 s in
    /// tempoControlloCollegatoReal.
    /// </summary>
    public float tempoControlloCollegato = 120f;

    private float tempoControlloCollegatoReal = 3f;

    public float speedAnim = 10f;

    public Sprite spriteBack, spriteClose;

    public Image imgCloseRisultati;

    Sequence seqInfo;
    /// <summary>
    /// Countdown to the next queued playlist save; it keeps falling while connected and is reset by
    /// settaCambiamenti and Update.
    /// </summary>
    public float tempoAggiornamento = 30f;

    /// <summary>
    /// Pause used after the save queue empties.
    /// </summary>
    private float tempoAggiornamentoReal = 30;

    /// <summary>
    /// Blocks a second cancelSearch while the closing animation runs.
    /// </summary>
    private bool premutoCanc;

    /// <summary>
    /// Raised by settaparole while it writes the search text, so any cambioParole call during that
    /// write returns early.
    /// </summary>
    private bool escludiCambio;

    public GameObject PREFS_hintPanel;

    /// <summary>
    /// Search field width at full size, also used as the width of each suggestion chip.
    /// </summary>
    private float maxDim;

    private bool barraricerca, setplaylist;

    /// <summary>
    /// Matched against the signup reply by JsonUtility, so field names must equal the JSON keys.
    /// </summary>
    private class rispostaSignup
    {
        public string csrfmiddlewaretoken;
        public string password;


    }

    public GameObject panelScrittaMain, panelRegistratoMenu, panelRegistrazioneMenu;

    public InputField emailLogin;
    public InputField inputPassword;

    public Button btLogin, btRecover;

    public Text testoLogin;

    public panelInfoScript panelInfo;

    public GameObject panelSuggerimentoArtista;

    private class rispostaLogin
    {
        public string csrfmiddlewaretoken;

    }

    /// <summary>
    /// Matched against playlist list replies by JsonUtility; Serializable lets the nested playlist
    /// array be parsed, and field names must equal the JSON keys.
    /// </summary>
    [Serializable]
    public class rispostaGetPl
    {
        public string csrfmiddlewaretoken;
        public playlist[] playlists;


        [Serializable]
        public struct playlist
        {

            public int pubblica;
            public int intro;
            public float tempointro;
            public string blob;
            public string nome;
            public string guid;
            public string proprietario;
            public int id;


        }

    }


    /// <summary>
    /// True while a login or signup request is running, so SaveUser and Login don't start another.
    /// </summary>
    private bool chiamata;

    private bool cambiamentiPlaylistAggiorna;

    /// <summary>
    /// Session cookie sent on playlist calls, built as the first cookie pair plus the sessionid
    /// pair, for example "a=1;sessionid=xyz".
    /// </summary>
    private string cookie;
    private int countPlaylistAggiornate;


    /// <summary>
    /// Presses of the search button counted while search is already open; Update reads them once
    /// tempoSearch runs out.
    /// </summary>
    private int pressioneSearch;
    private float tempoSearch = 0.3f;

    private float tempoSearchFinale = 0.3f;

    /// <summary>
    /// Running suggestion lookup, stopped when the text changes so only the newest text adds chips.
    /// </summary>
    private Coroutine coroutineCercaParola;

    //TROVA ID DELLA PLAYLIST SALVATA
    private IEnumerator chiamataSavePlaylist(PlaylistYt pl, bool delete)
    {
        // Creates a playlist on the server, or updates or deletes one, then stores the id the
        // server gives a new playlist.
        print("CHIAMATA getpl " + FactoryServer.URLPLAYLIST + "?csrfmiddlewaretoken=" + FactoryServer.TOKEN);
        WWWForm form = new WWWForm();
        form.AddField("csrfmiddlewaretoken", FactoryServer.TOKEN);
        form.AddField("nome", pl.nome);
        form.AddField("intro", pl.intro == true ? "1" : "0");
        form.AddField("tempointro", pl.tempoIntro + "");

        // An id other than zero means the server already has this playlist, so the id is sent and
        // the delete flag can go with it; a playlist with id zero is always sent as a new one.
        if (pl.id != 0)
        {
            print("AGGIORNO " + pl.id);
            form.AddField("id", pl.id + "");
            if (delete == true)
            {
                form.AddField("delete", "BU");
            }
        }

        print("PUBBLICA " + (pl.pubblica == true ? "1" : "0"));
        form.AddField("guid", pl.guid);
        form.AddField("pubblica", pl.pubblica == true ? "1" : "0");
        // The playlist contents are read from PlayerPrefs under the playlist's guid, not from the
        // object.
        form.AddField("blob", PlayerPrefs.GetString(pl.guid));

        var headers = form.headers;
        var rawData = form.data;

        // The session cookie and a Referer go with the token; without the cookie the server has no
        // session to match the token against.
        headers["Referer"] = FactoryServer.URLPLAYLIST;
        headers["Cookie"] = cookie;

        WWW www = new WWW(FactoryServer.URLPLAYLIST, rawData, headers);
        yield return www;


        print("RISPOSTA "+ www.text + " "+ www.error);

        // Reads the new id by hand: for a reply such as {"id": 42, ...} the text after "id": up to
        // the next comma is "42". If that text does not parse, TryParse writes 0.
        if (pl.id == 0 && www.text.IndexOf("\"id\": ") >= 0)
        {
            print("QUI TROVO ID");
            string idTesto = www.text.Substring(www.text.IndexOf( "\"id\": ")+ "\"id\": ".Length);
            idTesto = idTesto.Substring(0, idTesto.IndexOf(","));
            print("ID " + idTesto);
            int.TryParse(idTesto, out  pl.id);

            // Saves the playlists locally so the new id is stored.
            FactoryPlaylist.salvaCambiamentiPlaylist();
        }

    }

    /// <summary>
    /// Drops any pending save for the playlist so Update will not send it after deletion, then
    /// resets the flag. The server is only called when the playlist has an id, since one that was
    /// never saved has nothing to delete there.
    /// </summary>
    public void deletePlaylist(PlaylistYt yt) {

        listaPldaAggiornare.Remove(yt);
        cambiamentiPlaylistAggiorna = listaPldaAggiornare.Count > 0;
        if (yt.id != 0)
        {
            StartCoroutine(chiamataSavePlaylist(yt, true));
        }
    
    
    }

    /// <summary>
    /// Saves right away the playlist at this index of FactoryPlaylist's list, outside the timed
    /// queue.
    /// </summary>
    public void salvaPlaylist(int index) {

        StartCoroutine(chiamataSavePlaylist(FactoryPlaylist.getPlaylist()[index], false));
    
    }



    /// <summary>
    /// Downloads the latest public playlists, replaces the local "last" list with them and shows
    /// them in the results panel.
    /// </summary>
    private IEnumerator chiamataGetPlaylistLast()
    {

        string url = FactoryServer.URLPLAYLISTLAST + "30/1/";

        print("CHIAMATA getplLAST " + url + "?csrfmiddlewaretoken=" + FactoryServer.TOKEN);

        WWWForm form = new WWWForm();


        var headers = form.headers;

        headers["Referer"] = url;
        headers["Cookie"] = cookie;


        WWW www = new WWW(url, null, headers);
        yield return www;

        print("RISPOSTA " + www.text + " " + www.error);
        // On a network error the coroutine stops and the current list and panel stay as they were.
        if (www.error != null)
        {
            yield break;
        }
        rispostaGetPl risposta = JsonUtility.FromJson<rispostaGetPl>(www.text);

        print("PARSATO " + risposta.csrfmiddlewaretoken + " " + risposta.playlists.Length);

        // Cleared before refilling, so repeated calls never stack copies.
        FactoryPlaylist.getPlaylistLast().Clear();
        foreach (var r in risposta.playlists)
        {
            print("CREO");
            FactoryPlaylist.aggiungiPlaylistPresaDaServerLast(r);
            print("CREATA");
        }

        print("CREATE PLAYLIST " + FactoryPlaylist.getPlaylistLast().Count);

        riempiLista.setRisultatiLast();

    }

    /// <summary>
    /// Downloads the user's playlists after login and merges them into the local ones. Playlists
    /// that already exist are updated in place and new ones are added. Nothing is removed here.
    /// </summary>
    private IEnumerator chiamataGetPlaylist()
    {
        print("CHIAMATA getpl " + FactoryServer.URLPLAYLIST + "?csrfmiddlewaretoken=" + FactoryServer.TOKEN);

        WWWForm form = new WWWForm();


        var headers = form.headers;

        headers["Referer"] = FactoryServer.URLPLAYLIST;
        headers["Cookie"] = cookie;


        WWW www = new WWW(FactoryServer.URLPLAYLIST, null, headers);
        yield return www;

        print("RISPOSTA " + www.text + " " + www.error);
        if (www.error != null)
        {
            yield break;
        }
        rispostaGetPl risposta = JsonUtility.FromJson<rispostaGetPl>(www.text);

        print("PARSATO " + risposta.csrfmiddlewaretoken + " " + risposta.playlists.Length);

        foreach (var r in risposta.playlists)
        {
            if (FactoryPlaylist.controllaSeEsisteConPlaylistPresaDaServer(r))
            {
                print("ESISTE AGGIORNO");
                FactoryPlaylist.aggiornaConPlaylistPresaDaServer(r, this);
                print("AGGIORNATA");
            }
            else
            {
                print("CREO");
                FactoryPlaylist.aggiungiPlaylistPresaDaServer(r, this);
                print("CREATA");
            }
        }

    }

    // la risposta di login o signup porta il cookie della sessione
    private bool sessioneNellaRisposta(WWW www)
    {
        return www.responseHeaders.ContainsKey("SET-COOKIE") && www.responseHeaders["SET-COOKIE"].IndexOf("sessionid") >= 0;
    }

    /// <summary>
    /// Logs in with the stored username and password. On success it saves the token, builds the
    /// cookie and fills the account panel, then starts the playlist download.
    /// </summary>
    private IEnumerator chiamataLogin()
    {

        print("CHIAMATA LOGIN " + FactoryServer.URLLOGIN);



        WWWForm form = new WWWForm();
        FactoryServer.RispostaAccount account = FactoryServer.getUsernamePassw();

        print("US " + account.username);

        form.AddField("username", account.username);
        form.AddField("password", account.password);

        var headers = form.headers;
        var rawData = form.data;



        WWW www = new WWW(FactoryServer.URLLOGIN, rawData, headers);
        yield return www;

      
           
        // Cleared before the reply is checked, so a failed attempt can be retried right away.
        chiamata = false;

        print("RISPOSTA LOGIN " + www.text);

        // An empty body or a reply without a session cookie counts as failure, and only the status
        // text changes.
        if (www.text.Length < 1 || !sessioneNellaRisposta(www))
        {
            print("QUI NON SONO RIUSCITO A LOGGARMI");

            testoLogin.text = "LOGIN FALLITO";
        }
        else
        {
            cookie = www.responseHeaders["SET-COOKIE"];
            testoLogin.text = "LOGIN EFFETTUATO";

            print("RISPTOT");

            // Keeps the first cookie pair, then appends the sessionid pair. This needs a ';' after
            // the first pair and after the sessionid value, since each cut uses IndexOf(";").
            string sessione = cookie;
            cookie = cookie.Substring(0, cookie.IndexOf(";"));


            sessione = sessione.Substring(sessione.IndexOf("sessionid"));
            cookie += ";" + sessione.Substring(0, sessione.IndexOf(";"));



            rispostaLogin ri = JsonUtility.FromJson<rispostaLogin>(www.text);

            print("LOGGATO " + ri.csrfmiddlewaretoken);

            FactoryServer.TOKEN = ri.csrfmiddlewaretoken;

            panelRegistratoMenu.transform.GetChild(0).GetComponent<Text>().text = "ACCOUNT : " + account.username;
            panelRegistratoMenu.transform.GetChild(1).GetComponent<Text>().text = "RAD : " + account.password;

            panelRegistratoMenu.SetActive(true);
            panelRegistrazioneMenu.SetActive(false);

            // Playlists are downloaded only after the cookie and token are set, because
            // chiamataGetPlaylist sends both.
            StartCoroutine(chiamataGetPlaylist());
        }
    }


    /// <summary>
    /// Creates an account from the name typed in emailLogin and saves that name with the password
    /// the server returns. It then sets the token and cookie as login does. It does not download
    /// playlists afterwards.
    /// </summary>
    private IEnumerator chiamataSignup()
    {

        print("CHIAMATA LOGIN " + FactoryServer.URLSIGNUP);



        WWWForm form = new WWWForm();
     

        form.AddField("username", emailLogin.text);      
        var headers = form.headers;
        var rawData = form.data;

        WWW www = new WWW(FactoryServer.URLSIGNUP, rawData, headers);

        yield return www;

        chiamata = false;

        print("RISPOSTA " + www.text);

        if (www.text.Length < 1 || !sessioneNellaRisposta(www))
        {

            testoLogin.text = "CREATE ACCOUNT FAIL, PLEASE CHANGE";
        }
        else
        {
            rispostaSignup ri = JsonUtility.FromJson<rispostaSignup>(www.text);

            print("STO CAZZO " + ri.csrfmiddlewaretoken);


            // The password comes from the server reply and is saved before the cookie is built.
            FactoryServer.saveUsernamePassw(emailLogin.text, ri.password);
            FactoryServer.TOKEN = ri.csrfmiddlewaretoken;
            cookie = www.responseHeaders["SET-COOKIE"];


            testoLogin.text = "LOGIN EFFETTUATO";

            print("RISPTOT");

            // Builds the cookie the same way as chiamataLogin: first pair, then the sessionid
            // pair.
            string sessione = cookie;
            cookie = cookie.Substring(0, cookie.IndexOf(";"));


            sessione = sessione.Substring(sessione.IndexOf("sessionid"));
            cookie += ";" + sessione.Substring(0, sessione.IndexOf(";"));

            panelRegistratoMenu.transform.GetChild(0).GetComponent<Text>().text = "ACCOUNT : " + emailLogin.text;
            panelRegistratoMenu.transform.GetChild(1).GetComponent<Text>().text = "RAD : " + ri.password;

            panelRegistratoMenu.SetActive(true);
            panelRegistrazioneMenu.SetActive(false);

            testoLogin.text = "CREATE ACCOUNT COMPLETE";
        }
        

       

    }


    /// <summary>
    /// Clears the dialog text with a time of zero.
    /// </summary>
    public void chiudiDialogInfoIstantaneo() {

        pannelloDialoginfo.setInfo(string.Empty, 0f);
    
    }


    /// <summary>
    /// Closes the info dialog by sending the four corner pieces back to their screen corners while
    /// they shrink to zero. Each finished tween calls nascondiDialogInfo, which hides the pieces
    /// after the fourth and frees the guard. It uses indices 0 to 3, so pannelliDialogInfo needs at
    /// least four entries.
    /// </summary>
    public void chiudiDialogInfo() {

        if (chiudiDInfo == true)
        {
            return;
        }

        chiudiDInfo = true;

        countdialoginfo = 0;

        foreach (var v in pannelliDialogInfo)
        {
            v.SetActive(true);
        }


        Sequence s1 = DOTween.Sequence();
        s1.Append(pannelliDialogInfo[0].transform.DOMove(new Vector3(0f, 0f, 0f), tempodialog));
        s1.Join(pannelliDialogInfo[0].transform.DOScale(0f, tempodialog));
        s1.OnComplete(() =>
        {
            nascondiDialogInfo();
        });

        Sequence s2 = DOTween.Sequence();
        s2.Append(pannelliDialogInfo[1].transform.DOMove(new Vector3(Screen.width, 0f, 0f), tempodialog));
        s2.Join(pannelliDialogInfo[1].transform.DOScale(0f, tempodialog));
        s2.OnComplete(() =>
        {
            nascondiDialogInfo();
        });


        Sequence s3 = DOTween.Sequence();
        s3.Append(pannelliDialogInfo[2].transform.DOMove(new Vector3(0f, Screen.height, 0f), tempodialog));
        s3.Join(pannelliDialogInfo[2].transform.DOScale(0f, tempodialog));
        s3.OnComplete(() =>
        {
            nascondiDialogInfo();
        });


        Sequence s4 = DOTween.Sequence();
        s4.Append(pannelliDialogInfo[3].transform.DOMove(new Vector3(Screen.width, Screen.height, 0f), tempodialog));
        s4.Join(pannelliDialogInfo[3].transform.DOScale(0f, tempodialog));
        s4.OnComplete(() =>
        {
            nascondiDialogInfo();
        });




    }

    /// <summary>
    /// Opens the info dialog. The four pieces start at scale zero in the four screen corners and
    /// fly to the positions stored in Start while growing to full size. Only after all four finish
    /// does finitoDialogInfo show the real dialog with the text. A call made while an opening is
    /// still running is dropped, so its text never appears.
    /// </summary>
    private void mostraDialogInfo(string testo, float tempo) {

        if (mostraDInfo == true) {
            return;
        }
        // The real dialog is hidden during the animation and shown again by finitoDialogInfo.
        pannelloDialoginfo.gameObject.SetActive(false);

        mostraDInfo = true;


        countdialoginfo = 0;

        // Every piece starts at scale zero in its own corner: 0 at bottom left, 1 at bottom right,
        // 2 at top left and 3 at top right, in screen coordinates.
        pannelliDialogInfo[0].transform.localScale = new Vector3(0f, 0f, 0f);
        pannelliDialogInfo[1].transform.localScale = new Vector3(0f, 0f, 0f);
        pannelliDialogInfo[2].transform.localScale = new Vector3(0f, 0f, 0f);
        pannelliDialogInfo[3].transform.localScale = new Vector3(0f, 0f, 0f);

        pannelliDialogInfo[0].transform.position = new Vector3(0f, 0f, 0f);
        pannelliDialogInfo[1].transform.position = new Vector3(Screen.width, 0f, 0f);
        pannelliDialogInfo[2].transform.position = new Vector3(0f, Screen.height, 0f);
        pannelliDialogInfo[3].transform.position = new Vector3(Screen.width, Screen.height, 0f);

        

        foreach (var v in pannelliDialogInfo) {
            v.SetActive(true);
        }



        Sequence s1 = DOTween.Sequence();
        s1.Append(pannelliDialogInfo[0].transform.DOMove(pos1dialogInfo, tempodialog));
        s1.Join(pannelliDialogInfo[0].transform.DOScale(1f, tempodialog));
        s1.OnComplete(() => {
            finitoDialogInfo(testo, tempo);
        });

        Sequence s2 = DOTween.Sequence();
        s2.Append(pannelliDialogInfo[1].transform.DOMove(pos2dialogInfo, tempodialog));
        s2.Join(pannelliDialogInfo[1].transform.DOScale(1f, tempodialog));
        s2.OnComplete(() => {
            finitoDialogInfo(testo, tempo);
        });


        Sequence s3 = DOTween.Sequence();
        s3.Append(pannelliDialogInfo[2].transform.DOMove(pos3dialogInfo, tempodialog));
        s3.Join(pannelliDialogInfo[2].transform.DOScale(1f, tempodialog));
        s3.OnComplete(() => {
            finitoDialogInfo(testo, tempo);
        });


        Sequence s4 = DOTween.Sequence();
        s4.Append(pannelliDialogInfo[3].transform.DOMove(pos4dialogInfo, tempodialog));
        s4.Join(pannelliDialogInfo[3].transform.DOScale(1f, tempodialog));
        s4.OnComplete(() => {
            finitoDialogInfo(testo, tempo);
        });

    }

    /// <summary>
    /// The dropdown index is cast straight to the quality enum, so the dropdown options must be in
    /// the same order as the enum.
    /// </summary>
    public void setQuality() {
        FactoryUtils.sceltaAttuale = (FactoryUtils.qualityScelta)dpQuality.value;
        FactoryUtils.saveQualitySelected();
    }

    /// <summary>
    /// Called once for each closing tween; on the fourth call the pieces are hidden and
    /// chiudiDialogInfo can run again.
    /// </summary>
    private void nascondiDialogInfo()
    {

        countdialoginfo++;

        if (countdialoginfo >= 4)
        {
            chiudiDInfo = false;

        foreach (var v in pannelliDialogInfo)
        {
            v.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Called once for each opening tween; on the fourth call the pieces are swapped for the real
    /// dialog carrying the text and time that were passed in.
    /// </summary>
    private void finitoDialogInfo(string testo, float tempo) {

        countdialoginfo++;

        if (countdialoginfo >= 4) {

            foreach (var v in pannelliDialogInfo) {
                v.SetActive(false);
            }

            mostraDInfo = false;
            pannelloDialoginfo.gameObject.SetActive(true);
            pannelloDialoginfo.setInfo(testo, tempo);
        }

    }
    // Use this for initialization
    void Start()
    {
       
        // Positions are read here, before anything below moves, so they hold the layout from the
        // scene.
        pos1dialogInfo = pannelliDialogInfo[0].transform.position;
        pos2dialogInfo = pannelliDialogInfo[1].transform.position;
        pos3dialogInfo = pannelliDialogInfo[2].transform.position;
        pos4dialogInfo = pannelliDialogInfo[3].transform.position;

        lockXPos = lockButton.transform.position.x;
        menuXPos = menuButton.transform.position.x;

        // DOTween is set to recycle tweens, with capacity for 200 tweens and 10 sequences, since
        // most screen changes here create new sequences.
        DOTween.Init(recyclable: true, useSafeMode: true, logBehaviour: LogBehaviour.Verbose).SetCapacity(200, 10);

        seqInfo = DOTween.Sequence();


        // Pushes the menu button to its mirrored X position and the lock button to the right edge
        // at once; setInit then slides them back to the stored X values.
        menuButton.transform.DOMoveX(-menuButton.transform.position.x, 0f);
        lockButton.transform.DOMoveX(Screen.width, 0f);

        ytVideo = FindObjectOfType<ChannelSearch>();

        print(ricercaBt.transform.position.y);

        // For example, with a screen 1000 high and the button at y 900, diff is -100, so the home
        // layout puts search at y 400 and play at y 600.
        diff = ricercaBt.transform.position.y - Screen.height;

        sInptrec = searchInput.GetComponent<RectTransform>();

        pntSearchbt = metroW.transform.GetChild(0).transform.position.x;

        altezzaLista = metroW.transform.parent.GetComponent<RectTransform>().rect.height;


        maxpntInputSearch = metroW2.GetComponent<RectTransform>().rect.width;

        print("PARTO " + altezzaLista + " " + diff);

        setInit();


        FactoryUtils.getQualitySelected();


    }


    /// <summary>
    /// Opens the playlist popup from the add-song button with addSong set; closing the popup or the
    /// menu clears the flag.
    /// </summary>
    public void addSongNowSong() {

        addSong = true;

        print("OK APRO LISTA PL");

        mostraListaPlaylistadd(false);
    }

    public void settaInfo(string testo, float tempo)
    {

        mostraDialogInfo(testo, tempo);


    }

    /// <summary>
    /// Closes the info dialog first so it does not stay on top of the text panel.
    /// </summary>
    public void mostraDialogTesti(string testo) {
        chiudiDialogInfoIstantaneo();
        testoTesti.text = testo;
        panelTesti.SetActive(true);
    }

    public void chiudiDialogTesti() {
        // (0, 1) is the top of the scroll view, so the next text opens at its start.
        scrollTesti.normalizedPosition = new Vector2(0, 1);
        panelTesti.SetActive(false);
    }

    public void EscidaApp()
    {

        Application.Quit();
    }

    /// <summary>
    /// Toggles the lock overlay and sets the icon to match its new state.
    /// </summary>
    public void setLock()
    {

        if (panelLock.activeSelf)
        {
            imageLock.sprite = sblockImg;
            panelLock.SetActive(false);
        }
            else {
            imageLock.sprite = lockImg;
            panelLock.SetActive(true);
        }

    }

    public void ricaricaListaPlaylist()
    {
        // Rebuilds the infinite scroll for the current number of playlists and makes sure it is
        // visible.
        ScrollPlaylist.Reset(FactoryPlaylist.getPlaylist().Count);
        ScrollPlaylist.gameObject.SetActive(true);
    }

    public void mostraListaPlaylist()
    {
        mostraListaPlaylist(playBt);
    }

    /// <summary>
    /// The parameter hides the field of the same name, so "this." is needed to store it.
    /// </summary>
    public void mostraListaPlaylistadd(bool directBySearch)
    {

        this.directBySearch = directBySearch;
        mostraListaPlaylist(btAddSong);

    }


    /// <summary>
    /// Opens the main menu. It grows from the menu button to the centre of the screen while its
    /// background fades in, and it syncs the quality dropdown to the saved choice. Setting nologin
    /// here keeps the no-login arrow hidden from now on.
    /// </summary>
    public void mostraMenuMain()
    {

        nologin = true;
        frecciaNoLogin.SetActive(false);

        panelMenuMain.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        panelMenuMain.transform.localScale = new Vector3(0f, 0f, 0f);
        panelMenuMain.transform.position = menuButton.transform.position;
        panelMenuMain.SetActive(true);

        dpQuality.value = (int)FactoryUtils.sceltaAttuale;

        Sequence s45 = DOTween.Sequence();
        s45.Append(panelMenuMain.transform.DOScale(1f, 1f));
        s45.Join(panelMenuMain.transform.GetChild(0).GetComponent<Image>().DOFade(1f, 1f));
        s45.Join(panelMenuMain.transform.DOMove(new Vector3(Screen.width / 2, Screen.height / 2), 0.5f));
    }

    /// <summary>
    /// Reverses the menu opening back into the menu button and deactivates the menu when the
    /// sequence completes.
    /// </summary>
    public void chiudiMenuMain()
    {
        addSong = false;

        Sequence s13s = DOTween.Sequence();
        s13s.Append(panelMenuMain.transform.DOScale(0f, .75f));
        s13s.Join(panelMenuMain.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 1f));
        s13s.Join(panelMenuMain.transform.DOMove(menuButton.transform.position, 1f));
        s13s.OnComplete(() =>
        {
            panelMenuMain.SetActive(false);
        });


    }

    /// <summary>
    /// Grows the playlist popup from the given button to the centre of the screen and remembers
    /// that button for closing. The scroll is rebuilt at once for the current playlist count.
    /// </summary>
    public void mostraListaPlaylist(GameObject bt)
    {
        panelListaPl.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        lastBtPl = bt;
        panelListaPl.transform.localScale = new Vector3(0f, 0f, 0f);
        panelListaPl.transform.position = bt.transform.position;
        panelListaPl.SetActive(true);
        

        Sequence s4 = DOTween.Sequence();
        s4.Append(panelListaPl.transform.DOScale(1f, 1f));
        s4.Join(panelListaPl.transform.GetChild(0).GetComponent<Image>().DOFade(1f, 1f));
        s4.Join(panelListaPl.transform.DOMove(new Vector3(Screen.width / 2, Screen.height / 2), 0.5f));
        ScrollPlaylist.Reset(FactoryPlaylist.getPlaylist().Count);


    }

    /// <summary>
    /// Shrinks the popup back into the button it came from and deactivates it after 1 s through
    /// Invoke, matching the longest tween.
    /// </summary>
    public void chiudiListaPlaylist()
    {
        addSong = false;
        Sequence s13 = DOTween.Sequence();
        s13.Append(panelListaPl.transform.DOScale(0f, .5f));
        s13.Join(panelListaPl.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 1f));
        s13.Join(panelListaPl.transform.DOMove(lastBtPl.transform.position, 1f));
        if (lastBtPl != null)
        {
            Invoke("nascondiPl", 1f);
        }
    }


    private void nascondiPl()
    {
        panelListaPl.SetActive(false);
    }

    /// <summary>
    /// Shows a back icon while a last-playlist detail is open, since cancelSearch then returns to
    /// the list, and a close icon otherwise.
    /// </summary>
    public void setTastoBack()
    {
        if (riempiLista.statoAttuale == RiempiListaRisultati.StatoPanelRicerca.dettagliolastplaylist)
        {
            imgCloseRisultati.sprite = spriteBack;
        }
        else
        {
            imgCloseRisultati.sprite = spriteClose;
        }

    }

    /// <summary>
    /// Shows the video panel and keeps the screen awake until cancelVideo. The results panel is
    /// halved only on the first video, so switching videos does not shrink it again. A "WAIT
    /// PLEASE" label then pulses up to 100 times, for 4 s per loop: to scale 2 in playlist mode and
    /// 1.5 otherwise.
    /// </summary>
    public void mostraVideoDaRicerca()
    {

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (!videoAttivo)
        {
            var bottomR = panelRisultati.GetComponent<RectTransform>();
            bottomR.DOSizeDelta(new Vector2(bottomR.rect.width, bottomR.rect.height / 2), 1);
            videoAttivo = true;
        }

        riempiLista.stopVideo();
        riempiLista.mostraVideo(true);
        panelVideoTube.SetActive(true);
        panelVideoTube.transform.GetChild(0).GetComponent<Text>().text = string.Empty;

        testoInfoMovimento.GetComponent<Text>().text = "\nWAIT PLEASE";
        testoInfoMovimento.gameObject.SetActive(true);
        // Stops any earlier pulse before seqInfo is replaced, so two loops never run on the label.
        killMovimento(false);
        if (riempiLista.statoAttuale == RiempiListaRisultati.StatoPanelRicerca.playlist)
        {
            
            seqInfo = DOTween.Sequence();
            seqInfo.Append(testoInfoMovimento.gameObject.transform.DOScale(2f, 2f));
            seqInfo.Append(testoInfoMovimento.gameObject.transform.DOScale(1f, 2f));
            seqInfo.SetLoops(100);

        }
        else {

            seqInfo = DOTween.Sequence();
            seqInfo.Append(testoInfoMovimento.gameObject.transform.DOScale(1.5f, 2f));
            seqInfo.Append(testoInfoMovimento.gameObject.transform.DOScale(1f, 2f));
            seqInfo.SetLoops(100);
        }


    }


    /// <summary>
    /// Does nothing if the label is inactive. Otherwise it stops the pulse and snaps the scale back
    /// to 1, hiding the label when asked.
    /// </summary>
    public void killMovimento(bool nascondi) {
        if (!testoInfoMovimento.gameObject.activeSelf) {
            return;
        }
        
        seqInfo.Kill();
        testoInfoMovimento.gameObject.transform.DOScale(1f,0f);
        if (nascondi == true)
        {
            testoInfoMovimento.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops the pulse every time but does the rest only if a video is active. The results panel is
    /// doubled back only when the search or playlist results are open; otherwise the home text
    /// comes back after 1 s.
    /// </summary>
    public void cancelVideo()
    {
          killMovimento(true);
        if (!videoAttivo)
        {
            return;
        }
        riempiLista.stopVideoTUTTIVIDEO();
        videoAttivo = false;
        riempiLista.setNullSelezionataCanzone();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        if (ricerca || setplaylist)
        {
            var bottomR = panelRisultati.GetComponent<RectTransform>();
            bottomR.DOSizeDelta(new Vector2(bottomR.rect.width, bottomR.rect.height * 2), 1);
        }
        else
        {
            
            Invoke("attivaScrittaMain", 1f);
        }

        riempiLista.mostraVideo(false);
        panelVideoTube.SetActive(false);

    }

    /// <summary>
    /// While a last-playlist detail is open this acts as a back button to the list of last
    /// playlists. Otherwise it closes search: the hints and results are removed. In search mode the
    /// input shrinks into the search button before cancelSearch2 runs 1 s later; in playlist mode
    /// there is no input, so cancelSearch2 runs at once.
    /// </summary>
    public void cancelSearch()
    {
        


       if (riempiLista.statoAttuale == RiempiListaRisultati.StatoPanelRicerca.dettagliolastplaylist)
        {
            riempiLista.setRisultatiLast();
            setTastoBack();
        }
        else
        {

            if (premutoCanc) {
                return;
            }

            premutoCanc = true;

            distruggiHint();

            panelRisultati.SetActive(false);

            Sequence s5 = DOTween.Sequence();
            if (!setplaylist)
            {


                s5.Append(sInptrec.DOSizeDelta(new Vector2(1f, sInptrec.rect.height), 1f));
                s5.Join(searchInput.transform.DOMoveX(ricercaBt.transform.position.x, 1f));
                Invoke("cancelSearch2", 1f);
            }
            else
            {
                cancelSearch2();
            }
        }
    }

    /// <summary>
    /// Returns the buttons to the home layout, with the same targets as setInit, and clears the
    /// search flags. The home text only comes back when no video is playing.
    /// </summary>
    private void cancelSearch2() {

        searchInput.SetActive(false);

        Sequence s6 = DOTween.Sequence();
        s6.Append(ricercaBt.transform.DOScale(1f, 1f));
        s6.Join(ricercaBt.transform.DOMove(new Vector3(playBt.transform.position.x, Screen.height / 2 + diff), 1f));
        playBt.transform.DOMoveY(Screen.height / 2 - diff, 1f);
        lockButton.transform.DOMoveX(lockXPos, 1f);
        menuButton.transform.DOMoveX(menuXPos, 1f);

        if (!videoAttivo)
        {
            Invoke("attivaScrittaMain", 1f);
        }


        premutoCanc = false;
        ricerca = false;
    }

    /// <summary>
    /// Stops each chip's slide-in, shrinks it over 0.5 s and destroys it at the end of that shrink.
    /// The list is cleared at once, so later calls and the Escape check see no chips.
    /// </summary>
    private void distruggiHint()
    {

        foreach (var v in listaHint)
        {
            v.transform.DOKill(false);
            v.transform.DOScale(.1f, .5f);
            Destroy(v, .5f);
        }

        listaHint.Clear();
    }

    /// <summary>
    /// The first call opens search. The search button moves up and then shrinks, one tween after
    /// the other for 2 s in total, so setRicercaPos is timed for 2.1 s. Calls while search is
    /// already open only add a press for Update to count.
    /// </summary>
    public void setSearch() {

        if (ricerca) {
            pressioneSearch++;
        }
        else {

            ricerca = true;
            nologin = true;
            frecciaNoLogin.SetActive(false);

            Sequence s = DOTween.Sequence();
            s.Append(ricercaBt.transform.DOMove(new Vector3(pntSearchbt, Screen.height - diff), 1f));
            s.Append(ricercaBt.transform.DOScale(.4f, 1f));



            playBt.transform.DOMoveY(0f - diff, 1f);
            lockButton.transform.DOMoveX(Screen.width, 1f);
            menuButton.transform.DOMoveX(-menuButton.transform.position.x, 1f);
            Invoke("setRicercaPos", 2.1f);
            disattivaScrittaMain();

        }

    }

    /// <summary>
    /// Clears the chips and starts a search through ytVideo, showing a short "WAIT" dialog.
    /// </summary>
    public void faiRicerca() {
        distruggiHint();
        ytVideo.YoutubeV3Call(string.Empty);
        settaInfo("WAIT", 1f);
    }

    /// <summary>
    /// Writes a chosen chip into the search field and then counts it as a press, or opens search if
    /// it is closed; escludiCambio covers only the text write.
    /// </summary>
    public void settaparole(string parola)
    {
        escludiCambio = true;
        distruggiHint();
        searchInput.GetComponent<InputField>().text = parola;
        setSearch();
        escludiCambio = false;
    }


    /// <summary>
    /// Looks up suggestions for the current text once it has at least 3 characters; any older
    /// lookup and its chips are removed first.
    /// </summary>
    public void cambioParole()
    {
        if (escludiCambio == true) {
            return;
        }
        if (coroutineCercaParola != null)
        {
            StopCoroutine(coroutineCercaParola);
        }
        distruggiHint();
        string pr = searchInput.GetComponent<InputField>().text;
        if (pr.Length >= 3)
        {
            coroutineCercaParola = StartCoroutine(cercaParola(pr));
        }
    }

    private IEnumerator cercaParola(string parola)
    {



        // The text is escaped before it goes into the query string, so spaces and symbols can't
        // break the request.
        string url = "http://suggestqueries.google.com/complete/search?client=firefox&ds=yt&q=" + Uri.EscapeDataString(parola);

        print("url "+url);

        WWW www = new WWW(url);
        yield return www;
        if (www.text.Length == 0)
        {
            yield break;
        }
        // Cuts the suggestion list out of the reply. For ["ab",["ab c","ab d"]] the second '[' is
        // found and the cut starts just after it, giving "ab c","ab d"]]. Splitting on commas and
        // removing quotes and ']' then leaves ab c and ab d.
        string testoSuggerimenti = www.text.Substring(www.text.Substring(1).IndexOf("[") + 2);
        var suggerimenti = testoSuggerimenti.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
        int count = 1;
        foreach (var v in suggerimenti)
        {
            print(" --> "+v.Replace("\"", string.Empty).Replace("]", string.Empty));
            GameObject go = Instantiate(PREFS_hintPanel);
            go.transform.GetChild(0).GetComponent<Text>().text = v.Replace("\"", string.Empty).Replace("]", string.Empty);
            go.transform.SetParent(panelEsci.transform.parent);
            go.transform.localScale = new Vector3(1, 1, 1);
            // The hint panel's screen Y is used as the step between chips. For example, with the
            // input at y 900 and a step of 100, the chips land at 800, 700 and so on.
            float altezzaPanel = hintPanel.transform.position.y;
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(maxDim, hintPanel.rect.height);
            print("ALT H " + (altezzaLista / 2f) + " " + hintPanel.rect.height+ " "+ altezzaPanel);
            Vector3 spos = new Vector3(Screen.width / 2, searchInput.transform.position.y - (altezzaPanel) * count);
            // Even chips come in from the left and odd ones from the right, all sliding to the
            // centre in 0.5 s.
            if (count % 2 == 0)
            {
                go.transform.position = new Vector3(-Screen.width, searchInput.transform.position.y - (altezzaPanel) * count);
            }
            else
            {
                go.transform.position = new Vector3(Screen.width, searchInput.transform.position.y - (altezzaPanel) * count);

            }

           
            go.transform.DOMove(spos, .5f);


            count++;
            listaHint.Add(go);
        }
    }

    /// <summary>
    /// Puts the input on the shrunken search button, then widens it to metroW's width while moving
    /// it to metroW's X; setListaRic follows 1 s later when that tween ends.
    /// </summary>
    private void setRicercaPos()
    {
        searchInput.transform.position = new Vector3(ricercaBt.transform.position.x, ricercaBt.transform.position.y);
        searchInput.SetActive(true);
        setplaylist = false;
        maxDim = metroW.GetComponent<RectTransform>().rect.width;
        Sequence s3 = DOTween.Sequence();
        s3.Append(sInptrec.DOSizeDelta(new Vector2(maxDim, sInptrec.rect.height), 1f));
        s3.Join(searchInput.transform.DOMoveX(metroW.transform.position.x, 1f));
        Invoke("setListaRic", 1f);
    }

    /// <summary>
    /// Opens the results panel for a playlist. It closes the popup, moves the buttons out of the
    /// way and loads the list after 1 s through setListaRic.
    /// </summary>
    public void setListaRisultatiPlaylist()
    {
        chiudiListaPlaylist();
        lockButton.transform.DOMoveX(Screen.width, 1f);
        menuButton.transform.DOMoveX(-menuButton.transform.position.x, 1f);
        disattivaScrittaMain();
        ricercaBt.transform.DOMoveY(Screen.height+diff, 1f);
        playBt.transform.DOMoveY(0f - diff, 1f);
        setplaylist = true;
        Invoke("setListaRic", 1f);
    }

    /// <summary>
    /// Positions the results panel and loads its contents. Playlist mode loads the chosen list;
    /// search mode fetches the latest public playlists, but only when the server reports a
    /// connection.
    /// </summary>
    public void setListaRic()
    {
        panelRisultati.transform.position = new Vector3(metroW.transform.position.x, ricercaBt.transform.position.y - diff);

        if (!videoAttivo)
        {
            var bottomR = panelRisultati.GetComponent<RectTransform>();
            // Search mode leaves room for the input field. For example, a list height of 800 and
            // an input 60 high give a panel 680 high, while playlist mode uses the full 800. The
            // size is left alone during a video, which already halved it.
            bottomR.sizeDelta = new Vector2(maxpntInputSearch, altezzaLista - ((setplaylist == false ? sInptrec.rect.height*2f : 0f)));
        }

        panelRisultati.SetActive(true);

        if (setplaylist)
        {
          riempiLista.caricaLista();
        }
        else
        {
            //Ho collegamento chiama server per getto dell'ultima nella tendenza delle playlist
            if (FactoryServer.collegatoServer() == FactoryServer.statoCollegamento.collegato){
                StartCoroutine(chiamataGetPlaylistLast());
            }
        }

    }

    /// <summary>
    /// Home layout: hides the logo, slides the buttons into place and shows the home text once the
    /// 1 s tweens are done.
    /// </summary>
    private void setInit()
    {
        imgMixTube.transform.DOScale(0f, 1f);
        lockButton.transform.DOMoveX(lockXPos, 1f);
        menuButton.transform.DOMoveX(menuXPos, 1f);
        ricercaBt.transform.DOMoveY(Screen.height / 2 + diff, 1f);
        playBt.transform.DOMoveY(Screen.height / 2 - diff, 1f);
        Invoke("attivaScrittaMain", 1f);          
    }

    private void attivaScrittaMain()
    {
        panelScrittaMain.SetActive(true);
    }

    private void disattivaScrittaMain()
    {
        panelScrittaMain.SetActive(false);
    }

    public void chiudiPanelEsci()
    {
        print("ok");
        panelEsci.SetActive(false);
    }

    public void LogOut() {
        FactoryServer.logOutUsernamePassw();
    }

    public void ShowLogin()
    {
        inputPassword.gameObject.SetActive(true);
        btLogin.gameObject.SetActive(true);
        btRecover.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves the typed name and password, then logs in. This needs more than 4 characters and no
    /// request already running; otherwise an error panel is shown.
    /// </summary>
    public void SaveUser() {

        if (emailLogin.text.Length >4 && !chiamata)
        {
            testoLogin.text = "WAITING ...";

            FactoryServer.saveUsernamePassw(emailLogin.text, inputPassword.text);
            chiamata = true;
            StartCoroutine(chiamataLogin());
        }
        else
        {
            panelInfo.gameObject.SetActive(true);
            panelInfo.setText("Error, please retry");
        }
    }

    /// <summary>
    /// Starts an account signup, not a login, under the same length and busy checks. If a request
    /// is still running and the name is long enough, the panel opens without new text.
    /// </summary>
    public void Login()
    {

        if (emailLogin.text.Length > 4&&!chiamata)
        {
            testoLogin.text = "WAITING ...";

            chiamata = true;
            StartCoroutine(chiamataSignup());
        }
        else
        {
            panelInfo.gameObject.SetActive(true);
            if (emailLogin.text.Length == 0)
            {
                panelInfo.setText("Please choose a nickname!");
            }
            else if (emailLogin.text.Length <= 4)
            {
                panelInfo.setText("ERROR TOO SMALL, CHANGE AND RETRY");
            }


        }

    }

    /// <summary>
    /// Grows the song suggestion panel from the search button to the centre, first stopping any
    /// tween still running on its transform.
    /// </summary>
    private void mostraSuggerimentiCanzoni() {

        panelSuggerimentoArtista.transform.DOKill(false);
        panelSuggerimentoArtista.transform.localScale = new Vector3(0f, 0f, 0f);
        panelSuggerimentoArtista.transform.position = ricercaBt.transform.position;
        panelSuggerimentoArtista.SetActive(true);

        Sequence s3 = DOTween.Sequence();
        s3.Append(panelSuggerimentoArtista.transform.DOScale(1f, 1f));
        s3.Join(panelSuggerimentoArtista.transform.GetComponent<Image>().DOFade(1f, 1f));
        s3.Join(panelSuggerimentoArtista.transform.DOMove(new Vector3(Screen.width / 2, Screen.height / 2), 0.5f));

    }

    /// <summary>
    /// Shrinks the panel back into the search button and deactivates it when the sequence
    /// completes.
    /// </summary>
    public void chiudiSuggerimentiCanzoni() {
        panelSuggerimentoArtista.transform.DOKill(false);

        Sequence s3 = DOTween.Sequence();
        s3.Append(panelSuggerimentoArtista.transform.DOScale(0f, .75f));
        s3.Join(panelSuggerimentoArtista.transform.GetComponent<Image>().DOFade(0f, 1f));
        s3.Join(panelSuggerimentoArtista.transform.DOMove(ricercaBt.transform.position, 1f));
        s3.OnComplete(() =>
        {
            panelSuggerimentoArtista.SetActive(false);
        });

    }

    /// <summary>
    /// Set while the exit panel grows, so repeated Escape presses don't restart the animation.
    /// </summary>
    private bool mostrato;
    
    private void mostraPannelloChiudi()
    {
        if (mostrato)
        {
            return;
        }

        mostrato = true;
        panelEsci.transform.DOKill(false);
        panelEsci.transform.localScale = new Vector3(0f, 0f, 0f);
        panelEsci.SetActive(true);
        Sequence s3 = DOTween.Sequence();
        s3.Append(panelEsci.transform.DOScale(1f, 1f));
        s3.OnComplete(() => {
            mostrato = false;
        });
    }


    // Update is called once per frame
    void Update()
    {
        // Press counting: after the last press, tempoSearch (0.3 s) runs out on unscaled time. One
        // counted press runs the search, and two or more open the song suggestion panel; then the
        // counter and timer reset.
        if (pressioneSearch > 0)
        {

            tempoSearch -= Time.unscaledDeltaTime;
            if (tempoSearch < 0f)
            {
                if (pressioneSearch == 1)
                {
                    faiRicerca();
                }
                else
                {
                    mostraSuggerimentiCanzoni();
                    print("PREMUTO 2 VOLTE");
                }
                pressioneSearch = 0;
                tempoSearch = tempoSearchFinale;
            }

        }


        // Escape first removes any suggestion chips, and only when there are none does it open the
        // exit panel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            if (listaHint.Count > 0)
            {
                distruggiHint();
            }
            else
            {
                mostraPannelloChiudi();
            }

        }

        // Connection check, first after 3 s and then every tempoControlloCollegato seconds. Once
        // connected the wait is multiplied by 100, for example 120 s becomes 12000 s. A state that
        // needs authentication starts a login, and having no account shows the arrow until nologin
        // is set.
        tempoControlloCollegatoReal -= Time.unscaledDeltaTime;
        if (tempoControlloCollegatoReal < 0f)
        {
            print("CONTROLLO COLLEGAMENTO");
            tempoControlloCollegatoReal = tempoControlloCollegato;
            if (FactoryServer.collegatoServer() == FactoryServer.statoCollegamento.collegato)
            {
                print("COLLEGATO");
                tempoControlloCollegatoReal = tempoControlloCollegato * 100f;
            }
            else if (FactoryServer.collegatoServer() == FactoryServer.statoCollegamento.autenticare)
            {
                print("DA AUTENTICARE");
                StartCoroutine(chiamataLogin());
            }
            else if (FactoryServer.collegatoServer() == FactoryServer.statoCollegamento.noaccount && nologin == false)
            {
                print("STA CEPPA");
                frecciaNoLogin.SetActive(true);
            }
        }

        // Save queue: while connected, once the countdown reaches zero and changes are pending,
        // the front playlist is sent and removed. The next save waits 4 s, and an empty queue
        // resets the wait to tempoAggiornamentoReal.
        if (FactoryServer.collegatoServer() == FactoryServer.statoCollegamento.collegato)
        {
            tempoAggiornamento -= Time.unscaledDeltaTime;
            if (tempoAggiornamento <= 0f && cambiamentiPlaylistAggiorna)
            {
                print("ENTRO IN CICLO AGGIORNAMENTO");
                StartCoroutine(chiamataSavePlaylist(listaPldaAggiornare[0], false));
                listaPldaAggiornare.RemoveAt(0);
                if (listaPldaAggiornare.Count == 0)
                {
                    cambiamentiPlaylistAggiorna = false;
                    tempoAggiornamento = tempoAggiornamentoReal;
                }
                else
                {
                    tempoAggiornamento = 4f;
                }
            }
        }

    }

    /// <summary>
    /// Queues a playlist to be saved after the given delay. An earlier entry with the same id is
    /// removed, so only the newest copy is sent. Because matching is by id alone, two playlists
    /// both still at id 0 replace each other. Each call restarts the countdown.
    /// </summary>
    public void settaCambiamenti(float tempo, PlaylistYt pltmp)
    {

        if (listaPldaAggiornare.Where(x => x.id == pltmp.id).ToList().Count > 0)
        {

            listaPldaAggiornare.Remove(
            listaPldaAggiornare.Where(x => x.id == pltmp.id).ToList()[0]
          );


        }

        listaPldaAggiornare.Add(pltmp);

        countPlaylistAggiornate = 0;
        tempoAggiornamento = tempo;
        cambiamentiPlaylistAggiorna = true;

    }
}
