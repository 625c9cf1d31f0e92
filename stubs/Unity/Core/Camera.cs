// Stand-in for UnityEngine.Camera (screen and world points are the same, but for z).
using System.Linq;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        public static Camera main { get { return Engine.AllActive<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public float orthographicSize { get; set; } = 5;
    }
}
