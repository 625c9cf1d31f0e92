// Stand-in for 2D Toolkit (tk2d): tk2dUIItem (touch button), tk2dSprite, tk2dTextMesh.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    // Handlers added at run time are not copied by Instantiate (as in Unity): the Cloner skips delegates.
    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;

    /// <summary>Stand-in only: a player's tap. Raises OnClick and OnClickUIItem when active and enabled.</summary>
    public bool Click()
    {
        if (!isActiveAndEnabled) return false;
        OnClick?.Invoke();
        OnClickUIItem?.Invoke(this);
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
