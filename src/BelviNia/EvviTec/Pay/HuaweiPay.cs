/*
 * Channel adapter that drives the current Unity activity directly: Init passes six keys plus a
 * fixed studio name and then logs in. Its OnPayResult repeats the base handling of the "0", "1"
 * and "-1" codes. It also accepts item-name strings that grant rewards straight onto Player.main.
 */
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    /// <summary>
    /// Holds a single transid string; its own comment marks it as a game-defined parameter.
    /// </summary>
    public class JsonSign
    {
        public string transid; //游戏自定義參數 根據游戏需求自己定義
    }

    public class HuaweiPay : PayBase
    {
        public override void Init(params string[] key)
        {
            // The using block disposes only the class handle; the activity object kept in jo stays
            // usable.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            // Reads key[0] through key[5], so Init needs at least six keys or it throws
            // IndexOutOfRangeException.
            jo.Call("init",key[0],key[1],key[2],key[3],key[4],key[5],"示例游戏工作室");

            OnLoginGame();
        }

        public override void OnLoginGame()
        {
            jo.Call("loginGame");
        }
        public override void OnSwitchAccount()
        {
            //显示浮标
            jo.Call("showfloat");
        }
        
        //支付结果：
        public override void OnPayResult(string result)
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
            else if (result == "20钻石")
            {
                // The item-name results from here on change game state directly and do not call
                // payCallBack or the analytics hook; this first one only logs.
                TJLog("恢复购买---20钻石");
            }
            else if(result == "体力20格")
            {
                Player.main.AddTiliByShop(20);
            }
            else if(result == "体力5格" )
            {
                Player.main.AddTiliByShop(5);
            }
            else if(result == "无限体力24h")
            {
                // The 24-hour unlimited stamina item goes through SetDailyCard rather than adding
                // a stamina count.
                Player.main.SetDailyCard();
            }
            else if(result == "350金币")
            {
                Player.main.Coin += 350;
            }
            else if(result == "1000金币")
            {
                Player.main.Coin += 1000;
            }
            else if(result == "2600金币")
            {
                Player.main.Coin += 2600;
            }
        }

    }
}
