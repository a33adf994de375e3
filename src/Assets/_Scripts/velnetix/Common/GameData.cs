/*
 * Turns the server's XML replies into typed Bean objects and shows server error popups. init
 * resets every model and data class in a fixed order before any reply is handled. Comm passes each
 * successful reply to procXml. procXml reports the root's event attribute, stops on a failing
 * message element, and otherwise lets xmlToData map each child element through Bean.xmlTypeDict to
 * a Bean, or to an ArrayList of Beans for names ending in "_list". Callers then use chkErrorMsg to
 * detect an Error status and show a popup whose confirm action can open the purchase screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class GameData {

    public static void init() {
        // general
        Player.init();
        Card.init();
        Client.init();
        V.init();

		// gacha
		GachaModel.init();
		
		// card
		CardModel.init();

		// deploy
		Deploy.init();
		PlayerGacha.init();

		// map
		SectionModel.init();
		StageModel.init();
		WarOppo.init();
		RewardItem.init();
		StoryModel.init();
		Section.init();
		
		// collection
		PuzzleModel.init();
		Puzzle.init();
		ResearchModel.init();
		Research.init();
		
		// collection
		ArmyModel.init();
		SkillModel.init();	    
		TraitModel.init();
		CollectionModel.init();
		Collection.init();
		
		// guild
		Mail.init();
		GuildModel.init();
		Guild.init();
		PlayerGuild.init();
		GuildReq.init();
		Chat.init();
		BufModel.init();
		Banq.init();
		Buf.init();

		// artifice
		ArtificeModel.init();
		ShopItem.init();
		Shop.init();

		// relation
		GiftModel.init();
		ScriptModel.init();
		RelationModel.init();
		BufCard.init();
		Gift.init();
		
		// war
		PlayerWar.init();
		WarGrade.init();
		PlayerWarStat.init();
		War.init();
		WarRecord.init();
		
		// mix
		DefenceBaseModel.init();
		WeightModel.init();
		GradeModel.init();
		MixModel.init();
		MapModel.init();
		EventModel.init();
		Iap.init();
		PlayerIap.init();

		// tower
		TowerModel.init();
		TowerInfoModel.init();
		PlayerTower.init();

		// search
		SearchModel.init();
		PlayerSearch.init();

		// tower npc
		TowerNpcModel.init();
		
		// notice
		NoticeModel.init();
		
		// event
		AttendanceModel.init();
		AttendanceItem.init();
		Attendance.init();
		PlayerAttendance.init();
		
		// script quest
		Quest2Model.init();
		Quest2.init();
		PlayerQuest2.init();
		GameEvent.init();
		ScriptQuestModel.init();
		
		// trait main
		TraitMainModel.init();
		
		// card level
		CardLevelModel.init();

		// card rein
		CardReinModel.init();

		// shop cost model
		ShopCostModel.init();

		// rank item
		RankItem.init();

		// synthesis
		SynthesisModel.init();
		Synthesis.init();

		// tip
		TipModel.init();

		// player rank
		RankPlayer.init();

		DefenceCrypt.init();
		
		// iap result
		IapResult.init();
    }
    
    public static void procXml(Response res, XmlDocument xml) {
        XmlElement root = xml.DocumentElement;
        string eventAtrStr = root.GetAttribute("event");
        
        // Event handling runs before the message check, so it also happens for error replies.
        EventMain.chkEvent(eventAtrStr);

        XmlElement message = root["message"];
        if (message != null) {
            // A message type of 1 counts as success and parsing goes on. Any other type becomes
            // the Error code with the element text as the message, and xmlToData is skipped. A
            // non-numeric type makes int.Parse throw.
            int type = int.Parse(message.GetAttribute("type"));
            if (type != 1) {
                res.status = Response.Status.Error;
                res.error_code = type;
                res.message = message.InnerText;
                
                return;
            }
        }
        xmlToData(res, root);
    }
    
    public static void xmlToData(Response res, XmlElement root) {
        // Each call replaces res.data, so only this reply's elements remain.
        res.data = new Dictionary<string, object>();
        foreach (XmlNode node in root.ChildNodes) {
            string key = node.Name;
            bool isList = false;
            // For example, "card_list" looks up type "card" and is stored back under "card_list"
            // as an ArrayList, while "player" is stored as a single Bean under "player".
            if (key.EndsWith("_list")) {
                isList = true;
                key = key.Remove(key.Length - 5);
            }
            Type type = Bean.xmlTypeDict[key];
            if (type != null) {
                if (isList) {
                    ArrayList obj = makeBeanListFromXML(node, type);
                    // Add throws if the reply repeats an element name at this level.
                    res.data.Add(key + "_list", obj);
                } else {
                    Bean obj = makeBeanFromXML(node, type);
                    res.data.Add(key, obj);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns true for any Error response, whether or not a popup opens. Any other status returns
    /// false and shows nothing.
    /// </summary>
    public static bool chkErrorMsg(Response res, string msgTitle = null, bool openPopup = true) {
        if (res.status == Response.Status.Error) {
            if (openPopup) {	
				string popup = "Base";
				System.Action okPop = null;
				string title = null;
				string msg = res.message;
				
				// Turns literal backslash-n sequences in the server text into line breaks.
				msg = msg.Replace("\\n", "\n");
				
				title = L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME");
        
        // When the caller supplies a title, a Base popup with no action is shown. Otherwise, error
        // code 3 keeps the Base popup with the generic error title. Every other code gets a
        // Decision popup, and for codes 5, 6 and 7 its confirm action opens the matching purchase
        // screen.
        if(msgTitle != null && msgTitle.Length > 0) {
          title = msgTitle;
        }
				else if (res.error_code != 3) {	// 보유량 부족
					switch(res.error_code)
					{
						case 5: // 실버 부족
							okPop = GameData.openPayPopupSilver;
							break;
						case 6: // AP 부족
							okPop = GameData.openPayPopupAp;
							break;
						case 7: // 보석 부족
							okPop = GameData.openPayPopupDia;
							break;
						default:	
							break;
					}
							
					popup = "Decision";
					title = L.get("ID_POPUP_DEFENCE_MSG_AP_POPUP_HEADER");					
				}

                GameView.loadPopupSimple(popup, title, msg, okPop);
            }
            return true;
        }
        return false;
    }
    
    public static void openPayPopupSilver()
    {
        // If the purchase popup is already open, only its tab is switched; otherwise a new pay
        // popup opens.
        if(IapLogic.isPayPopup) {
            if(IapLogic.callbackTab != null)
                IapLogic.callbackTab(3);  //pay시스템 상 실버-4 가 아닌, 3으로 매칭된다.
        }else {
            GameView.loadPopupSimple("pay", 3);   //pay시스템 상 실버-4 가 아닌, 3으로 매칭된다.
        }
    }
        
    public static void openPayPopupAp()
    {
        if(IapLogic.isPayPopup) {
            if(IapLogic.callbackTab != null)
                IapLogic.callbackTab(4);
        }else {
            GameView.loadPopupSimple("pay", 5);    //pay시스템 상 AP 가 아닌, 5로 매칭된다.
        }
    }

    public static void openPayPopupDia()
    {
        if(IapLogic.isPayPopup) {
            if(IapLogic.callbackTab != null)
                IapLogic.callbackTab(2);
        }else {
            GameView.loadPopupSimple("pay", 4);
        }
    }

    public static Bean makeBeanFromXML<T>(XmlNode xml) {
        // Finds the single child named for T in Bean.revTypeDict and builds a Bean from it. If no
        // such child exists, setData receives a null node.
        return makeBeanFromXML(xml.SelectSingleNode(Bean.revTypeDict[typeof(T)]), typeof(T));
    }
    
    public static Bean makeBeanFromXML(XmlNode node, Type t) {
        Bean obj = (Bean) Activator.CreateInstance(t);
        obj.setData(node);
        return obj;
    }
    
    public static ArrayList makeBeanListFromXML<T>(XmlNode node) {
        // Looks for the child named after T plus "_list" and returns null when it is absent,
        // unlike the single-item variant.
        XmlNode item = node.SelectSingleNode(Bean.revTypeDict[typeof(T)] + "_list");
        if (item == null) {
            return null;
        }
        return makeBeanListFromXML(item, typeof(T));
    }
    
    public static ArrayList makeBeanListFromXML(XmlNode node, Type t) {
        ArrayList list = new ArrayList();
        
        // Builds one Bean per child node, in document order.
        foreach (XmlNode item in node.ChildNodes) {
            Bean obj = makeBeanFromXML(item, t);
            list.Add(obj);
        }
        return list;
    }
}
