/*
 * Lets the player choose a head photo among the children of HeadPhotoRoot; the loads, saves and
 * contants list use the children from index 2 to childCount - 3. OnInit registers those photos
 * with the ViewContentHelper and sets its selectAction. OnOpen loads each photo's state from
 * PlayerPrefs and applies the one in use, and Close saves the states back. A selection builds
 * candidate states in headPhotoList and commits them only when exactly one photo would be in use.
 * ChangeHeadPhoto writes the chosen sprite to Player.main.UsedHeadPhoto, and OnHeadPhotoChanged
 * copies it to MainPanel's skin button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;



public class HeadPhotoPanel : PanelLogic
{
    #region 头像状态切换
    /// <summary>
    /// 当前状态 用于逻辑切换
    /// </summary>
    private Text currentState;
    /// <summary>
    /// 头像根节点 用于查找子物体
    /// </summary>
    private GameObject headPhotoRoot;

    private string assetPath = string.Empty;
    /// <summary>
    /// 头像面板
    /// </summary>
    public HeadPhotoPanel() : base("HeadPhotoPanel")
    {
    }

    /// <summary>
    /// Candidate state for each photo, rebuilt on each selection and checked by JudgeOnlyUse before
    /// it is copied onto the components.
    /// </summary>
    private Dictionary<HeadPhoto, HeadPhoto.HeadPhotoState> headPhotoList;

    /// <summary>
    /// 开起头像面板时想要执行的方法
    /// </summary>

    protected override void OnInit()
    {
        base.OnInit();
        headPhotoRoot = gameObject.FindChild("HeadPhotoRoot");
        // The selection handler is set before AddContants fills contants; both are done before any
        // selection, since the handler indexes that list.
        AddHeadPhoto();
        AddContants();
        AddImage();
    }
    /// <summary>
    /// 开启面板时 
    /// </summary>
    /// <param name="showParams"></param>
    protected override void OnOpen(params object[] showParams)
    {
        //修改头像
        Player.main.usedHeadPhotoDelegate.AppendCalls(OnHeadPhotoChanged);
        //加载头像
        LoadHeadPhotoState();
        //绑定按钮
        BindButton("BackBtn", () =>
        {
            HideSelf();
            SoundControl.Instance.PlaySound("back");
        });
        // Runs after LoadHeadPhotoState, so the saved Using photo becomes
        // Player.main.UsedHeadPhoto.
        ChangeHeadPhoto();
    }

    private void Update()
    {
    }

    private void AddImage()
    {
        List<Image> temp = new List<Image>();
        // Collects the Image of every head photo: the children between the two blank ones at each end.
        for (int i = 0; i < headPhotoRoot.transform.childCount - 4; i++)
        {
            Image image = headPhotoRoot.transform.GetChild(i + 2).GetComponent<Image>();
            temp.Add(image);
        }
        Image[] root = new Image[temp.Count];
        for (int i = 0; i < temp.Count; i++)
        {
            root[i] = temp[i];
        }
        for (int i = 0; i < headPhotoRoot.transform.childCount; i++)
        {
            BindImages(root, assetPath);
        }
    }

    /// <summary>
    /// 添加头像
    /// </summary>
    private void AddHeadPhoto()
    {
        headPhotoList = new Dictionary<HeadPhoto, HeadPhoto.HeadPhotoState>();
        ViewContentHelper helper = headPhotoRoot.GetComponent<ViewContentHelper>();
        helper.selectAction = (index) =>
        {
            // index points into helper.contants, which AddContants fills from child 2 onward, so
            // index 0 is the third child.
            HeadPhoto chosen = helper.contants[index].GetComponent<HeadPhoto>();
            // Locked photos cannot be chosen.
            if (chosen.currentState == HeadPhoto.HeadPhotoState.Unlock) return;
            // 选中的头像为使用中, 原来使用中的改为未使用
            for (int i = 0; i < headPhotoRoot.transform.childCount; i++)
            {
                HeadPhoto photo = headPhotoRoot.transform.GetChild(i).GetComponent<HeadPhoto>();
                // Example: states Using, Unuse, Unlock and a choice of the second photo give
                // Unuse, Using, Unlock.
                headPhotoList[photo] = photo == chosen ? HeadPhoto.HeadPhotoState.Using
                    : photo.currentState == HeadPhoto.HeadPhotoState.Using ? HeadPhoto.HeadPhotoState.Unuse : photo.currentState;
            }
            // If the candidate does not have exactly one photo in use, the components keep their
            // old states.
            if (!JudgeOnlyUse()) return;
            foreach (KeyValuePair<HeadPhoto, HeadPhoto.HeadPhotoState> pair in headPhotoList)
                pair.Key.currentState = pair.Value;
            ChangeHeadPhoto();
        };
    }

    /// <summary>
    /// 判断当前状态是否只有一个已使用
    /// </summary>
    /// <returns>是否只有一个使用</returns>
    private bool JudgeOnlyUse()
    {
        int count = 0;
        for (int i = 0; i < headPhotoRoot.transform.childCount; i++)
        {
            // Looks up each child's HeadPhoto in headPhotoList, so every child must already have
            // been added there by the selection loop.
            if (headPhotoList[headPhotoRoot.transform.GetChild(i).GetComponent<HeadPhoto>()] == HeadPhoto.HeadPhotoState.Using)
            {
                count++;
            }
        }
        // Zero photos in use and several photos in use both fail.
        if (count != 1) return false;
        return true;
    }
    /// <summary>
    /// 添加物体管理器类
    /// </summary>
    private void AddContants()
    {
        for (int i = 0; i < headPhotoRoot.transform.childCount - 4; i++)
        {
            // Called once from OnInit; a second call would append the same children again.
            headPhotoRoot.GetComponent<ViewContentHelper>().contants.Add(headPhotoRoot.transform.GetChild(i + 2).GetComponent<ViewChild>());
        }
    }

    public override void Close(bool pushSelf = true)
    {
        base.Close(pushSelf);
        // States are written after the base close, on every Close call.
        SaveHeadPhotoState();
    }
    /// <summary>
    /// 从注册表中读取头像状态存储到列表中
    /// </summary>

    private void LoadHeadPhotoState()
    {
        for (int i = 0; i < headPhotoRoot.transform.childCount - 4; i++)
        {
            {
                // The PlayerPrefs key is the sprite name of each child. A key that was never saved
                // reads as 1, so that head photo loads as Unuse.
                switch (PlayerPrefs.GetInt(headPhotoRoot.transform.GetChild(i + 2).GetComponent<Image>().sprite.name, 1))
                {
                    case 0:
                        headPhotoRoot.transform.GetChild(i + 2).GetComponent<HeadPhoto>().currentState = HeadPhoto.HeadPhotoState.Using;
                        break;
                    case 1:
                        headPhotoRoot.transform.GetChild(i + 2).GetComponent<HeadPhoto>().currentState = HeadPhoto.HeadPhotoState.Unuse;
                        break;
                    case 2:
                        headPhotoRoot.transform.GetChild(i + 2).GetComponent<HeadPhoto>().currentState = HeadPhoto.HeadPhotoState.Unlock;
                        break;
                    // Any other stored number leaves the component's current state.
                    default: break;
                }
            }
        }
    }
    /// <summary>
    /// 将头像状态存储到注册表中
    /// </summary>

    private void SaveHeadPhotoState()
    {
        for (int i = 0; i < headPhotoRoot.transform.childCount - 4; i++)
        {
            string name = headPhotoRoot.transform.GetChild(i + 2).GetComponent<Image>().sprite.name;


            // Each state maps to the same number LoadHeadPhotoState reads back: Using 0, Unuse 1,
            // Unlock 2.
            int tempState = 2;
            switch (headPhotoRoot.transform.GetChild(i + 2).GetComponent<HeadPhoto>().currentState)
            {
                case HeadPhoto.HeadPhotoState.Using:
                    tempState = 0;
                    break;
                case HeadPhoto.HeadPhotoState.Unuse:
                    tempState = 1;
                    break;
                case HeadPhoto.HeadPhotoState.Unlock:
                    tempState = 2;
                    break;
                default: break;
            }

            // The sprite name is the key, so two photos with the same sprite name share one stored
            // value.
            PlayerPrefs.SetInt(name, tempState);
        }
    }
    /// <summary>
    /// 选择头像操作 关闭面板时执行修改隐藏状态 修改父物体头像显示
    /// </summary>

    private void ChangeHeadPhoto()
    {
        // Loops over all children; the first one in use wins, and with none in use UsedHeadPhoto
        // stays as it was.
        for (int i = 0; i < headPhotoRoot.transform.childCount; i++)
        {
            Transform photo = headPhotoRoot.transform.GetChild(i);
            if (photo.GetComponent<HeadPhoto>().currentState == HeadPhoto.HeadPhotoState.Using)
            {
                Player.main.UsedHeadPhoto = photo.GetComponent<Image>().sprite;
                return;
            }
        }
    }
    private void OnHeadPhotoChanged(params object[] args)
    {
        // Expects a sibling named MainPanel under the same parent; its skin button shows the new
        // photo.
        gameObject.transform.parent.Find("MainPanel").GetComponent<MainPanel>().skinBtn.sprite = Player.main.UsedHeadPhoto;
    }
    #endregion
}
