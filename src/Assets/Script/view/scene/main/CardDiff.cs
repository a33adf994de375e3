/*
 * Fills a card detail panel for one card and can then mark how a second card compares with it.
 * Build must run first: it clears the panel through Clear and stores the card as orgCard. For army
 * cards it then shows stats and trait names; for other types it shows a skill description and a
 * detail line. BuildDiff reads orgCard and the new card, and sets arrow images, stat text colors
 * and stat text visibility; the compared card's own numbers are never written. Clear also loads
 * the two arrow sprites once and keeps them for later calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;         

public class CardDiff : MonoBehaviour {
    /// <summary>
    /// Labels shown or hidden together: Build enables all of them for army cards, and Clear
    /// disables them.
    /// </summary>
    public Text[] textNamef;
    public Text textAtk; 
    public Text textHp;
    public Text textDef;
    public Text textSpd;
    public Text textMove;
    public Text textRange; 
    public Image imgArrowAtk; 
    public Image imgArrowHp;
    public Image imgArrowDef;
    public Image imgArrowSpd;
    public Image imgArrowMove;
    public Image imgArrowRange; 
    /// <summary>
    /// Holds the trait names for army cards and the skill detail line for other cards.
    /// </summary>
    public Text textTalnet;
    public Text textDesc;
    public Text textTalentName;

    Card orgCard;
    Card diffCard;

    /// <summary>
    /// Arrow sprites loaded lazily in Clear. BuildDiff uses index 0 when the compared card's value
    /// is lower and index 1 when it is higher.
    /// </summary>
    Sprite[] texArrow = new Sprite[2]; 

    /// <summary>
    /// Clear runs first, so a null card leaves every stat, arrow and name label hidden and orgCard
    /// null. Non-army cards skip the stat fields, which stay disabled from Clear.
    /// </summary>
    public void Build(Card card){
        this.Clear();

        orgCard = card;

        if(orgCard == null){
            return;
        }

        if(card.model.type == "army"){
            this.textTalentName.enabled = true;
            foreach(Text objTextNamef in this.textNamef){
                objTextNamef.enabled = true;
            }
            this.textDesc.text = string.Empty;
        
            this.textAtk.enabled = true; 
            this.textHp.enabled = true;
            this.textDef.enabled = true;
            this.textSpd.enabled = true;
            this.textMove.enabled = true;
            this.textRange.enabled = true;
            
            // Stats come from the army model at this card's level and reinforce, then are cast to
            // int, which drops any fraction: 123.9 shows as 123.
            var model = CardData.getArmyModel(orgCard.card_id);

            this.textAtk.text = ((int)model.getAttack(orgCard.level, orgCard.reinforce)).ToString();
            this.textDef.text = ((int)model.getDefence(orgCard.level, orgCard.reinforce)).ToString();
            this.textHp .text = ((int)model.getHp(orgCard.level, orgCard.reinforce)).ToString();
            
            this.textAtk.color = Number.hexToColor("#604200ff");
            this.textHp.color = Number.hexToColor("#604200ff");
            this.textDef.color = Number.hexToColor("#604200ff");

            string textSpdBy = string.Empty;
            string textMoveBy = string.Empty;      

            // Attack speed bands map in reverse order: 10 or less gives the fifth-grade key and 41
            // or more the first; for example, 25 falls to the <= 29 branch. BuildDiff scores these
            // same bounds from 10 down to 2, so both places must change together.
            if(model.attack_speed <= 10){
                textSpdBy = L.get("ID_COMMON_GRADE_MSG_GRADE_FIFTH_NOTICE");
            }else if(model.attack_speed <= 19){
                textSpdBy = L.get("ID_COMMON_GRADE_MSG_GRADE_FOURTH_NOTICE");
            }else if(model.attack_speed <= 29){
                textSpdBy = L.get("ID_COMMON_GRADE_MSG_GRADE_THIRD_NOTICE");
            }else if(model.attack_speed <= 40){
                textSpdBy = L.get("ID_COMMON_GRADE_MSG_GRADE_SECOND_NOTICE");
            }else {
                textSpdBy = L.get("ID_COMMON_GRADE_MSG_GRADE_FIRST_NOTICE");
            }

            // Movement bands are checked from the top: 31 and over get the HIGH_M key, 18 to 19
            // get LOW, and under 18 get LOW_M; for example, 22 reaches the >= 20 branch. BuildDiff
            // scores the same bands, so they must stay in sync.
            if(model.speed >= 31){
                textMoveBy = L.get("ID_COMMON_DIFF_MSG_GRADE_HIGH_M");
            }else if(model.speed >= 26){
                textMoveBy = L.get("ID_COMMON_DIFF_MSG_GRADE_HIGH");
            }else if(model.speed >= 20){
                textMoveBy = L.get("ID_COMMON_DIFF_MSG_GRADE_MID");
            }else if(model.speed >= 18){
                textMoveBy = L.get("ID_COMMON_DIFF_MSG_GRADE_LOW");
            }else {
                textMoveBy = L.get("ID_COMMON_DIFF_MSG_GRADE_LOW_M");
            }

            this.textSpd.text = new System.Text.StringBuilder()
                .Append(textSpdBy)
                .ToString();
            this.textMove.text = new System.Text.StringBuilder()
                .Append(textMoveBy)
                .ToString();
            this.textRange.text = new System.Text.StringBuilder()
                .Append(model.range)
                .ToString();      
            
            this.textSpd.color = Number.hexToColor("#604200ff");
            this.textMove.color = Number.hexToColor("#604200ff");
            this.textRange.color = Number.hexToColor("#604200ff");
            
            // Builds three lines of trait text, one per slot, joined by newlines. An empty first
            // slot shows "-". A slot whose trait id is set but whose lookup returns null appends
            // nothing, not even its newline, so the following lines move up.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if(card.trait1 > 0){
                TraitModel traiModel1 = CardData.getTraitModel(card.trait1);
                if(traiModel1 != null){
                    sb.Append(traiModel1.name);                    
                }
            }else{
                sb.Append("-");
            }

            if(card.trait2 > 0){
                TraitModel traiModel2 = CardData.getTraitModel(card.trait2);
                if(traiModel2 != null){
                    sb.Append("\n");
                    sb.Append(traiModel2.name);
                }
            }else{
                sb.Append("\n");    
                // An empty second or third slot shows the talent-needed alert when the model's
                // trait_count reaches that slot, otherwise "-". For example, trait_count 2 with
                // trait2 and trait3 unset gives "-" or a name, then the alert, then "-".
                if(card.model.trait_count >= 2){                    
                    sb.Append(L.get("ID_PAGE_DEPLOY_MSG_NEED_TALENT_ALERT"));
                }else{
                    sb.Append("-");    
                }
            }

            if(card.trait3 > 0){
                TraitModel traiModel3 = CardData.getTraitModel(card.trait3);
                if(traiModel3 != null){
                    sb.Append("\n");
                    sb.Append(traiModel3.name);
                }
            }else{
                sb.Append("\n");    
                if(card.model.trait_count >= 3){  
                    sb.Append(L.get("ID_PAGE_DEPLOY_MSG_NEED_TALENT_ALERT"));
                }else{
                    sb.Append("-");
                }
            }
            this.textTalnet.text = sb.ToString();
        } else {
            this.textTalentName.enabled = false;
            // Non-army cards use the skill model for the card's id and awake level, and the
            // description is wrapped in a color tag.
            SkillModel skillModel = CardData.getSkillModel(orgCard.card_id, orgCard.awake);
            this.textDesc.text = new System.Text.StringBuilder()
                .Append("<color=#604200>")
                .Append(skillModel.desc)
                .Append("</color>").ToString();            
            
            this.textTalnet.enabled = true;
            // required is true only when base_num lies strictly between 0 and 1, such as 0.25;
            // exactly 0 or 1 leaves it false. getEffectNumType receives it along with reinforce,
            // and the result replaces every "$0" in the detail text.
            bool required = false;
            if(skillModel.base_num > 0f && skillModel.base_num < 1f){
                required = true;
            }
            int num = skillModel.getEffectNumType(card.reinforce, required); 
            this.textTalnet.text = new System.Text.StringBuilder().Append(skillModel.detail.Replace("$0", new System.Text.StringBuilder().Append(num).ToString())).ToString();
        }
    }
 
    /// <summary>
    /// For a non-null card, orgCard must already be set by Build, since its model is read in the
    /// first check. A null card, or a non-army card on either side, hides all arrows and resets the
    /// stat colors to #604200ff; the texts keep what Build wrote.
    /// </summary>
    public void BuildDiff(Card card){
        
        this.diffCard = card;

        if(card == null || !orgCard.model.type.Equals("army") || !card.model.type.Equals("army")){
            this.imgArrowAtk.enabled = false;
            this.imgArrowHp.enabled = false;
            this.imgArrowDef.enabled = false;
            this.imgArrowSpd.enabled = false;   
            this.imgArrowMove.enabled = false;   
            this.imgArrowRange.enabled = false;            
            this.textAtk.color = Number.hexToColor("#604200ff");
            this.textHp.color = Number.hexToColor("#604200ff");
            this.textDef.color = Number.hexToColor("#604200ff");
            this.textSpd.color = Number.hexToColor("#604200ff");
            this.textMove.color = Number.hexToColor("#604200ff");
            this.textRange.color = Number.hexToColor("#604200ff");
            return;            
        }   
        
        this.textAtk.enabled = true; 
        this.textHp.enabled = true;
        this.textDef.enabled = true;
        this.textSpd.enabled = true;
        this.textMove.enabled = true;
        this.textRange.enabled = true;

        // Attack, HP and defence are compared as the model returns them at each card's level and
        // reinforce, not as the text Build shows.
        var modelOrg = CardData.getArmyModel(orgCard.card_id);
        
        var attackOrg = modelOrg.getAttack(orgCard.level, orgCard.reinforce);
        var hpOrg = modelOrg.getHp(orgCard.level, orgCard.reinforce);
        var defenceOrg = modelOrg.getDefence(orgCard.level, orgCard.reinforce);
        var attackSpeedOrg = modelOrg.attack_speed;
        var rangeOrg = modelOrg.range;
        var speedOrg = modelOrg.speed;

        // Attack speed and move are compared by band score rather than raw value. Attack speed is
        // scored in reverse, so a smaller attack_speed gets a higher score.
        int attackSpeedOrgType = 0;
        int speedOrgType = 0;

        if(modelOrg.attack_speed <= 10){
            attackSpeedOrgType = 10;
        }else if(modelOrg.attack_speed <= 19){
            attackSpeedOrgType = 8;
        }else if(modelOrg.attack_speed <= 29){
            attackSpeedOrgType = 6;
        }else if(modelOrg.attack_speed <= 40){
            attackSpeedOrgType = 4;
        }else {
            attackSpeedOrgType = 2;
        }

        if(modelOrg.speed >= 31){
            speedOrgType = 10;
        }else if(modelOrg.speed >= 26){
            speedOrgType = 8;
        }else if(modelOrg.speed >= 20){
            speedOrgType = 6;
        }else if(modelOrg.speed >= 18){
            speedOrgType = 4;
        }else {
            speedOrgType = 2;
        }

        var modelDiff = CardData.getArmyModel(diffCard.card_id);

        var attackDiff = modelDiff.getAttack(diffCard.level, diffCard.reinforce);
        var hpDiff = modelDiff.getHp(diffCard.level, diffCard.reinforce);
        var defenceDiff = modelDiff.getDefence(diffCard.level, diffCard.reinforce); 
        var attackSpeedDiff = modelDiff.attack_speed;
        var rangeDiff = modelDiff.range;
        var speedDiff = modelDiff.speed;

        int attackSpeedDiffType = 0;
        int speedDiffType = 0;
        
        if(modelDiff.attack_speed <= 10){
            attackSpeedDiffType = 10;
        }else if(modelDiff.attack_speed <= 19){
            attackSpeedDiffType = 8;
        }else if(modelDiff.attack_speed <= 29){
            attackSpeedDiffType = 6;
        }else if(modelDiff.attack_speed <= 40){
            attackSpeedDiffType = 4;
        }else {
            attackSpeedDiffType = 2;
        }

        if(modelDiff.speed >= 31){
            speedDiffType = 10;
        }else if(modelDiff.speed >= 26){
            speedDiffType = 8;
        }else if(modelDiff.speed >= 20){
            speedDiffType = 6;
        }else if(modelDiff.speed >= 18){
            speedDiffType = 4;
        }else {
            speedDiffType = 2;
        }

        // Each stat follows one pattern. A lower compared value gives sprite 0 and color
        // #00299fff. An equal value hides the arrow and restores #604200ff. A higher value gives
        // sprite 1 and color #8f0000ff.
        if(attackDiff < attackOrg) {
            this.imgArrowAtk.enabled = true;
            this.imgArrowAtk.sprite = texArrow[0];
            this.textAtk.color = Number.hexToColor("#00299fff");
        }else if(attackDiff == attackOrg) {
            this.imgArrowAtk.enabled = false;
            this.textAtk.color = Number.hexToColor("#604200ff");
        }else {
            this.imgArrowAtk.enabled = true;
            this.imgArrowAtk.sprite = texArrow[1];
            this.textAtk.color = Number.hexToColor("#8f0000ff");
        }

        if(hpDiff < hpOrg) {
            this.imgArrowHp.enabled = true;
            this.imgArrowHp.sprite = texArrow[0];
            this.textHp.color = Number.hexToColor("#00299fff");
        }else if(hpDiff == hpOrg) {
            this.imgArrowHp.enabled = false;
            this.textHp.color = Number.hexToColor("#604200ff");
        }else {
            this.imgArrowHp.enabled = true;
            this.imgArrowHp.sprite = texArrow[1];
            this.textHp.color = Number.hexToColor("#8f0000ff");
        }

        if(defenceDiff < defenceOrg) {
            this.imgArrowDef.enabled = true;
            this.imgArrowDef.sprite = texArrow[0];
            this.textDef.color = Number.hexToColor("#00299fff");
        }else if(defenceDiff == defenceOrg) {
            this.imgArrowDef.enabled = false;
            this.textDef.color = Number.hexToColor("#604200ff");
        }else {
            this.imgArrowDef.enabled = true;
            this.imgArrowDef.sprite = texArrow[1];
            this.textDef.color = Number.hexToColor("#8f0000ff");
        }

        // For example, orgCard attack_speed 15 scores 8, and a compared attack_speed 35 scores 4.
        // Since 4 < 8, sprite 0 is picked even though the raw number is larger.
        if(attackSpeedDiffType < attackSpeedOrgType) {
            this.imgArrowSpd.enabled = true;
            this.imgArrowSpd.sprite = texArrow[0];
            this.textSpd.color = Number.hexToColor("#00299fff");
        }else if(attackSpeedDiffType == attackSpeedOrgType) {
            this.imgArrowSpd.enabled = false;
            this.textSpd.color = Number.hexToColor("#604200ff");
        }else { 
            this.imgArrowSpd.enabled = true;
            this.imgArrowSpd.sprite = texArrow[1];
            this.textSpd.color = Number.hexToColor("#8f0000ff");
        }

        if(speedDiffType < speedOrgType) {
            this.imgArrowMove.enabled = true;
            this.imgArrowMove.sprite = texArrow[0];
            this.textMove.color = Number.hexToColor("#00299fff");
        }else if(speedDiffType == speedOrgType) {
            this.imgArrowMove.enabled = false;
            this.textMove.color = Number.hexToColor("#604200ff");
        }else { 
            this.imgArrowMove.enabled = true;
            this.imgArrowMove.sprite = texArrow[1];
            this.textMove.color = Number.hexToColor("#8f0000ff");
        }



        // Range is compared raw, so any difference in range shows an arrow.
        if(rangeDiff < rangeOrg) {
            this.imgArrowRange.enabled = true;
            this.imgArrowRange.sprite = texArrow[0];
            this.textRange.color = Number.hexToColor("#00299fff");
        }else if(rangeDiff == rangeOrg) {
            this.imgArrowRange.enabled = false;
            this.textRange.color = Number.hexToColor("#604200ff");
        }else { 
            this.imgArrowRange.enabled = true;
            this.imgArrowRange.sprite = texArrow[1];
            this.textRange.color = Number.hexToColor("#8f0000ff");
        }
    }

	void onStart(){}

    /// <summary>
    /// Empties and hides the panel and forgets both cards. The arrow sprites are fetched from the
    /// card_main atlas only while their slots are null, so later calls reuse them.
    /// </summary>
    void Clear(){
        this.textDesc.text = string.Empty;
        this.textTalentName.enabled = false;
        this.imgArrowAtk.enabled = false;
        this.imgArrowHp.enabled = false;
        this.imgArrowDef.enabled = false;
        this.imgArrowSpd.enabled = false;
        this.imgArrowMove.enabled = false;
        this.imgArrowRange.enabled = false;
        this.textAtk.enabled = false; 
        this.textHp.enabled = false;
        this.textDef.enabled = false;
        this.textSpd.enabled = false;
        this.textMove.enabled = false;
        this.textRange.enabled = false;
        this.orgCard = null;
        this.diffCard = null;
        foreach(Text txtNamef in this.textNamef){
            txtNamef.enabled = false;
        }
        this.textTalnet.text = string.Empty;
        
        if(texArrow[0] == null){
            texArrow[0] = AtlasMgr.getAtlasSprite("card_main", "능력치-위로");            
        }
        if(texArrow[1] == null){
            texArrow[1] = AtlasMgr.getAtlasSprite("card_main", "능력치-아래로");            
        }
    }
    
	void onEnd(){}
}
