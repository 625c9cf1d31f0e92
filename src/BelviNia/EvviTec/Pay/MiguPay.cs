/*
 * Channel adapter whose Pay takes a billing-point code in place of an amount; results use the base
 * handler, and exit is passed to the Java side.
 */
using System;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class MiguPay : PayBase
    {
        public override void Init(params string[] key)
        {
            jo = new AndroidJavaObject("com.migu.Main");
            jo.Call("init");
            jo.Call("setCallBack", "TJSDK", "OnPayResult");
        }
        /// <summary>
        /// 重写支付方法,为咪咕添加特殊功能
        /// </summary>
        /// <param name="billingIndex"> billingIndex </param>
        /// <param name="productName"></param>
        /// <param name="produceDesc"></param>
        /// <param name="payCallBack"></param>
        public override void Pay(string billingIndex, string productName, string produceDesc, Action<bool> payCallBack)
        {
            // The billing code is stored where the other adapters keep the amount, so the
            // analytics call in OnPayResult receives this code as the money value.
            this.mMoneyAmount = billingIndex;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            //个人付费点编码,需要登录
            jo.Call("pay", 2, billingIndex);
            this.payCallBack = payCallBack;
        }

        public override void OnExitGame()
        {
            jo.Call("onExitGame");
        }


    }
}
