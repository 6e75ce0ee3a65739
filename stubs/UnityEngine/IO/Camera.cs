// Stand-in for UnityEngine.Camera: holds its settings and projects points; nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float depth;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera whose object is active and tagged MainCamera, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object found in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Nothing renders, so no camera is ever "the one rendering": null, as outside a camera's render callbacks.</summary>
        public static Camera current
        {
            get { return null; }
        }

        /// <summary>Width over height of the target, or of the screen.</summary>
        public float aspect
        {
            get
            {
                return targetTexture != null
                    ? (float)targetTexture.width / targetTexture.height
                    : (float)Screen.width / Screen.height;
            }
        }

        public void Render()
        {
        }

        /// <summary>Perspective projection: (0,0) bottom left, (1,1) top right; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = System.MathF.Tan(fieldOfView * 0.5f * System.MathF.PI / 180f) * local.z;
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }
    }
}
