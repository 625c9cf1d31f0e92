/*
 * Drives clickable list items and a horizontal carousel. Each ViewChild gets a Button whose click
 * climbs its parents to the nearest ViewContentHelper, which reports the item's index, or
 * LoopHorizontalScrollRect, which recentres on it. The carousel keeps cells for a window of at
 * most showCount indexes, builds missing ones through the create and fill callbacks, hands the
 * rest to recycle, and announces the middle cell a frame after each change through
 * onScrollSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 子项列表: contants 中的子项被点击时以其序号调用 selectAction.
/// 复制出来的子项("xxx(Clone)")改名为 "xxx&lt;序号&gt;", 以便按名字点选.
/// </summary>
public class ViewContentHelper : MonoBehaviour
{
    public List<ViewChild> contants = new List<ViewChild>();
    public Action<int> selectAction;

    private void Update()
    {
        for (int i = 0; i < contants.Count; i++)
        {
            if (contants[i] != null && contants[i].name.EndsWith("(Clone)"))
                contants[i].name = contants[i].name.Replace("(Clone)", i.ToString());
        }
    }

    public void Select(ViewChild child)
    {
        // Items not in contants are ignored.
        int index = contants.IndexOf(child);
        if (index >= 0 && selectAction != null)
            selectAction(index);
    }
}

/// <summary>
/// 列表子项: 带一个按钮(视图没有时自动添加), 点击时通知所在的 ViewContentHelper 或 LoopHorizontalScrollRect.
/// needScale 随离 midPoint 的距离缩小.
/// </summary>
public class ViewChild : MonoBehaviour
{
    public GameObject midPoint;
    public GameObject needScale;

    private void Awake()
    {
        Button btn = GetComponent<Button>();
        if (btn == null)
            btn = gameObject.AddComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        // The nearest ancestor wins, and on one object a ViewContentHelper is checked before the
        // scroll rect.
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            ViewContentHelper helper = t.GetComponent<ViewContentHelper>();
            if (helper != null)
            {
                helper.Select(this);
                return;
            }
            LoopHorizontalScrollRect scroll = t.GetComponent<LoopHorizontalScrollRect>();
            if (scroll != null)
            {
                scroll.SelectCell(transform);
                return;
            }
        }
    }

    private void Update()
    {
        if (midPoint == null || needScale == null)
            return;
        float dis = Mathf.Abs(transform.position.x - midPoint.transform.position.x);
        // Lerp clamps, so a world x distance of 0 gives scale 1, 250 gives 0.85 and 500 or more
        // gives 0.7.
        needScale.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0.7f, dis / 500f);
    }
}

/// <summary>
/// 横向循环列表(轮播): Content 下同时显示 showCount 个格子, 中间的格子为选中项.
/// 点击格子(ViewChild)使其居中; 选中项变化后的下一帧以 onScrollSelected(选中格子的 Transform) 通知.
/// </summary>
public class LoopHorizontalScrollRect : MonoBehaviour
{
    public Transform content;
    public Transform midPoint;
    public float cellWidth = 250;
    public int showCount = 5;

    private UserDelegate scrollSelected;
    private LoopHorizontalScrollRect owner;
    private int totalCount, first;
    private int selectFrame = -1;
    private Action<Transform, int> onFill, onRecycle;
    private Func<GameObject> onCreate;
    private List<Transform> cells = new List<Transform>();
    private List<int> indexes = new List<int>();

    public UserDelegate onScrollSelected
    {
        get
        {
            // 被 Instantiate 复制的组件要有自己的回调列表
            if (!ReferenceEquals(owner, this))
            {
                owner = this;
                scrollSelected = new UserDelegate();
            }
            return scrollSelected;
        }
    }

    private Transform Content
    {
        // Falls back to a child named Content and caches it.
        get { return content != null ? content : (content = gameObject.FindChild<Transform>("Content")); }
    }

    internal void Init(int count, Action<Transform, int> fill, Action<Transform, int> recycle, Func<GameObject> create, int firstIndex)
    {
        totalCount = count;
        onFill = fill;
        onRecycle = recycle;
        onCreate = create;
        if (midPoint == null)
            midPoint = gameObject.FindChild<Transform>("MidPoint");
        // keep is false, so every cell from an earlier Init is recycled, through the recycle
        // callback just set.
        Reshow(firstIndex, false);
    }

    /// <summary>使 cell 居中并选中</summary>
    public void SelectCell(Transform cell)
    {
        int i = cells.IndexOf(cell);
        if (i < 0)
            return;
        // Puts the clicked index in the middle slot: with showCount 5 and totalCount 10, clicking
        // index 7 gives first 5, but index 9 also clamps to 5, leaving 9 at the right edge and 7
        // as the selection.
        int newFirst = Mathf.Clamp(indexes[i] - showCount / 2, 0, Mathf.Max(0, totalCount - showCount));
        // A click that would not move the window changes nothing and sends no notification.
        if (newFirst == first)
            return;
        Reshow(newFirst, true);
    }

    /// <summary>改为显示 firstIndex 起的格子(keep 时留用仍在范围内的旧格子), 回收其余旧格子, 下一帧通知选中项</summary>
    private void Reshow(int firstIndex, bool keep)
    {
        List<Transform> old = new List<Transform>(cells);
        List<int> oldIndexes = new List<int>(indexes);
        cells.Clear();
        indexes.Clear();
        // Remaining old cells are recycled only after Show has taken the ones it reuses.
        Show(firstIndex, keep ? old : null, keep ? oldIndexes : null);
        for (int i = 0; i < old.Count; i++)
            Recycle(old[i], oldIndexes[i]);
        selectFrame = Time.frameCount;
    }

    /// <summary>显示 first 起的格子; 仍在显示范围内的旧格子留用(从 old 中取走), 其余新建</summary>
    private void Show(int firstIndex, List<Transform> old, List<int> oldIndexes)
    {
        // Max(0, …) keeps first at 0 when there are fewer items than slots.
        first = Mathf.Clamp(firstIndex, 0, Mathf.Max(0, totalCount - showCount));
        for (int index = first; index < Mathf.Min(totalCount, first + showCount); index++)
        {
            int k = oldIndexes != null ? oldIndexes.IndexOf(index) : -1;
            Transform cell;
            if (k >= 0)
            {
                cell = old[k];
                old.RemoveAt(k);
                oldIndexes.RemoveAt(k);
            }
            else
            {
                // A null from create leaves that index unfilled, so cells may hold fewer than
                // showCount entries.
                GameObject go = onCreate();
                if (go == null)
                    continue;
                cell = go.transform;
                cell.SetParent(Content, false);
                cell.localScale = Vector3.one;
                go.SetActive(true);
                go.name = "Cell" + index;
                // Only new cells are filled; reused cells keep their content.
                onFill(cell, index);
            }
            cell.SetAsLastSibling();
            // With showCount 5 and cellWidth 250, slots sit at x -500, -250, 0, 250 and 500, the
            // middle slot at 0.
            cell.localPosition = new Vector3((index - first - showCount / 2) * cellWidth, 0, 0);
            cells.Add(cell);
            indexes.Add(index);
        }
    }

    private void Recycle(Transform cell, int index)
    {
        if (cell == null)
            return;
        // Without a recycle callback the cell is destroyed.
        if (onRecycle != null)
            onRecycle(cell, index);
        else
            Destroy(cell.gameObject);
    }

    /// <summary>格子内容(异步加载)到位后, 即下一帧, 通知选中项</summary>
    private void LateUpdate()
    {
        // Requires a frame strictly later than the change, so at least one frame passes.
        if (selectFrame < 0 || Time.frameCount <= selectFrame)
            return;
        selectFrame = -1;
        // Uses the middle slot's cell, or the last cell when there are fewer; with no cells
        // nothing is sent.
        int mid = Mathf.Min(showCount / 2, cells.Count - 1);
        if (mid >= 0)
            onScrollSelected.Call(cells[mid]);
    }

    /// <summary>回收所有格子</summary>
    public void ClearCells()
    {
        // The window position and item count are left as they were.
        for (int i = 0; i < cells.Count; i++)
            Recycle(cells[i], indexes[i]);
        cells.Clear();
        indexes.Clear();
    }
}

public class LoopScrollManager
{
    /// <summary>
    /// 用 count 个格子填充循环列表, 从第 firstIndex 个开始显示. fill(格子, 序号) 填充新格子,
    /// recycle(格子, 序号) 回收, create() 取得新格子, onStart 在第一次选中前调用.
    /// </summary>
    public static void Start(LoopHorizontalScrollRect loopScroll, int count, Action<Transform, int> fill,
        Action<Transform, int> recycle, Func<GameObject> create, Action onStart, int firstIndex)
    {
        // onStart runs synchronously, before any cell is created or filled.
        if (onStart != null)
            onStart();
        loopScroll.Init(count, fill, recycle, create, firstIndex);
    }
}
