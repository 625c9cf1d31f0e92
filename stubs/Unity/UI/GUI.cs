// Stand-in for UnityEngine.GUI (Unity's immediate-mode GUI): a button is "pressed" by the host naming its label.
namespace UnityEngine
{
    public class GUI
    {
        /// <summary>Stand-in only: the label of the GUI button the host clicks next; cleared once a
        /// GUI.Button with that label has reported the click.</summary>
        public static string PendingClick;

        public static bool Button(Rect position, string text)
        {
            if (PendingClick == null || PendingClick != text) return false;
            PendingClick = null;
            return true;
        }
    }
}
