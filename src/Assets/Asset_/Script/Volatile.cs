/*
 * Shows queued toast messages one at a time. Each pops in from 0.2 scale over 0.5 s, stays about 1
 * s, shrinks to zero over 0.5 s and hides, and then the next queued message starts. isPlay marks
 * that a message is on screen, so addAndShow starts playback only when nothing is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Volatile : MonoBehaviour
{
    public Text volatileMsg;

    private Queue queueList = new Queue();

    private bool isPlay = false;

    private Vector3 initScale;

    void Awake()
    {
        GameView.registerVolatile(this);
        // Stored so that each message restarts from full size after the previous one shrank to
        // zero.
        initScale = new Vector3(this.gameObject.transform.localScale.x, this.gameObject.transform.localScale.y, this.gameObject.transform.localScale.z);
    }

	void Clear() {
        volatileMsg.text = string.Empty;

        queueList.Clear();
        isPlay = false;
    }

    public void addAndShow(string msg)
    {
        queueList.Enqueue(msg);

        if(queueList.Count > 0 && isPlay == false)
        {
            show();
        }
    }
    
    public void show()
    {
        this.isPlay = true;

        volatileMsg.text = (string)queueList.Dequeue();

        this.gameObject.transform.localScale = new Vector3(initScale.x, initScale.y, initScale.z);
        this.updateActive();
    }

    void step1()
    {
        // iTween calls the oncomplete method by name on the target, so renaming step1 or step2
        // breaks the chain.
        iTween.ScaleTo(gameObject, iTween.Hash(
            "x", 0.0f,
            "y", 0.0f,
            "time", 0.5,
            "delay", 1.0,
            "oncompletetarget", gameObject,
            "oncomplete", "step2"));

    }

    void step2()
    {
        remove();
    }

    void updateActive()
    {

        this.gameObject.SetActive(true);
        iTween.ScaleFrom(gameObject, iTween.Hash(
            "x", 0.2f,
            "y", 0.2f,
            "time", 0.5,
            "oncompletetarget", gameObject,
            "oncomplete", "step1"));
    }

    public void remove()
    {
        this.gameObject.SetActive(false);

        if (queueList.Count > 0)
        {
            show();
        }
        else
        {
            this.isPlay = false;
        }
    }
}
