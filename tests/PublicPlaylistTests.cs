/*
 * Two App instances, each signed up under a new name, check sharing between users. The first
 * creates a playlist with one song and waits until App.Pubbliche reports it. The second finds it
 * in search, opens it, plays its song and steps back. A second class checks that the intro-time
 * toggle and value, and the public toggle after sign-up, survive reopening the menu and a new App
 * built on the same Dati.
 */
using System;
using System.Linq;
using Xunit;

public class PublicPlaylistTests
{
    [Fact]
    public void AnotherUsersPublicPlaylistIsListedOpenedPlayedAndLeftWithBack()
    {
        // A random six-character suffix keeps the name from matching playlists left by other runs.
        string nome = "Shared" + Guid.NewGuid().ToString("N").Substring(0, 6);
        using (var a = new App())
        {
            a.SignUp(App.NuovoNome());
            a.Do("click playBt", "type inputNomePlaylist " + nome, "click aggiungiPlaylist", "click buttonClose");
            a.OpenSearch();
            a.Do("type searchInput iron petals", "click ricercaBt");
            a.WaitFor("ResultYtScrollItem(Clone)/text: Nova Sable - Iron Petals");
            a.Do("click scrollResYT/0/btAdd", "click ScrollPlaylist/0");
            // The server entry must have this nome, and its blob text must contain the added song
            // title.
            a.WaitUntil(s => App.Pubbliche().Any(p => (string)p["nome"] == nome && ((string)p["blob"]).Contains("Iron Petals")), "public on the server");
        }
        using (var b = new App())
        {
            b.SignUp(App.NuovoNome());
            b.OpenSearch();
            var righe = b.WaitFor("ResultYtScrollItem(Clone)/text: " + nome).Split('\n').Where(r => r.Contains("ResultYtScrollItem(Clone)/text:")).ToList();
            // The click index is the position, among result rows only, of the row whose text ends
            // with the exact name.
            b.Do("click scrollResYT/" + righe.FindIndex(r => r.EndsWith(": " + nome)));
            // The cancelSearch sprite tells the states apart: back inside an opened playlist,
            // close once the list is shown again.
            b.WaitFor("ResultYtScrollItem(Clone)/text: Nova Sable - Iron Petals", "cancelSearch: [sprite back");
            b.Do("click scrollResYT/0");
            b.WaitFor("titoloCanzoneAttuale: Nova Sable - Iron Petals", "tempoCanzoneAttuale: 0:01/0:12");
            b.Do("click cancelSearch");
            b.WaitFor("ResultYtScrollItem(Clone)/text: " + nome, "cancelSearch: [sprite close");
        }
    }
}

public class PlaylistMenuTests
{
    [Fact]
    public void IntroTimeAndPublicTogglesAreKept()
    {
        string dati;
        using (var app = new App())
        {
            dati = app.Dati;
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt", "type inputNomePlaylist Rock", "click aggiungiPlaylist", "click ScrollPlaylist/0/cancellaPl");
            string s = app.WaitFor("menuPlaylistMixTube/togTime: [off]", "menuPlaylistMixTube/cacheText: Cache 0/0");
            // Before sign-up the menu has no public toggle; it is expected further down, after
            // SignUp.
            Assert.DoesNotContain("togPublic", s);
            app.Do("set togTime on", "type TextTempoInserito 4.5");
            app.WaitFor("menuPlaylistMixTube/panelTime/TextTempoInserito/Text: 4.5");
            app.Do("set togTime off");
            Assert.DoesNotContain("panelTime", app.Screen());
            app.Do("set togTime on");
        }
        using (var app = new App(dati))
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt", "click ScrollPlaylist/0/cancellaPl");
            app.WaitFor("togTime: [on]", "panelTime/TextTempoInserito/Text: 4.5");
            // A non-numeric time is typed; after closing and reopening the menu the field shows 1.
            app.Do("type TextTempoInserito soon", "click buttonClose", "click ScrollPlaylist/0/cancellaPl");
            app.WaitFor("panelTime/TextTempoInserito/Text: 1");
            app.Do("click buttonClose");
            string nome = App.NuovoNome();
            app.SignUp(nome);
            app.Do("click playBt", "click ScrollPlaylist/0/cancellaPl");
            app.WaitFor("togPublic: [on]");
            app.Do("set togPublic off", "click buttonClose", "click ScrollPlaylist/0/cancellaPl");
            app.WaitFor("togPublic: [off]");
        }
    }
}
