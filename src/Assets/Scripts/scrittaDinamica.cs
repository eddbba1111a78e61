/*
 * Typewriter effect: appends one character of the saved text per frame, then after two unscaled
 * seconds refreshes the song title from menuPl and starts again.
 */
using UnityEngine;
using UnityEngine.UI;
public class scrittaDinamica : MonoBehaviour {
    public MenuPlaylist menuPl;
    public Text textSc;
    public Text textTitoloCanz;
    string scrittabk = string.Empty;
    string scrittat = string.Empty;
    float tempo = 2f;
    void OnEnable() {
        reset();
    }
    /// <summary>
    /// Awake runs before OnEnable, so the original text is saved before reset clears it.
    /// </summary>
    void Awake() {
        scrittabk = textSc.text;
    }
    void Start() {
        reset();
    }
    void reset() {
        textTitoloCanz.text = menuPl.nomeCanzoneCache;
        scrittat = scrittabk;
        textSc.text = string.Empty;
    }
    void Update() {
        if (scrittat.Length > 0) {
            textSc.text += scrittat.Substring(0, 1);
            scrittat = scrittat.Substring(1);
        }
        else {
            tempo -= Time.unscaledDeltaTime;
            if (tempo < 0) {
                reset();
                tempo = 2f;
            }
        }

    }
}
