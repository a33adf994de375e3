/*
 * Debug front end for starting the defence scene in test mode. Start binds every input field by
 * its hierarchy path, sets up global data once, and shows the defence panel. fileLoad fills the
 * card, level, reinforcement, trait, script and research fields from text files, then loads model
 * data through setModelData. The export methods write those fields back in the format fileLoad
 * reads. Each start method copies panel values into the static InterDefence settings (map, bases,
 * card lists, test flags) and then loads scDefence, so those statics are the only way these values
 * reach the next scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class DefenceTest : MonoBehaviour
{
    /// <summary>
    /// Root panels for the defence and PVP debug views; only one is active at a time.
    /// </summary>
    private GameObject debugDefence;
    private GameObject debugPvp;

    /// <summary>
    /// Last generation script read from disk by fileLoad.
    /// </summary>
    private string genScript;
    /// <summary>
    /// Number of research entries. It sizes upgradeLevel and bounds the research ids 1..24 that
    /// testDefenceStart builds.
    /// </summary>
    private const int RESEARCH_NUM = 24;

    /// <summary>
    /// Parsed per-card values filled by testDefenceStart; index i of each array belongs to the i-th
    /// line of the card list field.
    /// </summary>
    private int[] cardList;
    private int[] levelList;
    private int[] traitList1;
    private int[] traitList2;
    private int[] traitList3;

    private InputField unitPath;
    private InputField genPath;
    private InputField researchLevelPath;

    private InputField cardListText;
    private InputField levelListText;
    private InputField rfListText;
    private InputField traitListText1;
    private InputField traitListText2;
    private InputField traitListText3;

    private InputField pvpCard_1;
    private InputField pvpCardLevel_1;
    private InputField pvpCard_2;
    private InputField pvpCardLevel_2;

    private InputField genText;

    private InputField genExportPath;
    private InputField unitExportPath;
    private InputField researchExportPath;

    private InputField enemyCastle;
    private InputField testDefenceTime;

    /// <summary>
    /// One level field per research entry; index i holds the level for research id i + 1.
    /// </summary>
    private InputField[] upgradeLevel = new InputField[RESEARCH_NUM];
    
    private InputField armyDataPath;
    private InputField skillDataPath;
    private InputField cardDataPath;
    private InputField defenceBaseDataPath;
    private InputField researchDataPath;
    private InputField traitDataPath;

    /// <summary>
    /// Set by setModelData to a fixed path instead of being read from an input field.
    /// </summary>
    private string weightPath;

    /// <summary>
    /// Static, so the value survives the scene change to scDefence; set from the clear-condition
    /// text in testDefenceStart.
    /// </summary>
    public static string clearCond;

    /// <summary>
    /// Maps research id to model, keyed 1..RESEARCH_NUM, and is rebuilt on each testDefenceStart.
    /// </summary>
    public static Dictionary<int, ResearchModel> testPlayerResearchList;

    /// <summary>
    /// Every lookup uses an absolute hierarchy path, so renaming or moving any of these objects
    /// makes Find return null and the following GetComponent throw.
    /// </summary>
    void Start()
    {
        debugDefence = GameObject.Find("/캔버스/디버그창");
        debugPvp = GameObject.Find("/캔버스/디버그창-PVP");
        
        unitPath = GameObject.Find("/캔버스/디버그창/유닛파일위치/경로").GetComponent<InputField>();
        genPath = GameObject.Find("/캔버스/디버그창/젠파일위치/경로").GetComponent<InputField>();
        researchLevelPath = GameObject.Find("/캔버스/디버그창/연구레벨위치/경로").GetComponent<InputField>();
        
        cardListText = GameObject.Find("/캔버스/디버그창/플레이어 카드/카드 리스트").GetComponent<InputField>();
        levelListText = GameObject.Find("/캔버스/디버그창/카드 레벨/카드 레벨").GetComponent<InputField>();
        rfListText = GameObject.Find("/캔버스/디버그창/카드 강화/카드 강화").GetComponent<InputField>();
        
        traitListText1 = GameObject.Find("/캔버스/디버그창/특성 부여1/특성 번호").GetComponent<InputField>();
        traitListText2 = GameObject.Find("/캔버스/디버그창/특성 부여2/특성 번호").GetComponent<InputField>();
        traitListText3 = GameObject.Find("/캔버스/디버그창/특성 부여3/특성 번호").GetComponent<InputField>();

        genText = GameObject.Find("/캔버스/디버그창/스크립트/스크립트").GetComponent<InputField>();

        genExportPath = GameObject.Find("/캔버스/디버그창/젠파일저장경로/경로").GetComponent<InputField>();
        unitExportPath = GameObject.Find("/캔버스/디버그창/유닛파일저장경로/경로").GetComponent<InputField>();
        researchExportPath = GameObject.Find("/캔버스/디버그창/연구파일저장경로/경로").GetComponent<InputField>();

        enemyCastle = GameObject.Find("/캔버스/디버그창/적 성채/입력").GetComponent<InputField>();
        testDefenceTime = GameObject.Find("/캔버스/디버그창/제한시간/입력").GetComponent<InputField>();

        armyDataPath = GameObject.Find("/캔버스/디버그창/병력데이터위치/경로").GetComponent<InputField>();
        skillDataPath = GameObject.Find("/캔버스/디버그창/책략데이터위치/경로").GetComponent<InputField>();
        cardDataPath = GameObject.Find("/캔버스/디버그창/카드데이터위치/경로").GetComponent<InputField>();
        defenceBaseDataPath = GameObject.Find("/캔버스/디버그창/디펜스기본데이터위치/경로").GetComponent<InputField>();
        researchDataPath = GameObject.Find("/캔버스/디버그창/연구데이터위치/경로").GetComponent<InputField>();
        traitDataPath = GameObject.Find("/캔버스/디버그창/특성데이터위치/경로").GetComponent<InputField>();

        pvpCard_1 = GameObject.Find("/캔버스/디버그창-PVP/플레이어 카드/카드 리스트").GetComponent<InputField>();
        pvpCard_2 = GameObject.Find("/캔버스/디버그창-PVP/플레이어 카드2/카드 리스트").GetComponent<InputField>();

        pvpCardLevel_1 = GameObject.Find("/캔버스/디버그창-PVP/카드 레벨/카드 레벨").GetComponent<InputField>();
        pvpCardLevel_2 = GameObject.Find("/캔버스/디버그창-PVP/카드 레벨2/카드 레벨").GetComponent<InputField>();
        
        // Research fields carry a 1-based number in parentheses, so array slot i is found under
        // number i + 1.
        for (int i = 0; i < RESEARCH_NUM; i++)
        {
            upgradeLevel[i] = GameObject.Find("/캔버스/디버그창/연구 (" + (i + 1) + ")/입력").GetComponent<InputField>();
        }

        // Setting and GameData are set up only on the first entry; when InterDefence reports they
        // are already set up, only the sound manager is torn down.
        if (InterDefence.isAlreadyInit == false)
        {
            Setting.init();
            GameData.init();
        }
        else
        {
            SoundManager.unInit();
        }

        // fileLoad is passed as a callback, so the fields are filled by that call and not here.
        L.init("JP", this, fileLoad);

        debugDefence.SetActive(true);
        debugPvp.SetActive(false);
    }

    void Update()
    {

    }

    public void playClickBtnSound()
    {
    }

    /// <summary>
    /// Switches the test mode to PVP and swaps which debug panel is visible; changeToDef below does
    /// the reverse.
    /// </summary>
    public void changeToPVP()
    {
        InterDefence.type = InterDefence.DefenceType.PVP;
        debugDefence.SetActive(false);
        debugPvp.SetActive(true);
    }

    public void changeToDef()
    {
        InterDefence.type = InterDefence.DefenceType.DEFENCE;
        debugDefence.SetActive(true);
        debugPvp.SetActive(false);
    }

    /// <summary>
    /// Starts a tutorial run with a fixed map (length 4500, image key "4") and empty card lists for
    /// both sides, ignoring every panel field.
    /// </summary>
    public void testTutorialStart()
    {
        InterDefence.type = InterDefence.DefenceType.TUTORIAL;
        InterDefence.map = new DMMap();
        InterDefence.map.isTest = true;
        InterDefence.map.length = 4500;
        InterDefence.map.mapImageKey = "4";
        InterDefence.base1 = new DMBase();
        InterDefence.base1.isLeft = true;
        InterDefence.base2 = new DMBase();
        InterDefence.base2.isLeft = false;
        InterDefence.stageName = "TUTORIAL DEFENCE";

        InterDefence.playerCardList = new List<Card>();
        InterDefence.oppoCardList = new List<Card>();
        
        InterDefence.isTestMode = true;

        // LoadScene in single mode unloads this debug scene, so every setting must already sit in
        // the InterDefence statics.
        UnityEngine.SceneManagement.SceneManager.LoadScene("scDefence");
    }

    /// <summary>
    /// Builds a defence test from the panel (map settings, player cards with traits, research
    /// levels, enemy castle and time limit), then loads scDefence.
    /// </summary>
    public void testDefenceStart()
    {
        InterDefence.type = InterDefence.DefenceType.DEFENCE;
        InterDefence.isTutorial = false;

        InterDefence.stageIdx = 2;

        InterDefence.map = new DMMap();
        InterDefence.map.isTest = true;
        // These four values come from Text components under the input objects, not from
        // InputFields; a non-numeric length or defence type makes int.Parse throw before the scene
        // loads.
        InterDefence.map.length = int.Parse(GameObject.Find("/캔버스/디버그창/지도-길이/입력").GetComponent<Text>().text);
        InterDefence.defenceType = int.Parse(GameObject.Find("/캔버스/디버그창/디펜스타입/입력").GetComponent<Text>().text);
        InterDefence.map.mapImageKey = GameObject.Find("/캔버스/디버그창/지도타입/입력").GetComponent<Text>().text;
        clearCond = GameObject.Find("/캔버스/디버그창/클리어조건/입력").GetComponent<Text>().text;

        InterDefence.base1 = new DMBase();
        InterDefence.base1.isLeft = true;
        InterDefence.base2 = new DMBase();
        InterDefence.base2.isLeft = false;

        // Each field holds one value per line and every line must parse as an integer, so a
        // trailing empty line throws FormatException. The level and trait fields need at least as
        // many lines as the card field, because they are indexed by card position.
        string[] tmpCards = cardListText.text.Split('\n');
        string[] tmpLevels = levelListText.text.Split('\n');
        string[] tmpRFs = rfListText.text.Split('\n');
        string[] tmpTraits1 = traitListText1.text.Split('\n');
        string[] tmpTraits2 = traitListText2.text.Split('\n');
        string[] tmpTraits3 = traitListText3.text.Split('\n');

        cardList = new int[tmpCards.Length];
        levelList = new int[tmpCards.Length];
        traitList1 = new int[tmpTraits1.Length];
        traitList2 = new int[tmpTraits2.Length];
        traitList3 = new int[tmpTraits3.Length];

        for (int i = 0; i < tmpCards.Length; i++)
        {
            cardList[i] = int.Parse(tmpCards[i]);
            levelList[i] = int.Parse(tmpLevels[i]);
            traitList1[i] = int.Parse(tmpTraits1[i]);
            traitList2[i] = int.Parse(tmpTraits2[i]);
            traitList3[i] = int.Parse(tmpTraits3[i]);
        }

        InterDefence.playerCardList = new List<Card>();

        for (int i = 0; i < tmpCards.Length; i++)
        {
            Card card = new Card();
            card.card_id = cardList[i];
            card.level = levelList[i];
            if (CardData.getModel(card.card_id).type == "army")
            {
                card.trait1 = CardData.getArmyModel(card.card_id).trait;
                card.trait2 = traitList1[i];
                card.trait3 = traitList2[i];
                card.trait4 = traitList3[i];
            }
            else
            {
                card.trait1 = 0;
                card.trait2 = 0;
                card.trait3 = 0;
                card.trait4 = 0;
            }

            InterDefence.playerCardList.Add(card);
        }

        // A fresh random key for each run. DefenceStage.timeScale encrypts and decrypts with this
        // key, so it has to be set before the scene starts.
        InterDefence.ENCRYPT_KEY = SimpleEncrypt.generateRandomKey();

        InterDefence.map.genScript = genText.text;

        InterDefence.isTestMode = true;

        //연구 테스트
        testPlayerResearchList = new Dictionary<int, ResearchModel>();

        // Research ids are 1-based, hence upgradeLevel[i - 1]; each level text must parse as an
        // integer.
        for (int i = 1; i <= RESEARCH_NUM; i++)
        {
            testPlayerResearchList.Add(i, ResearchData.getResearchModel(i, int.Parse(upgradeLevel[i - 1].text)));
        }

        // Only the part before the first '*' is used, so "3*2" sets enemyCastle to 3; text without
        // '*' is parsed whole.
        string[] tmpCastle = enemyCastle.text.Split('*');

        InterDefence.enemyCastle = int.Parse(tmpCastle[0]);

        InterDefence.testTime = int.Parse(testDefenceTime.text);

        UnityEngine.SceneManagement.SceneManager.LoadScene("scDefence");
    }

    /// <summary>
    /// Builds a PVP test from two card/level lists: the first becomes the player's cards, the
    /// second the opponent's, with no traits set. The map is fixed at length 4500 with image key
    /// "5".
    /// </summary>
    public void testPVPStart()
    {
        InterDefence.type = InterDefence.DefenceType.PVP;

        InterDefence.map = new DMMap();
        InterDefence.map.isTest = true;
        InterDefence.map.length = 4500;
        InterDefence.map.mapImageKey = "5";

        InterDefence.base1 = new DMBase();
        InterDefence.base1.isLeft = true;
        InterDefence.base2 = new DMBase();
        InterDefence.base2.isLeft = false;

        // 카드 1
        string[] tmpCards1 = pvpCard_1.text.Split('\n');
        string[] tmpLevels1 = pvpCardLevel_1.text.Split('\n');

        // 카드 2
        string[] tmpCards2 = pvpCard_2.text.Split('\n');
        string[] tmpLevels2 = pvpCardLevel_2.text.Split('\n');

        // Level arrays are sized by the card field, so each level field needs at least as many
        // lines as its card field.
        int[] cardList1 = new int[tmpCards1.Length];
        int[] levelList1 = new int[tmpCards1.Length];
        
        int[] cardList2 = new int[tmpCards2.Length];
        int[] levelList2 = new int[tmpCards2.Length];

        for (int i = 0; i < tmpCards1.Length; i++)
        {
            cardList1[i] = int.Parse(tmpCards1[i]);
            levelList1[i] = int.Parse(tmpLevels1[i]);
        }

        for (int i = 0; i < tmpCards2.Length; i++)
        {
            cardList2[i] = int.Parse(tmpCards2[i]);
            levelList2[i] = int.Parse(tmpLevels2[i]);
        }

        InterDefence.playerCardList = new List<Card>();
        InterDefence.oppoCardList = new List<Card>();

        for (int i = 0; i < tmpCards1.Length; i++)
        {
            Card card = new Card();
            card.card_id = cardList1[i];
            card.level = levelList1[i];
            InterDefence.playerCardList.Add(card);
        }

        for (int i = 0; i < tmpCards2.Length; i++)
        {
            Card card = new Card();
            card.card_id = cardList2[i];
            card.level = levelList2[i];
            InterDefence.oppoCardList.Add(card);
        }

        InterDefence.isTestMode = true;

        // Loaded additively, unlike the defence and tutorial starts, so this debug scene stays
        // loaded alongside scDefence.
        UnityEngine.SceneManagement.SceneManager.LoadScene("scDefence", LoadSceneMode.Additive);
    }

    public void fileLoad()
    {
        // The fields are cleared first because the loop below appends to them.
        cardListText.text = string.Empty;
        levelListText.text = string.Empty;
        rfListText.text = string.Empty;
        traitListText1.text = string.Empty;
        traitListText2.text = string.Empty;
        traitListText3.text = string.Empty;

        genScript = File.ReadAllText(genPath.text);
        genText.text = genScript;

        // Each unit line is card,level,reinforcement followed by zero to three trait ids, and
        // missing traits are written as 0. For example, "1001,5,2,7" adds 1001, 5 and 2 to the
        // first three fields and 7, 0, 0 to the trait fields.
        string prevUnitInfo = File.ReadAllText(unitPath.text);

        int fileLine = prevUnitInfo.Split('\n').Length;

        string[] tmp = prevUnitInfo.Split('\n');

        // A line with more than six tokens adds its first three values but nothing to the trait
        // fields; a line with fewer than three tokens makes the token indexing throw.
        for (int i = 0; i < fileLine; i++)
        {
            string[] tmpToken = tmp[i].Split(',');

            // Every line except the last gets a trailing newline, so the card, level and trait
            // fields end without an empty line that int.Parse in testDefenceStart would reject.
            if (i < fileLine - 1)
            {
                cardListText.text += int.Parse(tmpToken[0]) + "\n";
                levelListText.text += int.Parse(tmpToken[1]) + "\n";
                rfListText.text += int.Parse(tmpToken[2]) + "\n";

                if (tmpToken.Length == 3)
                {
                    traitListText1.text += "0" + "\n";
                    traitListText2.text += "0" + "\n";
                    traitListText3.text += "0" + "\n";
                }
                else if (tmpToken.Length == 4)
                {
                    traitListText1.text += int.Parse(tmpToken[3]) + "\n";
                    traitListText2.text += "0" + "\n";
                    traitListText3.text += "0" + "\n";
                }
                else if (tmpToken.Length == 5)
                {
                    traitListText1.text += int.Parse(tmpToken[3]) + "\n";
                    traitListText2.text += int.Parse(tmpToken[4]) + "\n";
                    traitListText3.text += "0" + "\n";
                }
                else if (tmpToken.Length == 6)
                {
                    traitListText1.text += int.Parse(tmpToken[3]) + "\n";
                    traitListText2.text += int.Parse(tmpToken[4]) + "\n";
                    traitListText3.text += int.Parse(tmpToken[5]) + "\n";
                }
            }
            else
            {
                cardListText.text += int.Parse(tmpToken[0]);
                levelListText.text += int.Parse(tmpToken[1]);
                rfListText.text += int.Parse(tmpToken[2]) + "\n";

                if (tmpToken.Length == 3)
                {
                    traitListText1.text += "0";
                    traitListText2.text += "0";
                    traitListText3.text += "0";
                }
                else if (tmpToken.Length == 4)
                {
                    traitListText1.text += int.Parse(tmpToken[3]);
                    traitListText2.text += "0";
                    traitListText3.text += "0";
                }
                else if (tmpToken.Length == 5)
                {
                    traitListText1.text += int.Parse(tmpToken[3]);
                    traitListText2.text += int.Parse(tmpToken[4]);
                    traitListText3.text += "0";
                }
                else if (tmpToken.Length == 6)
                {
                    traitListText1.text += int.Parse(tmpToken[3]);
                    traitListText2.text += int.Parse(tmpToken[4]);
                    traitListText3.text += int.Parse(tmpToken[5]);
                }
            }
        }

        // An empty research file sets every level to 0. Otherwise the lines fill the level fields
        // in order: lines past the 24th are ignored, and fields after the last line keep their
        // current text.
        string prevResearchInfo = File.ReadAllText(researchLevelPath.text);

        if (prevResearchInfo.Length <= 0)
        {
            foreach (InputField upgrade in upgradeLevel)
            {
                upgrade.text = "0";
            }
        }
        else
        {
            string[] tmpResearch = prevResearchInfo.Split('\n');

            int i = 0;

            foreach (string tmpUpgrade in tmpResearch)
            {
                if (i >= upgradeLevel.Length) break;
                upgradeLevel[i].text = tmpUpgrade;
                i++;
            }
        }

        // Model data is reloaded after the fields on every file load.
        setModelData();
    }

    /// <summary>
    /// Writes the script field unchanged to the export path, overwriting any existing file.
    /// </summary>
    public void genScriptExport()
    {
        File.WriteAllText(genExportPath.text, genText.text);
    }

    /// <summary>
    /// Writes one line per card as card,level,reinforcement,trait1,trait2,trait3 with no trailing
    /// newline, so fileLoad reads it back through its six-token branch. Every other field needs at
    /// least as many lines as the card field.
    /// </summary>
    public void cardListExport()
    {
        string exportText = string.Empty;

        string[] cardLine = cardListText.text.Split('\n');
        string[] levelLine = levelListText.text.Split('\n');
        string[] rfLine = rfListText.text.Split('\n');
        string[] trait1 = traitListText1.text.Split('\n');
        string[] trait2 = traitListText2.text.Split('\n');
        string[] trait3 = traitListText3.text.Split('\n');

        for (int i = 0; i < cardLine.Length; i++)
        {
            exportText += cardLine[i] + "," + levelLine[i] + "," + rfLine[i] + "," + trait1[i] + "," + trait2[i] + "," + trait3[i];
            if (i != cardLine.Length - 1)
            {
                exportText += '\n';
            }
        }

        File.WriteAllText(unitExportPath.text, exportText);
    }

    /// <summary>
    /// Writes the 24 level texts one per line with no trailing newline, in the order fileLoad reads
    /// them back.
    /// </summary>
    public void researchLevelExport()
    {
        string exportText = string.Empty;

        for (int i = 0; i < upgradeLevel.Length; i++)
        {
            exportText += upgradeLevel[i].text;
            if (i != upgradeLevel.Length - 1)
            {
                exportText += '\n';
            }
        }

        File.WriteAllText(researchExportPath.text, exportText);
    }

    /// <summary>
    /// Reads seven data files and passes each to ModelLoader under its type key; the weight file
    /// comes from a fixed path and the others from panel fields. All reads happen before the first
    /// procModel call, so a missing file throws before any model is processed.
    /// </summary>
    public void setModelData()
    {
        weightPath = @"C:\sgh_test\Model\WeightData.xml";

        string skillData = File.ReadAllText(skillDataPath.text);
        string cardData = File.ReadAllText(cardDataPath.text);
        string armyData = File.ReadAllText(armyDataPath.text);
        string weightData = File.ReadAllText(weightPath);
        string defenceBaseData = File.ReadAllText(defenceBaseDataPath.text);
        string researchData = File.ReadAllText(researchDataPath.text);
        string traitData = File.ReadAllText(traitDataPath.text);

        ModelLoader.procModel("card", cardData);
        ModelLoader.procModel("skill", skillData);
        ModelLoader.procModel("army", armyData);
        ModelLoader.procModel("defenceBase", defenceBaseData);
        ModelLoader.procModel("weight", weightData);
        ModelLoader.procModel("trait", traitData);

        ModelLoader.procModel("research", researchData);
    }
}
