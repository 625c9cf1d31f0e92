/*
 * Forwards SDK log messages and errors to the Unity console through Debug.Log and Debug.LogError.
 */
using UnityEngine;

namespace BelviNia.Tools
{
    /// <summary>SDK 日志基类 (支付渠道等都从它派生)</summary>
    public class TJLogger
    {
        public void TJLog(string msg)
        {
            Debug.Log(msg);
        }

        public void TJLogError(string msg)
        {
            Debug.LogError(msg);
        }
    }
}
