using UnityEngine;
using UnityEngine.UI;

// pannello di un suggerimento mentre si scrive: cliccato, cerca il suo testo.
public class hintPanelScript : MonoBehaviour {
    void Start() {
        GetComponent<Button>().onClick.AddListener(() => {
            FindObjectOfType<gameManagerMixTube>().settaparole(transform.GetChild(0).GetComponent<Text>().text);
        });
    }
}
