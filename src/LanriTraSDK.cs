/*
 * Talks to a remote game service for a logged-in player: remaining play counts, VIP status, order
 * commits, scores, bought plays and order lookups, plus an Android share call. Each public request
 * method gathers common fields and a JSON body string in a SortedDictionary, signs them with
 * createSign, adds the sign, and starts a coroutine. That coroutine rebuilds the same values as
 * JSON, posts them as form field "params" with an Encrypt-Sign header, and acts on the response
 * code. Player.main holds the shared state: OnLoginResult sets openId and userToken, which every
 * request reads, and responses write back play counts and VIP status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System;
using System.Linq;
using LitJson;

public class LanriTraSDK : MonoBehaviour
{
	private static Action hd;

	private static string[] hexDigits = new String[] {
		"0", "1", "2", "3",
		"4", "5", "6", "7",
		"8", "9", "a", "b",
		"c", "d", "e", "f"};

	/// <summary>
	/// Passes the six arguments, in this order, to the static Java method showShare through
	/// AndroidJavaClass, so it runs only on the Android player.
	/// </summary>
	public static void Share(string title, string titleUrl, string text, string imagePath, string url, string filePath)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.tj.sdk.LanriTraSDK");
		jc.CallStatic("showShare", title, titleUrl, text, imagePath, url, filePath);
	}

	/// <summary>
	/// Only logs the result string; shareComplete and shareCancel below behave the same way.
	/// </summary>
	public void shareError(string result)
	{
		Debug.Log(result);
		//result：分享失败返回结果
	}

	public void shareComplete(string result)
	{
		Debug.Log(result);
		//result：分享成功返回结果
	}

	public void shareCancel(string result)
	{
		Debug.Log(result);
		//result：分享取消返回结果
	}

	/// <summary>
	/// Expects args as "openId;userToken". The first two ';'-separated parts go into Player.main,
	/// so a string without ';' throws at strs[1], and any extra parts are ignored. RequestChance
	/// then fetches play counts at once, while GetUserInfo is deferred through TimerManager with a
	/// 0.5 delay under the key "VIP".
	/// </summary>
	public void OnLoginResult(string args)
	{
		print(args);
		string[] strs = args.Split(';');  // returned openId,userToken
		Player.main.openId = strs[0];
		Player.main.userToken = strs[1];
		LogHelper.instance.ShowLog(UtilTools.StringBuilder("openId:", strs[0]));
		RequestChance();
		TimerManager.AddDelayTimer("VIP", 0.5f, (result) =>
		{
			GetUserInfo();
		});
	}

	public void RequestChance()
	{

		// Builds the parameter set shared by every request; the SortedDictionary gives createSign
		// a deterministic key order to concatenate.
		SortedDictionary<string, string> dictPara = new SortedDictionary<string, string>();
		dictPara.Add("clientType", "5");
		dictPara.Add("clientVer", Player.main.VersionName);
		dictPara.Add("apiVer", "1.0");
		// Shifts the 1970 epoch into local time, so subtracting it from local DateTime.Now gives
		// seconds since the Unix epoch; the long cast truncates, so 1234.9 seconds becomes "1234".
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		dictPara.Add("timestamp", ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString());
		dictPara.Add("appId", Player.main.appId);
		dictPara.Add("openId", Player.main.openId);
		// The null check comes after the Add, and SortedDictionary accepts a null value, so the
		// Add does not throw; with a null openId a prompt asks for re-authorization and no request
		// is sent.
		if (Player.main.openId == null)
		{
			SystemPromopt.ShowTip("授权失败", "请重新授权", null);
			return;
		}
		dictPara.Add("userToken", Player.main.userToken);
		dictPara.Add("body", "{}");
		// The sign is computed before the "sign" entry is added, so it covers only the other
		// fields; body is "{}" here, matching the empty object the coroutine sends.
		string sign = createSign(dictPara);
		dictPara.Add("sign", sign);

		StartCoroutine(CreatePostHttpRequestChance(dictPara, sign));
	}

	private IEnumerator CreatePostHttpRequestChance(SortedDictionary<string, string> parameters, string sign)
	{
		var url = "https://api.game-service.example:443/v3/games/user/queryRemainTimes.action";

		WWWForm form = new WWWForm();

		// Rebuilds the request from the signed dictionary rather than serializing it, so every
		// field here must carry the same value createSign saw; clientType is re-set to the literal
		// "5".
		JsonData _data = new JsonData();
		_data["clientType"] = "5";
		_data["apiVer"] = parameters["apiVer"];
		_data["clientVer"] = parameters["clientVer"];
		_data["timestamp"] = parameters["timestamp"];
		_data["appId"] = parameters["appId"];
		_data["openId"] = parameters["openId"];
		_data["userToken"] = parameters["userToken"];
		_data["sign"] = parameters["sign"];
		_data["body"] = null;
		// body is set to null so the JSON contains "body":null, and the Replace turns that into {}
		// so the sent body matches the "{}" that was signed.
		form.AddField("params", _data.ToJson().Replace("null", "{}"));

		Dictionary<string, string> _header = new Dictionary<string, string>();
		_header["Content-Type"] = "application/x-www-form-urlencoded";
		// The same sign travels twice: inside params and in the Encrypt-Sign header.
		_header["Encrypt-Sign"] = sign;

		string _url = UtilTools.StringBuilder(url);
		Debug.Log("请求的url是 ： " + _url);

		WWW www = new WWW(_url, form.data, _header);
		// The coroutine resumes here once the request has completed or failed.
		yield return www;

		Debug.Log("www.bytes:" + www.bytes);
		Debug.Log("www.url:" + www.url);
		Debug.Log("www.error:" + www.error);
		Debug.Log("www.text:" + www.text);
		// A network error shows a retry-later tip and ends without touching Player.main.
		if (www.error != null)
		{
			SystemPromopt.ShowTip("提示", "网络连接失败，请稍后重试", null);
			yield break;
		}

		JsonResult resultData = JsonMapper.ToObject<JsonResult>(www.text);
		Debug.Log("请求次数接口resultData.code" + resultData.code);
		Debug.Log("请求次数接口resultData.msg" + resultData.msg);
		Debug.Log("请求次数接口resultData.data" + resultData.data);
		// Code 0 stores the returned play counts. The score-mode panel is opened only if neither
		// it nor the game panel is already shown, so a refresh during play leaves the game panel
		// alone.
		if (resultData.code == 0)
		{
			JsonTimes data = resultData.data;
			Player.main.ChallengeTimes = data;
			if (!UIManager.HasPanel<ScoreModePanel>() && !UIManager.HasPanel<GamePanel>())
			{
				print("返回积分模式主界面lanritrasdk");
				UIManager.CreatePanel<ScoreModePanel>(true);
			}
		}
		else if (resultData.code == 100002)
		{
			// Code 100002 asks for a newer version: confirming opens a download page and quits,
			// and cancelling quits as well, so the app closes on either choice.
			SystemPromopt.Show("提示", "当前游戏版本过低，点击确认重新下载", () =>
			{
				Application.OpenURL("http://www.game-download.example/downloadPage/channel1dbzqydownload.html");
				Application.Quit();
			}, () =>
			{
				Application.Quit();
			});
		}
		else if (!Checkshouquan(resultData.code))
		{
			// Checkshouquan returns false only for code 100001, after showing its own
			// expired-authorization prompt, so the coroutine ends here without a second tip.
			yield break;
		}
		else
		{
			// Any other code shows the server's msg text.
			SystemPromopt.ShowTip("提示", resultData.msg, null);
		}
	}


	/// <summary>
	/// Same parameter set as RequestChance, but without the null openId check, so a missing login
	/// still sends a request.
	/// </summary>
	public void GetUserInfo()
	{
		SortedDictionary<string, string> dictPara = new SortedDictionary<string, string>();
		dictPara.Add("clientType", "5");
		dictPara.Add("clientVer", Player.main.VersionName);
		dictPara.Add("apiVer", "1.0");
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		dictPara.Add("timestamp", ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString());
		dictPara.Add("appId", Player.main.appId);
		dictPara.Add("openId", Player.main.openId);
		dictPara.Add("userToken", Player.main.userToken);
		dictPara.Add("body", "{}");
		string sign = createSign(dictPara);
		dictPara.Add("sign", sign);

		StartCoroutine(CreatePostHttpGetUserInfo(dictPara, sign));
	}

	private IEnumerator CreatePostHttpGetUserInfo(SortedDictionary<string, string> parameters, string sign)
	{
		WWWForm form = new WWWForm();

		JsonData _data = new JsonData();
		_data["clientType"] = "5";
		_data["apiVer"] = parameters["apiVer"];
		_data["clientVer"] = parameters["clientVer"];
		_data["timestamp"] = parameters["timestamp"];
		_data["appId"] = parameters["appId"];
		_data["openId"] = parameters["openId"];
		_data["userToken"] = parameters["userToken"];
		_data["sign"] = parameters["sign"];
		_data["body"] = null;
		form.AddField("params", _data.ToJson().Replace("null", "{}"));

		Dictionary<string, string> _header = new Dictionary<string, string>();
		_header["Content-Type"] = "application/x-www-form-urlencoded";
		_header["Encrypt-Sign"] = sign;

		Byte[] rawData = System.Text.Encoding.Default.GetBytes(_data.ToJson().Replace("null", "{}"));
		string _url = "";
		_url = UtilTools.StringBuilder("https://api.game-service.example:443/v3/games/user/getInfo.action");
		Debug.Log("请求的url是 ： " + _url);

		WWW www = new WWW(_url, form.data, _header);
		yield return www;

		Debug.Log("www.bytes:" + www.bytes);
		Debug.Log("www.url:" + www.url);
		Debug.Log("www.error:" + www.error);
		Debug.Log("www.text:" + www.text);
		// Errors end silently here, leaving Player.main.IsVip unchanged.
		if (www.error != null)
			yield break;

		JsonVip resultData = JsonMapper.ToObject<JsonVip>(www.text);
		Debug.Log("vip接口resultData.code" + resultData.code);
		Debug.Log("vip接口resultData.msg" + resultData.msg);
		Debug.Log("vip接口resultData.data" + resultData.data);
		if (resultData.code == 0)
		{
			JsonBoolean data = resultData.data;
			// Copies isVIP into Player.main; SendPayId, BuyChance and their coroutines read it to
			// pick the order number.
			Player.main.IsVip = data.isVIP;
		}
		else if (!Checkshouquan(resultData.code))
		{
			yield break;
		}
		else
		{
			SystemPromopt.ShowTip("提示", resultData.msg, null);
		}
	}

	/// <summary>
	/// Commits an order whose body holds orderNumber; the coroutine must rebuild the identical
	/// body, since the sign was computed over this body string.
	/// </summary>
	public void SendPayId()
	{
		SortedDictionary<string, string> dictPara = new SortedDictionary<string, string>();
		string requestNO = System.Guid.NewGuid().ToString();
		System.TimeSpan ts = new System.TimeSpan(System.DateTime.Now.Ticks);
		dictPara.Add("clientType", "5");
		dictPara.Add("clientVer", Player.main.VersionName);
		dictPara.Add("apiVer", "1.0");
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		dictPara.Add("timestamp", ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString());
		dictPara.Add("appId", Player.main.appId);
		dictPara.Add("openId", Player.main.openId);
		dictPara.Add("userToken", Player.main.userToken);
		JsonData data = new JsonData();
		// Non-VIP players send Player.main.PayBackId. VIP players send the uppercase MD5 of
		// timestamp followed by appId, e.g. timestamp "1234" and appId "A" hash the string
		// "1234A". Because timestamp comes from the dictionary, the coroutine can recompute the
		// same value.
		if (!Player.main.IsVip)
		{
			data["orderNumber"] = Player.main.PayBackId;
		}
		else
		{
			data["orderNumber"] = Md5(UtilTools.StringBuilder(dictPara["timestamp"], Player.main.appId), "").ToUpperInvariant();
		}
		dictPara.Add("body", data.ToJson());
		string sign = createSign(dictPara);
		dictPara.Add("sign", sign);

		StartCoroutine(CreatePostHttpSendPayId(dictPara, sign));
	}

	private IEnumerator CreatePostHttpSendPayId(SortedDictionary<string, string> parameters, string sign)
	{
		WWWForm form = new WWWForm();

		JsonData _data = new JsonData();
		_data["clientType"] = "5";
		_data["apiVer"] = parameters["apiVer"];
		_data["clientVer"] = parameters["clientVer"];
		_data["timestamp"] = parameters["timestamp"];
		_data["appId"] = parameters["appId"];
		_data["openId"] = parameters["openId"];
		_data["userToken"] = parameters["userToken"];
		_data["sign"] = parameters["sign"];

		// The body is recomputed from Player.main and parameters["timestamp"] instead of parsed
		// from parameters["body"]. StartCoroutine runs this code up to the first yield within
		// SendPayId's call, so IsVip and PayBackId are read in the same frame as when signing.
		JsonData body = new JsonData();
		if (!Player.main.IsVip)
		{
			body["orderNumber"] = Player.main.PayBackId;
		}
		else
		{
			body["orderNumber"] = Md5(UtilTools.StringBuilder(parameters["timestamp"], Player.main.appId), "").ToUpperInvariant();
		}
		_data["body"] = body;
		Debug.Log(_data.ToJson());
		form.AddField("params", _data.ToJson());

		Dictionary<string, string> _header = new Dictionary<string, string>();
		_header["Content-Type"] = "application/x-www-form-urlencoded";
		_header["Encrypt-Sign"] = sign;
		string _url = "";
		_url = UtilTools.StringBuilder("https://api.game-service.example:443/v3/games/user/commitOrderInfo.action");

		WWW www = new WWW(_url, form.data, _header);
		yield return www;

		Debug.Log("传订单接口www.bytes:" + www.bytes);
		Debug.Log("传订单接口www.url:" + www.url);
		Debug.Log("传订单接口www.error:" + www.error);
		Debug.Log("传订单接口www.text:" + www.text);
		// Errors end silently; a failed commit is not retried here.
		if (www.error != null)
			yield break;

		JsonResult resultData = JsonMapper.ToObject<JsonResult>(www.text);
		// Only code 0 counts as success; every other code, including 100001, just shows msg, since
		// Checkshouquan is not consulted here.
		if (resultData.code == 0)
		{
			Debug.Log("支付订单提交成功");
		}
		else
		{
			SystemPromopt.ShowTip("提示", resultData.msg, null);
		}
	}


	/// <summary>
	/// Uploads Player.main.GameScore as the body {"score": ...}; the coroutine re-reads GameScore
	/// in the same call, before its first yield, so both copies agree.
	/// </summary>
	public void SendScore()
	{
		SortedDictionary<string, string> dictPara = new SortedDictionary<string, string>();
		dictPara.Add("clientType", "5");
		dictPara.Add("clientVer", Player.main.VersionName);
		dictPara.Add("apiVer", "1.0");
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		dictPara.Add("timestamp", ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString());
		dictPara.Add("appId", Player.main.appId);
		dictPara.Add("openId", Player.main.openId);
		dictPara.Add("userToken", Player.main.userToken);
		JsonData data = new JsonData();
		data["score"] = Player.main.GameScore;
		dictPara.Add("body", data.ToJson());
		string sign = createSign(dictPara);
		dictPara.Add("sign", sign);

		StartCoroutine(CreatePostHttpSendScore(dictPara, sign));
	}

	private IEnumerator CreatePostHttpSendScore(SortedDictionary<string, string> parameters, string sign)
	{
		WWWForm form = new WWWForm();

		JsonData _data = new JsonData();
		_data["clientType"] = "5";
		_data["apiVer"] = parameters["apiVer"];
		_data["clientVer"] = parameters["clientVer"];
		_data["timestamp"] = parameters["timestamp"];
		_data["appId"] = parameters["appId"];
		_data["openId"] = parameters["openId"];
		_data["userToken"] = parameters["userToken"];
		_data["sign"] = parameters["sign"];

		JsonData body = new JsonData();
		body["score"] = Player.main.GameScore;
		_data["body"] = body;
		form.AddField("params", _data.ToJson());

		Dictionary<string, string> _header = new Dictionary<string, string>();
		_header["Content-Type"] = "application/x-www-form-urlencoded";
		_header["Encrypt-Sign"] = sign;
		string _url = UtilTools.StringBuilder("https://api.game-service.example:443/v3/games/user/commitScore.action");

		WWW www = new WWW(_url, form.data, _header);
		yield return www;

		Debug.Log("传积分接口www.bytes:" + www.bytes);
		Debug.Log("传积分接口www.url:" + www.url);
		Debug.Log("传积分接口www.error:" + www.error);
		Debug.Log("传积分接口www.text:" + www.text);

		// On a network error the user can retry, which calls SendScore again and so builds a new
		// timestamp and sign; the second action passed is null, so cancelling runs nothing here.
		if (www.error != null)
		{
			Debug.Log("错误日志   " + www.error);
			SystemPromopt.Show("提示", "上传分数失败，是否继续重试(取消后本次记录不再保存，游戏次数不会减少)", () =>
			{
				SendScore();
			}, null);
			yield break;
		}
		string result = www.text;

		JsonResult resultData = JsonMapper.ToObject<JsonResult>(result);
		// On success RequestChance refreshes play counts, then the game-over panel is told if it
		// exists, and otherwise a tip shows the score.
		if (resultData.code == 0)
		{
			RequestChance();
			GameoverPanel gameOverPanel = UIManager.GetPanelScript<GameoverPanel>();
			if (gameOverPanel != null)
			{
				gameOverPanel.OnUploadScoreSucceed();
			}
			else
			{

				SystemPromopt.ShowTip("提示", UtilTools.StringBuilder("恭喜你获得", Player.main.GameScore, "地表积分，已经上传地表最强APP"), null);
			}
			// The stored GameScore preference is reset to 0 only after a successful upload, so
			// failed uploads keep it.
			PlayerPrefs.SetInt("GameScore", 0);
		}
		else if (!Checkshouquan(resultData.code))
		{
			yield break;
		}
		else
		{
			SystemPromopt.ShowTip("提示", resultData.msg, null);
		}
	}


	/// <summary>
	/// 买次数
	/// </summary>
	public void BuyChance(bool result, Action<bool> callback = null)
	{
		print("购买次数是否成功  " + result);
		// Works only when result is true; a false result logs and returns without calling
		// callback. Two analytics calls precede the request.
		if (result)
		{
			TJSDKBase.Instance.AnalyzePay("3", "积分模式次数");
			TJSDKBase.Instance.AnalyzeEvent("button_ticket");
			SortedDictionary<string, string> dictPara = new SortedDictionary<string, string>();
			string requestNO = System.Guid.NewGuid().ToString();
			System.TimeSpan ts = new System.TimeSpan(System.DateTime.Now.Ticks);
			dictPara.Add("clientType", "5");
			dictPara.Add("clientVer", Player.main.VersionName);
			dictPara.Add("apiVer", "1.0");
			DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
			dictPara.Add("timestamp", ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString());
			dictPara.Add("appId", Player.main.appId);
			dictPara.Add("openId", Player.main.openId);
			dictPara.Add("userToken", Player.main.userToken);
			JsonData data = new JsonData();
			// Each purchase asks for exactly one play; orderNumber is BuyTimeId for non-VIP
			// players and the timestamp+appId MD5 for VIP players, as in SendPayId.
			data["count"] = 1;
			if (!Player.main.IsVip)
			{
				data["orderNumber"] = Player.main.BuyTimeId;
			}
			else
			{
				data["orderNumber"] = Md5(UtilTools.StringBuilder(dictPara["timestamp"], Player.main.appId), "").ToUpperInvariant();
			}
			dictPara.Add("body", data.ToJson());
			string sign = createSign(dictPara);
			dictPara.Add("sign", sign);

			StartCoroutine(CreatePostHttpBuyChance(dictPara, sign, callback));
		}
	}

	//买次数
	private IEnumerator CreatePostHttpBuyChance(SortedDictionary<string, string> parameters, string sign, Action<bool> callback = null)
	{
		WWWForm form = new WWWForm();

		JsonData _data = new JsonData();
		_data["clientType"] = "5";
		_data["apiVer"] = parameters["apiVer"];
		_data["clientVer"] = parameters["clientVer"];
		_data["timestamp"] = parameters["timestamp"];
		_data["appId"] = parameters["appId"];
		_data["openId"] = parameters["openId"];
		_data["userToken"] = parameters["userToken"];
		_data["sign"] = parameters["sign"];

		JsonData body = new JsonData();
		body["count"] = 1;
		// Same order-number choice as BuyChance with the branches in reverse order; both read
		// IsVip in the same call, so the body matches what was signed.
		if (Player.main.IsVip)
		{
			body["orderNumber"] = Md5(UtilTools.StringBuilder(parameters["timestamp"], Player.main.appId), "").ToUpperInvariant();
		}
		else
		{
			body["orderNumber"] = Player.main.BuyTimeId;
		}
		_data["body"] = body;
		Debug.Log(_data.ToJson());
		form.AddField("params", _data.ToJson());

		Dictionary<string, string> _header = new Dictionary<string, string>();
		_header["Content-Type"] = "application/x-www-form-urlencoded";
		_header["Encrypt-Sign"] = sign;
		string _url = "";
		_url = UtilTools.StringBuilder("https://api.game-service.example:443/v3/games/user/buyCount.action");

		WWW www = new WWW(_url, form.data, _header);
		yield return www;
		// Until the service answers, the same order is sent again each second.
		while (www.error != null || www.text == null)
		{
			// Each retry reuses form.data and the headers, so timestamp and sign stay those of the
			// first attempt; the loop has no retry limit.
			yield return new WaitForSeconds(1);
			www = new WWW(_url, form.data, _header);
			yield return www;
		}

		Debug.Log("买次数接口www.bytes:" + www.bytes);
		Debug.Log("买次数接口www.url:" + www.url);
		Debug.Log("买次数接口www.error:" + www.error);
		Debug.Log("买次数接口www.text:" + www.text);

		JsonResult resultData = JsonMapper.ToObject<JsonResult>(www.text);
		Debug.Log("buychanceCallBack--code :" + resultData.code + "error :" + resultData.msg +
				  "boughtcount :" + resultData.data?.boughtCount + "canBuyCount :" + resultData.data?.canBuyCount +
				  "remainTimes :" + resultData.data?.remainTimes + "playedCount :" + resultData.data?.playedCount);
		// Code 0 stores the counts and deletes the "buytimeid" preference; the key is removed only
		// on this branch, so it remains after code 1 or other failures.
		if (resultData.code == 0)
		{
			TJSDKBase.Instance.AnalyzeEvent("successful_payment");
			JsonTimes data = resultData.data;
			Player.main.ChallengeTimes = data;
			PlayerPrefs.DeleteKey("buytimeid");
		}
		else if (resultData.code == 1)
		{
			// Code 1 reports an invalid order and keeps the stored id.
			SystemPromopt.ShowTip("提示", "无效订单,如有问题请联系客服", null);
		}
		else if (!Checkshouquan(resultData.code))
		{
			// For 100001 the coroutine ends before the callback, so callback is never invoked in
			// that case.
			yield break;
		}
		else
		{
			SystemPromopt.ShowTip("提示", resultData.msg, null);
		}
		// callback receives true for code 0, code 1 and any other code handled above; only 100001
		// skips it.
		if (callback != null)
		{
			callback(true);
		}
	}

	/// <summary>
	/// Queries the order stored in Player.main.PayBackId; on code 0 the response refreshes play
	/// counts like RequestChance.
	/// </summary>
	public void GetOrderMsg()
	{
		SortedDictionary<string, string> dictPara = new SortedDictionary<string, string>();
		string requestNO = System.Guid.NewGuid().ToString();
		System.TimeSpan ts = new System.TimeSpan(System.DateTime.Now.Ticks);
		dictPara.Add("clientType", "5");
		dictPara.Add("clientVer", Player.main.VersionName);
		dictPara.Add("apiVer", "1.0");
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		dictPara.Add("timestamp", ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString());
		dictPara.Add("appId", Player.main.appId);
		dictPara.Add("openId", Player.main.openId);
		dictPara.Add("userToken", Player.main.userToken);
		JsonData data = new JsonData();
		data["orderNumber"] = Player.main.PayBackId;
		dictPara.Add("body", data.ToJson());
		string sign = createSign(dictPara);
		dictPara.Add("sign", sign);

		StartCoroutine(CreatePostHttpGetOrderMsg(dictPara, sign));
	}

	private IEnumerator CreatePostHttpGetOrderMsg(SortedDictionary<string, string> parameters, string sign)
	{
		WWWForm form = new WWWForm();
		JsonData _data = new JsonData();
		_data["clientType"] = 5;
		_data["apiVer"] = parameters["apiVer"];
		_data["clientVer"] = parameters["clientVer"];
		_data["timestamp"] = parameters["timestamp"];
		_data["appId"] = parameters["appId"];
		_data["openId"] = parameters["openId"];
		_data["userToken"] = parameters["userToken"];
		_data["sign"] = parameters["sign"];
		JsonData body = new JsonData();
		body["orderNumber"] = Player.main.PayBackId;
		_data["body"] = body;
		Debug.Log(_data.ToJson());
		form.AddField("params", _data.ToJson());

		Dictionary<string, string> _header = new Dictionary<string, string>();
		_header["Content-Type"] = "application/x-www-form-urlencoded";
		_header["Encrypt-Sign"] = sign;
		string _url = "";
		_url = UtilTools.StringBuilder("https://api.game-service.example:443/v3/games/user/serverQueryOrderInfo.action");

		WWW www = new WWW(_url, form.data, _header);
		yield return www;
		print("没解析的text:  " + www.text);
		if (www.error != null)
			yield break;

		JsonResult resultData = JsonMapper.ToObject<JsonResult>(www.text);
		Debug.Log("订单查询信息：  code" + resultData.code + resultData.msg);

		if (resultData.code == 0)
		{
			JsonTimes data = resultData.data;
			Player.main.ChallengeTimes = data;
			Debug.Log("支付订单提交成功");
		}
		else if (resultData.code == 100002)
		{
			// Code 100002 ends silently here, unlike RequestChance, which prompts for an update;
			// 100001 falls to the else branch and shows msg.
			yield break;
		}
		else
		{
			SystemPromopt.ShowTip("提示", resultData.msg, null);
		}
	}

	private static string byteArrayToHexString(byte[] b)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < b.Length; i++) {
			stringBuilder.Append(byteToHexString(b[i]));
		}
		return stringBuilder.ToString();
	}

	private static string byteToHexString(byte b)
	{
		int n = b;
		if (n < 0) {
			n = b + 256;
		}
		int d1 = n / 16;
		int d2 = n % 16;
		return (hexDigits[d1] + hexDigits[d2]);
	}

	/// <summary>
	/// MD5字符串加密
	/// </summary>
	/// <param name="txt"></param>
	/// <returns>加密后字符串</returns>
	public static string Md5(string txt, string charsetname)
	{
		{
			// Encodes txt as UTF-8 and hashes it; BitConverter writes the 16 bytes as
			// dash-separated uppercase hex, so removing the dashes leaves 32 characters.
			var buffer = System.Text.Encoding.UTF8.GetBytes(txt);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] _ret = md5.ComputeHash(buffer);
			return BitConverter.ToString(_ret).Replace("-", "");
		}
	}

	public string createSign(SortedDictionary<string, string> dict)
	{
		// Joins entries as key=value& in the dictionary's sorted key order, then appends key= with
		// a fixed value and returns the uppercase MD5 of the whole string. For example,
		// {apiVer:"1.0", body:"{}", openId:""} gives apiVer=1.0&body={}& followed by the key part,
		// because the empty openId is skipped.
		StringBuilder str = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in dict)
		{
			// Null or empty values are left out entirely, so an empty userToken changes the signed
			// text rather than adding "userToken=&".
			if (string.IsNullOrEmpty(pair.Value))
				continue;
			if (pair.Value == "sign" || pair.Key == "key")
				continue;
			str.Append(pair.Key + "=" + pair.Value + "&");
		}
		str.Append("key=" + "YOUR_SIGN_KEY");
		string signVal = Md5(str.ToString(), "").ToUpperInvariant();
		return signVal;
	}

	/// <summary>
	/// Returns false only for code 100001, after showing a tip whose confirm action clears openId,
	/// hides any open score-mode, game-over and game panels and opens MainPanel; callers treat
	/// false as already handled and stop. Every other code returns true and is left to the caller.
	/// </summary>
	public static bool Checkshouquan(int code)
	{
		if (code == 100001)
		{
			SystemPromopt.ShowTip("提示", "授权已过期，请重新授权。点击确定返回主页。", () =>
			{
				// Clearing openId makes the next RequestChance stop at its null check until
				// OnLoginResult sets it again.
				Player.main.openId = null;
				ScoreModePanel scorePanel = UIManager.GetPanelScript<ScoreModePanel>();
				if (scorePanel != null)
					scorePanel.HideSelf();
				GameoverPanel gameOverPanel = UIManager.GetPanelScript<GameoverPanel>();
				if (gameOverPanel != null)
					gameOverPanel.HideSelf();
				GamePanel gamePanel = UIManager.GetPanelScript<GamePanel>();
				if (gamePanel != null)
					gamePanel.HideSelf();
				UIManager.CreatePanel<MainPanel>(true);
			});
			return false;
		}
		return true;
	}
}
