/*
 * Shows a platform connect prompt whose icon depends on the integer in the popup's first data
 * item: 1 shows the Google image, any other value the iOS image. The connect button and both login
 * handlers end by calling SceneControl.closeCurLoadTitle. The login handlers do this only on
 * success, after recording the platform in Setting; a failed login changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class ConnectPopup : MonoBehaviour
{
    private Popup basePopup;
    private System.Action callback;

    public Button btnConnect;
    public RawImage imgGoogle;
    public RawImage imgIos;

    private int type;

    /// <summary>
    /// Called at the start of OnEnable; fetches the Popup only on the first call.
    /// </summary>
    void onStart()
    {
        if (basePopup == null)
        {
            basePopup = GetComponent<Popup>();
        }
    }

    void Clear()
    {
        imgGoogle.enabled = false;
        imgIos.enabled = false;
    }

    void OnEnable()
    {
        onStart();

        object[] datas = basePopup.getData().data;
        // Unboxing needs a boxed int; any other type in the first data item throws
        // InvalidCastException.
        type = (int)datas[0];
        Build();
    }

    void Build()
    {
        Clear();
        if (type == 1)
        {
            imgGoogle.enabled = true;
        }
        else
        {
            imgIos.enabled = true;
        }
        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

    public void onClickConnect()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        SceneControl.closeCurLoadTitle();
    }

    /// <summary>
    /// Coroutine that skips the sign-in prompt when Play Games is already authenticated by calling
    /// the handler with true directly.
    /// </summary>
    IEnumerator authReStart()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            HandleGooglegamesLogin(true);
        }
        else
        {
            PlayGamesPlatform.Instance.Authenticate(HandleGooglegamesLogin);
        }

        yield return null;
    }

    private void HandelGamecenterLogin(bool success)
    {
        if(success)
        {
            // Builds a JSON object from the local user's id and name and URL-escapes the whole
            // string before storing it.
            Setting.userData = WWW.EscapeURL("{\"id\":\"" + Social.localUser.id + "\", \"name\":\"" + Social.localUser.userName + "\"}");
            Setting.platform = "none";
            SceneControl.closeCurLoadTitle();
        }
    }

    private void HandleGooglegamesLogin(bool success)
    {
        if(success)
        {            
            Setting.platform = "googlegames";
            SceneControl.closeCurLoadTitle();
        }
    }

    private void onEnd()
    {
    }
}
