/*
 * Displays a one- or two-digit number with two ImgNum children, in_one for tens and in_two for
 * units, and moves this object left for single digits.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImgTwo : MonoBehaviour {

	private ImgNum n1;
	private ImgNum n2;

	// view_main
	private GameObject main;
	private RectTransform mainRect;
	private float basePos;

	private void Awake(){
		// 未取得の場合のみ取得し基準位置を保持する
		if(this.mainRect == null){
			this.mainRect = this.gameObject.GetComponent<RectTransform>();
			// basePos is read once, before any shift, so each call positions from the same origin
			// and offsets never accumulate.
			this.basePos = this.mainRect.transform.position.x;
		}
	}

	/*
	 * 数値をイメージで表現する
	 * 引数に数値をセットして対象文字イメージを表示する
	 */
	public void clear(){
		// view_main → view_content → in_one → num 
		if(this.n1 == null){
			// Only caches the child ImgNum references; the digits are hidden by their own clear
			// calls afterwards.
			this.n1 = this.transform.FindChild("in_one").gameObject.GetComponent<ImgNum>();
		}
		if(this.n2 == null){
			this.n2 = this.transform.FindChild("in_two").gameObject.GetComponent<ImgNum>();
		}

	}	
	
	// 数値画像を表示させる
	public void viewNum(int num){

		// 未取得の場合のみ取得し基準位置を保持する
		if(this.mainRect == null){
			this.mainRect = this.gameObject.GetComponent<RectTransform>();
			this.basePos = this.mainRect.transform.position.x;
		}

		// クリアする
		clear();
		this.n1.clear();
		this.n2.clear();

		if(num < 10){
			// A single digit, e.g. 7, shows only in in_two with the tens slot blank, and the group
			// moves 10 units left of basePos.
			this.mainRect.transform.position = new Vector3(this.basePos-10f, this.mainRect.transform.position.y ,this.mainRect.transform.position.z);
			this.n2.viewNum(num);
		}else{
			this.mainRect.transform.position = new Vector3(this.basePos,    this.mainRect.transform.position.y ,this.mainRect.transform.position.z);
			// For 47, sub1 is 4 and sub2 is 7.
			int sub1 = (num / 10);
			int sub2 = (num % 10);

			this.n1.viewNum(sub1);
			this.n2.viewNum(sub2);
		}

	}

	// test
	public void test(){
		viewNum(11);
	}

}
