/*
 * Singleton that freezes the view: it copies the main camera's pose and lens onto RenderCam,
 * enables that camera for about 0.1 seconds, then disables it and shows RenderedImage. When given
 * a scene, it then starts that scene's async load through SceneLoader, and once the load is
 * reported it can hide the image after HideImageDelay seconds.
 */
using UnityEngine;
using NaughtyAttributes;
using Eflatun.SceneReference;
using Ibis.UI;

namespace Ibis.Scenes
{

    /// <summary>
    /// Component used to take a "screenshot" and show it via UI Image. To do so, it
    /// renders a camera to a render texture and assigns it to a UI RawImage.
    /// </summary>
    public class ScreenRenderer : MonoBehaviour
    {
        public static ScreenRenderer _Instance;

        public Camera RenderCam;
        public TweenPanel RenderedImage;

        public bool HideImageOnSceneLoaded;
        [ShowIf("HideImageOnSceneLoaded")]
        public float HideImageDelay;

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            // RenderCam starts disabled, so it does not draw until a capture turns it on.
            RenderCam.gameObject.SetActive(false);
            RenderedImage.HideInstant();
        }

        [Button]
        public void CaptureImage()
        {
            CaptureImage(null);
        }
        public void CaptureImage(SceneReference scene)
        {
            // The listener is added before the load begins, so the loaded event cannot be missed;
            // OnSceneLoaded removes it again.
            if (scene != null)
            {
                //hide the image once the scene is loaded
                SceneLoader._Instance.OnSceneLoaded.AddListener(OnSceneLoaded);
            }
            
            SetCameraParameters(Camera.main);
            RenderCam.gameObject.SetActive(true);
            // RenderCam stays on for 0.1 s; after a further wait of one frame's deltaTime the
            // image is shown, and only then does the load start, so the frozen image is visible as
            // the scene changes.
            Delay.Seconds(0.1f, () =>
            {
                RenderCam.gameObject.SetActive(false);
                Delay.Seconds(Time.deltaTime, () =>
                {
                    RenderedImage.ShowInstant();
                    if (scene != null)
                    {
                        SceneLoader._Instance.LoadSceneAsync(scene);
                    }
                });
            });
        }

        /// <summary>
        /// Only position, rotation, field of view and clip planes are copied; all other camera
        /// settings stay as set on RenderCam.
        /// </summary>
        private void SetCameraParameters(Camera source)
        {
            RenderCam.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
            RenderCam.fieldOfView = source.fieldOfView;
            RenderCam.nearClipPlane = source.nearClipPlane;
            RenderCam.farClipPlane = source.farClipPlane;
        }
        [Button]
        public void HideImage()
        {
            RenderedImage.Hide();
        }

        /// <summary>
        /// The listener is removed first, so each capture that loads a scene hides the image at
        /// most once.
        /// </summary>
        public void OnSceneLoaded(string scene)
        {
            SceneLoader._Instance.OnSceneLoaded.RemoveListener(OnSceneLoaded);
            if (HideImageOnSceneLoaded)
            {
                Delay.Seconds(HideImageDelay, () =>
                {
                    HideImage();
                });
            }
        }
    }
}
