/*
 * Pop-up message. setInit sets the text, opens the panel vertically over 0.5 s and keeps it for c
 * + 1 seconds of scaled time; with c = 2 it starts closing after 3 s.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class setInfo : MonoBehaviour {
    public TextMeshProUGUI textM;
    bool fatto = false;
    float tempoChiusura = 3;

    public void setInit(string t, float c) {
        textM.SetText(t);
        transform.DOKill();
        tempoChiusura = c + 1;
        transform.localScale = new Vector3(1, 0);
        gameObject.SetActive(true);
        transform.DOScaleY(1, 0.5f);
        fatto = false;
    }



    void Start() {
        DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(200, 10);
    }
    /// <summary>
    /// Hides the panel only if no setInit call has reset fatto during the 0.5 s close animation.
    /// </summary>
    void nascondi() {
        if (fatto)
            gameObject.SetActive(false);
    }
    void Update() {
        if (fatto)
            return;
        tempoChiusura -= Time.deltaTime;
        if (tempoChiusura < 0) {
            fatto = true;
            transform.DOScaleY(0, 0.5f);
            Invoke("nascondi", 0.5f);
        }
    }
}
