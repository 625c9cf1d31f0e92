/*
 * Channel adapter whose Init wraps the current activity, initializes with three keys and starts
 * login. Only then does it register TJSDK.OnPayResult as the result receiver.
 */
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class MeizuPay : PayBase
    {
        public override void Init(params string[] key)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jo.Call("init", key[0], key[1], key[2]);
            jo.Call("login");
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
        }

    }
}
