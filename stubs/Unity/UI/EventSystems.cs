// Stand-in for UnityEngine.EventSystems (base class of Unity's UI components).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}
