/*
 * Holds effect callbacks for one particle object: setFunc shows the cover at once, doEffect runs
 * the effect, doEnd hides the cover and destroys this object.
 */
using UnityEngine;
using System;

public class DParticleEffect : MonoBehaviour {
	public Action func;
    public Action coverShow;
    public Action coverHide;

    public void setFunc(Action effect, Action coverShow = null, Action coverHide = null)
	{
		func = effect;
        this.coverShow = coverShow;
        this.coverHide = coverHide;

        if (coverShow != null) coverShow();
	}

	public void doEffect()
	{
		if (func != null) func();
	}

	public void doEnd()
	{
        if (coverHide != null) coverHide();

        Destroy(gameObject);
	}
}
