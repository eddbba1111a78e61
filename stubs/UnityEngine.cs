// Stand-in of the Unity engine (UnityEngine): a plain replacement of the part of it that MixTube's
// scripts call, so that they run on Mono. Objects and components, the MonoBehaviour lifecycle,
// coroutines, Invoke, Instantiate, Destroy, PlayerPrefs kept in a file, WWW over UNITY_WWW_PROXY.
// Scena is what Unity's player does: it starts the scene's objects and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name = string.Empty;

        internal Object Clona()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var mappa = new Dictionary<Object, Object>();
            GameObject sorgente = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copia = GameObject.Copia(sorgente, mappa);
            copia.name = sorgente.name + "(Clone)";
            foreach (var c in mappa.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                Rimappa(c, mappa);
            }
            copia.EntraInScena();
            return (T)mappa[original];
        }

        // i campi che puntano dentro l'originale puntano dentro la copia, come in Unity
        static void Rimappa(Component c, Dictionary<Object, Object> mappa)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && mappa.ContainsKey(o))
                    {
                        f.SetValue(c, mappa[o]);
                    }
                    else if (v is UnityEventBase e)
                    {
                        f.SetValue(c, e.Copia(mappa));
                    }
                }
            }
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            // Destroying a component here removes its whole GameObject, while Unity removes only
            // that component; the removal runs in a later frame, once t seconds have passed.
            Scena.Dopo(t, () => Scena.Distruggi(obj as GameObject ?? ((Component)obj).gameObject));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Scena.oggetti.Where(g => g.activeInHierarchy).SelectMany(g => g.componenti).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> componenti = new List<Component>();
        internal bool inScena;
        bool attivo = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            // Every new GameObject gets a RectTransform here, whereas Unity gives it a plain
            // Transform.
            transform = new RectTransform { gameObject = this };
            componenti.Add(transform);
            inScena = true;
            Scena.oggetti.Add(this);
        }

        public bool activeSelf
        {
            get { return attivo; }
        }

        public bool activeInHierarchy
        {
            get { return inScena && attivo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool prima = activeInHierarchy;
            attivo = value;
            if (prima != activeInHierarchy)
            {
                Scena.CambiaAttivo(this, value);
            }
        }

        public T GetComponent<T>()
        {
            return componenti.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            componenti.Add(c);
            if (activeInHierarchy && Scena.avviata)
            {
                Scena.Sveglia(c);
            }
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Scena.oggetti.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal IEnumerable<GameObject> Albero()
        {
            yield return this;
            foreach (Transform f in transform.figli.ToList())
            {
                foreach (GameObject g in f.gameObject.Albero())
                {
                    yield return g;
                }
            }
        }

        internal static GameObject Copia(GameObject g, Dictionary<Object, Object> mappa)
        {
            var copia = new GameObject(g.name) { tag = g.tag, attivo = g.attivo, inScena = false };
            Scena.oggetti.Remove(copia);
            mappa[g] = copia;
            mappa[g.transform] = copia.transform;
            copia.transform.CopiaDa(g.transform);
            foreach (Component c in g.componenti.Where(c => !(c is Transform)))
            {
                Component cc = (Component)c.Clona();
                cc.gameObject = copia;
                cc.DopoCopia();
                copia.componenti.Add(cc);
                mappa[c] = cc;
            }
            foreach (Transform f in g.transform.figli)
            {
                Copia(f.gameObject, mappa).transform.SetParent(copia.transform);
            }
            return copia;
        }

        internal void EntraInScena()
        {
            foreach (GameObject g in Albero())
            {
                g.inScena = true;
                Scena.oggetti.Add(g);
            }
            if (activeInHierarchy && Scena.avviata)
            {
                Scena.CambiaAttivo(this, true);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual void DopoCopia()
        {
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool svegliato, abilitato, iniziato;

        internal override void DopoCopia()
        {
            svegliato = abilitato = iniziato = false;
        }

        internal void Chiama(string metodo)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    Scena.Protetto(() => m.Invoke(this, null));
                    return;
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { proprietario = this, passi = routine };
            Scena.coroutine.Add(c);
            Scena.Avanza(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scena.coroutine.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scena.coroutine.RemoveAll(c => c.passi == routine);
        }

        public void StopAllCoroutines()
        {
            Scena.coroutine.RemoveAll(c => c.proprietario == this);
        }

        public void Invoke(string methodName, float time)
        {
            Scena.Dopo(time, () => Chiama(methodName));
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour proprietario;
        internal IEnumerator passi;
    }

    public class Transform : Component
    {
        public Vector3 position, eulerAngles;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal readonly List<Transform> figli = new List<Transform>();
        Transform genitore;

        public Transform parent
        {
            get { return genitore; }
        }

        public int childCount
        {
            get { return figli.Count; }
        }

        public void SetParent(Transform p)
        {
            genitore?.figli.Remove(this);
            genitore = p;
            p?.figli.Add(this);
        }

        public Transform GetChild(int index)
        {
            return figli[index];
        }

        internal virtual void CopiaDa(Transform t)
        {
            position = t.position;
            eulerAngles = t.eulerAngles;
            localScale = t.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopiaDa(Transform t)
        {
            base.CopiaDa(t);
            sizeDelta = ((RectTransform)t).sizeDelta;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color white
        {
            get { return new Color { r = 1f, g = 1f, b = 1f, a = 1f }; }
        }
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // rect, pivot and pixelsPerUnit are ignored here, while Unity builds the sprite from
            // that part of the texture with that pivot and scale.
            return new Sprite { texture = texture };
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static KeyCode? rilasciato, daRilasciare;

        public static bool GetKeyUp(KeyCode key)
        {
            return rilasciato == key;
        }

        // il tasto dato dal giocatore vale come rilasciato nel frame che segue
        public static void Premi(KeyCode key)
        {
            daRilasciare = key;
        }
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 720 by 1280 in this stub; in Unity these values come from
        /// the device or window.
        /// </summary>
        public static int width = 720, height = 1280, sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Debug.Log here writes to standard error, not to Unity's console and log file.
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The folder is UNITY_DATA_PATH, or .mixtube under the user's home folder, and it
                // is created on each read; Unity uses a per-application folder of the platform.
                string p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mixtube");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void Quit()
        {
            // The process ends at once with code 0, without the OnApplicationQuit and OnDisable
            // messages that Unity sends when quitting.
            Environment.Exit(0);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> valori;

        static string File
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Valori()
        {
            if (valori == null)
            {
                valori = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
            }
            return valori;
        }

        public static string GetString(string key)
        {
            string v;
            return Valori().TryGetValue(key, out v) ? v : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Valori()[key] = value;
            // Each set writes PlayerPrefs.json at once, while Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(valori));
        }

        public static int GetInt(string key)
        {
            int v;
            int.TryParse(GetString(key), out v);
            return v;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft.Json also fills properties and dictionaries, which JsonUtility leaves
            // untouched.
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public class WWWForm
    {
        readonly List<string> campi = new List<string>();

        public void AddField(string fieldName, string value)
        {
            campi.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", campi)); }
        }
    }

    // una richiesta HTTP/1.0: tramite UNITY_WWW_PROXY (in chiaro) se c'è, altrimenti diretta
    public class WWW
    {
        volatile bool fatto;
        byte[] dati = new byte[0];
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            responseHeaders = new Dictionary<string, string>();
            new System.Threading.Thread(() =>
            {
                try
                {
                    Richiedi(url, postData, headers);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                fatto = true;
            }) { IsBackground = true }.Start();
        }

        public bool isDone
        {
            get { return fatto; }
        }

        public byte[] bytes
        {
            get { return dati; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(dati); }
        }

        void Richiedi(string url, byte[] postData, Dictionary<string, string> headers)
        {
            if (url.StartsWith("file://"))
            {
                dati = File.ReadAllBytes(url.Substring("file://".Length));
                return;
            }
            var u = new Uri(url);
            string proxy = Environment.GetEnvironmentVariable("UNITY_WWW_PROXY");
            Uri server = proxy != null ? new Uri(proxy) : u;
            using (var tcp = new TcpClient(server.Host, server.Port))
            {
                Stream s = tcp.GetStream();
                if (proxy == null && u.Scheme == "https")
                {
                    var ssl = new SslStream(s);
                    ssl.AuthenticateAsClient(u.Host);
                    s = ssl;
                }
                var r = new StringBuilder((postData != null ? "POST " : "GET ") + (proxy != null ? "http://" + u.Authority : string.Empty) + u.PathAndQuery + " HTTP/1.0\r\nHost: " + u.Authority + "\r\n");
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    r.Append(h.Key + ": " + h.Value + "\r\n");
                }
                if (postData != null)
                {
                    r.Append("Content-Length: " + postData.Length + "\r\n");
                }
                byte[] testa = Encoding.UTF8.GetBytes(r.Append("\r\n").ToString());
                s.Write(testa, 0, testa.Length);
                if (postData != null)
                {
                    s.Write(postData, 0, postData.Length);
                }
                var risposta = new MemoryStream();
                s.CopyTo(risposta);
                byte[] tutto = risposta.ToArray();
                int fine = 0;
                while (tutto[fine] != '\r' || tutto[fine + 2] != '\r')
                {
                    fine++;
                }
                string[] righe = Encoding.ASCII.GetString(tutto, 0, fine).Split(new[] { "\r\n" }, StringSplitOptions.None);
                foreach (string riga in righe.Skip(1))
                {
                    string k = riga.Substring(0, riga.IndexOf(':')).Trim().ToUpperInvariant();
                    string v = riga.Substring(riga.IndexOf(':') + 1).Trim();
                    responseHeaders[k] = responseHeaders.ContainsKey(k) ? responseHeaders[k] + ", " + v : v;
                }
                string stato = righe[0].Substring(righe[0].IndexOf(' ') + 1);
                if (!stato.StartsWith("2"))
                {
                    error = stato;
                }
                dati = tutto.Skip(fine + 4).ToArray();
            }
        }

        // larghezza e altezza dall'intestazione del PNG
        public void LoadImageIntoTexture(Texture2D tex)
        {
            // Only the width and height are read from the PNG header and no pixels are kept; other
            // formats leave the texture unchanged, while Unity decodes PNG and JPG data into the
            // texture.
            if (dati.Length > 24)
            {
                tex.width = (dati[16] << 24) | (dati[17] << 16) | (dati[18] << 8) | dati[19];
                tex.height = (dati[20] << 24) | (dati[21] << 16) | (dati[22] << 8) | dati[23];
            }
        }
    }

    // quello che fa il player di Unity: avvia gli oggetti della scena e ne esegue i frame
    public static class Scena
    {
        internal static readonly List<GameObject> oggetti = new List<GameObject>();
        internal static readonly List<Coroutine> coroutine = new List<Coroutine>();
        static readonly List<KeyValuePair<double, Action>> attese = new List<KeyValuePair<double, Action>>();
        static readonly Stopwatch orologio = Stopwatch.StartNew();
        static double ultimo;
        internal static bool avviata;

        static double Adesso
        {
            get { return orologio.Elapsed.TotalSeconds; }
        }

        public static IEnumerable<GameObject> Radici
        {
            get { return oggetti.Where(g => g.transform.parent == null); }
        }

        // l'oggetto diventa un prefab: fuori dalla scena, solo da copiare
        public static void Prefab(GameObject g)
        {
            foreach (GameObject o in g.Albero())
            {
                o.inScena = false;
                oggetti.Remove(o);
            }
        }

        public static void Avvia()
        {
            avviata = true;
            foreach (GameObject g in Radici.Where(g => g.activeInHierarchy).ToList())
            {
                CambiaAttivo(g, true);
            }
            ultimo = Adesso;
        }

        internal static void Protetto(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.Log((e as TargetInvocationException)?.InnerException ?? e);
            }
        }

        internal static void Sveglia(Component c)
        {
            var m = c as MonoBehaviour;
            if (m != null && !m.abilitato)
            {
                if (!m.svegliato)
                {
                    m.svegliato = true;
                    m.Chiama("Awake");
                }
                m.abilitato = true;
                m.Chiama("OnEnable");
            }
        }

        internal static void CambiaAttivo(GameObject g, bool attivo)
        {
            if (!avviata)
            {
                return;
            }
            foreach (Component c in g.componenti.ToList())
            {
                var m = c as MonoBehaviour;
                if (attivo)
                {
                    Sveglia(c);
                }
                else if (m != null && m.abilitato)
                {
                    m.abilitato = false;
                    m.StopAllCoroutines();
                    m.Chiama("OnDisable");
                }
            }
            foreach (Transform f in g.transform.figli.ToList().Where(f => f.gameObject.activeSelf))
            {
                CambiaAttivo(f.gameObject, attivo);
            }
        }

        internal static void Distruggi(GameObject g)
        {
            // The object gets OnDisable through SetActive and leaves the scene, but OnDestroy is
            // never called, unlike in Unity.
            g.SetActive(false);
            g.transform.SetParent(null);
            Prefab(g);
        }

        internal static void Dopo(float secondi, Action a)
        {
            attese.Add(new KeyValuePair<double, Action>(Adesso + secondi, a));
        }

        internal static void Avanza(Coroutine c)
        {
            Protetto(() =>
            {
                if (!c.passi.MoveNext())
                {
                    coroutine.Remove(c);
                }
            });
        }

        static void Frame()
        {
            double ora = Adesso;
            Time.deltaTime = Time.unscaledDeltaTime = (float)(ora - ultimo);
            ultimo = ora;
            Input.rilasciato = Input.daRilasciare;
            Input.daRilasciare = null;
            var attivi = oggetti.Where(g => g.activeInHierarchy).SelectMany(g => g.componenti).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour m in attivi.Where(m => !m.iniziato))
            {
                m.iniziato = true;
                m.Chiama("Start");
            }
            foreach (MonoBehaviour m in attivi.Where(m => m.abilitato))
            {
                m.Chiama("Update");
            }
            foreach (Coroutine c in coroutine.ToList())
            {
                // Only a WWW makes a coroutine wait; any other yielded value resumes on the next
                // frame, so WaitForSeconds or a nested coroutine does not wait as it does in
                // Unity.
                var w = c.passi.Current as WWW;
                if (coroutine.Contains(c) && (w == null || w.isDone))
                {
                    Avanza(c);
                }
            }
            var scadute = attese.Where(a => a.Key <= ora).ToList();
            attese.RemoveAll(scadute.Contains);
            foreach (var a in scadute)
            {
                Protetto(a.Value);
            }
            DG.Tweening.DOTween.Aggiorna(Time.deltaTime);
        }

        // esegue i frame in tempo reale, circa 60 al secondo
        public static void Esegui(double secondi)
        {
            double fine = Adesso + secondi;
            do
            {
                Frame();
                System.Threading.Thread.Sleep(15);
            } while (Adesso < fine);
        }
    }
}
