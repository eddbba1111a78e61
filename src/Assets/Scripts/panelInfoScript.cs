/*
 * Info panel whose text can be set and which can close itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class panelInfoScript : MonoBehaviour {
    public Text testo;
    public void chiudiPanel() {
        gameObject.SetActive(false);
    }
    public void setText(string text) {
        testo.text = text;
    }
}
