/*
 * Sets up one persistent SDK object that routes payments to a channel class chosen at start-up,
 * logs analytics events and forwards ad requests to AdNetwork. Awake keeps the first instance,
 * destroys later copies and calls InitPay. InitPay parses the PayConfig text into key/value pairs,
 * resolves the channel name to a PayBase subclass by reflection, creates it and hands it its key
 * list. PayAndroid and OnPayResult both go through that one channel object, so if InitPay fails,
 * payments answer false at once and results are ignored. The analytics methods only write to the
 * log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelviNia.EvviTec.Ads;
using BelviNia.EvviTec.Pay;

/// <summary>
/// SDK 入口, 挂在场景 0 的 "TJSDK" 上: 支付 (转给设置指定的渠道), 统计, 广告.
/// 支付渠道: PlayerPrefs "PayChannel" (有则用), 否则 Data/PayConfig.txt 的 channel=;
/// 渠道参数: PayConfig.txt 中 &lt;渠道类名&gt;=key1;key2;...
/// 手机端把支付结果 SendMessage 到 "TJSDK" 的 OnPayResult.
/// </summary>
public class TJSDKBase : MonoBehaviour
{
    public static TJSDKBase Instance;

    private PayBase payChannel;

    void Awake()
    {
        // A later copy destroys itself so that Instance keeps pointing at the first object, the
        // one that holds the pay channel.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        InitPay();
    }

    private void InitPay()
    {
        Dictionary<string, string> config = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>("Data/PayConfig");
        if (asset != null)
        {
            // Lines are split on '\n' only, and Trim removes a trailing '\r', so CRLF files parse
            // too. A line 'channel = Foo' gives key 'channel' and value 'Foo'. Lines with no '=',
            // a leading '=' or a leading '#' are skipped, and a repeated key keeps its last value.
            foreach (string line in asset.text.Split('\n'))
            {
                string l = line.Trim();
                int i = l.IndexOf('=');
                if (i > 0 && !l.StartsWith("#"))
                    config[l.Substring(0, i).Trim()] = l.Substring(i + 1).Trim();
            }
        }
        // A saved PayChannel preference overrides the file, but an empty saved value falls back to
        // the file's channel entry.
        string channel = PlayerPrefs.HasKey("PayChannel") ? PlayerPrefs.GetString("PayChannel") : null;
        if (string.IsNullOrEmpty(channel))
            config.TryGetValue("channel", out channel);
        // The lookup covers only PayBase's assembly under this namespace and ignores case (third
        // argument true), so 'foopay' matches a class FooPay. With no channel set, the name is
        // just the namespace with a trailing dot, and the lookup gives null.
        Type type = typeof(PayBase).Assembly.GetType("BelviNia.EvviTec.Pay." + channel, false, true);
        if (type == null || !typeof(PayBase).IsAssignableFrom(type))
        {
            Debug.LogError("TJSDK---没有支付渠道 " + channel);
            return;
        }
        string keys;
        // The keys are looked up under the resolved class's exact name, because the dictionary
        // compares case-sensitively, although the channel name itself was matched ignoring case.
        config.TryGetValue(type.Name, out keys);
        Debug.Log("TJSDK---支付渠道 " + type.Name);
        payChannel = (PayBase)Activator.CreateInstance(type);
        // 'a;b' becomes ["a", "b"], and a missing or empty entry gives an empty array rather than
        // null.
        payChannel.Init(string.IsNullOrEmpty(keys) ? new string[0] : keys.Split(';'));
    }

    public void PayAndroid(string moneyAmount, string productName, string produceDesc, Action<bool> payCallBack)
    {
        if (payChannel == null)
        {
            if (payCallBack != null)
                payCallBack(false);
            return;
        }
        payChannel.Pay(moneyAmount, productName, produceDesc, payCallBack);
    }

    //支付结果 (手机端 SendMessage)
    public void OnPayResult(string result)
    {
        Debug.Log("TJSDK---OnPayResult " + result);
        if (payChannel != null)
            payChannel.OnPayResult(result);
    }

    #region 统计
    public void AnalyzeEvent(string eventId, Dictionary<string, string> args = null)
    {
        Debug.Log("[analytics] event " + eventId);
    }

    public void AnalyzeEventBegin(string eventId)
    {
        Debug.Log("[analytics] begin " + eventId);
    }

    public void AnalyzeEventEnd(string eventId)
    {
        Debug.Log("[analytics] end " + eventId);
    }

    public void AnalyzePay(string moneyAmount, string productName, string source = null)
    {
        Debug.Log("[analytics] pay " + moneyAmount + " " + productName);
    }
    #endregion

    #region 广告
    /// <summary>
    /// The state is always Open, a fixed value.
    /// </summary>
    public AdLocation.AdLocState GetAdLocState()
    {
        return AdLocation.AdLocState.Open;
    }

    public bool IsIncentReady()
    {
        return AdNetwork.IsRewardedReady();
    }

    //激励视频, callback(看完)
    public void ShowIncent(Action<bool> callback, Action onClose = null)
    {
        AdNetwork.ShowRewarded(callback);
    }

    public void ShowInsert(Action onShow = null, Action onClose = null)
    {
        AdNetwork.ShowInterstitial();
    }

    public void ShowBanner()
    {
        AdNetwork.ShowBanner(true);
    }

    public void CloseBanner()
    {
        AdNetwork.ShowBanner(false);
    }
    #endregion
}
