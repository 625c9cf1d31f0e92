// Stand-in for UnityEngine.GUI (Unity's immediate-mode GUI): a button is "pressed" by the host naming its label.
namespace UnityEngine
{
    public class GUI
    {
        /// <summary>Stand-in only: the label of the GUI button the host clicks next; cleared once a
        /// GUI.Button with that label has reported the click.</summary>
        public static string PendingClick;
        /// <summary>Stand-in only: the labels of the GUI buttons drawn this frame (the host shows them).</summary>
        public static readonly System.Collections.Generic.HashSet<string> Drawn = new System.Collections.Generic.HashSet<string>();

        static GUI() { Engine.FrameHooks += Drawn.Clear; }

        public static bool Button(Rect position, string text)
        {
            Drawn.Add(text);
            if (PendingClick == null || PendingClick != text) return false;
            PendingClick = null;
            return true;
        }
    }
}
