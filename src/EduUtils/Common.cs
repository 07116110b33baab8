using UnityEngine;

namespace EduUtils.Common
{
    /// <summary>
    /// Sits on the scene's camera and makes it reachable from every script.
    /// </summary>
    public class EDUCam : MonoBehaviour
    {
        public static EDUCam Instance;
        public Camera attachedCamera;

        void Awake()
        {
            Instance = this;
            attachedCamera = GetComponent<Camera>();
        }
    }
}
