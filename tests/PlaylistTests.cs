/*
 * Drives the app through App to check playlists. Names are created, then read again by a second
 * App built with the first one's Dati, and one is deleted from its menu. Songs taken from search
 * results are added, reordered and removed.
 */
using System;
using Xunit;

public class PlaylistTests
{
    [Fact]
    public void CreatedPlaylistsAreListedAcrossRunsAndDeletedFromTheirMenu()
    {
        string dati;
        using (var app = new App())
        {
            dati = app.Dati;
            app.WaitFor("panelScrittaMain");
            // Rock and then Ro are both submitted, yet the assertion below expects exactly one
            // listed playlist row.
            app.Do("click playBt", "type inputNomePlaylist Rock", "click aggiungiPlaylist", "type inputNomePlaylist Ro", "click aggiungiPlaylist");
            string s = app.WaitFor("ScrollPlaylist/PlaylistScrollItem(Clone)/text: Rock", "textInfo: songs: 0");
            Assert.Single(s.Split('\n'), r => r.Contains("PlaylistScrollItem(Clone)/text:"));
        }
        // Built with the first App's Dati, so this run is expected to list what the first one
        // stored.
        using (var app = new App(dati))
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt");
            app.WaitFor("PlaylistScrollItem(Clone)/text: Rock");
            // cancellaPl opens the first row's menu and cancellaPlaylist confirms the delete,
            // after which no playlist row may remain.
            app.Do("click ScrollPlaylist/0/cancellaPl", "click cancellaPlaylist");
            Assert.DoesNotContain("PlaylistScrollItem(Clone)", app.Screen());
        }
    }
}

public class PlaylistSongTests
{
    [Fact]
    public void SongsAddedFromResultsAreReorderedAndRemoved()
    {
        using (var app = new App())
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt", "type inputNomePlaylist Rock", "click aggiungiPlaylist", "click buttonClose");
            app.OpenSearch();
            app.Do("type searchInput lumen drift", "click ricercaBt");
            app.WaitFor("ResultYtScrollItem(Clone)/text: Lumen Drift - Paper Satellites");
            // Each btAdd is followed by a click on the first playlist, so results 0 and 1 both go
            // into Rock, in that order.
            app.Do("click scrollResYT/0/btAdd", "click ScrollPlaylist/0", "click scrollResYT/1/btAdd", "click ScrollPlaylist/0");
            app.Do("click cancelSearch");
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt", "click ScrollPlaylist/0");
            string glass = "ResultYtScrollItem(Clone)/text: Lumen Drift - Glass Harbor", paper = "ResultYtScrollItem(Clone)/text: Lumen Drift - Paper Satellites";
            app.WaitUntil(s => s.Contains(paper) && s.IndexOf(glass) >= 0 && s.IndexOf(glass) < s.IndexOf(paper), "added in order");
            // btSu on row 1 moves Paper Satellites above Glass Harbor, making it row 0, which
            // btRimuovi then removes.
            app.Do("click scrollResYT/1/btSu");
            string dopo = app.Screen();
            Assert.True(dopo.IndexOf(paper) < dopo.IndexOf(glass));
            app.Do("click scrollResYT/0/btRimuovi");
            Assert.DoesNotContain("Paper Satellites", app.Screen());
        }
    }
}
