/*
 * Uses DOTween to animate the children of one child container. Awake and OnDisable snap every
 * child to scale zero. OnEnable snaps them to zero, then grows them over half a second: the first
 * child to 0.05 and the rest to full size. Because the private field ios is only ever true, the
 * container is always child index 1.
 */
using DG.Tweening;
using UnityEngine;

public class panelMainScritte : MonoBehaviour {
    bool ios = true;
    void OnDisable() {
        int i = 0;

        if (ios)
            i = 1;
        for (int index = 0; index < transform.GetChild(i).childCount; index++) {
            transform.GetChild(i).GetChild(index).DOScale(0, 0);
        }
    }
    void Awake() {
        int i = 0;

        if (ios)
            i = 1;
        for (int index = 0; index < transform.GetChild(i).childCount; index++)
            transform.GetChild(i).GetChild(index).DOScale(0, 0f);
    }
    void Start() {

    }
    void OnEnable() {
        print("avviato");


        int i = 0;

        if (ios)
            i = 1;
        for (int index = 0; index < transform.GetChild(i).childCount; index++)
            transform.GetChild(i).GetChild(index).DOScale(0, 0f);

        //scrittedinamiche
        for (int index = 0; index < transform.GetChild(i).childCount; index++) {
            if (index == 0)
                transform.GetChild(i).GetChild(index).DOScale(0.05f, 0.5f);
            else
                transform.GetChild(i).GetChild(index).DOScale(1, 0.5f);
        }
    }


    void Update() {

    }
}
