/*
 * Shows a loading panel and picks one of two loading paths from its first open parameter. The
 * value 100 starts a coroutine that loads build scene 1 asynchronously with scene activation held
 * back. Update then moves the slider toward the load's progress and allows activation once the
 * slider reads 1. Any other value is treated as a song index: after two seconds, the matching
 * SongInfo is passed to a new GamePanel. A random tip is also shown, drawn from a separate list in
 * score mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class LoadingPanel : PanelLogic
{
    AsyncOperation async_operation;
    Slider slider;
    public List<Sprite> list = new List<Sprite>();
    int selectedIndex;  //上个场景传来的参数，依此来确定歌曲信息
    Text tip;
    public bool DogMove;
    float timer;
    int i;

    public LoadingPanel() : base("LoadingPanel") { }
    protected override void OnInit()
    {
        base.OnInit();
        slider = gameObject.FindChild<Slider>("ProgressSlider");
        slider.value = 0;
    }
    /// <summary>
    /// Fills list with the four run frames DogRun1 to DogRun4 from Resources; each call appends, so
    /// repeated calls grow the list.
    /// </summary>
    private void LoadDogAct()
    {
        for (int i = 1; i <= 4; i++)
        {
            Sprite sp = Resources.Load<Sprite>("Dog" + "/run/" + "DogRun" + i);
            list.Add(sp);
        }
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        if (System.Convert.ToInt32(showParams[0]) == 100)
        {
            Debug.Log("开启协程，异步加载");

            // StartCoroutine runs LoadScene up to its first yield at once, so async_operation is
            // already assigned when the next line holds back activation.
            StartCoroutine("LoadScene");
            async_operation.allowSceneActivation = false;
        }
        else
        {
            // On this path the parameter must be a boxed int for the direct cast to succeed.
            selectedIndex = (int)showParams[0];

            StartCoroutine(Load());
        }

        tip = gameObject.FindChild<Text>("Tip");
        string[] tips = {
                            "合理的调节灵敏度可以使你控制游戏人物时更加灵活",
                            "请佩戴耳机，享受最佳体验",
                            "每开始一局游戏都会消耗1点体力，也包括复活和重新开始喔",
                            "地表挑战模式可以获得大量地表最强APP积分，每天2次机会等着你",
                            "地表挑战模式会随机出现一首难度不等歌曲，挑战可获得大量地表最强APP积分",
                            "你是我们寻找的最强杰迷么？快用录像功能把你的表现分享给大家吧",
                            "解锁专辑需要上一个专辑达到一定的完成度，也可以用金币解锁喔"
                        };
        string[] scoreTips = {
                            "“最强挑战”是与“地表最强App”的联动版块， 游戏分值会直接转换成地表积分",
                            "地表最强App，是周杰伦地表最强世界巡回演唱会官方指定的专属票务平台",
                            "小纠纠是周杰伦的二次元形象，是不是又酷又Q",
                            "如果自己指定最强挑战的挑战歌曲，可获2积分的额外奖励哦",
                            "玩“最强挑战”，得“地表最强App”积分，在地表App内获得各种特权",
                            "游戏成绩是由前进距离、资源收集、通关奖励三部分组成"
                         };
        // Random.Range with ints excludes the upper bound, so (0, 6) picks one of the six score
        // tips and (0, 7) picks one of the seven general tips.
        if (Player.main.gameMode == GameMode.score)
            tip.text = scoreTips[Random.Range(0, 6)];
        else
            tip.text = tips[Random.Range(0, 7)];
    }
    /// <summary>
    /// 异步加载新场景(作为协同程序使用，增加进度条)
    /// This is work as a coroutine while used for async loading a new scene with a slider
    /// </summary>
    private IEnumerator LoadScene()
    {
        Debug.Log("准备开始异步加载");

        async_operation = SceneManager.LoadSceneAsync(1);
        print(async_operation);

        yield return async_operation;
    }

    /// <summary>
    /// 普通场景加载
    /// Normal load resource
    /// </summary>
    private IEnumerator Load()
    {
        Debug.Log("没有异步加载");

        yield return new WaitForSeconds(2);

        // The song index stored in OnOpen selects the template that is handed to the new
        // GamePanel.
        SongInfo info = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(selectedIndex);
        UIManager.CreatePanel<GamePanel>(true, new object[] { info });
    }
    protected override void OnClose(bool pushSelf)
    {

    }
    private void Update()
    {
        if (async_operation != null)
        {
            // The slider moves 0.2 per second until it passes progress+0.1; a load held at 0.9
            // lets it reach 1.
            if (slider.value < async_operation.progress + 0.1f)
            {
                slider.value += Time.deltaTime/5;
            }

            // Climbing only through the step above, the slider needs five seconds to go from 0 to
            // 1, so activation waits at least that long.
            if (slider.value == 1)
            {
                async_operation.allowSceneActivation = true;
            }
        }
    }
    public void SetValue(float value)
    {
        DogMove = true;
        // Tweens the slider to value over 0.1 seconds, a second way to move it besides the timed
        // climb in Update.
        this.slider.DOValue(value, 0.1f);
    }
}
