/*
 * Controls the pause popup of a defence battle. initPause hides the popup and shows only the
 * buttons that fit the battle type. It also sets the music, effect and help toggles from
 * SoundManager. togglePause switches between Play and Pause, freezing or restoring the time scale.
 * Exit handlers set the time scale back to 1 before leaving.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPause : MonoBehaviour {

	public GameObject instance;
	
	public GameObject bgmOn, bgmOff;
	public GameObject soundOn, soundOff;
	public GameObject helpOn, helpOff;

	public GameObject btnMain;	//메인으로
	public GameObject btnRetry;	//재도전
	public GameObject btnContinue;	//계속
	public GameObject warBtnMain;	 //(작전) 메인으로
	public GameObject warBtnContinue;	// (작전) 계속
	//테스트용
	public GameObject tmpTestWin,tmpTestLose;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void initPause(){
		gameObject.SetActive(false);
		// Defence and no-type battles hide the operation buttons; PVP and tower battles hide main,
		// retry and continue instead.
		if(InterDefence.type == InterDefence.DefenceType.DEFENCE || InterDefence.type == InterDefence.DefenceType.NONE){
			warBtnMain.SetActive(false);
			warBtnContinue.SetActive(false);
		}
		else if(InterDefence.type == InterDefence.DefenceType.PVP || InterDefence.type == InterDefence.DefenceType.TOWER){
			btnMain.SetActive(false);
			btnRetry.SetActive(false);
			btnContinue.SetActive(false);
		}
		// A stored value of 1 shows the On object and hides Off; any other value does the reverse.
		if(SoundManager.getBgm()==1){
			bgmOff.SetActive(false);
			bgmOn.SetActive(true);
		}else{
			bgmOff.SetActive(true);
			bgmOn.SetActive(false);
		}				
		if(SoundManager.getEffect()==1){
			soundOff.SetActive(false);
			soundOn.SetActive(true);
		}else{
			soundOff.SetActive(true);
			soundOn.SetActive(false);
		}
		helpOff.SetActive(false);
	}

	public void showPause(bool isPause){
		gameObject.SetActive(isPause);
	}

	//메인으로 나가기.
	public void gotoMain(){
		// The time scale is global and may still be 0 from the pause, so it is reset before
		// leaving; a NONE type matches no branch and does nothing.
		if(InterDefence.type== InterDefence.DefenceType.DEFENCE){
			Time.timeScale = 1;
			SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
			if(InterDefence.isTestMode){
				SceneControl.loadDefenceTest(); 
			}else{
				InterDialogue.textName = null;
				InterDialogue.textName2 = null;
				SceneControl.defenceToMain();
			}
		}else if(InterDefence.type== InterDefence.DefenceType.PVP){
			Time.timeScale = 1;
			SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
			if(InterDefence.isTestMode){
				SceneControl.loadDefenceTest(); 
			}else{
				// Leaving a PVP battle is recorded as a loss instead of loading the main scene.
				showPause(false);
				DefenceMain.setGameover(DefenceMain.DefenceResult.Lose);
			}
		}else if(InterDefence.type== InterDefence.DefenceType.TOWER){
			Time.timeScale = 1;
			SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
			if(InterDefence.isTestMode){
				SceneControl.loadDefenceTest(); 
			}else{
				SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
				showPause(false);
				DefenceMain.setGameover(DefenceMain.DefenceResult.Lose);
			}
		}
	}

	//재시도.
	public void doRetry(){
		Time.timeScale = 1;
		SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
		DefenceLogic.isRetry = true;
		// Restarts as a DEFENCE battle whatever the current type, with isRetry set first.
		DefenceLogic.defenceStart(InterDefence.DefenceType.DEFENCE, 0);
	}

	//계속.
	public void doContinue(){
		togglePause();
	}
	
	public void togglePause(){
		if (DefenceMain.state == DefenceMain.DefenceState.Play) {
			SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
			DefenceMain.state = DefenceMain.DefenceState.Pause;
			Time.timeScale = 0;
			showPause(true);
		} else if (DefenceMain.state == DefenceMain.DefenceState.Pause) {
			DefenceMain.state = DefenceMain.DefenceState.Play;
			// Restores the stage's own time scale, not 1; states other than Play and Pause leave
			// everything unchanged.
			Time.timeScale = DefenceStage.timeScale;
			SoundManager.playDefenceEffect(SoundManager.Ch.UI, "click_button1");
			showPause(false);
		}
	}
	
	/** 배경음/효과음 설정 */
	public void setBgmOff() {
		// Each setter flips the two objects and stores a value: setBgmOff shows bgmOn and stores
		// 1, the same state initPause shows for 1.
		bgmOn.SetActive(true);
		bgmOff.SetActive(false);
		SoundManager.setBgm(1);
	}
	
	public void setBgmOn() {
		bgmOn.SetActive(false);
		bgmOff.SetActive(true);
		SoundManager.setBgm(0);
	}
	
	public void setSoundOff() {
		soundOn.SetActive(true);
		soundOff.SetActive(false);
		SoundManager.setEffect(1);
	}
	
	public void setSoundOn() {
		soundOn.SetActive(false);
		soundOff.SetActive(true);
		SoundManager.setEffect(0);
	}
	
	public void setHelpOff(){
		helpOn.SetActive(true);
		helpOff.SetActive(false);
	}
	
	public void setHelpOn(){
		helpOn.SetActive(false);
		helpOff.SetActive(true);
	}

	//win테스트
	public void testWin(){
		// togglePause runs first, so a paused battle gets its time scale back before the game over
		// is set.
		togglePause();
		DefenceMain.setGameover(DefenceMain.DefenceResult.Win);
	}

	//lose테스트
	public void testLose(){
		togglePause();
		DefenceMain.setGameover(DefenceMain.DefenceResult.Lose);
	}
}
