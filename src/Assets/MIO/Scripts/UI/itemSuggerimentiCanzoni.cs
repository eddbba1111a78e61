/*
 * Fills one recycled row of an infinity scroll list of music suggestions, based on the shared
 * ScriptSuggerimentoCanzoni.Instance state: artista, album or canzoni. The scroll view calls
 * Reload with a row index. Reload picks which child widgets to show and sets the label. For
 * artists and albums it also starts a coroutine that downloads a thumbnail into the avatar. Start
 * wires a click on the row's own Button to OnClickItem, which asks the shared instance to go one
 * level deeper. When the active list is empty, the row shows only a "NO RESULT" label.
 */
using System.Collections;
using System.Collections.Generic;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

public class itemSuggerimentiCanzoni : InfinityBaseItem {

    /// <summary>
    /// Shows the artist or album name; in the canzoni state textCanzoni shows the song instead and
    /// this label is hidden.
    /// </summary>
    public Text text;
    public Text textCanzoni;
    public Image avatar;
    public Button btSearch;
    public override void Reload(InfinityScrollView _infinity, int _index) {
        base.Reload(_infinity, _index);
        // Rows are reused for other indexes, so a thumbnail download started for an earlier index
        // is stopped here and cannot replace the avatar of the new one.
        StopAllCoroutines();

        switch (ScriptSuggerimentoCanzoni.Instance.statoAttuale) {
            case ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.artista: {
                    textCanzoni.gameObject.SetActive(false);
                    // With zero artists the row becomes a plain "NO RESULT" label and returns
                    // before reading any element.
                    if (ScriptSuggerimentoCanzoni.Instance.listaArtisti.Count == 0) {
                        btSearch.gameObject.SetActive(false);
                        avatar.gameObject.SetActive(false);
                        text.gameObject.SetActive(true);
                        text.text = "NO RESULT";
                        return;
                    }
                    else {
                        text.gameObject.SetActive(true);
                        btSearch.gameObject.SetActive(true);
                        avatar.gameObject.SetActive(true);
                    }

                    // If the index is outside the artist list, the row keeps whatever label and
                    // image it already had.
                    if (_index >= 0 && _index < ScriptSuggerimentoCanzoni.Instance.listaArtisti.Count) {

                        Assets.MIO.Scripts.Model.ArtistaDiscogs artista = ScriptSuggerimentoCanzoni.Instance.listaArtisti[_index];
                        text.text = artista.nome;
                        try {

                            StartCoroutine(DownloadThumbs(artista.urlImg, avatar));
                        }

                        catch {

                        }
                    }


                    break;
                }
            case ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.album: {
                    textCanzoni.gameObject.SetActive(false);
                    // Same empty-list handling as the artist case, this time for the album list.
                    if (ScriptSuggerimentoCanzoni.Instance.listaAlbum.Count == 0) {
                        btSearch.gameObject.SetActive(false);
                        avatar.gameObject.SetActive(false);
                        text.gameObject.SetActive(true);
                        text.text = "NO RESULT";
                        return;
                    }
                    else {
                        text.gameObject.SetActive(true);
                        btSearch.gameObject.SetActive(true);
                        avatar.gameObject.SetActive(true);
                    }

                    Assets.MIO.Scripts.Model.AlbumDiscogs album = ScriptSuggerimentoCanzoni.Instance.listaAlbum[_index];
                    text.text = album.nome;
                    try {

                        StartCoroutine(DownloadThumbs(album.urlImg, avatar));
                    }

                    catch {

                    }
                    break;
                }
            case ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.canzoni: {
                    if (ScriptSuggerimentoCanzoni.Instance.listaCanzoni.Count == 0) {
                        textCanzoni.gameObject.SetActive(false);
                        btSearch.gameObject.SetActive(false);
                        avatar.gameObject.SetActive(false);
                        text.gameObject.SetActive(true);
                        text.text = "NO RESULT";
                        return;
                    }
                    else {
                        // Song rows show only textCanzoni and the search button; no avatar or
                        // thumbnail is used.
                        textCanzoni.gameObject.SetActive(true);
                        text.gameObject.SetActive(false);
                        btSearch.gameObject.SetActive(true);
                        avatar.gameObject.SetActive(false);


                    }
                    textCanzoni.text = ScriptSuggerimentoCanzoni.Instance.listaCanzoni[_index];
                    break;
                }
            default:
                break;
        }

    }
    /// <summary>
    /// Searches with the visible label: in the artista state the name goes to ricercaArtista, and
    /// in both other states the shown text goes to ricercaDaAlbum.
    /// </summary>
    public void ricerca() {
        if (ScriptSuggerimentoCanzoni.Instance.statoAttuale == ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.artista)
            ScriptSuggerimentoCanzoni.Instance.ricercaArtista(text.text);
        else if (ScriptSuggerimentoCanzoni.Instance.statoAttuale == ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.album)
            ScriptSuggerimentoCanzoni.Instance.ricercaDaAlbum(text.text);
        else if (ScriptSuggerimentoCanzoni.Instance.statoAttuale == ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.canzoni)
            ScriptSuggerimentoCanzoni.Instance.ricercaDaAlbum(textCanzoni.text);
    }
    /// <summary>
    /// Waits for the WWW request, then loads the downloaded bytes into a texture and wraps it in a
    /// sprite with a centred pivot at 100 pixels per unit; LoadImageIntoTexture replaces the
    /// 100x100 starting size with the image's own size.
    /// </summary>
    public IEnumerator DownloadThumbs(string url, Image img) {
        if (img != null) {
            WWW www = new WWW(url);
            yield return www;
            Texture2D thumbs = new Texture2D(100, 100);

            www.LoadImageIntoTexture(thumbs);
            // Checked again after the yield because the Image can be destroyed while the download
            // is in progress.
            if (img != null) {
                img.sprite = Sprite.Create(thumbs, new Rect(0.0f, 0.0f, thumbs.width, thumbs.height), new Vector2(0.5f, 0.5f), 100.0f);
            }
        }
    }
    /// <summary>
    /// Index comes from the base item and was set by Reload. The three checks are separate ifs, so
    /// statoAttuale is read again after each call.
    /// </summary>
    public void OnClickItem() {
        print("STI CAZZ");
        if (ScriptSuggerimentoCanzoni.Instance.statoAttuale == ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.artista) {
            if (ScriptSuggerimentoCanzoni.Instance.listaArtisti.Count == 0)
                return;
            ScriptSuggerimentoCanzoni.Instance.cercaAlbum(Index);
        }

        if (ScriptSuggerimentoCanzoni.Instance.statoAttuale == ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.album) {
            if (ScriptSuggerimentoCanzoni.Instance.listaAlbum.Count == 0)
                return;
            ScriptSuggerimentoCanzoni.Instance.cercaCanzoni(Index);

        }

        if (ScriptSuggerimentoCanzoni.Instance.statoAttuale == ScriptSuggerimentoCanzoni.statiSuggerimentoCanzoni.canzoni) {
            if (ScriptSuggerimentoCanzoni.Instance.listaCanzoni.Count == 0)
                return;
            ricerca();

        }
    }
    // Use this for initialization
    void Start() {
        // If this GameObject has no Button, no click listener is added.
        var button = GetComponent<Button>();
        if (null != button) {
            button.onClick.AddListener(() => { OnClickItem(); });
        }

    }

    // Update is called once per frame
    void Update() {

    }
}
