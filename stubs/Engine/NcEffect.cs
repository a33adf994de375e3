// Stand-in for the FXMaker / NcEffect scripts (NcCurveAnimation, NcParticleSystem): components that keep their settings and draw nothing.
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
    public float m_fDurationTime = 0.6f;
    public bool m_bAutoDestruct = true;
}

public class NcParticleSystem : MonoBehaviour
{
    public bool m_bScaleWithTransform = true;
}
