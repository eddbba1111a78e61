/*
 * Builds a playlist with an intro time and a song carrying cut times, saves it through
 * FactoryPlaylist, then clears by reflection the static fields holding prefs and playlists so
 * getPlaylist must rebuild them from the file. The reloaded playlist and songs must give the same
 * serialized strings. A second test checks that ResultYt.deserializza refuses a string cut short.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.MIO.Scripts.Model;
using UnityEngine;
using Xunit;

public class PlaylistRuleTests
{
    [Fact]
    public void PlaylistWithCutsComesBackWholeFromThePrefsFile()
    {
        // A new Guid-named folder under the temp path is set as UNITY_DATA_PATH, so this run does
        // not share its prefs file with other runs.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "mixtube-" + Guid.NewGuid()));
        var pl = new PlaylistYt { intro = true, tempoIntro = 2.5f, id = 7 };
        pl.init("Cuts");
        pl.listacanzoni.Add(new ResultYt { id = "a1B2c3D4e5F", tumb = "t.png", titolo = "Glass Harbor", tempoInit = 0.25f, tempoFine = 0.75f, tempoInitS = 2000, tempoFineS = 6000 });
        pl.listacanzoni.Add(new ResultYt { id = "Qm7xK2pLr9T", tumb = "u.png", titolo = "Amber Lanterns" });
        pl.salvaCanzoni();
        FactoryPlaylist.getPlaylist().Add(pl);
        FactoryPlaylist.salvaCambiamentiPlaylist();

        // what memory holds is forgotten: the prefs are read again from their file
        typeof(PlayerPrefs).GetField("valori", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(FactoryPlaylist).GetField("listaPlaylist", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        // Single also fails the test if no playlist, or more than one, has that guid.
        PlaylistYt back = FactoryPlaylist.getPlaylist().Single(p => p.guid == pl.guid);
        Assert.Equal(pl.serializza(), back.serializza());
        Assert.Equal(pl.listacanzoni.Select(c => c.serializza()), back.listacanzoni.Select(c => c.serializza()));
        // The first song's end cut is checked as a number too, not only through the serialized
        // strings.
        Assert.Equal(6000, back.listacanzoni[0].tempoFineS);
    }

    [Fact]
    public void SongStringCutShortIsRefused()
    {
        string whole = new ResultYt { id = "a1B2c3D4e5F", tumb = "t.png", titolo = "Glass Harbor" }.serializza();
        Assert.True(new ResultYt().deserializza(whole));
        // Cutting at the last "|+|" drops the final separator and everything after it.
        Assert.False(new ResultYt().deserializza(whole.Substring(0, whole.LastIndexOf("|+|"))));
    }
}
