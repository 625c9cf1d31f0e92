/*
 * Shared component that records the default microphone into a looping one-second 8 kHz clip. While
 * recording, each frame it sets volume to the highest absolute value among the latest sampleWindow
 * samples. getInstance finds an existing component or creates one. StartRecord and StopMicroRecord
 * ignore repeated calls.
 */
using UnityEngine;

/// <summary>
/// 麦克风输入: 录音并从采样中算出当前音量(峰值)
/// </summary>
public class MicroPhoneInput1 : MonoBehaviour
{
    private static MicroPhoneInput1 instance;
    public float volume;        //当前音量 0..1 (最近一段采样的峰值)
    public int sampleWindow = 128;
    private AudioClip clip;
    private bool isRecording;
    private float[] samples;

    public static MicroPhoneInput1 getInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<MicroPhoneInput1>();
            if (instance == null)
                instance = new GameObject("MicroPhoneInput1").AddComponent<MicroPhoneInput1>();
        }
        return instance;
    }

    void Awake()
    {
        if (instance == null) instance = this;
    }

    public void StartRecord()
    {
        if (isRecording) return;
        // A null device means the default microphone; one second at 8000 Hz gives an 8000-sample
        // clip.
        clip = Microphone.Start(null, true, 1, 8000);
        // Recording counts as started only if a clip came back.
        isRecording = clip != null;
    }

    public void StopMicroRecord()
    {
        if (!isRecording) return;
        Microphone.End(null);
        isRecording = false;
        // Volume is zeroed so readers do not keep the last value after stopping.
        volume = 0;
    }

    void Update()
    {
        if (isRecording) GetVolume();
    }

    private void GetVolume()
    {
        // The buffer is sized once, so changing sampleWindow later has no effect.
        if (samples == null) samples = new float[sampleWindow];
        int pos = Microphone.GetPosition(null) - sampleWindow;
        // The window ends at the write position and wraps back through the clip: position 50 with
        // window 128 gives −78 + 8000 = 7922.
        if (pos < 0) pos += clip.samples;
        // Still negative only when the clip is shorter than the window; that frame is skipped.
        if (pos < 0) return;
        clip.GetData(samples, pos);
        float peak = 0;
        foreach (float s in samples)
            peak = Mathf.Max(peak, Mathf.Abs(s));
        volume = peak;
    }

    void OnDestroy()
    {
        // Clears the static reference so getInstance does not return a destroyed component.
        if (instance == this) instance = null;
    }
}
