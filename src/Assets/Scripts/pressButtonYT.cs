using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Only logs. Overriding without calling base skips EventTrigger's own PointerClick entries.
/// </summary>
public class pressButtonYT : EventTrigger {
    public override void OnPointerClick(PointerEventData data) {
        Debug.Log("OnPointerClick called.");
    }
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
