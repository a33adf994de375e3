/*
 * Shows one card in a list slot. Build fills its picture, frame, grade, type icon, cost,
 * experience gauge, name and relation level, and remembers the card. BuildMix and BuildMixResult
 * read that remembered card to show whether enough owned copies exist for mixing, and onClick
 * opens an info popup for it. Clear runs from Build, OnStart and OnEnd; it empties the texts and
 * hides the icons, relation and mix parts.
 */
using UnityEngine;
using UnityEngine.UI;

class CardSlot : MonoBehaviour {
    public Texture[] gradeImages; 
    public Image imgGauge;
    public RawImage imgChar;
    public RawImage imgGrade;
    public RawImage imgFrame;
    public RawImage imgArmy;
    public Text textCost1;
    public Text textCost2;
    public Text textExp; 
    public Text textName;
    public GameObject objRelation;
    public Text textRelationOne;
    public Text textRelationTwo;
    public RawImage imgOutline;
    public GameObject objMix;
    public RawImage imgMixOk;
    public RawImage imgMixNo;
    public Text textMixMsg;
    /// <summary>
    /// Holds the card last passed to Build. It is null after Clear, and then BuildMix,
    /// BuildMixResult and onClick return at once.
    /// </summary>
    private Card ownCard;
    public void Clear(){
        this.textCost1.text = string.Empty;
        this.textCost2.text = string.Empty;
        this.textExp.text = string.Empty;
        this.textName.text = string.Empty;
        this.imgArmy.enabled = false;
        this.imgChar.enabled = false;
        this.ownCard = null;
        this.objRelation.SetActive(false);
        this.objMix.SetActive(false);
        this.imgOutline.enabled = false;
    }

	public void OnStart(){
        this.Clear();
    }

    public void OnEnd(){
        this.Clear();
    }

    /// <summary>
    /// If the card model is not found, Build returns after Clear with ownCard already set, so the
    /// slot looks empty but later calls still act on the card. The grade must lie from 1 to
    /// gradeImages.Length, since it indexes gradeImages[grade - 1].
    /// </summary>
    public void Build(Card card){
        this.Clear();
        this.ownCard = card;
        CardModel model = CardData.getModel(this.ownCard.card_id);
        if(model == null){ return; }
        this.imgChar.enabled = false; 
        this.imgFrame.enabled = false;
        this.imgArmy.enabled = false;
        int grade = this.ownCard.getGrade();
        this.imgGrade.texture = gradeImages[grade - 1];
        // reqCount is raised before each texture request, three in all.
        TextureLoader.reqCount++;
        TextureLoader.request("CardBase", this.ownCard.getImage(), ImageLoader.procImgMain, this.imgChar, "png");
        TextureLoader.reqCount++;
        TextureLoader.request("CharSlot", this.ownCard.getGrade().ToString(), ImageLoader.procImgMain, this.imgFrame, "png");
        
        // Army type 0 shows the shared skill icon; other types load an icon named by
        // getArmyTypeStr.
        if(model.getArmyType() == 0){
            TextureLoader.reqCount++;
            TextureLoader.request("COMMON", "skill", ImageLoader.procImgMain, this.imgArmy, "png"); 
        }else{
            TextureLoader.reqCount++;
            TextureLoader.request("COMMON", model.getArmyTypeStr(), ImageLoader.procImgMain, this.imgArmy, "png"); 
        }
        
        // Costs of 10 or more go to textCost2 and smaller costs to textCost1; the other field is
        // emptied.
        if(model.getCost() >= 10){
            this.textCost2.text = "<color=#643e07>" + model.getCost().ToString() + "</color>";
            this.textCost1.text = string.Empty;
        }else{
            this.textCost1.text = "<color=#643e07>" + model.getCost().ToString() + "</color>";
            this.textCost2.text = string.Empty;
        }
        // Experience is shown relative to the current level. For example, exp 150, prev_exp 100
        // and next_exp 200 give 50/100, a gauge fraction of 0.5 and a width of 70 out of 140.
        int curExp = this.ownCard.exp - this.ownCard.prev_exp;
        int maxExp = this.ownCard.next_exp - this.ownCard.prev_exp;
        this.textExp.text = curExp + "/" + maxExp;
        string name = string.Empty;
        if(this.ownCard.level > 0){
            name = "LV " + this.ownCard.level + " " + model.name1;
        }else{
            name = model.name1;
        }
        this.textName.text = ConstMsg.getCardNameByGrade(name, this.ownCard.getGrade());
        float gag = 0f;
        // Zero or negative progress gives an empty gauge. The fraction is capped at 1, which also
        // covers a maxExp of 0 with positive progress, where float division gives infinity.
        if(curExp <= 0){
            gag = 0f;
        }else{
            gag = curExp * 1.0f / maxExp;
        }
        if(gag >= 1){
            gag = 1f;
        }
        int width = (int)(140f * gag);
        this.imgGauge.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 14);
        this.imgGauge.enabled = true;

