using UnityEngine;

namespace BelviNia.EvviTec.Tools
{
    public class TJTools
    {
        private static TJTools instance;

        public static TJTools Instance
        {
            get
            {
                if (instance == null)
                    instance = new TJTools();
                return instance;
            }
        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
