/*
 * Channel adapter that builds its own plugin object and initializes with three keys, the third
 * parsed as an int. It sends the amount and product name, and its OnPayResult adds nothing to the
 * base handling.
 */
using System;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class M4399Pay : PayBase
    {
        public class Direction
        {
            public const string landscape = "0"; //横屏 
            public const string portrait = "1"; //竖屏 
            public const string landscape_op = "8"; //全屏横屏 
            public const string portrait_op = "9"; //全屏竖屏 
        }


        public override void Init(params string[] key)
        {
            jo = new AndroidJavaObject("com.m4399Pay.Main");
            // key[2] must be an integer string: "1" becomes 1, while "abc" throws FormatException
            // before init runs.
            jo.Call("init", key[0], key[1], int.Parse(key[2]));
        }

        public override void Pay(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
        {
            this.mMoneyAmount = moneyAmount;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            jo.Call("pay", moneyAmount, productName);
            this.payCallBack = payCallBack;
        }

        public override void OnPayResult(string result)
        {
            base.OnPayResult(result);
        }
    }
}
