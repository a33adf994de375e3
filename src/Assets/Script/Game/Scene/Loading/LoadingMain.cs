using UnityEngine;

// scLoading: sets the game going, then the title
public class LoadingMain : MonoBehaviour
{
    // the loading overlay shown while a scene loads
    public GameObject loading;

    void Awake()
    {
        Setting.init();
        GameData.init();
        GameView.init();
        Comm.init(this);
        ModelLoader.init(this);
        DataDic.init(this);
        TextureLoader.init(this);
        SoundManager.init(this);
        TickGenerator.init(this);
        TimerManager.init();
    }

    void Start()
    {
        L.init(Setting.locale, this, loadTitle);
    }

    void loadTitle()
    {
        SceneControl.init(this, loading);
        SceneControl.loadTitle();
    }
}
