/*
 * Channel adapter that registers TJSDK.OnPayResult on the current activity and initializes with
 * seven keys; payments send the amount and product name only.
 */
using System;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class SamsungPay : PayBase
    {
        public class Direction
        {
            public const string landscape = "0"; //横屏 
            public const string portrait = "1"; //竖屏 
        }

        public override void Init(params string[] key)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
            // Needs seven keys, and key[5] must parse as an int; if this parse throws, the
            // callback has already been registered.
            jo.Call("init", key[0], key[1], key[2], key[3], key[4], int.Parse(key[5]), key[6]);
        }
        public override void Pay(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
        {
            this.mMoneyAmount = moneyAmount;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            // The description is kept in mProduceDesc but is not sent to the plugin.
            jo.Call("pay", moneyAmount, productName);
            this.payCallBack = payCallBack;
        }

    }
}
