/*
 * Displays one card in a grid slot: name, cost digits, army icon, grade frame and background,
 * portrait, deploy and link markers, a new badge and an experience gauge. Init caches every child
 * component by path and must run before anything else. Build then fills those components from
 * CardData for one card id, and Clear blanks them again. In synthesis mode the owning screen sets
 * synPlusExp and addAll, then calls BuildSynthesisExp, BuildSynthesisExpBot or getSynMakePoint,
 * which all read the card that Build stored. Clicks go either to a popup or to one of the two
 * callbacks the owner registers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ArmyInfoSlot : MonoBehaviour 
{
	private Image imgGradeBg;
	private Image imgframe;
	private RawImage imgChar;
	private Image imgArmy;

	private GameObject objCost1;
	private GameObject objCost2;
	private Image imgCost1Num;
	private Image imgCost2NumF;
	private Image imgCost2NumL;

	private GameObject objAniGauge;
	private Image imgGauge;
	private RectTransform imgGaugeRect;

	private Image imgNew;

	private Text textExp;
	private Text textName;

	private Image imgRein1;
	private Image imgRein2;

	//pvp 布阵
	private GameObject objPvpDeploy;

	//연결된 카드 표시
	private GameObject objLink2;
	private GameObject objLink1;

	//합성 관련 추가
	private GameObject objSynSelectAll;
	private Image imgSynSelected;

	/// <summary>
	/// Set only by setSynthesis; while true, onClick hands the slot to callbackSynClick instead of
	/// opening an info popup.
	/// </summary>
	bool isSynthesis = false;

	/// <summary>
	/// Both callbacks are cleared in OnDestroy so a destroyed slot drops its references to the
	/// owner's handlers.
	/// </summary>
	System.Action<ArmyInfoSlot> callbackSynClick;
	System.Action<int> callbackReleaseClick;	//합성 재료 카드 선택 해지

	//합성 재료 카드 뒤에 거는 관계로 전역으로 가짐
	public int synPlusExp;
	public int synMinExp;
	/// <summary>
	/// Acts as a threshold: at 10 or more the synthesis methods switch to the full-card calculation
	/// and show the select-all overlay.
	/// </summary>
	public int addAll;

	//양성 재료
	public bool isMaterial = false;
	/// <summary>
	/// Passed unchanged to callbackReleaseClick when a material slot is clicked.
	/// </summary>
	public int materialIdx = 0;

	/// <summary>
	/// Zero means no card is shown; getCardInfo returns this value.
	/// </summary>
	int curCardId = 0;
	CardModel curModel;
	Card curCard;

	RectTransform clickAniTr;
	CanvasGroup clickCanvasGroup;

	/// <summary>
	/// Gates onClick; Build resets it to true and setClickable overrides it.
	/// </summary>
	bool isClick = true;
	void OnDestroy( )
	{
		callbackReleaseClick = null;
		callbackSynClick = null;
	}

	string mainAtlasKey = "card_main";
	public void setCallbackReleaseClick( System.Action<int> callback )
	{
		callbackReleaseClick = callback; 
	}
	
	public void SetSynthesisCallback( System.Action<ArmyInfoSlot> callback )
	{
		callbackSynClick = callback;
	}

	/// <summary>
	/// Must be called before Clear, Build or any setter, because each of them dereferences these
	/// cached references. If a child path is missing, Find returns null and the lookup throws.
	/// </summary>
	public void Init()
	{
		imgGradeBg = transform.Find( "data/img_bg" ).gameObject.GetComponent<Image>();
		imgframe = transform.Find( "data/img_frame" ).gameObject.GetComponent<Image>();
		imgChar = transform.Find( "data/img_char" ).gameObject.GetComponent<RawImage>();
		clickAniTr = transform.Find("data").gameObject.GetComponent<RectTransform>();


		clickCanvasGroup = transform.Find("data").gameObject.GetComponent<CanvasGroup>();
		imgArmy = transform.Find( "data/img_army" ).gameObject.GetComponent<Image>();
		imgGauge = transform.Find( "data/img_gauge" ).gameObject.GetComponent<Image>();
		imgGaugeRect = imgGauge.gameObject.GetComponent<RectTransform>();
		objAniGauge = transform.Find( "data/img_ani" ).gameObject;

		objCost1 = transform.Find( "data/cost_one" ).gameObject;
		objCost2 = transform.Find( "data/cost_two" ).gameObject;
		imgCost1Num = transform.Find( "data/cost_one/img_cost" ).gameObject.GetComponent<Image>();
		imgCost2NumF = transform.Find( "data/cost_two/img_cost1" ).gameObject.GetComponent<Image>();
		imgCost2NumL = transform.Find( "data/cost_two/img_cost2" ).gameObject.GetComponent<Image>();
		

		textExp = transform.Find( "data/text_exp" ).gameObject.GetComponent<Text>();
		textName = transform.Find( "data/text_name" ).gameObject.GetComponent<Text>();

		imgNew = transform.Find( "data/img_new" ).gameObject.GetComponent<Image>();

		imgRein1 = transform.Find( "data/img_reinforce1" ).gameObject.GetComponent<Image>();
		imgRein2 = transform.Find( "data/img_reinforce2" ).gameObject.GetComponent<Image>();

		//pvp 합성 보호
		objPvpDeploy = transform.Find( "data/deploy/objPvp" ).gameObject;

		//연결된 카드
		objLink2 = transform.Find( "data/deploy/objLine2" ).gameObject;
		objLink1 = transform.Find( "data/deploy/objLine1" ).gameObject;


		// These two live outside the data node, so the click and effect animations that scale data
		// do not scale them.
		objSynSelectAll = transform.Find( "syn_selected_all" ).gameObject;
		imgSynSelected = transform.Find( "img_syn_selected" ).gameObject.GetComponent<Image>();


		synPlusExp = 0;
		synMinExp = 0;
		addAll = 0;
	}

	/// <summary>
	/// Blanks only the visuals and card references; callbacks, the synthesis flag and the material
	/// fields are left as they are.
	/// </summary>
	public void Clear()
	{
		imgGradeBg.enabled = false;
		imgframe.enabled = false;
		imgChar.enabled = false;
		imgArmy.enabled = false;
		imgGauge.enabled = false;
		objAniGauge.SetActive( false );
		imgNew.enabled = false;

		if( objCost1.activeSelf )
			objCost1.SetActive( false );
		
		if( objCost2.activeSelf )
			objCost2.SetActive( false );

		textExp.text = string.Empty;
		textName.text = string.Empty;

		curCardId = 0;
		curModel = null;
		curCard = null;

		imgRein1.enabled = false;
		imgRein2.enabled = false;

		if( objSynSelectAll.activeSelf )
			objSynSelectAll.SetActive( false );
		imgSynSelected.enabled = false;
	}

	public void Build( int cardId, int next = 0 )
	{
		// An invalid id returns without clearing, so whatever the slot showed before stays on
		// screen.
		if( cardId <= 0 )
			return;

		// Alpha and clickability are restored before the lookups, so they are reset even if the
		// model lookup then fails.
		clickCanvasGroup.alpha = 1;
		isClick = true;	//유효한 빌드 후 클릭 가능하도록
		// If the model is missing, curCardId and curCard keep their earlier values.
		curModel = CardData.getModel( cardId );

		//assert
		if( curModel == null )
		{
			return;
		}

		curCardId = cardId;
		curCard = CardData.get( cardId );
		if( curCard == null )
		{
			return;
		}

		// For example, level 3 gives "LV 3 " followed by the name; level 0 gives only the name.
		StringBuilder sb = new StringBuilder();
		if (curCard.level > 0) {
				sb.Append ("LV ").Append (curCard.level).Append (" ").Append (curModel.name1);
		} else {
				sb.Append (curModel.name1);
		}

		textName.text = ConstMsg.getCardNameByGrade( sb.ToString(), curCard.getGrade() );

		// Costs of 10 or more use two digit sprites. Cost 12 gives "r1" and "r2"; cost 7 uses the
		// single-digit object with "r7".
		int cardCost = curModel.getCost();
		if( cardCost >= 10 )
		{
			if( objCost1.activeSelf )
				objCost1.SetActive( false );

			if( !objCost2.activeSelf )
				objCost2.SetActive( true );

			int firstCost = cardCost / 10;
			int lastCost = cardCost % 10;

			imgCost2NumF.sprite = AtlasMgr.getAtlasSprite( "card_main", "r" + firstCost );
			imgCost2NumL.sprite = AtlasMgr.getAtlasSprite( "card_main", "r" + lastCost );
		}
		else
		{
			if( !objCost1.activeSelf )
				objCost1.SetActive( true );

			if( objCost2.activeSelf )
				objCost2.SetActive( false );

			imgCost1Num.sprite = AtlasMgr.getAtlasSprite( "card_main", "r" + cardCost );
		}

		imgArmy.enabled = true;

		// Both branches pass the army type through, so type 0 selects icon 0.
		if( curModel.getArmyType() == 0 )
			imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( mainAtlasKey, 0 );
		else
			imgArmy.sprite = AtlasMgr.getSpriteArmyIcon( mainAtlasKey, curModel.getArmyType() );


		imgframe.enabled = true;
		// Grades count from 1 while frame and background sprite indices count from 0, hence the
		// minus one.
		imgframe.sprite = AtlasMgr.getSpriteFrame( mainAtlasKey, curCard.getGrade() - 1 );

		// The counter is raised before the request is made; the loader writes the portrait into
		// imgChar through ImageLoader.procImgMain.
		TextureLoader.reqCount++;
		TextureLoader.request( "CardBase", curCard.getImage(), ImageLoader.procImgMain, imgChar, "png" );

		imgGradeBg.sprite = AtlasMgr.getSpriteGradeBg( mainAtlasKey, curCard.getGrade() - 1 );
		imgGradeBg.enabled = true;

		//pvp deploy
		objPvpDeploy.SetActive( false );
		objLink2.SetActive( false );
		objLink1.SetActive( false );
		// All three markers are hidden first, so only codes present in the returned list turn them
		// on again. Codes other than 1, 2 or 3 are ignored.
		if( CardData.getDeployChk( curCardId ) )
		{
			List<int> getList = CardData.chkMakeDeployGetIdx( curCardId );
			foreach( int num in getList )
			{
				if( num == 3 )
				{
					objPvpDeploy.SetActive( true );
				}
				else if ( num == 2 )
				{
					objLink2.SetActive( true );
				}
				else if( num == 1 )
				{
					objLink1.SetActive( true );
				}
			}
		}


		//new
		if( CardData.chkCardOneNew( curCardId ) )
		{
			imgNew.enabled = true;
		}
		else
		{
			imgNew.enabled = false;
		}

		//exp
		if( curCard != null )
		{
			int curExp = 0;
			int maxExp = 0;
			int next_exp = 0;

			// A positive next shows the band from next_exp to nnext_exp instead of the band from
			// prev_exp to next_exp.
			if( next > 0 )
			{
				curExp = curCard.exp - curCard.next_exp;
				maxExp = curCard.nnext_exp - curCard.next_exp;
				next_exp = curCard.nnext_exp;
			}
			else
			{
				curExp = curCard.exp - curCard.prev_exp;
				maxExp = curCard.next_exp - curCard.prev_exp;
				next_exp = curCard.next_exp;
			}

			StringBuilder sb2 = new StringBuilder();
			sb2.Append( curExp ).Append( "/" ).Append( maxExp );
			// An upper bound of -1 shows only the raw exp number and leaves the gauge width
			// untouched.
			if( next_exp == -1 )
			{
				textExp.text = curExp.ToString();
				objAniGauge.SetActive( false );
			}
			else
			{
				imgGauge.enabled = true;
				textExp.text = sb2.ToString();

				float expNum = 0;

				// The fill ratio is clamped to 0..1 and scaled to 140 px. For example, 30 of 120
				// gives 0.25 and a width of 35.
				if( curExp <= 0 )
					expNum = 0;
				else
					expNum = ( curExp * 1.0f / maxExp );
				if( expNum >= 1 )
					expNum = 1.0f;

				int expSize = (int)( 140 * expNum );


				imgGaugeRect.sizeDelta = new Vector2( expSize, imgGaugeRect.sizeDelta.y );
				// The animated gauge appears only when exp has reached the band's upper bound.
				if( next_exp != -1 && curCard.exp >= next_exp )
				{
					objAniGauge.SetActive( true );
				}
			}

			imgRein1.enabled = false;
			imgRein2.enabled = false;
		}
		else
		{
			if( imgGauge.enabled )
				imgGauge.enabled = false;
			if( objAniGauge.activeSelf )
				objAniGauge.SetActive( false );

			textExp.text = string.Empty;

			imgRein1.enabled = false;
			imgRein2.enabled = false;
		}
	}

	//카드 합성 기능 추가
	public void BuildSynthesisExp( )
	{
		//1장도 섞지 않는 경우 게이지 연출 없이 exp표시하기만.
		//1장 이상의 경우는 게이지 연출까지 보여줌
		if( addAll < 10 )
		{
			// Below the threshold only the added amount is shown as tinted rich text, and the
			// gauge is set to zero width.
			textExp.text = "<size=20><color=#00fbfe> " + this.synPlusExp.ToString() + " </color> </size>";
			objAniGauge.SetActive( false );

			imgGaugeRect.sizeDelta = new Vector2( 0, imgGaugeRect.sizeDelta.y );
		}
		else
		{
			int curExp = 0;
			int maxExp = 0;
			int next_exp = 0;

			// Unlike Build, this always uses the prev_exp to next_exp band and relies on Build
			// having set curCard.
			curExp = curCard.exp - curCard.prev_exp;
			maxExp = curCard.next_exp - curCard.prev_exp;
			next_exp = curCard.next_exp;

			StringBuilder sb2 = new StringBuilder();
			sb2.Append( curExp ).Append( "/" ).Append( maxExp );
			if( next_exp == -1 )
			{
				textExp.text = curExp.ToString();
				objAniGauge.SetActive( false );
			}
			else
			{
				imgGauge.enabled = true;
				textExp.text = sb2.ToString();

				float expNum = 0;

				if( curExp <= 0 )
					expNum = 0;
				else
					expNum = ( curExp * 1.0f / maxExp );
				if( expNum >= 1 )
					expNum = 1.0f;

				int expSize = (int)( 140 * expNum );

				imgGaugeRect.sizeDelta = new Vector2( expSize, imgGaugeRect.sizeDelta.y );
				if( next_exp != -1 && curCard.exp >= next_exp )
				{
					objAniGauge.SetActive( true );
				}
			}
		}
	}

	public void BuildSynthesisExpBot( )
	{
		// The selection mark is always shown, and the select-all overlay follows the same
		// threshold of 10.
		imgSynSelected.enabled = true;

		if( addAll >= 10 )
		{
			if( !objSynSelectAll.activeSelf )
				objSynSelectAll.SetActive( true );
		}
		else
		{
			if( objSynSelectAll.activeSelf )
				objSynSelectAll.SetActive( false );
		}

		int curExp = 0;
		int maxExp = 0;
		int next_exp = 0;

		// The starting width uses one less than synPlusExp, so the gauge animates across the last
		// step. With 100 exp in the band, a band of 200 and synPlusExp 2, the start is 99/200,
		// giving 69 px, and the end is 98/200, giving 68 px.
		if( this.synPlusExp == 0 )
			curExp = curCard.exp - curCard.prev_exp - this.synPlusExp;
		else
			curExp = curCard.exp - curCard.prev_exp - ( this.synPlusExp - 1 );

		maxExp = curCard.next_exp - curCard.prev_exp;
		next_exp = curCard.next_exp;

		float expNum = 0;

		if( curExp <= 0 )
			expNum = 0;
		else
			expNum = ( curExp * 1.0f / maxExp );
		if( expNum >= 1 )
			expNum = 1.0f;

		int prevExpSize = (int)( 140 * expNum );




		// At the threshold the end value is the card's own band exp with nothing subtracted.
		if( addAll >= 10 )
		{
			curExp = curCard.exp - curCard.prev_exp;
			maxExp = curCard.next_exp - curCard.prev_exp;
			next_exp = curCard.next_exp;
		}
		else
		{
			curExp = curCard.exp - curCard.prev_exp - this.synPlusExp;
			maxExp = curCard.next_exp - curCard.prev_exp;
			next_exp = curCard.next_exp;
		}


		StringBuilder sb2 = new StringBuilder();
		sb2.Append( curExp ).Append( "/" ).Append( maxExp );
		if( next_exp == -1 )
		{
			textExp.text = curExp.ToString();
			objAniGauge.SetActive( false );
		}
		else
		{
			imgGauge.enabled = true;
			textExp.text = sb2.ToString();

			expNum = 0;

			if( curExp <= 0 )
				expNum = 0;
			else
				expNum = ( curExp * 1.0f / maxExp );
			if( expNum >= 1 )
				expNum = 1.0f;

			int nextExpSize = (int)( 140 * expNum );

			// The gauge animates only when the pixel widths differ; otherwise the width is set
			// directly.
			if( prevExpSize != nextExpSize )
			{
				this.StartCoroutine( onGaugeAni( prevExpSize, nextExpSize ) );
			}
			else
			{
				imgGaugeRect.sizeDelta = new Vector2( nextExpSize, imgGaugeRect.sizeDelta.y );
			}

			if( next_exp != -1 && curCard.exp >= next_exp )
			{
				objAniGauge.SetActive( true );
			}
		}
	}

	//게이지 연출 루틴
	IEnumerator onGaugeAni( int prevSize, int afterSize )
	{
		// tmpNum reaches 1 after about a third of a second, during which curValue moves by about
		// diff. The final assignment snaps the width to the exact target despite uneven frame
		// times.
		int diff = afterSize - prevSize;
		float tmpNum = 0f;
		float factor = 3;

		float curValue = prevSize;

		while( tmpNum < 1f )
		{
			tmpNum += Time.deltaTime * factor;
			curValue += Time.deltaTime * diff * factor;
			imgGaugeRect.sizeDelta = new Vector2( curValue, imgGaugeRect.sizeDelta.y );
			yield return null;
		}

		imgGaugeRect.sizeDelta = new Vector2( afterSize, imgGaugeRect.sizeDelta.y );
	}

	//카드 합성 기능 추가 끝

	public void setClickable( bool isClick )
	{
		this.isClick = isClick;
	}

	//잠재력 개방 - 다음 증가치
	public void setReReinforce( int rerein )
	{
		imgRein1.enabled = true;
		imgRein2.enabled = true;
		imgRein1.sprite = AtlasMgr.getAtlasSprite( mainAtlasKey, "plus" );
		imgRein2.sprite = AtlasMgr.getAtlasSprite( mainAtlasKey, "n" + rerein );
	}

	public Card getCurCard()
	{
		return this.curCard;
	}

	/// <summary>
	/// Material slots take precedence over both the normal and the synthesis click paths.
	/// </summary>
	public void onClick()
	{
		if( !isClick )
			return;

		if (isMaterial == true)	//조합 재료 카드 선택
		{
			if( callbackReleaseClick != null )
				callbackReleaseClick( this.materialIdx );

			return;
		}

		if( !isSynthesis )
		{
			SoundManager.playSound( SoundManager.Ch.UI, "click" );
			if (this.curCard != null ) {

				// The popup name is chosen by the model type, and the card itself is passed as the
				// only argument.
				if (this.curCard.model.type == "army") {
					GameView.loadPopupSimple ("CardInfo", new object[]{ this.curCard });
				} else {
					GameView.loadPopupSimple ("artifice_info", new object[]{ this.curCard });
				}

				//new data remove
				imgNew.enabled = false;
			}
		}
		else
		{
			// The click animation plays only when a callback is registered, and it starts after
			// the callback returns.
			if( callbackSynClick != null )
			{
				callbackSynClick( this );

				this.StartCoroutine( onClickAni( ) );
			}
		}		
	}

	//클릭 연출
	IEnumerator onClickAni( )
	{
		// The scale falls by 0.05 over about 1/7 second, clamped at 0.95, then the second loop
		// brings it back to 1 at the same rate.
		float incValue = 0.05f;
		float tmpNum = 0f;
		float factor = 7;

		Vector3 curVector = new Vector3( 1f, 1f, 1f );

		//init value
		clickAniTr.localScale = curVector;

		//현재 사이즈 읽기
		float lastX = clickAniTr.localScale.x;
		float lastY = clickAniTr.localScale.y;

		float curValue = 1.0f;
		while( tmpNum < 1f )
		{
			tmpNum += Time.deltaTime * factor;
			curValue -= Time.deltaTime * incValue * factor;
			if ( curValue <= 0.95f )
				curValue = 0.95f;

			curVector.x = curValue;
			curVector.y = curValue;
			curVector.x = curValue;
			clickAniTr.localScale = curVector;
			yield return null;
		}

		curVector.x = 0.95f;
		curVector.y = 0.95f;
		curVector.z = 0.95f;

		clickAniTr.localScale = curVector;

		tmpNum = 0f;
		incValue = 0.05f;
		curValue = 0.95f;
		factor = 7;
		while( tmpNum < 1f )
		{
			tmpNum += Time.deltaTime * factor;
			curValue += Time.deltaTime * incValue * factor;
			if( curValue >= 1f )
				curValue = 1.0f;
			
			curVector.x = curValue;
			curVector.y = curValue;
			curVector.z = curValue;
			clickAniTr.localScale = curVector;
			yield return null;
		}

		curVector.x = 1f;
		curVector.y = 1f;
		curVector.z = 1f;

		clickAniTr.localScale = curVector;
		yield return null;
	}
	
	//카드 합성 성공시 원래 크기에서 커졌다가 원본 사이즈로 돌아옴
	public void onStartEffectView()
	{
		this.StartCoroutine( onViewAni() );
	}

	//카드 합성 연출 루틴
	IEnumerator onViewAni( )
	{
		// The scale grows by 0.2 over about 1/4 second, clamped at 1.2, then shrinks back to 1
		// over about 1/6 second.
		float incValue = 0.2f;
		float tmpNum = 0f;
		float factor = 4;

		Vector3 curVector = new Vector3( 1f, 1f, 1f );

		//init value
		clickAniTr.localScale = curVector;

		//현재 사이즈 읽기
		float lastX = clickAniTr.localScale.x;
		float lastY = clickAniTr.localScale.y;


		float curValue = 1.0f;
		while( tmpNum < 1f )
		{
			tmpNum += Time.deltaTime * factor;
			curValue += Time.deltaTime * incValue * factor;
			if ( curValue >= 1.2f )
				curValue = 1.2f;
			
			curVector.x = curValue;
			curVector.y = curValue;
			curVector.x = curValue;
			clickAniTr.localScale = curVector;
			yield return null;
		}

		curVector.x = 1.2f;
		curVector.y = 1.2f;
		curVector.z = 1.2f;

		clickAniTr.localScale = curVector;

		tmpNum = 0f;
		incValue = 0.2f;
		curValue = 1.2f;
		factor = 6;
		while( tmpNum < 1f )
		{
			tmpNum += Time.deltaTime * factor;
			curValue -= Time.deltaTime * incValue * factor;
			if( curValue <= 1f )
				curValue = 1.0f;
			
			curVector.x = curValue;
			curVector.y = curValue;
			curVector.z = curValue;
			clickAniTr.localScale = curVector;
			yield return null;
		}

		curVector.x = 1f;
		curVector.y = 1f;
		curVector.z = 1f;

		clickAniTr.localScale = curVector;
		yield return null;
	}

	//맨 하단 보호 처리
	public void End()
	{
	}

	public int getCardInfo()
	{
		return this.curCardId;
	}

	/// <summary>
	/// imgNew, the selection images and the deploy markers keep their own material.
	/// </summary>
	public void setGrascale( Material mat )
	{
		imgGradeBg.material = mat;
		imgframe.material = mat;
		imgChar.material = mat;
		imgArmy.material = mat;
		imgGauge.material = mat;
		imgCost2NumF.material = mat;
		imgCost2NumL.material = mat;
		imgCost1Num.material = mat;
		textExp.material = mat;
		textName.material = mat;
		imgRein1.material = mat;
		imgRein2.material = mat;
	}

	/// <summary>
	/// Hides the badge, the animated gauge and the deploy and link markers without touching the
	/// card data or the static gauge.
	/// </summary>
	public void unCheck()
	{
		imgNew.enabled = false;

		objAniGauge.SetActive( false );

		objPvpDeploy.SetActive( false );
		objLink2.SetActive( false );
		objLink1.SetActive( false );
	}

	public void setSynthesis( )
	{
		// No method in this class resets it, so the slot stays in synthesis mode for its lifetime.
		this.isSynthesis = true;
	}

	public void BuildSync()
	{
	}

	//합성 경험치 계산
	public int getSynMakePoint()
	{
		// synMaterialGrade is fixed at 1, so it does not change any product below.
		int defBaseExp = 0;
		int defPointExp = 0;
		int synPoint = 0;
		float synMaterialGrade = 0;//base_exp * material_grade

		synMaterialGrade = 1;

		switch( curCard.model.grade )
		{
			case 1://F
				defBaseExp = 200;
				defPointExp = Value.getValueInt( "ValueGrade1Point" );
				// Each grade falls back to its own grade number when the configured point value is
				// zero or negative. A grade outside 1..5 leaves both base values at 0.
				if( defPointExp <= 0 )
					defPointExp = 1;
				break;
			case 2://D
				defBaseExp = 625;
				defPointExp = Value.getValueInt( "ValueGrade2Point" );
				if( defPointExp <= 0 )
					defPointExp = 2;
				break;
			case 3://C
				defBaseExp = 2500;
				defPointExp = Value.getValueInt( "ValueGrade3Point" );
				if( defPointExp <= 0 )
					defPointExp = 3;
				break;
			case 4://B
				defBaseExp = 25000;
				defPointExp = Value.getValueInt( "ValueGrade4Point" );
				if( defPointExp <= 0 )
					defPointExp = 4;
				break;
			case 5://A
				defBaseExp = 300000;
				defPointExp = Value.getValueInt( "ValueGrade5Point" );
				if( defPointExp <= 0 )
					defPointExp = 5;
				break;
		}

		//해당 카드가 모두 합쳐지는 경우 일방적인 계산을 함.
		if( this.addAll >= 10 )
		{
			// Full mode adds the band exp times the base exp to (base + (level - 1) * point²) *
			// level. For grade 1, band exp 50, level 3 and point 1, that is 10000 + 606 = 10606.
			int firstExp  = 0;
			int secondExp = 0;

			//해당 카드가 가지는 고유 경험치 * 재료 경험치
			firstExp = curCard.exp - curCard.prev_exp;
			firstExp = (int)( firstExp * ( defBaseExp * synMaterialGrade ) );
			//해당 카드가 가지는 최종 경험치 = ( 재료 경험치 + ( 카드 레벨 - 1 ) ) * 카드 레벨
			secondExp = (int)( ( defBaseExp * synMaterialGrade + ( curCard.level - 1 ) * ( defPointExp * defPointExp ) ) * curCard.level );

			synPoint = firstExp + secondExp;

		}
		else
		{
			// base exp * material grade * material count
			synPoint = (int)( this.synPlusExp * ( defBaseExp * synMaterialGrade ) );
		}

		// In partial mode the result is synPlusExp times the base exp; for example, 3 at grade 2
		// gives 1875.
		return synPoint;
	}

	/// <summary>
	/// Hides both gauges and the exp text but keeps the card data.
	/// </summary>
	public void offGauge()
	{
		imgGauge.enabled = false;
		objAniGauge.SetActive( false );
		textExp.text = string.Empty;
	}

	public void BuildDiableNew()
	{
		imgNew.enabled = false;
	}

	public void BuildDisableAni()
	{
		objAniGauge.SetActive( false );
	}
}
