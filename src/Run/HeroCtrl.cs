/*
 * Moves a 2D rigidbody hero from microphone or screen-recording volume. Each frame the scaled
 * volume decides running, ground jumps, air jumps and the animation state, and falling below deadY
 * kills the hero. Inside a GamePanel the hero's x stays fixed and the Map's runDis moves forward
 * instead. Outside a panel the hero moves right itself and uses GameSoundMgr and GameEvent for
 * sounds and death and finish events. Ground contact comes from collision normals and is used up
 * once per Update. Triggers collect coins and score items, save midpoints and end the run.
 */
using UnityEngine;

/// <summary>
/// 声控英雄: 声音大就跳, 掉下去就死.
/// 歌曲跑酷 (GamePanel 的 Player) 中英雄不动, 地图按跑动速度 (runDis) 后移, 跟歌曲同步;
/// 关卡模式中有声音英雄才向右跑, 跳、死、到终点时放音效.
/// </summary>
public class HeroCtrl : HeroBase
{
    public static HeroCtrl instance;
    [Header("当前音量(已乘灵敏度)")]
    public float volume;
    [Header("移动/起跳/大跳 音量阈值")]
    public float moveMinStep = 0.1f;
    public float jumpStep = 0.5f;
    public float bigJumpStep = 0.8f;
    [Header("低于此高度即死亡(本地坐标)")]
    public float deadY = -3f;
    [Header("歌曲跑酷: 低于此高度(掉进坑里)地图不再前进")]
    public float pitY = 0f;

    private Rigidbody2D rb;
    private FrameMovie frameMovie;
    private FrontCollider front;
    private GamePanel gamePanel;
    private Map map;
    /// <summary>
    /// Set by collision callbacks and cleared at the end of each Update, so it covers only contacts
    /// reported since the last frame.
    /// </summary>
    private bool grounded;
    /// <summary>
    /// Volume has to drop below jumpStep before another air jump, so holding a loud note cannot
    /// chain them.
    /// </summary>
    private bool jumpReady = true;
    /// <summary>
    /// Only ever becomes true outside a GamePanel.
    /// </summary>
    private bool finished;

    void Awake()
    {
        instance = this;
        rb = GetComponent<Rigidbody2D>();
        frameMovie = GetComponentInChildren<FrameMovie>(true);
        front = GetComponentInChildren<FrontCollider>(true);
        gamePanel = GetComponentInParent<GamePanel>();
        // The map is looked up under "MapRoot" only when the hero sits inside a GamePanel.
        if (gamePanel != null) map = gamePanel.gameObject.FindChild<Map>("MapRoot");
    }

    void Start()
    {
        rb.gravityScale = gravity;
        // Only outside a GamePanel does the hero start the microphone itself.
        if (gamePanel == null) MicroPhoneInput1.getInstance().StartRecord();
    }

    public float GetMoveMinStep()
    {
        return moveMinStep;
    }

    /// <summary>
    /// 身体碰到地面: 落地, 可以重新连跳
    /// </summary>
    public void TouchFloor()
    {
        jumpCount = 0;
        if (curState == HeroState.jump || curState == HeroState.drop) CurState = HeroState.run;
    }

    /// <summary>
    /// 关卡模式复活: 回到死亡处之前的复活点
    /// </summary>
    public void Revive()
    {
        // Needs ReviveMgr to hold at least one point. Physics, which Die turned off, is switched
        // back on below.
        transform.position = ReviveMgr.instance.GetRevivePos(transform.position);
        rb.velocity = Vector2.zero;
        rb.simulated = true;
        jumpCount = 0;
        CurState = HeroState.stand;
    }

