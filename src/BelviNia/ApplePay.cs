/*
 * Bridges Unity to a native iOS purchase layer linked into the app binary. Pay and RestorePay each
 * put a C# handler into one static slot and then call the native function. The native side reports
 * back through the static PayResultCallback, which forwards into that slot. Because the slot holds
 * only one handler, a Pay or RestorePay call replaces whatever handler an earlier, still pending
 * call installed. PayOrder values can be kept in PlayerPrefs as a tab-joined list of JSON strings
 * through the Orders property, and two static tables map product ids to integer amounts.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

namespace BelviNia
{
    /// <summary>
    /// Product id strings; the same constants key the items table below.
    /// </summary>
    public class IAP
    {
        public const string Tili1 = "com.belvinia.dbzqy.tlwd";
        public const string Tili2 = "com.belvinia.dbzqy.tlesd";
        public const string Tili3 = "com.belvinia.dbzqy.wxessxs";

        public const string Coin1 = "com.belvinia.dbzqy.jbsbw";
        public const string Coin2 = "com.belvinia.dbzqy.jbyq";
        public const string Coin3 = "com.belvinia.dbzqy.jblql";

        public const string Score1 = "com.belvinia.dbzqy.jfmsffg";
        public const string Score2 = "com.belvinia.dbzqy.jfmsf";
        public const string Score3 = "com.belvinia.dbzqy.jfmscsy";
    }

    /// <summary>
    /// Record pairing a product id with its receipt; JsonUtility serializes both public fields by
    /// name, so renaming a field changes the stored JSON.
    /// </summary>
    public class PayOrder
    {
        public string goodId;
        public string receipt;

        public PayOrder(string goodId, string receipt)
        {
            this.goodId = goodId;
            this.receipt = receipt;
        }

        public string toJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    public class ApplePay : MonoSingleton<ApplePay>
    {

        #region 委托
        public delegate void PayResultDelegate(string goodID, string receipt, bool flag);
        /// <summary>
        /// Static because PayResultCallback must be static to be callable from native code, so it
        /// can reach the current handler only through a static field.
        /// </summary>
        static PayResultDelegate payResultDelegate = null;

        [DllImport("__Internal")]
        private static extern void pay(string goodID, PayResultDelegate callBack);

        [DllImport("__Internal")]
        private static extern void restorePay(PayResultDelegate callBack);
        #endregion
        #region 字典
        /// <summary>
        /// Maps each product id declared in IAP to an integer amount; all nine constants appear
        /// exactly once.
        /// </summary>
        private static Dictionary<string, int> items = new Dictionary<string, int>
        {
            {IAP.Tili1,20},
            {IAP.Tili2,5},
            {IAP.Tili3,1440},
            {IAP.Coin1,350},
            {IAP.Coin2,1000},
            {IAP.Coin3,2600},
            {IAP.Score1,558},
            {IAP.Score2,2498},
            {IAP.Score3,8}
        };
        private static Dictionary<string, int> DailyForYear = new Dictionary<string, int>
        {
            { "com.belvinia.DBZQuanYu.HY", 30},
            { "com.belvinia.DBZQuanYu.NY", 365},
            {"com.belvinia.DBZQuanYu.ZSYK",30},
        };
        #endregion

        private int Count = 60;
        private int Timer = 1;
        /// <summary>
        /// Rebuilt from PlayerPrefs on every get, so changing the returned list has no effect until
        /// the whole list is assigned back through set.
        /// </summary>
        List<PayOrder> Orders
        {
            get
            {
                var p_orders = new List<PayOrder>();
                string text = PlayerPrefs.GetString("appleypay.orders", string.Empty);
                if (!string.IsNullOrEmpty(text))
                {
                    // The setter leaves a trailing tab, so two orders are stored as "{a}\t{b}\t"
                    // and split into three pieces; the check below skips the empty last piece.
                    string[] orders = text.Split('\t');
                    for (int i = 0; i < orders.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(orders[i]))
                        {
                            p_orders.Add(JsonUtility.FromJson<PayOrder>(orders[i]));
                        }
                    }
                }

                return p_orders;
            }

            set
            {
                string text = string.Empty;
                // Overwrites the whole stored list; assigning an empty list stores an empty
                // string, which the getter reads back as no orders.
                foreach (PayOrder order in value)
                {
                    text += order.toJson() + '\t';
                }
                PlayerPrefs.SetString("appleypay.orders", text);
            }
        }

        void Start()
        {
        }

        public void Pay(string goodID, System.Action<string, bool> callBack, string rece = "")
        {
            // The wrapper keeps only the receipt and flag for the caller, dropping the product id
            // that the native side reports.
            payResultDelegate = (gID, receipt, flag) =>
            {
                callBack(receipt, flag);
            };
            pay(goodID, PayResultCallback);
        }

        /// <summary>
        /// apple id restore used to restore already buy goods
        /// you should always call this function when login to game
        /// </summary>
        public void RestorePay(System.Action<string, bool> callBack)
        {
            // Unlike Pay, this wrapper hands the caller the product id instead of the receipt, so
            // the first string argument means something different for the two methods.
            payResultDelegate = (goodID, receipt, flag) =>
            {
                callBack(goodID, flag);
            };
            restorePay(PayResultCallback);
        }
        void Update()
        {
        }

        /// <summary>
        /// The attribute lets the ahead-of-time compiled runtime expose this static method as a
        /// native function pointer that the native side can invoke.
        /// </summary>
        [MonoPInvokeCallback(typeof(PayResultDelegate))]
        private static void PayResultCallback(string goodID, string receipt, bool flag)
        {
            // A native callback that arrives before any Pay or RestorePay call finds the slot null
            // and is dropped.
            if (payResultDelegate != null)
            {
                payResultDelegate(goodID, receipt, flag);
            }
        }
    }
}
