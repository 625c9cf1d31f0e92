/*
 * Base class for the Android channel adapters: a subclass Init fills jo, and Pay stores the order
 * details and callback and calls the plugin. OnPayResult is reached through TJSDK and turns the
 * plugin's status string into a bool for the callback. The defaults log an error for Init, login
 * and account switching, and quit the game for exit.
 */
using System;
using BelviNia.Tools;
using BelviNia.EvviTec.Tools;
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class PayBase : TJLogger
    {
        /// <summary>
        /// Null until a subclass Init sets it; calling Pay or any other plugin-backed method first
        /// throws NullReferenceException.
        /// </summary>
        protected AndroidJavaObject jo = null;
        /// <summary>
        /// Holds only the latest Pay call's callback and is not cleared after a result, so a
        /// repeated result string reaches the same callback again.
        /// </summary>
        protected Action<bool> payCallBack = null;
        protected string mMoneyAmount = null;
        protected string mProductName = null;
        protected string mProduceDesc = null;

        public virtual void Init(params string[] key)
        {
            this.TJLogError("请重载 Init 方法");
        }

        public virtual void Pay(string moneyAmount,string productName,string produceDesc,Action<bool> payCallBack)
        {
            this.mMoneyAmount = moneyAmount;
            this.mProductName = productName;
            this.mProduceDesc = produceDesc;
            jo.Call("pay", moneyAmount, productName, produceDesc);
            this.payCallBack = payCallBack;
        }

        /// <summary>
        /// Results other than "0", "1" and "-1" are ignored here; a null payCallBack only skips the
        /// callback, and analytics still runs on success.
        /// </summary>
        public virtual void OnPayResult(string result)
        {
            //支付成功.
            if ("0" == result)
            {
                TJLog("TJSDK---支付成功");
                if (payCallBack != null)
                {
                    payCallBack(true);
                }
                //埋点
                TJSDKBase.Instance.AnalyzePay(mMoneyAmount, mProductName,null);
            }
            //支付失败.
            else if ("1" == result)
            {
                TJLog("TJSDK---支付失败");
                if (payCallBack != null)
                {
                    payCallBack(false);
                }
            }
            //支付取消.
            else if ("-1" == result)
            {
                TJLog("TJSDK---支付取消");
                if (payCallBack != null)
                {
                    payCallBack(false);
                }
            }
        }

        public virtual void OnLoginGame()
        {
            this.TJLogError("请重载 OnLoginGame 方法");
        }
        public virtual void OnSwitchAccount()
        {
            this.TJLogError("请重载 OnSwitchAccount 方法");
        }
        public virtual void OnExitGame()
        {
            TJTools.Instance.QuitGame();
        }

    }
}
