/*
 * Music entry whose fade-in and fade-out times come from FadeParams only when the FadeTime flag is
 * set; otherwise both getters return -1.
 */
using NaughtyAttributes;

namespace Ibis.Audio
{
    [System.Serializable]
    public class MusicClipData : ClipData
    {
        /// <summary>
        /// Flag that shows FadeParams in the inspector and makes both getters read from it.
        /// </summary>
        public bool FadeTime;
        [ShowIf("FadeTime")]
        [Label("Fade Parameters")]
        [AllowNesting]
        public FadeParameters FadeParams;

        /// <summary>
        /// Returned while FadeTime is off; it is negative, so it lies outside the 0 to 5 range the
        /// inspector allows for real fade times.
        /// </summary>
        public const float DEFAULT_FADE_TIME = -1;

        public float FadeInTime
        {
            get
            {
                if (!FadeTime)
                {
                    return DEFAULT_FADE_TIME;
                }
                else
                {
                    return FadeParams.FadeInTime;
                }
            }
        }
        public float FadeOutTime
        {
            get
            {
                if (!FadeTime)
                {
                    return DEFAULT_FADE_TIME;
                }
                else
                {
                    return FadeParams.FadeOutTime;
                }
            }
        }

        [System.Serializable]
        public class FadeParameters
        {
            [UnityEngine.Range(0f, 5f)]
            public float FadeInTime;

            [UnityEngine.Range(0f, 5f)]
            public float FadeOutTime;
        }
    }
}
