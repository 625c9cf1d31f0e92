/*
 * Channel adapter that converts the amount to an integer in fen for the plugin while keeping the
 * original string for analytics; exit is routed to the plugin.
 */
using System;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class OppoPay : PayBase
    {
        public override void Init(params string[] key)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
        }

        public override void Pay(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
        {
            this.mMoneyAmount = moneyAmount;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            // "6.5" parses to 6.5 and times 100 gives 650; the cast truncates any fraction, and a
            // non-numeric string throws FormatException before pay is called.
            jo.Call("pay", (int)(float.Parse(moneyAmount) * 100), productName, produceDesc); //单位是分
            this.payCallBack = payCallBack;

        }

        public override void OnExitGame()
        {
            jo.Call("onExitGame");
        }
    }
}
