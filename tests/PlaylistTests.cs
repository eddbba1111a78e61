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
            app.Do("click playBt", "type inputNomePlaylist Rock", "click aggiungiPlaylist", "type inputNomePlaylist Ro", "click aggiungiPlaylist");
            string s = app.WaitFor("ScrollPlaylist/PlaylistScrollItem(Clone)/text: Rock", "textInfo: songs: 0");
            Assert.Single(s.Split('\n'), r => r.Contains("PlaylistScrollItem(Clone)/text:"));
        }
        using (var app = new App(dati))
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt");
            app.WaitFor("PlaylistScrollItem(Clone)/text: Rock");
            app.Do("click ScrollPlaylist/0/cancellaPl", "click cancellaPlaylist");
            Assert.DoesNotContain("PlaylistScrollItem(Clone)", app.Screen());
        }
    }
}
