/*
 * Test buttons that restart a SkeletonGraphic on a named animation. Each handler turns looping
 * off, sets the starting animation and calls Initialize(true), which rebuilds the skeleton so the
 * new animation plays once from its start.
 */
using UnityEngine;
using Spine.Unity;

public class SpineTest : MonoBehaviour
{
    public SkeletonGraphic charView;

    public void onClick1()
    {
        this.charView.startingLoop = false;
        this.charView.startingAnimation = "basic";
        this.charView.Initialize(true);
    }

    public void onClick2()
    {
        this.charView.startingLoop = false;
        this.charView.startingAnimation = "angry_(cut_in)";
        this.charView.Initialize(true);
    }

    public void onClick3()
    {
        this.charView.startingLoop = false;
        this.charView.startingAnimation = "angry_(in)";
        this.charView.Initialize(true);
    }

    public void onClick4()
    {
        this.charView.startingLoop = false;
        this.charView.startingAnimation = "angry_(out)";
        this.charView.Initialize(true);
    }
}
