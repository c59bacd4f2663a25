/*
 * Wraps a SpeechSynthesizer behind a static Instance. Start creates it and marks it ready;
 * Speaking marks the state as Speaking and starts speech, and the completion event sets the state
 * back to Stoped.
 */
using UnityEngine;

public enum MSC_SpeakState
{
    Stoped,
    Speaking,
}

/// <summary>
/// 语音合成，朗读弹幕
/// </summary>
public class MSC : MonoBehaviour
{
    public static MSC Instance;

    public bool SpeechSynthesizer_Ready;
    public MSC_SpeakState SpeakingState;

    SpeechSynthesizer synthesizer;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        synthesizer = new SpeechSynthesizer();
        // 朗读结束的事件来自其他线程，这里只改状态
        synthesizer.SpeakCompleted += () => SpeakingState = MSC_SpeakState.Stoped;
        // The ready flag is set only after the completion handler is attached.
        SpeechSynthesizer_Ready = true;
    }

    public void Speaking(string text)
    {
        // The state is set before speech starts, so a completion event can only move it back to
        // Stoped afterwards.
        SpeakingState = MSC_SpeakState.Speaking;
        synthesizer.StartSpeaking(text);
    }
}
