/*
 * Builds the album list from the album template table and decides, per album, whether a click
 * opens its song list or only shows an unlock tip. OnInit clones one button per album once, OnOpen
 * refreshes the lock icons each time the panel is shown, and OpenAlbum repeats the same unlock
 * test at click time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 专辑列表: 已解锁的专辑打开 SongPanel (参数是专辑 ID), 未解锁的不打开.
/// </summary>
public class AlbumPanel : PanelLogic
{
    private AlbumInfo[] albums;
    private GameObject[] items;

    public AlbumPanel() : base("AlbumPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        GameObject albumPrefab = gameObject.FindChild("AlbumPrefab");
        Transform albumRoot = gameObject.FindChild<Transform>("AlbumRoot");
        albums = TemplateManager.GetTemplateData<AlbumInfoData>().data;
        items = new GameObject[albums.Length];
        for (int i = 0; i < albums.Length; i++)
        {
            // Copies the loop counter so each click handler keeps its own album index.
            int index = i;
            items[i] = Instantiate(albumPrefab);
            items[i].name = "Album" + albums[i].ID;
            items[i].transform.AttachTo(albumRoot);
            items[i].SetActive(true);
            items[i].FindChild<Text>("Name").text = albums[i].Name;
            BindButton(items[i].GetComponent<Button>(), () => OpenAlbum(index));
        }

        BindButton("BackBtn", () =>
        {
            SoundControl.Instance.PlaySound("back");
            HideSelf();
            UIManager.CreatePanel<MainPanel>();
        });
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // Albums at positions below this count are unlocked; with open = 2, items 0 and 1 are free
        // and the rest show Lock.
        int open = Player.main.CheckUnLockAlbum();
        for (int i = 0; i < items.Length; i++)
            items[i].FindChild("Lock").SetActive(i >= open);
    }

    private void OpenAlbum(int index)
    {
        if (index >= Player.main.CheckUnLockAlbum())
        {
            SoundControl.Instance.PlaySound("back");
            SystemPromopt.ShowTip("提示", "上一张专辑的平均完成度达到" + Mathf.RoundToInt(Player.AlbumUnLockPercent * 100) + "%后解锁");
            return;
        }
        SoundControl.Instance.PlaySound("btn");
        HideSelf();
        // Passes the album ID, not its list position, to SongPanel.
        UIManager.CreatePanel<SongPanel>(true, albums[index].ID);
    }
}
