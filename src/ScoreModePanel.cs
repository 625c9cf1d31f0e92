/*
 * Drives the score-mode song picker: five song slots, a purchase flow for songs and extra daily
 * attempts, and a countdown to the daily reset. OnInit finds the widgets, loads purchased song ids
 * from PlayerPrefs and starts a one-second timer, and OnOpen subscribes to Player events and fills
 * the slots. The songs array runs parallel to refreshes, and slot 3 is always the centre slot
 * holding the chosen song; SetSelected and SetCurrent swap tapped songs into it. OnClose stops the
 * timers and unsubscribes, and OnDestroy writes the purchased ids back.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScoreModePanel : PanelLogic
{
	private GameObject starRoot;

	private Text songName;

	/// <summary>
	/// Five slot transforms; index 3 is the "Free" centre slot, and 0, 1, 2 and 4 are "Refresh1" to
	/// "Refresh4".
	/// </summary>
	private Transform[] refreshes;

	private Transform selected;

	private Text leftTime;

	private Text leftChance;

	private GameObject tip;

	private Text scoreBGText;

	private Button openBuyChance;

	private GameObject buyChance;

	private Text buyChanceText;

	private Text buyChanceRMB;

	private GameObject tipRoot;

	private Text canBuy;

	private Button confirmBuy;

	/// <summary>
	/// Song ids shown in the slots, index-aligned with refreshes; replaced on every RefreshSongs
	/// call.
	/// </summary>
	public int currentSong;

	private GameObject songRoot;

	/// <summary>
	/// Ids of songs paid for and not yet played, persisted under the "FreeSong" key as
	/// comma-separated integers.
	/// </summary>
	public List<int> freeSongs = new List<int>();

	public static ScoreModePanel instance;

	public int[] songs = new int[5];

	/// <summary>
	/// Count of panel openings, read from PlayerPrefs plus one in OnInit and saved back in OnClose.
	/// </summary>
	private int enterTime;

	private int selectedSong;

	/// <summary>
	/// Cooldown flag for the animated refresh, cleared for 0.7 seconds after each refresh press.
	/// </summary>
	private bool canRefresh = true;

	public ScoreModePanel() : base("ScoreModePanel")
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		// If a chance-purchase order id is still stored and the player is not VIP, the scene SDK
		// object's BuyChance handler is called again at startup.
		if (PlayerPrefs.HasKey("buytimeid") && !Player.main.IsVip)
		{
			GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().BuyChance(true, null);
		}
		instance = this;
		// GetInt yields 0 when the key is absent, so a first-ever opening gives enterTime 1 and
		// OnOpen shows the "FirstBegin" overlay.
		this.enterTime = PlayerPrefs.GetInt("entertime");
		this.enterTime++;
		this.songRoot = base.gameObject.transform.Find("GameObject").gameObject;
		this.refreshes = new Transform[5];
		this.tip = Extensions.FindChild(base.gameObject, "Tip", null);
		this.tipRoot = Extensions.FindChild(base.gameObject, "TipRoot", null);
		base.BindButton("CallTip", new UnityAction(delegate()
		{
			this.tipRoot.SetActive(true);
		}), UIBase.ButtonAniType.shake, false, false, 118);
		base.BindButton("CloseTip1", new UnityAction(delegate()
		{
			this.tipRoot.SetActive(false);
		}), UIBase.ButtonAniType.shake, false, false, 118);
		base.BindButton("CloseTip2", new UnityAction(delegate()
		{
			this.tipRoot.SetActive(false);
		}), UIBase.ButtonAniType.shake, false, false, 118);
		// Run before any price label is set, so ChangePrice can already tell purchased songs from
		// paid ones.
		this.LoadFreeSong();
		this.confirmBuy = Extensions.FindChild<Button>(base.gameObject, "ConfirmBuy", null);
		this.leftChance = Extensions.FindChild<Text>(base.gameObject, "LeftChange", null);
		this.scoreBGText = Extensions.FindChild<Text>(base.gameObject, "ScoreBGText", null);
		this.openBuyChance = Extensions.FindChild<Button>(base.gameObject, "OpenBuyChance", null);
		this.canBuy = Extensions.FindChild<Text>(base.gameObject, "CanBuy", null);
		this.refreshes[0] = Extensions.FindChild<Transform>(base.gameObject, "Refresh1", null);
		this.refreshes[1] = Extensions.FindChild<Transform>(base.gameObject, "Refresh2", null);
		this.refreshes[2] = Extensions.FindChild<Transform>(base.gameObject, "Refresh3", null);
		this.refreshes[3] = Extensions.FindChild<Transform>(base.gameObject, "Free", null);
		this.refreshes[4] = Extensions.FindChild<Transform>(base.gameObject, "Refresh4", null);
		this.buyChanceText = Extensions.FindChild<Text>(base.gameObject, "BuyChanceText", null);
		this.buyChanceRMB = Extensions.FindChild<Text>(base.gameObject, "BuyChanceRMB", null);
		this.selected = Extensions.FindChild<Transform>(base.gameObject, "Selected", null);
		this.leftTime = Extensions.FindChild<Text>(base.gameObject, "LeftTime", null);
		this.buyChance = Extensions.FindChild(base.gameObject, "BuyChance", null);
		Text text = Extensions.FindChild<Text>(this.buyChance, "Text", null);
		// Prompt asking whether to spend ¥3.00 on one challenge attempt.
		text.text = "是否花费￥3.00获取1次挑战机会？";
		base.BindButton(this.refreshes[0].GetComponent<Button>(), new UnityAction(delegate()
		{
			this.SetSelected(0);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton(this.refreshes[1].GetComponent<Button>(), new UnityAction(delegate()
		{
			this.SetSelected(1);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton(this.refreshes[2].GetComponent<Button>(), new UnityAction(delegate()
		{
			this.SetSelected(2);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton(this.refreshes[3].GetComponent<Button>(), new UnityAction(delegate()
		{
			this.SetSelected(3);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton(this.refreshes[4].GetComponent<Button>(), new UnityAction(delegate()
		{
			this.SetSelected(4);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton(this.confirmBuy, new UnityAction(delegate()
		{
			// VIP players get the attempt without payment; others pay 3 only when no earlier order
			// id is pending in PlayerPrefs.
			if (Player.main.IsVip)
			{
				GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().BuyChance(true, null);
			}
			else
			{
				if (!PlayerPrefs.HasKey("buytimeid"))
				{
					TJSDKBase.Instance.PayAndroid("3", "3元购买一次机会", "3元购买一次机会", delegate(bool result)
					{
						if (result)
						{
							// On a successful payment the payment callback's id becomes the
							// pending chance-order id before BuyChance is called.
							Player.main.BuyTimeId = Player.main.PayBackId;
							SystemPromopt.ShowTip("提示", "购买成功，如存在延迟，请勿重复购买", null);
							GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().BuyChance(true, null);
						}
					});
				}
				else
				{
					SystemPromopt.ShowTip("提示", "您有未处理的订单，请勿重复购买", null);
				}
			}
			// Runs right after the payment request is issued, so the dialog closes before the
			// asynchronous result arrives.
			this.buyChance.SetActive(false);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton(this.openBuyChance, new UnityAction(delegate()
		{
			this.buyChance.SetActive(true);
		}), UIBase.ButtonAniType.shake, true, 0f, 118);
		base.BindButton("CloseBuyChance", new UnityAction(delegate()
		{
			this.buyChance.SetActive(false);
		}), UIBase.ButtonAniType.shake, false, false, 118);
		// Both handlers are called once here so the countdown and attempt counters show values
		// before the timer or event first fires.
		this.OnCheckChanceRefresh(null);
		this.OnChanceTimeChanged(null);
		TimerManager.AddTimerRepeat("CheckChanceRefresh", 1f, new TimerManager.TimerManagerHandler(this.OnCheckChanceRefresh), new object[0]);
		base.BindButton("Start", new UnityAction(this.StartGame), UIBase.ButtonAniType.shake, false, false, 118);
	}

	private void SetCurrent(int index)
	{
		// Swaps the tapped slot's song with the centre one; tapping the centre itself (index 3)
		// does nothing. Example: songs [5,8,2,11,6] and index 1 make ScoreSong 8 and songs
		// [5,11,2,8,6]. Score labels use 10 × Star, plus 2 for songs other than the daily free
		// one, so a 3-star paid song shows 32.
		MonoBehaviour.print("交换位置");
		if (index != 3)
		{
			Player.main.ScoreSong = this.songs[index];
			this.selectedSong = this.songs[index];
			this.songs[index] = this.songs[3];
			this.songs[3] = this.selectedSong;
			SongInfo cardInfo = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(this.songs[index]);
			SongInfo centerInfo = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(this.songs[3]);
			base.BindImage(Extensions.FindChild<Image>(this.refreshes[index].gameObject, "Image", null), UtilTools.StringBuilder(new object[]
			{
				"SongImage/",
				cardInfo.MapPath
			}), null);
			Extensions.FindChild<Text>(this.refreshes[index].gameObject, "Name", null).text = cardInfo.Name;
			this.SetStar(cardInfo.Star, Extensions.FindChild<Transform>(this.refreshes[index].gameObject, "StarRoot", null));
			Extensions.FindChild<Text>(this.refreshes[index].gameObject, "ScoreBGText", null).text = (10 * cardInfo.Star + (cardInfo.ID == Player.main.freesong ? 0 : 2)).ToString();
			this.ChangePrice(this.songs[index], this.refreshes[3]);
			base.BindImage(Extensions.FindChild<Image>(this.refreshes[3].gameObject, "Image", null), UtilTools.StringBuilder(new object[]
			{
				"SongImage/",
				centerInfo.MapPath
			}), null);
			Extensions.FindChild<Text>(this.refreshes[3].gameObject, "Name", null).text = centerInfo.Name;
			this.SetStar(centerInfo.Star, Extensions.FindChild<Transform>(this.refreshes[3].gameObject, "StarRoot", null));
			Extensions.FindChild<Text>(this.refreshes[3].gameObject, "ScoreBGText", null).text = (10 * centerInfo.Star + (centerInfo.ID == Player.main.freesong ? 0 : 2)).ToString();
			this.ChangePrice(this.songs[3], this.refreshes[3]);
			// After the two calls above, both the centre and the tapped slot hold prices that
			// match their new songs.
			this.ChangePrice(this.songs[index], this.refreshes[index]);
		}
	}

	private void StartGame()
	{
		// With no attempts left, the player either sees the daily-limit tip or, if purchases
		// remain, the buy-attempt dialog.
		if (Player.main.ChallengeTimes.remainTimes == 0)
		{
			if (Player.main.ChallengeTimes.canBuyCount == Player.main.ChallengeTimes.boughtCount)
			{
				SystemPromopt.ShowTip("提示", "积分模式今日游戏次数已经达到上限。", null);
			}
			else
			{
				this.buyChance.gameObject.SetActive(true);
			}
		}
		else
		{
			Player.main.gameMode = GameMode.score;
			Player.main.Score = 0;
			// Mode and score are already set when this check returns without starting.
			if (Player.main.ScoreChance <= 0)
			{
				return;
			}
			MainPanel panelScript = UIManager.GetPanelScript<MainPanel>();
			if (panelScript != null)
			{
				panelScript.HideSelf();
			}
			UIManager.CreatePanel<LoadingPanel>(true, new object[]
			{
				Player.main.ScoreSong
			});
			// Playing a purchased song consumes it, so it shows a price again and no longer counts
			// toward RefreshSongs' limit of four.
			this.freeSongs.Remove(Player.main.ScoreSong);
			SoundControl.Instance.StopBG();
			this.HideSelf();
		}
	}

	private void OnCheckChanceRefresh(object[] args)
	{
		// Local midnight today plus one day gives the next reset; at 22:30:00 the gap is 5400
		// seconds.
		DateTime tomorrow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		tomorrow = tomorrow.AddDays(1.0);
		TimeSpan timeSpan = tomorrow - DateTime.Now;
		this.leftTime.text = UtilTools.StringBuilder(new object[]
		{
			"重置时间：",
			UtilTools.TimeFormat((int)timeSpan.TotalSeconds)
		});
		// Called every second by the repeating timer, letting Player check for the daily reset.
		Player.main.CheckRefresh();
	}

	private void SetSelected(int index)
	{
		// The selection marker always returns to the centre slot, because the chosen song always
		// ends up there.
		this.selected.AttachTo(this.refreshes[3], true);
		if (index != 3)
		{
			if (Player.main.ChallengeTimes.remainTimes == 0)
			{
				if (Player.main.ChallengeTimes.canBuyCount == Player.main.ChallengeTimes.boughtCount)
				{
					SystemPromopt.ShowTip("提示", "积分模式今日游戏次数已经达到上限。", null);
				}
				else
				{
					this.buyChance.gameObject.SetActive(true);
				}
				return;
			}
			// The daily free song and already purchased songs are swapped in at once.
			if (this.freeSongs.Contains(this.songs[index]) || this.songs[index] == Player.main.freesong)
			{
				this.SetCurrent(index);
				return;
			}
			if (Player.main.IsVip)
			{
				this.SetCurrent(index);
				return;
			}
			// A paid song is bought but not swapped in here; the success callback only records it
			// and updates its price label, so a second tap takes the purchased branch above.
			TJSDKBase.Instance.PayAndroid("1", "1元购买歌曲", "1元购买歌曲", delegate(bool result)
			{
				if (result)
				{
					MonoBehaviour.print("--------------------------------执行购买回调");
					TJSDKBase.Instance.AnalyzePay("1", "1元歌曲", null);
					this.freeSongs.Add(this.songs[index]);
					SystemPromopt.ShowTip("提示", "购买成功", null);
					this.ChangePrice(this.songs[index], this.refreshes[index]);
					GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().SendPayId();
				}
			});
		}
	}

	private void ChangePrice(int id, Transform posId)
	{
		MonoBehaviour.print("修改价签");
		// Label priority is free song first, then purchased, then the price of 1.
		if (id == Player.main.freesong)
		{
			Extensions.FindChild(posId.gameObject, "Cost", null).GetComponent<Text>().text = "免费";
			MonoBehaviour.print("免费歌曲");
		}
		else if (this.freeSongs.Contains(id))
		{
			Extensions.FindChild(posId.gameObject, "Cost", null).GetComponent<Text>().text = "已购买";
			MonoBehaviour.print("已购买歌曲");
		}
		else
		{
			Extensions.FindChild(posId.gameObject, "Cost", null).GetComponent<Text>().text = "1元";
			MonoBehaviour.print("付费歌曲");
		}
		MonoBehaviour.print("修改完毕");
	}

	protected override void OnOpen(object[] showParams)
	{
		base.OnOpen(showParams);
		TJSDKBase.Instance.AnalyzeEvent("DB_challenge_interface", null);
		// True only on the first-ever opening, because OnInit counts this visit before this check.
		if (this.enterTime <= 1)
		{
			base.gameObject.transform.Find("FirstBegin").gameObject.SetActive(true);
		}
		base.BindButton("Close", new UnityAction(delegate()
		{
			SoundControl.Instance.PlaySound("back", 1f);
			this.HideSelf();
		}), UIBase.ButtonAniType.shake, false, false, 118);
		this.songName = Extensions.FindChild<Text>(base.gameObject, "Name", null);
		this.starRoot = Extensions.FindChild(base.gameObject, "StarRoot", null);
		// Both subscriptions are removed in OnClose with matching handlers.
		Player.main.scoreSongChanged.AppendCalls(new UserDelegate.OnCallBack(this.OnSelectedScoreChanged));
		Player.main.onChallengeTimeschanged.AppendCalls(new UserDelegate.OnCallBack(this.OnChanceTimeChanged));
		base.BindButton("Refresh", new UnityAction(delegate()
		{
			this.RefreshSongs(true);
		}), UIBase.ButtonAniType.shake, false, false, 118);
		// Must precede RefreshSongs so freesong is assigned before the comparison and price labels
		// there read it.
		this.SerFree();
		this.RefreshSongs(false);
		Player.main.ScoreSong = Player.main.freesong;
		if (Player.main.IsVip)
		{
			// VIP players pay nothing, so every slot's price label is hidden.
			for (int i = 0; i < 5; i++)
			{
				Extensions.FindChild(this.refreshes[i].gameObject, "Cost", null).GetComponent<Text>().enabled = false;
			}
		}
	}

	private void OnChanceTimeChanged(object[] args)
	{
		JsonTimes challengeTimes = Player.main.ChallengeTimes;
		this.leftChance.text = challengeTimes.remainTimes.ToString();
		// The buy button appears only when attempts are used up and purchases remain. The label
		// shows what is left, e.g. 3 allowed and 1 bought gives 2.
		if (challengeTimes.remainTimes == 0 && challengeTimes.canBuyCount != challengeTimes.boughtCount)
		{
			this.openBuyChance.gameObject.SetActive(true);
		}
		else
		{
			this.openBuyChance.gameObject.SetActive(false);
		}
		this.canBuy.text = UtilTools.StringBuilder(new object[]
		{
			"今日还可以购买",
			challengeTimes.canBuyCount - challengeTimes.boughtCount,
			"次"
		});
	}

	private void OnSelectedScoreChanged(object[] args)
	{
		// args[0] holds the new song id.
		int songId = (int)args[0];
		SongInfo template = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(songId);
		if (template == null)
		{
			// An id with no template is replaced by a random id from 1 to 10, since Random.Range's
			// integer maximum is exclusive.
			Player.main.ScoreSong = UnityEngine.Random.Range(1, 11);
		}
		else
		{
			SoundControl.Instance.PlaySoundSymple(template.MusicPath, 1f, false, 0.2f);
		}
	}

	private void SetStar(int star, Transform starRoot)
	{
		// Shows the first star children and hides the rest; 0 hides all, and a value above
		// childCount shows all.
		int childCount = starRoot.childCount;
		for (int i = 0; i < childCount; i++)
		{
			starRoot.GetChild(i).gameObject.SetActive(i < star);
		}
	}

	protected override void OnClose(bool pushSelf)
	{
		TimerManager.Destroy("CheckChanceRefresh");
		// Clears both the 0.7-second cooldown timer and the per-slot flip timers "waitRefresh0" to
		// "waitRefresh4".
		TimerManager.ClearTimerWithPrefix("waitRefresh");
		Player.main.scoreSongChanged.RemoveCalls(new UserDelegate.OnCallBack(this.OnSelectedScoreChanged));
		Player.main.onChallengeTimeschanged.RemoveCalls(new UserDelegate.OnCallBack(this.OnChanceTimeChanged));
		PlayerPrefs.SetInt("entertime", this.enterTime);
	}

	private void SerFree()
	{
		// Zero means no free song is assigned yet, so one is fetched from Player.
		if (Player.main.freesong == 0)
		{
			Player.main.freesong = Player.main.GetFreeSong();
		}
		MonoBehaviour.print(Player.main.freesong);
		SongInfo template = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(Player.main.freesong);
		base.BindImage(Extensions.FindChild<Image>(this.refreshes[3].gameObject, "Image", null), UtilTools.StringBuilder(new object[]
		{
			"SongImage/",
			template.MapPath
		}), null);
		this.refreshes[3].gameObject.SetActive(true);
		Extensions.FindChild<Text>(this.refreshes[3].gameObject, "Name", null).text = template.Name;
		this.SetStar(template.Star, Extensions.FindChild<Transform>(this.refreshes[3].gameObject, "StarRoot", null));
		// The centre slot's score label here is 10 + 5 × Star, so 3 stars gives 25.
		Extensions.FindChild<Text>(this.refreshes[3].gameObject, "ScoreBGText", null).text = (10 + 5 * template.Star).ToString();
	}

	private void SaveFreeSong()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// For n ids the loop runs 2n − 1 steps: odd steps write id (i−1)/2 and even steps a comma,
		// so [4,7,9] becomes "4,7,9".
		for (int i = 1; i <= this.freeSongs.Count * 2 - 1; i++)
		{
			if (i % 2 == 0 && this.freeSongs.Count >= 2)
			{
				stringBuilder.Append(',');
			}
			else
			{
				stringBuilder.Append(this.freeSongs[(i - 1) / 2].ToString());
				MonoBehaviour.print(stringBuilder.ToString());
			}
		}
		MonoBehaviour.print(stringBuilder.ToString());
		PlayerPrefs.SetString("FreeSong", stringBuilder.ToString());
	}

	private void LoadFreeSong()
	{
		if (!PlayerPrefs.HasKey("FreeSong"))
		{
			MonoBehaviour.print("没有key");
			return;
		}
		string text = PlayerPrefs.GetString("FreeSong");
		MonoBehaviour.print(text);
		// Expects the comma-separated integers SaveFreeSong writes; int.Parse throws on any entry
		// that is not an integer.
		string[] ids = text.Split(',');
		if (ids.Length > 0)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				MonoBehaviour.print(ids[i]);
			}
		}
		for (int j = 0; j < ids.Length; j++)
		{
			MonoBehaviour.print(j);
			this.freeSongs.Add(int.Parse(ids[j]));
		}
		for (int k = 0; k < this.freeSongs.Count; k++)
		{
			MonoBehaviour.print(this.freeSongs[k]);
		}
	}

	private void RefreshSongs(bool ani = false)
	{
		TJSDKBase.Instance.AnalyzeEvent("music_change", null);
		// The animated refresh (the button) is rate-limited, and the cooldown starts even when the
		// four-song limit then blocks it.
		if (ani)
		{
			if (!this.canRefresh)
			{
				return;
			}
			this.canRefresh = false;
			TimerManager.AddDelayTimer("waitRefresh", 0.7f, delegate(object[] args)
			{
				this.canRefresh = true;
			}, new object[0]);
			if (this.freeSongs.Count >= 4)
			{
				SystemPromopt.ShowTip("提示", "歌曲唱完一首才可以刷新！", null);
				return;
			}
		}
		if (!ani)
		{
			// The initial fill takes any random set; the button refresh uses a set that leaves out
			// the free song.
			this.songs = Player.main.GetRandomScoreSong();
		}
		else
		{
			this.songs = Player.main.GetRandomScoreSongExceptFree();
		}
		if (Player.main.freesong != Player.main.ScoreSong && !ani)
		{
			this.SetSelected(3);
		}
		for (int i = 0; i < this.songs.Length; i++)
		{
			// info and aniRoot are declared inside the loop, so each delayed closure keeps its own
			// slot's values.
			SongInfo info = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(this.songs[i]);
			// Price labels change at once, even when the rest of the card updates later in the
			// animation.
			this.ChangePrice(this.songs[i], this.refreshes[i]);
			if (!ani)
			{
				base.BindImage(Extensions.FindChild<Image>(this.refreshes[i].gameObject, "Image", null), UtilTools.StringBuilder(new object[]
				{
					"SongImage/",
					info.MapPath
				}), null);
				this.refreshes[i].gameObject.SetActive(true);
				Extensions.FindChild<Text>(this.refreshes[i].gameObject, "Name", null).text = info.Name;
				this.SetStar(info.Star, Extensions.FindChild<Transform>(this.refreshes[i].gameObject, "StarRoot", null));
				if (info.ID == Player.main.freesong)
				{
					Extensions.FindChild<Text>(this.refreshes[i].gameObject, "ScoreBGText", null).text = (10 * info.Star).ToString();
				}
				else
				{
					Extensions.FindChild<Text>(this.refreshes[i].gameObject, "ScoreBGText", null).text = (10 * info.Star + 2).ToString();
				}
			}
			else
			{
				Transform aniRoot = this.refreshes[i];
				// Slot i starts after 0.1 × i seconds and takes 0.4 seconds, so slot 4 finishes
				// 0.8 seconds after the press.
				TimerManager.AddDelayTimer(UtilTools.StringBuilder(new object[]
				{
					"waitRefresh",
					i
				}), 0.1f * i, delegate(object[] args)
				{
					// The card turns edge-on at 270 degrees, its content is replaced while hidden,
					// and it then turns back to 0.
					aniRoot.DORotate(new Vector3(0f, 270f, 0f), 0.2f, RotateMode.Fast).OnComplete(delegate
					{
						base.BindImage(Extensions.FindChild<Image>(aniRoot.gameObject, "Image", null), UtilTools.StringBuilder(new object[]
						{
							"SongImage/",
							info.MapPath
						}), null);
						MonoBehaviour.print("刷新");
						aniRoot.gameObject.SetActive(true);
						MonoBehaviour.print("刷新1");
						Extensions.FindChild<Text>(aniRoot.gameObject, "Name", null).text = info.Name;
						this.SetStar(info.Star, Extensions.FindChild<Transform>(aniRoot.gameObject, "StarRoot", null));
						if (info.ID == Player.main.freesong)
						{
							Extensions.FindChild<Text>(aniRoot.gameObject, "ScoreBGText", null).text = (10 * info.Star).ToString();
						}
						else
						{
							Extensions.FindChild<Text>(aniRoot.gameObject, "ScoreBGText", null).text = (10 * info.Star + 2).ToString();
						}
						aniRoot.DORotate(new Vector3(0f, 0f, 0f), 0.2f, RotateMode.Fast);
					});
				}, new object[0]);
			}
		}
	}

	private void OnDestroy()
	{
		// An empty list removes the stored key so that LoadFreeSong does not reload stale ids.
		if (this.freeSongs.Count > 0)
		{
			this.SaveFreeSong();
		}
		if (this.freeSongs.Count == 0 && PlayerPrefs.HasKey("FreeSong"))
		{
			PlayerPrefs.DeleteKey("FreeSong");
		}
		SoundControl.Instance.StopBG();
	}

	private void CheckHeadPhoto()
	{
		// Replaces the "Head" child's image with the player's current head photo sprite.
		base.gameObject.transform.Find("Head").GetComponent<Image>().sprite = Player.main.UsedHeadPhoto;
	}
}
