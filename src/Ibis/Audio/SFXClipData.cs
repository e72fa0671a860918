/*
 * Sound effect entry whose pitch is 1 unless RandomPitch is set, in which case each read of Pitch
 * draws a new random value between MinRange and MaxRange.
 */
using NaughtyAttributes;

namespace Ibis.Audio
{
    [System.Serializable]
    public class SFXClipData : ClipData
    {
        public bool RandomPitch;
        [ShowIf("RandomPitch")]
        [Label("Pitch Parameters")]
        [AllowNesting]
        public PitchParameters PitchParams;

        public const float DEFAULT_PITCH = 1f;

        public float Pitch
        {
            get
            {
                if (!RandomPitch)
                {
                    return DEFAULT_PITCH;
                }
                else
                {
                    // The float overload of Random.Range includes both ends, so with both defaults
                    // at 1 the result is 1.
                    return UnityEngine.Random.Range(PitchParams.MinRange, PitchParams.MaxRange);
                }
            }
        }

        [System.Serializable]
        public class PitchParameters
        {
            [UnityEngine.Range(0.25f, 1f)]
            public float MinRange = DEFAULT_PITCH;

            [UnityEngine.Range(1f, 3f)]
            public float MaxRange = DEFAULT_PITCH;
        }
    }   
}