        if(model.is_relation > 0){
            this.objRelation.SetActive(true); 
            // Relation levels of 10 or more use textRelationTwo, and lower levels use
            // textRelationOne.
            if(this.ownCard.relation_level >= 10){
                this.textRelationTwo.enabled = true;
                this.textRelationOne.enabled = false;
                this.textRelationTwo.text = this.ownCard.relation_level.ToString();
            }else{
                this.textRelationTwo.enabled = false;
                this.textRelationOne.enabled = true;
                this.textRelationOne.text = this.ownCard.relation_level.ToString();
            }
        }
    }
    /// <summary>
    /// Checks the owned copy of this card's id against reqCount. No owned card, enough copies by
    /// getRealCount, and too few copies each show the mix panel with their own icon and message.
    /// </summary>
    public void BuildMix(int reqCount){
        if(this.ownCard == null){
            return;
        }
        int cardId = this.ownCard.card_id;
        Card myCard = CardData.get(cardId);
        if(myCard == null){
            this.objMix.SetActive(true);
            this.imgMixNo.enabled = true;
            this.imgMixOk.enabled = false;
            this.textMixMsg.text = L.get("ID_COMMON_CONST_MSG_MIX_SLOT_NONE");
        }else{
            if(myCard.getRealCount() >= reqCount){
                this.objMix.SetActive(true);
                this.imgMixNo.enabled = false;
                this.imgMixOk.enabled = true;
                this.textMixMsg.text = "OK";
            }else{
                this.objMix.SetActive(true);
                this.imgMixNo.enabled = true;
                this.imgMixOk.enabled = false;
                this.textMixMsg.text = L.get("ID_COMMON_CONST_MSG_MIX_SLOT_LESS");
            }
        }
    }

    /// <summary>
    /// Changes the slot only when the card is not owned; an owned card leaves the mix panel as it
    /// was.
    /// </summary>
    public void BuildMixResult(){
        if(this.ownCard == null){
            return;
        }
        int cardId = this.ownCard.card_id;
        Card myCard = CardData.get(cardId);
        if(myCard == null){
            this.objMix.SetActive(true);
            this.imgMixNo.enabled = true;
            this.imgMixOk.enabled = false;
            this.textMixMsg.text = L.get("ID_PAGE_MIX_MSG_NO_CARD_NOTICE");
        }
    }

    public void onClick(){
        if(this.ownCard == null){ return; }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // Looks up by model.id rather than card_id. When the card is not owned, a new Card
        // carrying only that id is passed to the popup. Army models open CardInfo, and all other
        // types open artifice_info.
        CardModel model = CardData.getModel(this.ownCard.model.id);
        Card card = CardData.get(this.ownCard.model.id);
        if(card == null){ 
            card = new Card();
            card.card_id = this.ownCard.model.id;
        }
        if(model.type == "army"){
            GameView.loadPopupSimple("CardInfo", card, 1);
        }else{
            GameView.loadPopupSimple("artifice_info", card, 1);
        }
    }
}
