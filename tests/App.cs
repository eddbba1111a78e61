using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

// The player (player/) run as a user runs it: commands typed in, the screen read back.
sealed class App : IDisposable
{
    public readonly string Dati;
    readonly Process p;
    readonly StringBuilder log = new StringBuilder();

    public App(string dati = null)
    {
        // Without a folder each App gets a new empty one. Passing Dati of an earlier App reruns it
        // on that App's saved files.
        Dati = dati ?? Path.Combine(Path.GetTempPath(), "mixtube-" + Guid.NewGuid());
        var psi = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe"))
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        psi.EnvironmentVariables["UNITY_DATA_PATH"] = Dati;
        p = Process.Start(psi);
        // Stderr arrives on another thread, so it is locked. It feeds Log and the failure message.
        p.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
        p.BeginErrorReadLine();
    }

    public void Do(params string[] comandi)
    {
        foreach (string c in comandi)
        {
            p.StandardInput.WriteLine(c);
        }
    }

    public string Screen()
    {
        Do("screen");
        var schermo = new StringBuilder();
        string riga;
        // Reading stops at the first empty line or at end of output, so each call reads one dump.
        while ((riga = p.StandardOutput.ReadLine()) != null && riga.Length > 0)
        {
            schermo.AppendLine(riga);
        }
        return schermo.ToString();
    }

    // the screen once it shows every text given
    public string WaitFor(params string[] testi)
    {
        // All texts must be somewhere on the screen, not necessarily on one line.
        return WaitUntil(s => testi.All(s.Contains), string.Join(", ", testi));
    }

    // the screen once the condition holds, polled until the time runs out
    public string WaitUntil(Func<string, bool> condizione, string cosa = "")
    {
        string schermo = string.Empty;
        // The screen is polled every 200 ms for up to 30 s. On timeout the exception holds the
        // last screen and the last 40 lines of stderr.
        for (var fine = DateTime.Now.AddSeconds(30); DateTime.Now < fine; Thread.Sleep(200))
        {
            schermo = Screen();
            if (condizione(schermo))
            {
                return schermo;
            }
        }
        lock (log)
        {
            throw new Exception("not on screen: " + cosa + "\n" + schermo + "\nlog:\n" + string.Join("\n", log.ToString().Split('\n').Reverse().Take(40).Reverse()));
        }
    }

    // the main screen, then the search bar open
    public void OpenSearch()
    {
        WaitFor("panelScrittaMain");
        Do("click ricercaBt");
        WaitFor("cancelSearch");
    }

    // a playlist of the songs found by each search (the title given is the first result)
    public void CreaPlaylist(string nome, params string[] ricercheETitoli)
    {
        WaitFor("panelScrittaMain");
        Do("click playBt", "type inputNomePlaylist " + nome, "click aggiungiPlaylist", "click buttonClose");
        OpenSearch();
        // The arguments come in pairs: a search, then the title expected first. An odd count
        // indexes past the end.
        for (int i = 0; i < ricercheETitoli.Length; i += 2)
        {
            Do("type searchInput " + ricercheETitoli[i], "click ricercaBt");
            WaitFor("scrollResYT/ResultYtScrollItem(Clone)/text: " + ricercheETitoli[i + 1]);
            // The first result goes to the first playlist, so the playlist just made must be
            // listed at index 0.
            Do("click scrollResYT/0/btAdd", "click ScrollPlaylist/0");
        }
        Do("click cancelSearch");
        WaitFor("panelScrittaMain");
    }

    public string Log
    {
        get
        {
            lock (log)
            {
                return log.ToString();
            }
        }
    }

    public bool Ended()
    {
        // This is true only if the player exits within 10 s.
        return p.WaitForExit(10000);
    }

    // signs up a new user from the main menu and gives the password shown
    public string SignUp(string nome)
    {
        WaitFor("panelScrittaMain");
        Do("click menuButton", "type emailLogin " + nome, "click Login");
        // Exactly one line must hold "RAD : ", or Single throws. The password is the rest of that
        // line, e.g. "RAD : x1y2" gives "x1y2".
        string riga = WaitFor("CREATE ACCOUNT COMPLETE").Split('\n').Single(r => r.Contains("RAD : "));
        Do("click chiudiMenuMain");
        return riga.Substring(riga.IndexOf("RAD : ") + 6).Trim();
    }

    public static string NuovoNome()
    {
        // The name is "user" plus 8 hex digits, e.g. user1a2b3c4d.
        return "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    // the public playlists on the stand-in server, newest first
    public static Newtonsoft.Json.Linq.JToken Pubbliche()
    {
        return Newtonsoft.Json.Linq.JObject.Parse(Http("https://playlist-server.example:9093/api/v1/playlist/last/30/1/"))["playlists"];
    }

    // a request of the tests' own to the stand-in server, through the stand-in of WWW
    public static string Http(string url, UnityEngine.WWWForm form = null, string cookie = null)
    {
        // With a form, the cookie is added to that form's own headers dictionary.
        var headers = form != null ? form.headers : new Dictionary<string, string>();
        if (cookie != null)
        {
            headers["Cookie"] = cookie;
        }
        var www = new UnityEngine.WWW(url, form?.data, headers);
        while (!www.isDone)
        {
            Thread.Sleep(20);
        }
        // Any Set-Cookie value follows the body on its own line.
        return www.text + (www.responseHeaders.ContainsKey("SET-COOKIE") ? "\n" + www.responseHeaders["SET-COOKIE"] : "");
    }

    public void Dispose()
    {
        // This returns at once when called again after the player has exited.
        if (p.HasExited)
        {
            return;
        }
        // The player is asked to quit, and killed if it is still running after 5 s.
        Do("quit");
        if (!p.WaitForExit(5000))
        {
            p.Kill();
        }
    }
}
