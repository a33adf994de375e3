/*
 * Plays a level-up overlay and sound for 1.5 seconds, then hides it and runs the caller's callback
 * once. The object is activated before StartCoroutine because Unity cannot start a coroutine on an
 * inactive object, and it deactivates itself when the coroutine ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelupEffect : MonoBehaviour {
    public GameObject objLevelUpEffect;
    public CanvasGroup canvasGroupObj;

    Action retCallback;

    private void Awake() {
        GameView.registerLevelupEffect(this);
    }

    public void Clear() {
        canvasGroupObj.alpha = 0;
        objLevelUpEffect.SetActive(false);
        gameObject.SetActive(false);
    }

    public void onLevelUpEffect(Action callback) {
        gameObject.SetActive(true);

        // A second call within 1.5 seconds replaces this callback, so only the latest callback
        // runs, and only once.
        retCallback = callback;

        canvasGroupObj.alpha = 1;
        objLevelUpEffect.SetActive(true);

        SoundManager.playSound(SoundManager.Ch.UI, "player_levelup");
        StartCoroutine(onStartEffect());
    }

    IEnumerator onStartEffect() {
        yield return new WaitForSeconds(1.5f);

        canvasGroupObj.alpha = 0;
        objLevelUpEffect.SetActive(false);

        if (retCallback != null) {
            retCallback();
        }

        retCallback = null;

        gameObject.SetActive(false);
    }
}
