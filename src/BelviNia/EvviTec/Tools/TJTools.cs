/*
 * Gives a lazily created shared instance a method that quits the application.
 */
using UnityEngine;

namespace BelviNia.EvviTec.Tools
{
    public class TJTools : Singleton<TJTools>
    {
        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
