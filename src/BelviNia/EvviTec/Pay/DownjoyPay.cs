/*
 * Channel adapter whose Init builds its own plugin object, names GameObject TJSDK and its
 * OnPayResult method as the result receiver, and initializes with the first three keys. Pay sends
 * only the amount, and results go through the inherited OnPayResult.
 */
using System;
using UnityEngine;

/// <summary>
/// 当乐支付 CallBack = TJSDK.OnPayResult
/// </summary>
namespace BelviNia.EvviTec.Pay
{
    public class DownjoyPay : PayBase
    {
        public override void Init(params string[] key)
        {
            jo = new AndroidJavaObject("com.downjoy.pay.Main");
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
            jo.Call("init", key[0], key[1], key[2]);
        }

        public override void Pay(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
        {
            this.mMoneyAmount = moneyAmount;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            // The name and description are kept only for the analytics call in OnPayResult; the
            // plugin receives just the amount.
            jo.Call("pay", moneyAmount);
            this.payCallBack = payCallBack;

        }

    }
}
