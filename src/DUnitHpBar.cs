/*
 * Picks one of four HP bar variants for a unit and keeps its gauge width in step with the unit's
 * hp. initHpBar must run first: it chooses the bar by boss flag, side and grade, sets the gauge
 * sprite, grade plate and level text, and caches the gauge object that updateHpBar later scales.
 */
using UnityEngine;

public class DUnitHpBar : MonoBehaviour
{

	/// <summary>
	/// updateHpBar reads hp and maxHp from this unit on every call.
	/// </summary>
	private DUnit unit;

	public GameObject normalHpBar;
	public GameObject grade4HpBar;
	public GameObject grade5HpBar;
	public GameObject bossHpBar;
	
	public Sprite[] gradeBg;
	public Sprite playerNormal;
	public Sprite playerHigh;
	public Sprite enemyNormal;
	public Sprite enemyHigh;
	
	private GameObject targetHpBar;
	private GameObject targetHpGauge;


	public void initHpBar(DUnit unit)
	{
		this.unit = unit;

		// A boss takes priority over side and grade; its bar keeps its own gauge sprite and gets
		// no grade plate or level.
		if (unit.isBoss)
		{
			normalHpBar.SetActive (false);
			grade4HpBar.SetActive (false);
			grade5HpBar.SetActive (false);
			bossHpBar.SetActive (true);

			targetHpBar = bossHpBar;
			targetHpGauge = targetHpBar.transform.Find ("게이지").gameObject;
		}
		else if (unit.isLeft == true)
		{
		
			// Grades below 4 use the normal bar, grade 4 its own bar, and anything above 4 the
			// grade-5 bar; player units (isLeft) get playerNormal or playerHigh.
			if (unit.grade < 4)
			{
				normalHpBar.SetActive (true);
				grade5HpBar.SetActive (false);
				bossHpBar.SetActive (false);
				
				targetHpBar = normalHpBar;

				targetHpGauge = targetHpBar.transform.Find("게이지").gameObject;
				
				targetHpGauge.GetComponent<SpriteRenderer>().sprite = playerNormal;
				// gradeBg is indexed by grade minus one, so grade 1 uses element 0, and grade must
				// lie between 1 and gradeBg's length.
				targetHpBar.transform.Find("등급판").GetComponent<SpriteRenderer>().sprite = gradeBg[unit.grade-1];
				// The path finds the level text as a child of the grade plate.
				targetHpBar.transform.Find("등급판/레벨").GetComponent<TextMesh>().text = unit.level.ToString();
			}
			else if (unit.grade == 4)
			{
				normalHpBar.SetActive (false);
				grade4HpBar.SetActive (true);
				grade5HpBar.SetActive (false);
				bossHpBar.SetActive (false);

				targetHpBar = grade4HpBar;
				targetHpGauge = targetHpBar.transform.Find("게이지").gameObject;
				
				targetHpGauge.GetComponent<SpriteRenderer>().sprite = playerHigh;
				targetHpBar.transform.Find("등급판").GetComponent<SpriteRenderer>().sprite = gradeBg[unit.grade-1];
				targetHpBar.transform.Find("등급판/레벨").GetComponent<TextMesh>().text = unit.level.ToString();
			}
			else
			{
				normalHpBar.SetActive (false);
				grade4HpBar.SetActive (false);
				grade5HpBar.SetActive (true);
				bossHpBar.SetActive (false);

				targetHpBar = grade5HpBar;
				targetHpGauge = targetHpBar.transform.Find("게이지").gameObject;
				
				targetHpGauge.GetComponent<SpriteRenderer>().sprite = playerHigh;
				targetHpBar.transform.Find("등급판").GetComponent<SpriteRenderer>().sprite = gradeBg[unit.grade-1];
				targetHpBar.transform.Find("등급판/레벨").GetComponent<TextMesh>().text = unit.level.ToString();
			}
		}
		else
		{
			// The enemy side repeats the player branches with the enemyNormal and enemyHigh
			// gauges.
			if (unit.grade < 4)
			{
				normalHpBar.SetActive (true);
				grade4HpBar.SetActive (false);
				grade5HpBar.SetActive (false);
				bossHpBar.SetActive (false);
				
				targetHpBar = normalHpBar;
				targetHpGauge = targetHpBar.transform.Find("게이지").gameObject;
				
				targetHpGauge.GetComponent<SpriteRenderer>().sprite = enemyNormal;
				targetHpBar.transform.Find("등급판").GetComponent<SpriteRenderer>().sprite = gradeBg[unit.grade-1];
				targetHpBar.transform.Find("등급판/레벨").GetComponent<TextMesh>().text = unit.level.ToString();
			}
			else if (unit.grade == 4)
			{
				normalHpBar.SetActive (false);
				grade4HpBar.SetActive (true);
				grade5HpBar.SetActive (false);
				bossHpBar.SetActive (false);

				targetHpBar = grade4HpBar;
				targetHpGauge = targetHpBar.transform.Find("게이지").gameObject;
				
				targetHpGauge.GetComponent<SpriteRenderer>().sprite = enemyHigh;
				targetHpBar.transform.Find("등급판").GetComponent<SpriteRenderer>().sprite = gradeBg[unit.grade-1];
				targetHpBar.transform.Find("등급판/레벨").GetComponent<TextMesh>().text = unit.level.ToString();
			}
			else
			{
				normalHpBar.SetActive (false);
				grade4HpBar.SetActive (false);
				grade5HpBar.SetActive (true);
				bossHpBar.SetActive (false);

				targetHpBar = grade5HpBar;
				targetHpGauge = targetHpBar.transform.Find("게이지").gameObject;
				
				targetHpGauge.GetComponent<SpriteRenderer>().sprite = enemyHigh;
				targetHpBar.transform.Find("등급판").GetComponent<SpriteRenderer>().sprite = gradeBg[unit.grade-1];
				targetHpBar.transform.Find("등급판/레벨").GetComponent<TextMesh>().text = unit.level.ToString();
			}
		}
	}
	
	public void updateHpBar()
	{
		// The ratio is clamped to 0..1 so that overheal or negative hp never stretches or flips
		// the gauge; for example, a ratio of 0.25 sets the gauge's x scale to 0.25.
		float hpRatio = (unit.hp / unit.maxHp);
		if (hpRatio > 1)
			hpRatio = 1;
		else if (hpRatio < 0)
			hpRatio = 0;
		
		// localScale is a struct copy, so x is edited on the copy and then written back.
		var ls = targetHpGauge.transform.localScale;
		ls.x = hpRatio;
		targetHpGauge.transform.localScale = ls;
	}
}
