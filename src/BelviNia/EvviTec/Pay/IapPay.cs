/*
 * Channel adapter that only overrides Init; payment and result handling come from PayBase, and
 * Direction lists orientation codes as strings.
 */
using UnityEngine;

namespace BelviNia.EvviTec.Pay
{
    public class IapPay : PayBase
    {
        public class Direction
        {
            public const string landscape = "0"; //横屏 
            public const string portrait = "1"; //竖屏 
            public const string landscape_op = "6"; //横屏全屏 
        }

        public override void Init(params string[] key)
        {
            jo = new AndroidJavaObject("com.iapppay.Main");
            jo.Call("setKey", key[2], key[3]);
            // Needs six keys; key[4] is parsed as an int, so a non-numeric value throws
            // FormatException after setKey has already run.
            jo.Call("init", key[0], key[1], int.Parse(key[4]), key[5]);
        }

    }
}
