// The Unity player's part for MixTube: builds in code the objects and links that the Unity scene
// holds, runs the frames in real time and takes typed commands (standard input) in place of taps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using OneP.InfinityScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Player
{
    /// <summary>
    /// Makes a named object under padre, or a root when padre is null, puts it at (x, y) with z 0
    /// and sizes it w by h, 100 by 100 unless given; the cast needs the transform to be a
    /// RectTransform. The active flag is set last, after parenting, so activeInHierarchy already
    /// takes the parent into account.
    /// </summary>
    static GameObject Oggetto(string nome, GameObject padre, bool attivo = true, float x = 0f, float y = 0f, float w = 100f, float h = 100f)
    {
        var g = new GameObject(nome);
        g.transform.SetParent(padre?.transform);
        g.transform.position = new Vector3(x, y);
        ((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
        g.SetActive(attivo);
        return g;
    }

    /// <summary>
    /// The Text lives on its own child object of padre; left empty, it prints nothing in the screen
    /// dump, because Schermo skips empty labels.
    /// </summary>
    static Text Testo(string nome, GameObject padre, string testo = "")
    {
        Text t = Oggetto(nome, padre).AddComponent<Text>();
        t.text = testo;
        return t;
    }

    // un bottone senza campo prende il nome del metodo che chiama
    static Button Bottone(string nome, GameObject padre, UnityAction azione, bool attivo = true)
    {
        // The Image is added before the Button and wins in Schermo: once its sprite is set, the
        // object prints as a sprite rather than as [button].
        GameObject g = Oggetto(nome, padre, attivo);
        g.AddComponent<Image>();
        Button b = g.AddComponent<Button>();
        // Template items pass null here because their components add the listeners in Start, as
        // ResultYtScrollItem does for btAdd, btSu, btGiu and btRimuovi.
        if (azione != null)
        {
            b.onClick.AddListener(azione);
        }
        return b;
    }

    static InputField Campo(string nome, GameObject padre, bool attivo = true, string nomeTesto = "Text")
    {
        GameObject g = Oggetto(nome, padre, attivo);
        InputField f = g.AddComponent<InputField>();
        // The field's visible text is a child Text named nomeTesto; PlaylistScrollItemAdd gets it
        // under the name nomePlaylist and keeps only that Text, not the InputField.
        f.textComponent = Testo(nomeTesto, g);
        return f;
    }

    static Toggle Interruttore(string nome, GameObject padre, string etichetta, Action azione)
    {
        GameObject g = Oggetto(nome, padre);
        Testo("Label", g, etichetta);
        Toggle t = g.AddComponent<Toggle>();
        // The new bool value is dropped, so azione has to read the toggle's isOn itself.
        t.onValueChanged.AddListener(v => azione());
        return t;
    }

    static InfinityScrollView Lista(string nome, GameObject padre, GameObject prefab)
    {
        // The prefab is handed to the list and then taken out of the scene by Scena.Prefab, so the
        // template itself is never started, found by Trova or printed by screen; only copies made
        // with Instantiate enter the scene.
        InfinityScrollView l = Oggetto(nome, padre).AddComponent<InfinityScrollView>();
        l.prefab = prefab;
        Scena.Prefab(prefab);
        return l;
    }

    static Sprite Immagine(string nome)
    {
        // Every sprite gets a 64 by 64 texture, so the screen dump shows it as, for example,
        // [sprite lock 64x64].
        return new Sprite { name = nome, texture = new Texture2D(64, 64) };
    }

    static void Costruisci()
    {
        // Everything is built before Scena.Avvia, and AddComponent wakes components only once the
        // scene has started, so no Awake, OnEnable or Start runs while fields are still being
        // wired; gameManagerMixTube and ChannelSearch share one root object.
        var gm = Oggetto("gameManagerMixTube", null).AddComponent<gameManagerMixTube>();
        gm.gameObject.AddComponent<ChannelSearch>();
        var rl = Oggetto("riempiLista", null).AddComponent<RiempiListaRisultati>();
        gm.riempiLista = rl;
        // The canvas is 720 by 1280, centred at (360, 640), the middle of a 720 by 1280 screen as
        // Screen reports it.
        GameObject canvas = rl.CanvasGenerale = Oggetto("CanvasGenerale", null, true, 360f, 640f, 720f, 1280f);
        // CanvasVideoFull starts inactive and holds only a button for aumentaDiminuisciVideo, the
        // same method that is also bound on panelVideoTube.
        rl.CanvasVideoFull = Oggetto("CanvasVideoFull", null, false);
        Bottone("aumentaDiminuisciVideo", rl.CanvasVideoFull, rl.aumentaDiminuisciVideo);
        // Both video players are inactive roots outside the canvas; playerTube2 sits 15 units to
        // the right of playerTube at the same height.
        rl.playerTube = Oggetto("playerTube", null, false, 0f, 5.75f);
        rl.playerTube.AddComponent<MediaPlayerCtrl>();
        rl.playerTube2 = Oggetto("playerTube2", null, false, 15f, 5.75f);
        rl.playerTube2.AddComponent<MediaPlayerCtrl>();

        // schermata principale: i bottoni partono fuori e setInit li porta dentro
        gm.imgMixTube = Oggetto("imgMixTube", canvas, true, 360f, 640f);
        gm.imgMixTube.AddComponent<Image>();
        // Trova finds metroW by its name alone even though it sits inside areaRicerca, because a
        // name segment searches a whole subtree.
        gm.metroW = Oggetto("metroW", Oggetto("areaRicerca", canvas, true, 360f, 640f, 720f, 1100f), true, 400f, 1080f, 560f, 80f);
        Oggetto("puntoRicerca", gm.metroW, true, 80f, 1080f);
        gm.metroW2 = Oggetto("metroW2", canvas, true, 360f, 600f, 680f, 1000f);
        gm.hintPanel = (RectTransform)Oggetto("hintPanel", canvas, true, 360f, 90f, 600f, 90f).transform;
        gm.ricercaBt = Bottone("ricercaBt", canvas, gm.setSearch).gameObject;
        // 1480 is 200 above the canvas top at 1280, and playBt's -200 is 200 below its bottom, so
        // both buttons start off the screen.
        gm.ricercaBt.transform.position = new Vector3(360f, 1480f);
        gm.playBt = Bottone("playBt", canvas, gm.mostraListaPlaylist).gameObject;
        gm.playBt.transform.position = new Vector3(360f, -200f);
        gm.lockButton = Bottone("lockButton", canvas, gm.setLock).gameObject;
        gm.lockButton.transform.position = new Vector3(640f, 1220f);
        // The lock button's own Image shows the lock state: it starts on the unlock sprite, and
        // lockImg is kept beside sblockImg for the other state.
        gm.imageLock = gm.lockButton.GetComponent<Image>();
        gm.imageLock.sprite = gm.sblockImg = Immagine("unlock");
        gm.lockImg = Immagine("lock");
        gm.menuButton = Bottone("menuButton", canvas, gm.mostraMenuMain).gameObject;
        gm.menuButton.transform.position = new Vector3(80f, 1220f);
        InputField search = Campo("searchInput", canvas, false);
        ((RectTransform)search.transform).sizeDelta = new Vector2(80f, 80f);
        // Each change of the search text calls cambioParole; the new string is dropped, so
        // cambioParole has to read the field itself.
        search.onValueChanged.AddListener(s => gm.cambioParole());
        gm.searchInput = search.gameObject;
        gm.panelScrittaMain = Oggetto("panelScrittaMain", canvas, false);
        Testo("MixTube", gm.panelScrittaMain, "MixTube");
        GameObject scritte = Oggetto("scritte", gm.panelScrittaMain);
        Testo("scrittaRicerca", scritte, "SEARCH");
        Testo("scrittaPlaylist", scritte, "PLAYLIST");
        gm.panelScrittaMain.AddComponent<panelMainScritte>();
        gm.panelLock = Oggetto("panelLock", canvas, false);
        gm.panelLock.AddComponent<Image>().sprite = Immagine("panelLock");
        gm.frecciaNoLogin = Oggetto("frecciaNoLogin", canvas, false);
        gm.frecciaNoLogin.AddComponent<Image>().sprite = Immagine("frecciaNoLogin");
        gm.testoInfoMovimento = Testo("testoInfoMovimento", canvas);
        gm.testoInfoMovimento.gameObject.SetActive(false);
        rl.imageNascosta = Oggetto("imageNascosta", canvas, true, 360f, 1000f);
        rl.imageNascosta.AddComponent<Image>();

        // risultati della ricerca e delle playlist
        gm.panelRisultati = Oggetto("panelRisultati", canvas, false);
        // The result item template is a root object with an Image and a Button, and its child
        // buttons have no listeners yet; Lista below turns the whole tree into a prefab, and
        // rl.prefsRis points at that same template.
        GameObject ris = Oggetto("ResultYtScrollItem", null);
        ris.AddComponent<Image>();
        ris.AddComponent<Button>();
        var itemRis = ris.AddComponent<ResultYtScrollItem>();
        itemRis.text = Testo("text", ris);
        itemRis.thumb = Oggetto("thumb", ris).AddComponent<Image>();
        itemRis.btAdd = Bottone("btAdd", ris, null);
        itemRis.btSu = Bottone("btSu", ris, null);
        itemRis.btGiu = Bottone("btGiu", ris, null);
        itemRis.btRimuovi = Bottone("btRimuovi", ris, null);
        rl.prefsRis = ris;
        rl.scrollResYT = Lista("scrollResYT", gm.panelRisultati, ris);
        // The Image of the results' close button is kept as imgCloseRisultati with the close
        // sprite; spriteBack is kept aside for that same Image.
        gm.imgCloseRisultati = Bottone("cancelSearch", gm.panelRisultati, gm.cancelSearch).GetComponent<Image>();
        gm.imgCloseRisultati.sprite = gm.spriteClose = Immagine("close");
        gm.spriteBack = Immagine("back");

        // il video
        gm.panelVideoTube = Oggetto("panelVideoTube", canvas, false);
        // tempoCanzone is a bare label that no field points to, unlike tempoCanzoneAttuale next to
        // it.
        Testo("tempoCanzone", gm.panelVideoTube);
        rl.titoloCanzoneAttuale = Testo("titoloCanzoneAttuale", gm.panelVideoTube);
        rl.tempoCanzoneAttuale = Testo("tempoCanzoneAttuale", gm.panelVideoTube);
        rl.scriptBar = Oggetto("seekBar", gm.panelVideoTube).AddComponent<SeekBarCtrl>();
        // Each button is named after its method, so here the command click stopOrPlay presses
        // rl.stopOrPlay and click cancelVideo presses gm.cancelVideo.
        foreach (UnityAction a in new UnityAction[] { rl.stopOrPlay, rl.setTempoInit, rl.setTempoFine, rl.aumentaDiminuisciVideo, rl.cercaTesto, gm.cancelVideo })
        {
            Bottone(a.Method.Name, gm.panelVideoTube, a);
        }
        gm.btAddSong = Bottone("btAddSong", gm.panelVideoTube, gm.addSongNowSong).gameObject;

        // le playlist
        gm.panelListaPl = Oggetto("panelListaPl", canvas, false);
        Oggetto("sfondo", gm.panelListaPl).AddComponent<Image>();
        // The fields of the template's item point into the template; Instantiate rewires such
        // fields to the matching objects of each copy.
        GameObject pl = Oggetto("PlaylistScrollItem", null);
        pl.AddComponent<Image>();
        pl.AddComponent<Button>();
        var itemPl = pl.AddComponent<PlaylistScrollItem>();
        itemPl.text = Testo("text", pl);
        itemPl.textInfo = Testo("textInfo", pl);
        Bottone("cancellaPl", pl, itemPl.cancellaPl);
        gm.ScrollPlaylist = Lista("ScrollPlaylist", gm.panelListaPl, pl);
        // The tag lets GameObject.FindGameObjectWithTag("scrollPl") return this list while it is
        // active.
        gm.ScrollPlaylist.gameObject.tag = "scrollPl";
        // The row for a new playlist is a live child of panelListaPl, not a template, so it exists
        // once and is not repeated by the list.
        var add = Oggetto("PlaylistScrollItemAdd", gm.panelListaPl).AddComponent<PlaylistScrollItemAdd>();
        add.nomePlaylist = Campo("inputNomePlaylist", add.gameObject, true, "nomePlaylist").textComponent;
        Bottone("aggiungiPlaylist", add.gameObject, add.aggiungiPlaylist);
        // The close button of the playlist list is kept so that the playlist menu built next can
        // hold it as buttonClose.
        Button chiudiLista = Bottone("buttonClose", gm.panelListaPl, gm.chiudiListaPlaylist);

        // menu della playlist
        var menu = rl.menuPlaylistMixTube = Oggetto("menuPlaylistMixTube", canvas, false).AddComponent<MenuPlaylist>();
        GameObject m = menu.gameObject;
        menu.gmMixtube = gm;
        menu.buttonClose = chiudiLista;
        menu.targeBt = Oggetto("targeBt", m, true, 600f, 1100f);
        // The INTRO toggle calls setTime and the PUBLIC toggle calls setPublic; both print as [on]
        // or [off] and are driven by set PATH on|off.
        menu.togTime = Interruttore("togTime", m, "INTRO", menu.setTime);
        menu.panelTime = Oggetto("panelTime", m, false);
        menu.TextTempoInserito = Campo("TextTempoInserito", menu.panelTime);
        // The entered time is checked only when editing ends, which the type command causes by
        // invoking onEndEdit after it sets the text.
        menu.TextTempoInserito.onEndEdit.AddListener(s => menu.controlloValoreInserito());
        menu.togPublic = Interruttore("togPublic", m, "PUBLIC", menu.setPublic);
        menu.cacheText = Testo("cacheText", m);
        // These four buttons are named savePlaylist, cancellaPlaylist, SaveStore and
        // CancellaCache, after their methods.
        foreach (UnityAction a in new UnityAction[] { menu.savePlaylist, menu.cancellaPlaylist, menu.SaveStore, menu.CancellaCache })
        {
            Bottone(a.Method.Name, m, a);
        }
        // panelDown is parented to the canvas, not to the menu, so it can be active while the menu
        // is hidden.
        menu.panelDown = Oggetto("panelDown", canvas, false);
        var scritta = menu.panelDown.AddComponent<scrittaDinamica>();
        scritta.menuPl = menu;
        scritta.textSc = Testo("textSc", menu.panelDown, "DOWNLOAD");
        scritta.textTitoloCanz = Testo("textTitoloCanz", menu.panelDown);
        Bottone("chiudiTutto", menu.panelDown, menu.chiudiTutto);

        // suggerimenti da Discogs
        gm.panelSuggerimentoArtista = Oggetto("panelSuggerimentoArtista", canvas, false);
        gm.panelSuggerimentoArtista.AddComponent<Image>();
        var sugg = gm.panelSuggerimentoArtista.AddComponent<ScriptSuggerimentoCanzoni>();
        // The suggestion item template has a Button but no Image, and btSearch is bound to the
        // template's own ricerca.
        GameObject sg = Oggetto("itemSuggerimentiCanzoni", null);
        sg.AddComponent<Button>();
        var itemS = sg.AddComponent<itemSuggerimentiCanzoni>();
        itemS.text = Testo("text", sg);
        itemS.textCanzoni = Testo("textCanzoni", sg);
        itemS.avatar = Oggetto("avatar", sg).AddComponent<Image>();
        itemS.btSearch = Bottone("btSearch", sg, itemS.ricerca);
        sugg.scrollSuggerimenti = Lista("scrollSuggerimenti", gm.panelSuggerimentoArtista, sg);
        Bottone("chiudiSuggerimentiCanzoni", gm.panelSuggerimentoArtista, gm.chiudiSuggerimentiCanzoni);

        // menu principale e account
        gm.panelMenuMain = Oggetto("panelMenuMain", canvas, false);
        Oggetto("sfondo", gm.panelMenuMain).AddComponent<Image>();
        gm.dpQuality = Oggetto("dpQuality", gm.panelMenuMain).AddComponent<Dropdown>();
        // The chosen index is dropped, so setQuality has to read dpQuality.value; the command set
        // dpQuality N changes that value.
        gm.dpQuality.onValueChanged.AddListener(v => gm.setQuality());
        gm.panelRegistrazioneMenu = Oggetto("panelRegistrazioneMenu", gm.panelMenuMain);
        gm.emailLogin = Campo("emailLogin", gm.panelRegistrazioneMenu);
        // The password field and btLogin start hidden, so at first only emailLogin, btRecover and
        // Login show in this panel.
        gm.inputPassword = Campo("inputPassword", gm.panelRegistrazioneMenu, false);
        gm.btLogin = Bottone("btLogin", gm.panelRegistrazioneMenu, gm.SaveUser, false);
        gm.btRecover = Bottone("btRecover", gm.panelRegistrazioneMenu, gm.ShowLogin);
        Bottone("Login", gm.panelRegistrazioneMenu, gm.Login);
        gm.testoLogin = Testo("testoLogin", gm.panelMenuMain);
        gm.panelRegistratoMenu = Oggetto("panelRegistratoMenu", gm.panelMenuMain, false);
        Testo("account", gm.panelRegistratoMenu);
        Testo("password", gm.panelRegistratoMenu);
        Bottone("LogOut", gm.panelRegistratoMenu, gm.LogOut);
        Bottone("chiudiMenuMain", gm.panelMenuMain, gm.chiudiMenuMain);

        // testi delle canzoni, uscita, dialoghi
        gm.panelTesti = Oggetto("panelTesti", canvas, false);
        gm.scrollTesti = Oggetto("scrollTesti", gm.panelTesti).AddComponent<ScrollRect>();
        gm.testoTesti = Testo("testoTesti", gm.scrollTesti.gameObject);
        Bottone("chiudiDialogTesti", gm.panelTesti, gm.chiudiDialogTesti);
        gm.panelEsci = Oggetto("panelEsci", canvas, false);
        Testo("domanda", gm.panelEsci, "EXIT?");
        Bottone("EscidaApp", gm.panelEsci, gm.EscidaApp);
        Bottone("chiudiPanelEsci", gm.panelEsci, gm.chiudiPanelEsci);
        gm.panelInfo = Oggetto("panelInfo", canvas, false).AddComponent<panelInfoScript>();
        gm.panelInfo.testo = Testo("testo", gm.panelInfo.gameObject);
        Bottone("chiudiPanel", gm.panelInfo.gameObject, gm.panelInfo.chiudiPanel);
        gm.infoPanel = Oggetto("infoPanel", canvas, false).AddComponent<setInfo>();
        // textM is a TextMeshProUGUI; Schermo prints its text when the object has no Text.
        gm.infoPanel.textM = Oggetto("textM", gm.infoPanel.gameObject).AddComponent<TextMeshProUGUI>();
        gm.pannelloDialoginfo = Oggetto("pannelloDialoginfo", canvas, false).AddComponent<panelDialogComunicazioni>();
        gm.pannelloDialoginfo.imageLoading = Oggetto("imageLoading", gm.pannelloDialoginfo.gameObject).AddComponent<Image>();
        gm.pannelloDialoginfo.textInfo = Testo("textInfo", gm.pannelloDialoginfo.gameObject);
        for (int i = 0; i < 4; i++)
        {
            // This makes a 2 by 2 grid: i % 2 picks the column and i / 2 the row, so i = 3 gives x
            // = 260 + 200 = 460 and y = 690 - 100 = 590.
            gm.pannelliDialogInfo.Add(Oggetto("dialogInfo" + i, canvas, false, 260f + i % 2 * 200f, 690f - i / 2 * 100f));
        }
        // The hint template needs its Text as child 0, because hintPanelScript reads
        // transform.GetChild(0) for the words it passes to settaparole; it then leaves the scene
        // like the list templates.
        gm.PREFS_hintPanel = Oggetto("PREFS_hintPanel", null);
        gm.PREFS_hintPanel.AddComponent<Image>();
        gm.PREFS_hintPanel.AddComponent<Button>();
        gm.PREFS_hintPanel.AddComponent<hintPanelScript>();
        Testo("Text", gm.PREFS_hintPanel);
        Scena.Prefab(gm.PREFS_hintPanel);
    }

    // un nome cerca il primo oggetto attivo con quel nome dentro il precedente; un numero prende il figlio
    static GameObject Trova(string via)
    {
        // The roots are copied to a list first. After each segment, dove holds only the object
        // just found, so the next name is searched in that object's subtree, the object included;
        // panelVideoTube/0, for example, finds the active panelVideoTube anywhere and then its
        // first child, the tempoCanzone label.
        IEnumerable<GameObject> dove = Scena.Radici.ToList();
        GameObject g = null;
        foreach (string nome in via.Split('/'))
        {
            int n;
            // A numeric first segment has no object yet and gives not found; a child picked by
            // number may be inactive, unlike one picked by name.
            g = int.TryParse(nome, out n) ? (g != null && n < g.transform.childCount ? g.transform.GetChild(n).gameObject : null) : dove.SelectMany(Albero).FirstOrDefault(o => o.name == nome && o.activeInHierarchy);
            if (g == null)
            {
                Console.WriteLine("not found: " + via);
                return null;
            }
            dove = new[] { g };
        }
        return g;
    }

    static IEnumerable<GameObject> Albero(GameObject g)
    {
        // This is a pre-order walk: the object first, then each child's subtree in child order, so
        // FirstOrDefault in Trova takes the first match met depth-first, not the shallowest.
        return new[] { g }.Concat(Enumerable.Range(0, g.transform.childCount).SelectMany(i => Albero(g.transform.GetChild(i).gameObject)));
    }

    static void Schermo(GameObject g, string via)
    {
        // An inactive object hides its whole subtree, because none of its children can be active
        // in the hierarchy.
        if (!g.activeInHierarchy)
        {
            return;
        }
        // The path grows one name per level, as in CanvasGenerale/panelVideoTube/stopOrPlay.
        via += g.name;
        string testo = g.GetComponent<Text>()?.text ?? g.GetComponent<TextMeshProUGUI>()?.text;
        Toggle t = g.GetComponent<Toggle>();
        Dropdown d = g.GetComponent<Dropdown>();
        Sprite s = g.GetComponent<Image>()?.sprite;
        // One label is picked by priority: toggle state, dropdown index, image sprite, [button],
        // [input], then the text found above. So lockButton prints as CanvasGenerale/lockButton:
        // [sprite unlock 64x64], not [button].
        testo = t != null ? (t.isOn ? "[on]" : "[off]") : d != null ? "[" + d.value + "]" : s != null ? "[sprite " + s.name + " " + s.texture.width + "x" + s.texture.height + "]"
            : g.GetComponent<Button>() != null ? "[button]" : g.GetComponent<InputField>() != null ? "[input]" : testo;
        if (!string.IsNullOrEmpty(testo))
        {
            // Newlines are escaped so that each object takes one output line; objects with an
            // empty label print nothing, but their children are still visited.
            Console.WriteLine(via + ": " + testo.Replace("\n", "\\n"));
        }
        for (int i = 0; i < g.transform.childCount; i++)
        {
            Schermo(g.transform.GetChild(i).gameObject, via + "/");
        }
    }

    static void Comando(string riga)
    {
        // At most three parts: the command, the path and the rest, so text after the path keeps
        // its spaces; type searchInput a b c gives the path searchInput and the text a b c.
        string[] p = riga.Trim().Split(new[] { ' ' }, 3);
        string testo = p.Length > 2 ? p[2] : string.Empty;
        // For key and wait, p[1] is a key name or a number, not a path, so no lookup is made; with
        // no path, g stays null and the object commands do nothing.
        GameObject g = p.Length > 1 && p[0] != "key" && p[0] != "wait" ? Trova(p[1]) : null;
        switch (p[0])
        {
            case "click":
                g?.GetComponent<Button>()?.onClick.Invoke();
                // Objects that react through an EventTrigger get a pointer click too; an object
                // with both components gets both.
                g?.GetComponent<EventTrigger>()?.OnPointerClick(new PointerEventData());
                break;
            case "type":
                if (g != null)
                {
                    // The text is set before onEndEdit fires, so listeners that read the field see
                    // the new value; an object without an InputField throws here, and Main logs
                    // the exception.
                    g.GetComponent<InputField>().text = testo;
                    g.GetComponent<InputField>().onEndEdit.Invoke(testo);
                }
                break;
            case "set":
                if (g?.GetComponent<Toggle>() != null)
                {
                    // Any text other than on turns the toggle off; an object without a Toggle is
                    // treated as a Dropdown, and testo must then be an integer index.
                    g.GetComponent<Toggle>().isOn = testo == "on";
                }
                else if (g != null)
                {
                    g.GetComponent<Dropdown>().value = int.Parse(testo);
                }
                break;
            case "key":
                // The name must match a KeyCode member; Input.Premi makes GetKeyUp true during the
                // following frame only, so scripts see it on the next frame that runs.
                Input.Premi((KeyCode)Enum.Parse(typeof(KeyCode), p[1]));
                break;
            case "wait":
                // The invariant culture keeps the dot as the decimal separator on any system
                // locale; frames then run in real time for that many seconds, and at least one
                // always runs.
                Scena.Esegui(double.Parse(p[1], CultureInfo.InvariantCulture));
                break;
            case "screen":
                foreach (GameObject r in Scena.Radici.ToList())
                {
                    Schermo(r, string.Empty);
                }
                // The blank line ends each dump, so consecutive screen outputs can be told apart.
                Console.WriteLine();
                break;
            case "quit":
                Application.Quit();
                break;
            // A blank or whitespace-only line trims to empty, and Split then gives a single empty
            // part.
            case "":
                break;
            default:
                Console.WriteLine("commands: click PATH, type PATH TEXT, set PATH on|off|N, key Escape, wait SECONDS, screen, quit");
                break;
        }
    }

    static void Main()
    {
        Costruisci();
        Scena.Avvia();
        var comandi = new BlockingCollection<string>();
        // Console.ReadLine blocks, so input is read on a background thread and queued; only the
        // main thread touches the scene, between frames.
        new Thread(() =>
        {
            string riga;
            while ((riga = Console.ReadLine()) != null)
            {
                comandi.Add(riga);
            }
            // End of input queues quit, so a script piped in ends the program after its last
            // command.
            comandi.Add("quit");
        }) { IsBackground = true }.Start();
        while (true)
        {
            string riga;
            // TryTake does not wait: at most one command runs per pass, and a frame runs even when
            // nothing is queued, so coroutines, downloads and tweens go on while idle.
            if (comandi.TryTake(out riga))
            {
                try
                {
                    Comando(riga);
                }
                catch (Exception e)
                {
                    // A failing command is logged to standard error and the loop goes on.
                    Debug.Log(e);
                }
                Console.Out.Flush();
            }
            // Esegui(0) runs exactly one frame and then sleeps about 15 ms, which paces this loop.
            Scena.Esegui(0);
        }
    }
}
