/*
 * Channel adapter that registers TJSDK.OnPayResult on the current activity, initializes with one
 * key and logs in as a guest. Payments send the amount scaled by ten as a string.
 */
using System;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class YYBPay : PayBase
    {
        public override void Init(params string[] key)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
            jo.Call("init", key[0]);
            OnLoginGame();

        }

        public override void OnLoginGame()
        {
            jo.Call("login_guest");
        }
        public override void OnSwitchAccount()
        {
            //切换帐号
            jo.Call("doSdkSwitchAccount");
        }

        public override void Pay(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
        {
            this.mMoneyAmount = moneyAmount;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            // "6" becomes 60 and is sent as "60", and "6.5" becomes "65"; mMoneyAmount keeps the
            // caller's unscaled string for analytics.
            jo.Call("pay", ((int)(float.Parse(moneyAmount) * 10)).ToString(), productName, produceDesc);
            this.payCallBack = payCallBack;
        }
    }
}
