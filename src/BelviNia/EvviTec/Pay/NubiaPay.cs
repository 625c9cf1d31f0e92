/*
 * Channel adapter whose Init wraps the current activity and registers TJSDK.OnPayResult before
 * calling init with three keys; everything else comes from PayBase.
 */
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class NubiaPay : PayBase
    {
        public override void Init(params string[] key)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
            jo.Call("init", key[0], key[1], key[2]);

        }

    }
}
