// Stand-in for 2D Toolkit (tk2d): tk2dUIItem (touch button), tk2dSprite, tk2dTextMesh.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    Action onClick;
    Action<tk2dUIItem> onClickUIItem;
    int ownerId; // handlers added at run time are not copied by Instantiate (as in Unity)

    void Own() { if (ownerId != GetInstanceID()) { onClick = null; onClickUIItem = null; ownerId = GetInstanceID(); } }

    public event Action OnClick { add { Own(); onClick += value; } remove { Own(); onClick -= value; } }
    public event Action<tk2dUIItem> OnClickUIItem { add { Own(); onClickUIItem += value; } remove { Own(); onClickUIItem -= value; } }

    /// <summary>Stand-in only: a player's tap. Raises OnClick and OnClickUIItem when active and enabled.</summary>
    public bool Click()
    {
        if (!isActiveAndEnabled) return false;
        Own();
        onClick?.Invoke();
        onClickUIItem?.Invoke(this);
        return true;
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>Stand-in only: the name of the sprite shown (SetSprite or the view sets it).</summary>
    public string spriteName;

    public bool SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = "";
}
