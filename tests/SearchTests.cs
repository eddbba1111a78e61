/*
 * Drives the search panel through App. A two-word query gives rows with titles and thumbnails.
 * Typing brings hint panels; clicking one runs its search, and Escape clears hints before asking
 * to exit. Pressing search twice opens artist, album and track suggestions. A played result is
 * paused, given start and end cuts, and closed.
 */
using System.Linq;
using Xunit;

public class SearchTests
{
    [Fact]
    public void TwoWordsGiveResultsWithTitlesAndThumbnails()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            app.Do("type searchInput nova sable", "click ricercaBt");
            string s = app.WaitFor("ResultYtScrollItem(Clone)/text: Nova Sable - Iron Petals", "ResultYtScrollItem(Clone)/thumb: [sprite  120x90]");
            // Every result row, not just the one waited for, must name the searched artist.
            Assert.All(s.Split('\n').Where(r => r.Contains("ResultYtScrollItem(Clone)/text:")), r => Assert.Contains("Nova Sable", r));
        }
    }
}

public class HintTests
{
    [Fact]
    public void ThreeLettersGiveHintsAndPickingOneSearchesIt()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            app.Do("type searchInput paper");
            app.WaitFor("PREFS_hintPanel(Clone)/Text: Lumen Drift - Paper Satellites");
            app.Do("click PREFS_hintPanel(Clone)");
            app.WaitFor("searchInput/Text: Lumen Drift - Paper Satellites", "ResultYtScrollItem(Clone)/text: Lumen Drift - Paper Satellites");
        }
    }

    [Fact]
    public void EscapeClearsTheHintsFirstThenAsksToExit()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            // Two letters are typed before the full word.
            app.Do("type searchInput ve");
            app.Do("type searchInput velvet");
            // Checked straight after typing, the velvet hint is not yet on screen; it is waited
            // for on the next line.
            Assert.DoesNotContain("Text: Velvet Orchard - Amber Lanterns", app.Screen());
            app.WaitFor("PREFS_hintPanel(Clone)/Text: Velvet Orchard - Amber Lanterns");
            // The first Escape only removes the hint panels; the exit question comes on the
            // second.
            app.Do("key Escape");
            string s = app.WaitUntil(t => !t.Contains("PREFS_hintPanel"), "no hints");
            Assert.DoesNotContain("EXIT?", s);
            app.Do("key Escape");
            app.WaitFor("panelEsci/domanda: EXIT?");
        }
    }
}

public class SuggestionTests
{
    [Fact]
    public void ArtistThenAlbumThenTrackStartsASearch()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            // ricercaBt is clicked twice; the artist suggestion list is expected after that.
            app.Do("type searchInput lumen drift", "click ricercaBt", "click ricercaBt");
            app.WaitFor("itemSuggerimentiCanzoni(Clone)/text: Lumen Drift");
            // Row 0 picks the artist, row 0 again picks an album, and row 1 then picks its second
            // track.
            app.Do("click scrollSuggerimenti/0");
            app.WaitFor("itemSuggerimentiCanzoni(Clone)/text: Tidal Static", "itemSuggerimentiCanzoni(Clone)/text: Northern Hum");
            app.Do("click scrollSuggerimenti/0");
            app.WaitFor("textCanzoni: Glass Harbor", "textCanzoni: Paper Satellites", "textCanzoni: Low Tide Radio");
            app.Do("click scrollSuggerimenti/1");
            // The chosen track fills the search box as artist plus title and starts its search.
            app.WaitFor("searchInput/Text: Lumen Drift Paper Satellites", "ResultYtScrollItem(Clone)/text: Lumen Drift - Paper Satellites");
            app.WaitUntil(s => !s.Contains("panelSuggerimentoArtista"), "suggestions closed");
        }
    }

    [Fact]
    public void ArtistUnknownToDiscogsShowsNoResult()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            app.Do("type searchInput marrow kite", "click ricercaBt", "click ricercaBt");
            app.WaitFor("itemSuggerimentiCanzoni(Clone)/text: NO RESULT");
        }
    }

    [Fact]
    public void ArtistNameWithAnAmpersandIsSearchedWhole()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            app.Do("type searchInput lumen & ash", "click ricercaBt", "click ricercaBt");
            // Lumen & Ash must be offered while Lumen Drift must not, so the text after the
            // ampersand stays part of the searched name.
            Assert.DoesNotContain("text: Lumen Drift", app.WaitFor("itemSuggerimentiCanzoni(Clone)/text: Lumen & Ash"));
        }
    }
}

public class PlayTests
{
    /// <summary>
    /// Returns the one screen line with the current time; Single fails if there is none or several.
    /// </summary>
    static string Tempo(string schermo)
    {
        return schermo.Split('\n').Single(r => r.Contains("tempoCanzoneAttuale:"));
    }

    [Fact]
    public void ResultPlaysPausesTakesCutsAndStopsWhenClosed()
    {
        using (var app = new App())
        {
            app.OpenSearch();
            app.Do("type searchInput paper satellites", "click ricercaBt");
            app.WaitFor("ResultYtScrollItem(Clone)/text: Lumen Drift - Paper Satellites");
            app.Do("click scrollResYT/0");
            // Before any cut, the start shows 0:00 and the finish 0:14, the clip's whole length.
            app.WaitFor("tempoCanzoneAttuale: 0:01/0:14", "Time start:  0:00\\nTime finish:  0:14");
            app.Do("click stopOrPlay");
            string fermo = Tempo(app.Screen());
            app.Do("wait 1.5");
            // While paused the time line must stay the same across a 1.5 second wait.
            Assert.Equal(fermo, Tempo(app.Screen()));
            app.Do("click stopOrPlay", "click setTempoInit");
            // setTempoInit takes the current position, here 0:01.
            Assert.Contains("Time start:  0:01\\n", app.Screen());
            app.WaitFor("tempoCanzoneAttuale: 0:11/0:14");
            app.Do("click setTempoFine");
            // With the end cut at 0:11, the shown total changes from 0:14 to 0:11.
            app.WaitFor("Time start:  0:01\\nTime finish:  0:11");
            // past the end cut it goes back to the start cut
            app.WaitFor("tempoCanzoneAttuale: 0:02/0:11");
            app.Do("click cancelVideo");
            app.WaitUntil(s => !s.Contains("panelVideoTube"), "video closed");
        }
    }
}
