/*
 * Shows one digit by hiding every child Image and then enabling only the one whose GameObject name
 * parses to that number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImgNum : MonoBehaviour {

	/*
	 * 数値をイメージで表現する
	 * 引数に数値をセットして対象文字イメージを表示する
	 */
	public void clear(){
		// 子を含め検索、一つづつOFFにする
		Image[] numArray = this.GetComponentsInChildren<Image>();
		foreach(Image one in numArray){
			one.enabled = false;
		}
	}	

	// 数値画像を表示させる
	public void viewNum(int num){
		// クリアする
		clear();

		// ターゲットを検索し一つづつOnにする
		Image[] numArray = this.GetComponentsInChildren<Image>();
		foreach(Image one in numArray){
			// Every Image found, including one on this object itself, must be named as an integer,
			// or int.Parse throws.
			int n = int.Parse(one.name);

			// イメージ名に対して一致が発生したらOnにする
			if(n == num){
				one.enabled = true;
			}else{
				one.enabled = false;
			};

		}

	}

	// test
	public void viewTest(){
		viewNum(2);
	}

	// test2
	public void viewTest2(){
		viewNum(8);
	}



}
