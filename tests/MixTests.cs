using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

static class Canzone
{
    public const string Glass = "Lumen Drift - Glass Harbor (Official Video)", Amber = "Velvet Orchard - Amber Lanterns";

    /// <summary>
    /// Builds "Mixy" with Glass first and Amber second, the order the tests count on.
    /// </summary>
    public static void Due(App app)
    {
        app.CreaPlaylist("Mixy", "glass harbor", Glass, "amber lanterns", Amber);
    }

    // a data folder whose prefs hold one playlist of the songs given, as the app saves them
    public static string Dati(params ResultYt[] canzoni)
    {
        string dati = Path.Combine(Path.GetTempPath(), "mixtube-" + Guid.NewGuid());
        Directory.CreateDirectory(dati);
        // The prefs use the app's own format: listaplaylist holds name, "|*|", key and "|-|" for
        // each playlist, and the key holds each song's serializza() followed by "|s|", so two
        // songs give "a|s|b|s|".
        var prefs = new Dictionary<string, string> { { "listaplaylist", "Saved|*|g1|-|" }, { "g1", string.Concat(canzoni.Select(c => c.serializza() + "|s|")) } };
        File.WriteAllText(Path.Combine(dati, "PlayerPrefs.json"), JsonConvert.SerializeObject(prefs));
        return dati;
    }

    public static string Riga(string schermo, string campo)
    {
        // Returns the one line holding "campo:", or empty if there is none; SingleOrDefault throws
        // if two lines match.
        return schermo.Split('\n').SingleOrDefault(r => r.Contains(campo + ":")) ?? string.Empty;
    }
}

public class MixTests
{
    [Fact]
    public void NextSongFollowsAtTheEndAndTheFirstAfterTheLast()
    {
        using (var app = new App())
        {
            Canzone.Due(app);
            app.Do("click playBt", "click ScrollPlaylist/0");
            // Waiting for Amber, the second song, shows the whole playlist has loaded before row 0
            // is clicked.
            app.WaitFor("text: " + Canzone.Amber);
            app.Do("click scrollResYT/0");
            // Glass is seen near its end at 0:07 of 0:08, then Amber from 0:00, then Glass again
            // from 0:00 because Amber is the last song.
            app.WaitFor("titoloCanzoneAttuale: " + Canzone.Glass, "tempoCanzoneAttuale: 0:07/0:08");
            app.WaitFor("titoloCanzoneAttuale: " + Canzone.Amber, "tempoCanzoneAttuale: 0:00/0:10");
            app.WaitFor("titoloCanzoneAttuale: " + Canzone.Glass, "tempoCanzoneAttuale: 0:00/0:08");
        }
    }

    [Fact]
    public void SongEndingBeforeTheNextIsReadyGoesOnWithoutARestart()
    {
        // the start cut puts the preload of the next song 0.2 s before the end
        var iron = new ResultYt { id = "Zt4Hn8Wq1Ys", tumb = "t", titolo = "Nova Sable - Iron Petals", tempoInit = 0.15f, tempoInitS = 1800 };
        // Iron first, then Glass, written straight into the prefs, so no search is needed.
        using (var app = new App(Canzone.Dati(iron, new ResultYt { id = "a1B2c3D4e5F", tumb = "t", titolo = Canzone.Glass })))
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click playBt", "click ScrollPlaylist/0");
            app.WaitFor("text: " + Canzone.Glass);
            app.Do("click scrollResYT/0");
            // At 0:11 of 0:12 Iron is almost over; Glass then reaching 0:01 shows it went on, and
            // the log must not hold "DEVO RIFARE".
            app.WaitFor("titoloCanzoneAttuale: " + iron.titolo, "tempoCanzoneAttuale: 0:11/0:12");
            app.WaitFor("titoloCanzoneAttuale: " + Canzone.Glass, "tempoCanzoneAttuale: 0:01/0:08");
            Assert.DoesNotContain("DEVO RIFARE", app.Log);
        }
    }
}

