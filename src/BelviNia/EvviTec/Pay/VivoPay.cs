/*
 * Channel adapter that registers TJSDK.OnPayResult on the current activity, initializes with three
 * keys and sends amounts normalized to two decimals. PayType lists payment channels with the codes
 * 0 to 2.
 */
using System;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class VivoPay : PayBase
    {
        public enum PayType
        {
            board = 0, //话费
            weixin = 1, //微信
            alipay = 2 //支付宝
        }

        public override void Init(params string[] key)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
            jo.Call("init", key[0], key[1], key[2]);
        }

        public override void Pay(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
        {
            // "6" becomes "6.00" and "0.5" becomes "0.50"; analytics later receives this formatted
            // string rather than the caller's, and a non-numeric amount throws FormatException.
            this.mMoneyAmount = float.Parse(moneyAmount).ToString("0.00");
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            jo.Call("pay", mMoneyAmount, productName, produceDesc);
            this.payCallBack = payCallBack;
        }

        public override void OnExitGame()
        {
            jo.Call("onExitGame");
        }

    }
}
