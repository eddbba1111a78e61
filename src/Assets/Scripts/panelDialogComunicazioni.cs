/*
 * Timed info dialog. setInfo sets the message and its lifetime in seconds. Update counts down in
 * unscaled time, so the timer also runs while the game is paused; at the end it hides the panel
 * and calls chiudiDialogInfo.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class panelDialogComunicazioni : MonoBehaviour {


    public Image imageLoading;

    public Text textInfo;
    float tempoVitaDialog;
    gameManagerMixTube gmx;
    void Start() {
        gmx = FindObjectOfType<gameManagerMixTube>();
    }

    public void setInfo(string testo, float tempoVita) {
        textInfo.text = testo;
        tempoVitaDialog = tempoVita;
    }

    float tempod = 0.1f;
    void Update() {
        tempoVitaDialog -= Time.unscaledDeltaTime;
        if (tempoVitaDialog < 0) {
            gameObject.SetActive(false);
            gmx.chiudiDialogInfo();
        }
        tempod -= Time.unscaledDeltaTime;
        // Adds 0.01 fill every 0.1 s and wraps to zero near full, about ten seconds per cycle.
        if (tempod < 0) {
            tempod = 0.1f;
            if (imageLoading.fillAmount + 0.01f < 1)
                imageLoading.fillAmount += 0.01f;
            else
                imageLoading.fillAmount = 0.0f;
        }
    }
}