public class IntroMixTests
{
    [Fact]
    public void WithIntroTheNextStartsTheIntroTimeBeforeTheEnd()
    {
        using (var app = new App())
        {
            Canzone.Due(app);
            // cancellaPl opens Mixy's settings, where togTime on with 3 sets a 3 s intro before
            // the playlist is reopened.
            app.Do("click playBt", "click ScrollPlaylist/0/cancellaPl", "set togTime on", "type TextTempoInserito 3", "click buttonClose", "click ScrollPlaylist/0");
            app.WaitFor("text: " + Canzone.Amber);
            app.Do("click scrollResYT/0");
            app.WaitFor("titoloCanzoneAttuale: " + Canzone.Glass, "tempoCanzoneAttuale: 0:02/0:08");
            string ultimo = null;
            // Keeps the last time line seen while Glass is the title, until Amber's title appears.
            app.WaitUntil(s =>
            {
                if (s.Contains("titoloCanzoneAttuale: " + Canzone.Glass))
                {
                    ultimo = Canzone.Riga(s, "tempoCanzoneAttuale");
                }
                return s.Contains("titoloCanzoneAttuale: " + Canzone.Amber);
            }, "the next song");
            // 3 s of intro: the last second seen of the first song, of 8, is the fifth at most
            Assert.InRange(int.Parse(ultimo.Substring(ultimo.LastIndexOf('/') - 2, 2)), 0, 5);
        }
    }
}

public class CacheTests
{
    [Fact]
    public void SongsAreCachedAtTheChosenQualityPlayFromTheirFileAndAreCleared()
    {
        using (var app = new App())
        {
            app.WaitFor("panelScrittaMain");
            // Quality option 1 is the one the file size check below relies on.
            app.Do("click menuButton", "set dpQuality 1", "click chiudiMenuMain");
            Canzone.Due(app);
            app.Do("click playBt", "click ScrollPlaylist/0/cancellaPl");
            // Neither song is stored yet, so the count starts at 0 of 2.
            app.WaitFor("cacheText: Cache 0/2");
            app.Do("click SaveStore");
            app.WaitFor("panelDown/chiudiTutto");
            // The download panel must be gone once both songs are stored.
            Assert.DoesNotContain("panelDown", app.WaitFor("cacheText: Cache 2/2"));
            // 360p: the stand-in's WAV has 7200 bytes a second
            Assert.Equal(8 * 7200 + 44, File.ReadAllBytes(app.Dati + "\\a1B2c3D4e5F").Length);
            app.Do("click buttonClose", "click ScrollPlaylist/0");
            app.WaitFor("text: " + Canzone.Amber);
            app.Do("click scrollResYT/1");
            app.WaitFor("titoloCanzoneAttuale: " + Canzone.Amber, "tempoCanzoneAttuale: 0:01/0:10");
            // Amber plays from its stored file, and the log line confirms it.
            Assert.Contains("CARICO VIDEO DA MEMORIA", app.Log);
            app.Do("click cancelVideo", "click cancelSearch");
            app.WaitFor("panelScrittaMain");
            // CancellaCache deletes the files, so the count falls back to 0 and Glass's file is
            // gone.
            app.Do("click playBt", "click ScrollPlaylist/0/cancellaPl", "click CancellaCache");
            app.WaitFor("cacheText: Cache 0/2");
            Assert.False(File.Exists(app.Dati + "\\a1B2c3D4e5F"));
            // A download started again and stopped at once with chiudiTutto must leave no download
            // panel.
            app.Do("click SaveStore", "click chiudiTutto");
            Assert.DoesNotContain("panelDown", app.Screen());
        }
    }

