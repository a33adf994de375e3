/*
 * Shows a player's grade as a sprite and a caption. setData picks the pair for grades 1 to 6 and
 * turns both UI elements on.
 */
using UnityEngine;
using UnityEngine.UI;

public class GradePanel : MonoBehaviour {

	/// <summary>
	/// Must hold at least six sprites, because setData reads indices 0 through 5.
	/// </summary>
	public Sprite[] gradeImage ;			// ランクのイメージ .. サイズ6

	public Image imgGrade;					// 表示イメージ
	public Text txtGrade;					// 表示テキスト

	// Use this for initialization
	private void init(){

	}
	
	// Awake
	private void Awake () {
		init();
	}

	// グレードを設定　引数 Grade
	public void setData(int grade){

		// グレードに応じて表示するイメージを切り替える
		switch(grade){

		// ユーザースコアによりグレードを分ける
		case 1:
			// Each case uses index grade minus one for both arrays, so grade 3 shows gradeImage[2]
			// with ConstMsg.txtGrade[2]; any other grade matches no case and leaves the image and
			// text as they were.
			imgGrade.sprite = gradeImage[0];
			imgGrade.enabled = true;
			txtGrade.text = ConstMsg.txtGrade[0];
			txtGrade.enabled = true;

			break;
		case 2:
			imgGrade.sprite = gradeImage[1];
			imgGrade.enabled = true;
			txtGrade.text = ConstMsg.txtGrade[1];
			txtGrade.enabled = true;

			break;
		case 3:
			imgGrade.sprite = gradeImage[2];
			imgGrade.enabled = true;
			txtGrade.text = ConstMsg.txtGrade[2];
			txtGrade.enabled = true;

			break;
		case 4:
			imgGrade.sprite = gradeImage[3];
			imgGrade.enabled = true;
			txtGrade.text = ConstMsg.txtGrade[3];
			txtGrade.enabled = true;

			break;
		case 5:
			imgGrade.sprite = gradeImage[4];
			imgGrade.enabled = true;
			txtGrade.text = ConstMsg.txtGrade[4];
			txtGrade.enabled = true;

			break;
		case 6:
			imgGrade.sprite = gradeImage[5];
			imgGrade.enabled = true;
			txtGrade.text = ConstMsg.txtGrade[5];
			txtGrade.enabled = true;

			break;
		}
	}
}
