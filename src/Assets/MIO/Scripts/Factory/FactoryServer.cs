/*
 * Holds the server endpoint URLs, the session token and the saved credentials, and derives the
 * connection state from them. collegatoServer reports connected when TOKEN is non-empty, otherwise
 * needing authentication when a password is stored, otherwise no account.
 */
using UnityEngine;

namespace Assets.MIO.Scripts.Factory

{
    public class FactoryServer
    {

        private const string salvataggioNome = "salvaNome";
        private const string salvataggioPw = "salvaPassword";
        public static string URL = "https://playlist-server.example:9093/api/v1/";
        /// <summary>
        /// These endpoints are built from URL once, when the static fields are initialized, so
        /// assigning URL later does not change them.
        /// </summary>
        public static string URLSIGNUP = FactoryServer.URL + "signup/";
        public static string URLLOGIN = FactoryServer.URL + "login/";
        public static string URLPLAYLIST = FactoryServer.URL + "playlist/";
        public static string URLPLAYLISTLAST = FactoryServer.URL + "playlist/last/";
        /// <summary>
        /// An empty token means no session; collegatoServer checks its length.
        /// </summary>
        public static string TOKEN = string.Empty;

        public enum statoCollegamento
        {
            collegato, autenticare, noaccount
        };

        public static void saveUsernamePassw(string username, string pw)
        {
            PlayerPrefs.SetString(FactoryServer.salvataggioNome, username);
            PlayerPrefs.SetString(FactoryServer.salvataggioPw, pw);
        }

        public class RispostaAccount
        {
            public string username;
            public string password;
        }

        public static RispostaAccount getUsernamePassw()
        {
            return new RispostaAccount()
            {
                username = PlayerPrefs.GetString(FactoryServer.salvataggioNome),
                password = PlayerPrefs.GetString(FactoryServer.salvataggioPw)
            };
        }

        /// <summary>
        /// Writes empty strings instead of deleting the keys, so collegatoServer then finds a
        /// zero-length password and reports noaccount.
        /// </summary>
        public static void logOutUsernamePassw()
        {
            PlayerPrefs.SetString(FactoryServer.salvataggioNome, string.Empty);
            PlayerPrefs.SetString(FactoryServer.salvataggioPw, string.Empty);
        }

        /// <summary>
        /// For example, TOKEN "" with a stored password "x" gives autenticare.
        /// </summary>
        public static FactoryServer.statoCollegamento collegatoServer()
        {
            if (FactoryServer.TOKEN.Length > 0)
            {
                return statoCollegamento.collegato;
            }
            RispostaAccount ra = FactoryServer.getUsernamePassw();
            if (ra.password.Length > 0)
            {
                return statoCollegamento.autenticare;
            }
            return statoCollegamento.noaccount;
        }
    }

}
