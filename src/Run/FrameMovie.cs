/*
 * Loops an Image through the sprite list for the current state, moving forward one frame every
 * frameTime seconds. Setting AniState restarts at frame 0 and shows that frame at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum AniState
{
    stand,
    run,
    jump
}

/// <summary>
/// 序列帧动画: 按状态循环播放 Image 的帧
/// </summary>
public class FrameMovie : MonoBehaviour
{
    public Image image;
    public List<Sprite> standSprites = new List<Sprite>();
    public List<Sprite> runSprites = new List<Sprite>();
    public List<Sprite> jumpSprites = new List<Sprite>();
    public float frameTime = 0.1f;
    private AniState aniState;
    private int frame;
    private float timer;

    public AniState AniState
    {
        get { return aniState; }
        set
        {
            aniState = value;
            frame = 0;
            timer = 0;
            ShowFrame();
        }
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= frameTime)
        {
            // Subtracting keeps the leftover time, but a long frame still moves forward only one
            // sprite.
            timer -= frameTime;
            frame++;
            ShowFrame();
        }
    }

    private void ShowFrame()
    {
        List<Sprite> sprites = aniState == AniState.run ? runSprites : aniState == AniState.jump ? jumpSprites : standSprites;
        // An empty list falls back to the stand sprites; if those are empty too, the image is left
        // unchanged.
        if (sprites.Count == 0) sprites = standSprites;
        if (image == null) image = GetComponent<Image>();
        // The frame counter keeps growing and the modulo wraps it, so frame 7 with 3 sprites shows
        // index 1.
        if (image != null && sprites.Count > 0) image.sprite = sprites[frame % sprites.Count];
    }
}