    [Fact]
    public void StoppedDownloadStartsAgainAndAVideoGoneFromYoutubeIsNotCounted()
    {
        // The first saved song is a video the server no longer has; the second is Glass.
        using (var app = new App(Canzone.Dati(new ResultYt { id = "Zz9Yy8Xx7Ww", tumb = "t", titolo = "Removed video" }, new ResultYt { id = "a1B2c3D4e5F", tumb = "t", titolo = Canzone.Glass })))
        {
            app.WaitFor("panelScrittaMain");
            // The download is started, stopped with chiudiTutto and started again, then must run
            // to the end.
            app.Do("click playBt", "click ScrollPlaylist/0/cancellaPl", "click SaveStore", "click chiudiTutto", "click SaveStore");
            app.WaitFor("panelDown/chiudiTutto");
            // Only Glass is stored, so the count is 1 of 2 and the missing video has no file.
            Assert.Contains("cacheText: Cache 1/2", app.WaitUntil(s => s.Contains("cacheText") && !s.Contains("panelDown"), "download done"));
            Assert.False(File.Exists(app.Dati + "\\Zz9Yy8Xx7Ww"));
        }
    }
}

public class LyricsTests
{
    /// <summary>
    /// Searches, plays the first result, waits for its title and then asks for its lyrics.
    /// </summary>
    static void Suona(App app, string ricerca, string titolo)
    {
        app.Do("type searchInput " + ricerca, "click ricercaBt");
        app.WaitFor("ResultYtScrollItem(Clone)/text: " + titolo);
        app.Do("click scrollResYT/0");
        app.WaitFor("titoloCanzoneAttuale: " + titolo);
        app.Do("click cercaTesto");
    }

    [Fact]
    public void LyricsFoundThroughGoogleOrBingAreShownAndClosed()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            Suona(app, "glass harbor", Canzone.Glass);
            app.WaitFor("panelTesti/scrollTesti/testoTesti: Boats of glass are sleeping in the bay");
            app.Do("click chiudiDialogTesti", "click cancelVideo");
            // Closing the lyrics and the video removes the lyrics panel from the screen.
            Assert.DoesNotContain("panelTesti", app.Screen());
            Suona(app, "amber lanterns", Canzone.Amber);
            app.WaitFor("testoTesti: Amber lanterns hanging from the trees");
        }
    }

    [Fact]
    public void SongWithNoLyricsAnywhereSaysNoResult()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            Suona(app, "iron petals", "Nova Sable - Iron Petals");
            // This song has no lyrics, so the info dialog reports NO RESULT.
            app.WaitFor("pannelloDialoginfo/textInfo: NO RESULT");
        }
    }
}

public class MenuTests
{
    [Fact]
    public void MenuLockQualityExitAndInfoDialogs()
    {
        string dati;
        using (var app = new App())
        {
            dati = app.Dati;
            app.WaitFor("panelScrittaMain");
            // Quality 2 is chosen in the first run and read back in the second, which reuses the
            // same data folder.
            app.Do("click menuButton", "set dpQuality 2", "click chiudiMenuMain");
            app.WaitUntil(s => !s.Contains("panelMenuMain"), "menu closed");
            // The lock button toggles: the first click shows the lock sprite and the lock panel,
            // the second the unlock sprite with no panel.
            app.Do("click lockButton");
            app.WaitFor("lockButton: [sprite lock", "panelLock: [sprite");
            app.Do("click lockButton");
            Assert.DoesNotContain("panelLock", app.WaitFor("lockButton: [sprite unlock"));
            app.Do("click playBt", "type inputNomePlaylist Info", "click aggiungiPlaylist");
            // Adding a playlist shows an info dialog that goes away by itself.
            app.WaitFor("pannelloDialoginfo/textInfo: ADD PLAYLIST");
            app.WaitUntil(s => !s.Contains("ADD PLAYLIST"), "info gone");
            // Escape asks EXIT?; here it is dismissed, while in the second run EscidaApp quits and
            // Ended waits up to 10 s for the process to end.
            app.Do("key Escape");
            app.WaitFor("panelEsci/domanda: EXIT?");
            app.Do("click chiudiPanelEsci");
            Assert.DoesNotContain("EXIT?", app.Screen());
        }
        using (var app = new App(dati))
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click menuButton");
            app.WaitFor("dpQuality: [2]");
            app.Do("key Escape");
            app.WaitFor("EXIT?");
            app.Do("click EscidaApp");
            Assert.True(app.Ended());
        }
    }
}
