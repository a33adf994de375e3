using UnityEngine;

// scMain: opens the name page for a player without a name, else the page the player came back to, else the main page
public class MainScene : MonoBehaviour
{
    void Start()
    {
        GameView.start();
        if (PlayerData.player.name == null || PlayerData.player.name.Length <= 0)
        {
            GameView.loadPage("create");
        }
        else if (MapData.prev_page_key != null && MapData.prev_page_key.Length > 0)
        {
            GameView.loadPage(MapData.prev_page_key);
        }
        else
        {
            GameView.loadPage("main");
        }
    }
}
