/*
 * Runs the account flows end to end by driving the player through App. The first test covers
 * sign-up rules and checks that the nickname is stored locally. The second covers login with the
 * password shown at sign-up, the merging of playlists the server already holds, and automatic
 * login after a restart on the same data folder until LogOut. SyncTests checks that a playlist
 * made while logged in gets a server id, keeps it in the prefs, and disappears from the server
 * when it is deleted.
 */
using System.IO;
using System.Linq;
using Xunit;

public class AccountTests
{
    [Fact]
    public void SignUpShowsTheAccountAndRefusesEmptyShortAndTakenNames()
    {
        string nome = App.NuovoNome();
        using (var app = new App())
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click menuButton", "click Login");
            app.WaitFor("panelInfo/testo: Please choose a nickname!");
            // A four-letter name is refused as too short, while NuovoNome's names, "user" plus 8
            // hex digits for 12 characters, pass.
            app.Do("type emailLogin abcd", "click Login");
            app.WaitFor("panelInfo/testo: ERROR TOO SMALL, CHANGE AND RETRY");
            app.Do("click chiudiPanel", "type emailLogin " + nome, "click Login");
            string s = app.WaitFor("testoLogin: CREATE ACCOUNT COMPLETE", "ACCOUNT : " + nome, "RAD : ");
            // On success no info panel is left open, and the nickname is saved under salvaNome in
            // the data folder's PlayerPrefs.json.
            Assert.DoesNotContain("panelInfo", s);
            Assert.Contains("\"salvaNome\":\"" + nome + "\"", File.ReadAllText(Path.Combine(app.Dati, "PlayerPrefs.json")));
        }
        // A second player on a fresh data folder tries the same nickname; the server already holds
        // it, so creation fails.
        using (var app = new App())
        {
            app.WaitFor("panelScrittaMain");
            app.Do("click menuButton", "type emailLogin " + nome, "click Login");
            app.WaitFor("testoLogin: CREATE ACCOUNT FAIL, PLEASE CHANGE");
        }
    }

    [Fact]
    public void LoginMergesTheServersPlaylistsAndLogsInByItselfUntilLogOut()
    {
        string nome = App.NuovoNome(), password;
        using (var app = new App())
        {
            // The password read from the "RAD : " line is kept so the second player, on an empty
            // data folder, can log in with it.
            password = app.SignUp(nome);
            app.Do("click playBt", "type inputNomePlaylist Fromserver", "click aggiungiPlaylist");
            // The server's public list is polled until this owner's playlist shows, so the second
            // player starts only after the sync.
            app.WaitUntil(s => App.Pubbliche().Any(p => (string)p["nome"] == "Fromserver" && (string)p["proprietario"] == nome), "synced");
        }
        using (var app = new App())
        {
            app.WaitFor("panelScrittaMain");
            // A wrong password is tried first, then the right one in the same form.
            app.Do("click menuButton", "click btRecover", "type emailLogin " + nome, "type inputPassword wrong", "click btLogin");
            app.WaitFor("testoLogin: LOGIN FALLITO");
            app.Do("type inputPassword " + password, "click btLogin");
            app.WaitFor("testoLogin: LOGIN EFFETTUATO", "ACCOUNT : " + nome);
            app.WaitUntil(s => File.ReadAllText(Path.Combine(app.Dati, "PlayerPrefs.json")).Contains("Fromserver"), "merged");
            app.Do("click chiudiMenuMain", "click playBt");
            app.WaitFor("PlaylistScrollItem(Clone)/text: Fromserver");
            // Ending the first player frees its data folder for the next two runs, which must log
            // in without any typing.
            app.Dispose();
            using (var again = new App(app.Dati))
            {
                again.WaitFor("panelScrittaMain");
                again.Do("click menuButton");
                again.WaitFor("testoLogin: LOGIN EFFETTUATO", "ACCOUNT : " + nome);
                again.Do("click LogOut");
            }
            using (var again = new App(app.Dati))
            {
                again.WaitFor("panelScrittaMain");
                // After LogOut, a restart on the same folder must show no account in the menu.
                again.Do("wait 4", "click menuButton");
                Assert.DoesNotContain("ACCOUNT :", again.WaitFor("panelMenuMain"));
            }
        }
    }
}

public class SyncTests
{
    [Fact]
    public void PlaylistMadeWhileLoggedInIsOnTheServerWithItsIdAndDeletedThere()
    {
        using (var app = new App())
        {
            string nome = App.NuovoNome();
            app.SignUp(nome);
            app.Do("click playBt", "type inputNomePlaylist Synced", "click aggiungiPlaylist");
            string prefs = Path.Combine(app.Dati, "PlayerPrefs.json");
            string id = null;
            app.WaitUntil(s =>
            {
                id = (string)App.Pubbliche().FirstOrDefault(p => (string)p["proprietario"] == nome)?["id"];
                // The prefs keep each playlist as name, "|*|", key and "|-|", the format
                // Canzone.Dati also writes, so this holds once the server's id is stored as the
                // playlist's key.
                return id != null && File.ReadAllText(prefs).Contains("Synced|*|") && File.ReadAllText(prefs).Contains("|*|" + id + "|-|");
            }, "id on the server and kept locally");
            // On the first row, cancellaPl opens the playlist's panel and cancellaPlaylist deletes
            // it, which must also remove it on the server.
            app.Do("click ScrollPlaylist/0/cancellaPl", "click cancellaPlaylist");
            app.WaitUntil(s => !App.Pubbliche().Any(p => (string)p["id"] == id), "deleted on the server");
        }
    }
}
