// Stand-in for the Unity scenes, which are not in the repository: for each scene, the components
// it starts and their inspector keys, nothing else. Types are looked up by name in the Game assembly.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    // scene -> objects: name, then "Type" or "Type key=value ..." per component
    static readonly Dictionary<string, string[][]> table = new Dictionary<string, string[][]>
    {
        ["scLoading"] = new[]
        {
            new[] { "로딩", "LoadingMain" },
            new[] { "#basePool", "Popup key=#pool type=1" },
            new[] { "#baseCover", "Popup key=#cover type=1" },
            new[] { "Base", "Popup key=Base type=1", "BasePopup" },
            new[] { "Decision", "Popup key=Decision type=1", "DecisionPopup" },
            new[] { "agree", "Popup key=agree type=1", "AgreePopup" },
            new[] { "exit", "Popup key=exit type=1", "ExitPopup" },
            new[] { "Loading", "Loading" },
            new[] { "LoadingPage", "LoadingPage" },
            new[] { "Volatile", "Volatile" },
            new[] { "RetryAlet", "RetryAlet" },
            new[] { "PushNotificator", "PushNotificator" },
        },
        ["scTitle"] = new[] { new[] { "TitleMain", "TitleMain" } },
        ["scMain"] = new[]
        {
            new[] { "MainScene", "MainScene" },
            new[] { "ItemGetEffect", "ItemGetEffect" },
            new[] { "LevelupEffect", "LevelupEffect" },
            new[] { "TutorialScript", "TutorialScript" },
            new[] { "#mainPool", "Popup key=#pool type=10" },
            new[] { "#mainCover", "Popup key=#cover type=10" },
            page("main", "Page_Main"), page("stage", "Page_Stage"), page("card_info", "Page_CardInfo"),
            page("card_deploy", "Page_CardDeploy"), page("card", "Page_Card"), page("tower", "Page_Tower"),
            page("search", "Page_Search"), page("relation", "Page_Relation objSlots=4"), page("gacha", "Page_Gacha"),
            page("guild", "Page_Guild"), page("battle", "Page_Battle"), page("create", "Page_Name"),
            page("mix", "Page_Mix"), page("post", "Page_Post"), page("synthesis", "Page_Synthesis"),
            page("research", "Page_Research"), page("collection", "Page_Collection"), page("shop", "Page_Shop"),
            popup("CardInfo", "CardInfoPopup"), popup("mix_info", "MixInfoPopup"), popup("mix_select", "MixSelectPopup"),
            popup("artifice_info", "ArtificeInfoPopup"),
            popup("puzzle_full", "PuzzleFullPopup"), popup("item_info", "ItemInfoPopup"), popup("guild_info", "GuildInfo"),
            popup("guild_make", "GuildMakePopup"), popup("guild_manage", "GuildManagePopup"), popup("guild_auth", "GuildAuthPopup"),
            popup("guild_member", "GuildMemberInfoPopup charSlotList=12"), popup("banq", "BanqPopup"), popup("battle_result", "BattleResultPopup"),
            popup("battle_log", "BattleLogPopup"), popup("battle_reward", "BattleRewardPopup"), popup("buf_info", "BufPopup"),
            popup("ranking", "RankPopup"), popup("quest_main", "QuestPopup"), popup("resource", "ResourcePopup"),
            popup("reward", "RewardPopup"), popup("search_reward", "SearchRewardPopup"), popup("shop_buy", "ShopBuyPopup"),
            popup("shop_level", "ShopLevelPopup"), popup("new_tuto", "TutoPopup"), popup("attendance", "AttendancePopup"),
            popup("event", "EventPopup"), popup("card_log", "CardLogPopup"), popup("connect", "ConnectPopup"),
            popup("coupon", "CouponPopup"), popup("gacha_detail", "GachaDetail"), popup("notice", "NoticePopup"),
            popup("option", "OptionPopup"), popup("pay", "PayPopup"), popup("post_main", "PostPopup"),
            popup("mail_write", "MailWritePopup"), popup("awake", "AwakePopup charSlotList=5"),
        },
        ["scGacha"] = new[]
        {
            new[] { "Gacha", "Gacha" },
            // the prefab's children that Gacha counts: result slots under result_layout, the stars under starObject
            new[] { "Gacha/gachaResultObject/result_layout/slot0", "GachaCardSlot" }, new[] { "Gacha/gachaResultObject/result_layout/slot1", "GachaCardSlot" },
            new[] { "Gacha/gachaResultObject/result_layout/slot2", "GachaCardSlot" }, new[] { "Gacha/gachaResultObject/result_layout/slot3", "GachaCardSlot" },
            new[] { "Gacha/gachaResultObject/result_layout/slot4", "GachaCardSlot" }, new[] { "Gacha/gachaResultObject/result_layout/slot5", "GachaCardSlot" },
            new[] { "Gacha/gachaResultObject/result_layout/slot6", "GachaCardSlot" }, new[] { "Gacha/gachaResultObject/result_layout/slot7", "GachaCardSlot" },
            new[] { "Gacha/gachaResultObject/result_layout/slot8", "GachaCardSlot" }, new[] { "Gacha/gachaResultObject/result_layout/slot9", "GachaCardSlot" },
            new[] { "Gacha/starObject/star0" }, new[] { "Gacha/starObject/star1" }, new[] { "Gacha/starObject/star2" },
            new[] { "Gacha/starObject/star3" }, new[] { "Gacha/starObject/star4" }, new[] { "Gacha/starObject/star5" },
            new[] { "Gacha/starObject/star6" }, new[] { "Gacha/starObject/star7" }, new[] { "Gacha/starObject/star8" },
        },
        ["scDialogue"] = new[] { new[] { "Dialogue", "Dialogue" } },
        ["scDefence"] = new[]
        {
            new[] { "PopupDefenceOver", "PopupDefenceOver" }, new[] { "디펜스카메라", "Camera", "DCameraControl" },
            new[] { "메인", "Defence" }, new[] { "DefenceStage", "DefenceStage" }, new[] { "DefenceUI", "DefenceUI" },
            new[] { "캔버스/옵션창", "PopupPause" },
            new[] { "캔버스/하단/튜토리얼창", "DTutorialControl" }, new[] { "캔버스/상단/컷씬", "DefenceCutScene" },
            new[] { "캔버스/하단/보스컷신", "DBossCutScene" },
        },
        ["scDefenceTest"] = new[]
        {
            new[] { "DefenceTest", "DefenceTest" },
            // the designers' input fields: their data files (in the folder the code names for its weight data) and battle settings
            input("유닛파일위치/경로", "C:\\sgh_test\\unit.txt"), input("젠파일위치/경로", "C:\\sgh_test\\gen.txt"),
            input("연구레벨위치/경로", "C:\\sgh_test\\research.txt"),
            input("병력데이터위치/경로", "C:\\sgh_test\\Model\\ArmyData.xml"), input("책략데이터위치/경로", "C:\\sgh_test\\Model\\SkillData.xml"),
            input("카드데이터위치/경로", "C:\\sgh_test\\Model\\CardData.xml"), input("디펜스기본데이터위치/경로", "C:\\sgh_test\\Model\\DefenceBaseData.xml"),
            input("연구데이터위치/경로", "C:\\sgh_test\\Model\\ResearchData.xml"), input("특성데이터위치/경로", "C:\\sgh_test\\Model\\TraitData.xml"),
            input("적 성채/입력", "9001*1"), input("제한시간/입력", "180"),
            new[] { "캔버스/디버그창/지도-길이/입력", "Text text=4500" }, new[] { "캔버스/디버그창/디펜스타입/입력", "Text text=1" },
            new[] { "캔버스/디버그창/지도타입/입력", "Text text=3" },
            new[] { "캔버스/디버그창-PVP/플레이어 카드/카드 리스트", "InputField text=1050\n1001\n1080\n1099" },
            new[] { "캔버스/디버그창-PVP/카드 레벨/카드 레벨", "InputField text=5\n5\n5\n5" },
            new[] { "캔버스/디버그창-PVP/플레이어 카드2/카드 리스트", "InputField text=2001\n2002\n2001\n2003" },
            new[] { "캔버스/디버그창-PVP/카드 레벨2/카드 레벨", "InputField text=1\n1\n1\n1" },
        },
    };

    // inspector values the code shows but does not set: the first hand's cards are never unlocked by code
    // (only a card refilled from the queue is, by its tween), so the card prefab holds isLock unticked
    static Scenes()
    {
        Resources.inspectorValues["DefenceCardObject.isLock"] = false;
    }

    static string[] page(string key, string type) { return new[] { "page_" + key, "Page key=" + key + " group=0", type }; }
    static string[] input(string path, string text) { return new[] { "캔버스/디버그창/" + path, "InputField text=" + text }; }
    static string[] popup(string key, string type) { return new[] { "popup_" + key, "Popup key=" + key + " type=10", type }; }

    static Assembly game = typeof(GameView).Assembly;

    // an object of the scene by its path ("캔버스/하단/보스컷신"): the root is made inactive and woken with the others
    static GameObject make(string path, List<GameObject> made)
    {
        int slash = path.IndexOf('/');
        string rootName = slash < 0 ? path : path.Substring(0, slash);
        GameObject go = made.Find(g => g.name == rootName);
        if (go == null)
        {
            go = new GameObject(rootName);
            go.SetActive(false);
            made.Add(go);
        }
        // below the root, as Transform.Find answers a path the prefab holds (making what is missing)
        return slash < 0 ? go : go.transform.Find(path.Substring(slash + 1)).gameObject;
    }

    // SceneManager.sceneBuilder: makes the scene's objects inactive, sets the inspector keys, then wakes them
    public static void build(string scene)
    {
        string[][] objects;
        if (!table.TryGetValue(scene, out objects))
        {
            Debug.Log("[Player] no scene " + scene);
            return;
        }
        List<GameObject> made = new List<GameObject>();
        foreach (string[] obj in objects)
        {
            GameObject go = make(obj[0], made);
            for (int i = 1; i < obj.Length; i++)
            {
                string[] parts = obj[i].Split(' ');
                Type type = game.GetType(parts[0]) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + parts[0]) ?? typeof(GameObject).Assembly.GetType("UnityEngine.UI." + parts[0]);
                if (type == null)
                {
                    Debug.Log("[Player] " + scene + ": no class " + parts[0] + " in this build");
                    continue;
                }
                Component c = go.AddComponent(type);
                for (int p = 1; p < parts.Length; p++)
                {
                    string[] kv = parts[p].Split('=');
                    FieldInfo f = type.GetField(kv[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (f != null && f.FieldType.IsArray)
                    {
                        // an inspector array's length: the slots the prefab holds
                        Array all = (Array)f.GetValue(c), held = Array.CreateInstance(f.FieldType.GetElementType(), int.Parse(kv[1]));
                        Array.Copy(all, held, held.Length);
                        f.SetValue(c, held);
                    }
                    else if (f != null) f.SetValue(c, Convert.ChangeType(kv[1], f.FieldType));
                    else type.GetProperty(kv[0]).SetValue(c, kv[1]);
                }
            }
        }
        // Roots wake in the table's order, one after another, and only after every object of the
        // scene has its components and keys. So Awake and OnEnable run in that fixed order,
        // whereas Unity sets no order of Awake between scene objects.
        foreach (GameObject go in made)
        {
            go.SetActive(true);
        }
    }
}
