using System.Collections.Generic;

// 메인 씬과 디펜스 씬 사이에 넘겨주는 전투 정보
// what the main scene hands to the battle scene (and back): kind of battle, stage, map, bases, decks
public static class InterDefence
{
    public enum DefenceType
    {
        NONE,
        DEFENCE,    // 스테이지
        DUNGEON,
        PVP,        // 전쟁
        SUPERPVP,
        TOWER,      // 탑
        RAID,
        TUTORIAL
    }

    public static DefenceType type = DefenceType.NONE;
    public static int defenceType;              // StageModel.defence_type: 1 castle (lost at time out), 2 hold out (won at time out), 3 kill count, 4 target hunting

    public static bool onDefence;               // 메인에서 디펜스로 들어가는 중
    public static bool isAlreadyInit;           // 엔진 쪽 초기화 (SoundManager, TextureLoader) 완료
    public static bool isTestMode;
    public static bool isTutorial;

    public static int ENCRYPT_KEY;

    // stage
    public static int sectionId;
    public static int sectionIdx;
    public static int stageType;
    public static int stageIdx;
    public static string stageName = "";
    internal static StageModel stageModel;      // StageModel, DefenceCrypt are internal beans
    internal static DefenceCrypt defenceCrypt;

    public static DMMap map;
    public static DMBase base1;                 // player (left)
    public static DMBase base2;                 // enemy (right)

    public static List<Card> playerCardList = new List<Card>();
    public static List<Card> oppoCardList = new List<Card>();

    // pvp
    public static int targetId;
    public static WarOppo oppoInfo;
    public static List<Research> oppoResearchList = new List<Research>();

    // test scene
    public static int enemyCastle;
    public static float testTime;

    // play point (gacha point1) before / after the battle
    public static int prev_playpoint;
    public static int cur_playpoint;

    // 서버 응답을 받은 뒤 새 전투 정보를 채우기 전에 호출
    // called when the server has answered a battle start, before the new battle is filled in;
    // what the page set before the request (type, section/stage, a stage's defenceType, targetId, onDefence) stays
    public static void initInterDefence()
    {
        ENCRYPT_KEY = SimpleEncrypt.generateRandomKey();

        isTestMode = false;
        isTutorial = false;

        // a stage's rule came from its page; tower and war battles have none of their own: the castle rule (lost at time out)
        if (type != DefenceType.DEFENCE) defenceType = 1;

        stageName = "";
        stageModel = null;
        defenceCrypt = null;

        map = null;
        base1 = null;
        base2 = null;

        playerCardList = new List<Card>();
        oppoCardList = new List<Card>();

        oppoInfo = null;
        oppoResearchList = new List<Research>();

        enemyCastle = 0;
        testTime = 0;

        prev_playpoint = 0;
        cur_playpoint = 0;
    }
}
