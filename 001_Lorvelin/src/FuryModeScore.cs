/*
 * Fury variant that adds no behaviour of its own: every override here just calls the FuryMode base
 * implementation.
 */
using UnityEngine;

public class FuryModeScore : FuryMode
{
    public override void StartFuryModeType()
    {
        base.StartFuryModeType();
    }

    public override void DestroyFuryModeType()
    {
        base.DestroyFuryModeType();
    }

    public override void ShowEnterAnimation()
    {
        base.ShowEnterAnimation();
    }

    public override void ShowQuitAnimation()
    {
        base.ShowQuitAnimation();
    }
    
}
