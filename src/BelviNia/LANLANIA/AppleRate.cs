/*
 * Singleton wrapper that passes an app id straight to the native rateApp function linked into the
 * iOS binary.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace BelviNia.LANLANIA
{
    public class AppleRate : MonoSingleton<AppleRate>
    {
        [DllImport("__Internal")]
        static extern void rateApp(int appid);

        public void RateApp(int appid)
        {
            rateApp(appid);
        }

    }
}
