/*
 * Destroys its own GameObject on the first Update after isEnd is true; initEffect gives the
 * Animator a fixed controller, loads a named Animation resource and logs both.
 */
using UnityEngine;

public class SpriteEffect : MonoBehaviour
{
	private bool isEnd;
	
	private Animator animator;
	private Animation anim;
	
	private string animName;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isEnd)
		{
			Object.Destroy(gameObject);
		}
	}
	
	/** 애니메이션 초기화 */
	public void initEffect(string name)
	{
		animator = GetComponent<Animator>();
		animName = name;
		
		animator.runtimeAnimatorController = Resources.Load("Defence/Animation/카드사용효과") as RuntimeAnimatorController;
		anim = Resources.Load("Defence/Animation/" + name) as Animation;

		Log.i (animator, anim);
	}
}