    void Update()
    {
        if (gamePanel != null)
        {
            //歌曲跑酷: 暂停时不动; 复活/重新开始后继续
            rb.simulated = !Player.main.isPausing;
            // Once play resumes after a death, the hero goes back to stand so the rest of Update
            // runs again.
            if (curState == HeroState.die && rb.simulated) curState = HeroState.stand;
        }
        if (curState == HeroState.die || finished || !rb.simulated) return;

        float input = Player.main.isRecording ? ScreenRec.instance.volume : MicroPhoneInput1.getInstance().volume;
        // For example a raw 0.4 at inputOffset 0.5 stays 0.4, while at inputOffset 1 it becomes
        // 0.6.
        volume = input * (0.5f + Player.main.inputOffset);
        bool move = volume > GetMoveMinStep();
        Vector2 v = rb.velocity;

        // Grounding seen since the last frame resets the jump count before jumps are decided.
        if (grounded) TouchFloor();
        if (volume >= jumpStep)
        {
            // With thresholds 0.5 and 0.8, a volume of 0.6 on the ground gives a small jump and
            // 0.9 a big one. In the air, a combo jump needs jumpReady and must stay under
            // jumpNumLimit.
            if (grounded) Jump(ref v, volume >= bigJumpStep ? jumpSingleSpeedY : jumpSmallSpeedY);
            else if (jumpReady && jumpCount < jumpNumLimit) Jump(ref v, jumpCombSpeedY);
            jumpReady = false;
        }
        else
        {
            jumpReady = true;
        }
        // Vertical speed is never allowed below moveSpeedY.
        v.y = Mathf.Max(v.y, moveSpeedY);

        if (gamePanel != null)
        {
            // In a panel the hero stays put and the map scrolls instead. Scrolling stops once the
            // hero falls below pitY into a pit.
            v.x = 0;
            if (transform.localPosition.y > pitY) map.runDis += moveSpeedX * Time.deltaTime;
        }
        else
        {
            // front.canMoveX stops horizontal movement when something blocks the way ahead.
            v.x = move && (front == null || front.canMoveX) ? moveSpeedX : 0;
        }
        rb.velocity = v;

        // On the ground in a panel the state is always run, because the map keeps scrolling.
        if (grounded && v.y <= 0) CurState = move || gamePanel != null ? HeroState.run : HeroState.stand;
        else if (!grounded) CurState = v.y > 0 ? HeroState.jump : HeroState.drop;
        grounded = false;

        // deadY is compared in local coordinates.
        if (transform.localPosition.y < deadY) Die();
    }

    private void Jump(ref Vector2 v, float speed)
    {
        v.y = speed;
        jumpCount++;
        CurState = HeroState.jump;
        if (gamePanel == null) GameSoundMgr.Instance.PlayJumpSound();
    }

    private void Die()
    {
        CurState = HeroState.die;
        rb.velocity = Vector2.zero;
        rb.simulated = false;
        // Outside a panel the death event tells listeners such as TimeCtrl to stop.
        if (gamePanel == null)
        {
            GameSoundMgr.Instance.PlayDieSound();
            Singleton<GameEvent>.Instance.heroDie();
            return;
        }
        //歌曲跑酷: 暂停, 打开复活界面
        Player.main.isPausing = true;
        SoundControl.Instance.PauseBG();
        UIManager.CreatePanel<RevivePanel>();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        OnCollisionStay2D(coll);
    }

    void OnCollisionStay2D(Collision2D coll)
    {
        // Only the first contact is checked. A normal whose y is above 0.5 means a surface tilted
        // less than 60 degrees, which counts as ground rather than a wall.
        if (coll.contacts.Length > 0 && coll.contacts[0].normal.y > 0.5f) grounded = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (curState == HeroState.die || finished) return;
        // The finish event makes listeners such as TimeCtrl stop and show their final values.
        if (other.CompareTag("Finish"))
        {
            Finish();
            GameSoundMgr.Instance.PlayFinishSound();
            Singleton<GameEvent>.Instance.finishRun();
            return;
        }
        Unit unit = other.GetComponent<Unit>();
        // hasCollected keeps an item from counting twice; Unit.Show can reset it.
        if (unit == null || unit.hasCollected) return;
        unit.hasCollected = true;
        switch (unit.unitType)
        {
            case Unit.UnitType.coin:
                Player.main.Coin++;
                unit.gameObject.SetActive(false);
                break;
            case Unit.UnitType.score:
                Player.main.Score++;
                unit.gameObject.SetActive(false);
                break;
            case Unit.UnitType.savePoint:
                // Save points stay visible; only the panel records the midpoint.
                gamePanel.SaveMidPoint();
                break;
            case Unit.UnitType.end:
                //到达终点: 胜利结算
                Finish();
                Player.main.isWin = true;
                Player.main.isPausing = true;
                UIManager.CreatePanel<GameoverPanel>(true, true);
                break;
        }
    }

    private void Finish()
    {
        // In a panel, finished stays false because the pause flag already stops the hero. Outside
        // one, it blocks later Updates and triggers.
        finished = gamePanel == null;
        rb.velocity = Vector2.zero;
        CurState = HeroState.stand;
    }

    protected override void ChangeState(HeroState state)
    {
        if (frameMovie == null) return;
        // Die, jump and drop all use the jump animation.
        frameMovie.AniState = state == HeroState.run ? AniState.run : state == HeroState.stand ? AniState.stand : AniState.jump;
    }
}

public enum HeroTriggerType
{
    body,
    foot
}
