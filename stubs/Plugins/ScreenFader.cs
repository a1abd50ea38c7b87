// Stand-in for the Screen Fader plugin (Fader, SquaredScreenFader, ScreenFaderComponents.Enumerators): a fade runs
// over game time, In -> InEnd (screen covered) or Out -> OutEnd (screen shown); nothing is drawn.
using UnityEngine;
using ScreenFaderComponents.Enumerators;

namespace ScreenFaderComponents.Enumerators
{
    public enum FadeState { None, In, InEnd, Out, OutEnd }
    public enum FadeDirection { In, Out }
}

public static class Fader
{
    static SquaredScreenFader instance;

    public static SquaredScreenFader Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("ScreenFader").AddComponent<SquaredScreenFader>();
            return instance;
        }
    }

    public static void SetupAsSquaredFader(int squaresCount, SquaredScreenFader.Direction direction)
    {
        Instance.squaresCount = squaresCount;
        Instance.direction = direction;
    }
}

public class SquaredScreenFader : MonoBehaviour
{
    public enum Direction { HORIZONTAL_LEFT, HORIZONTAL_RIGHT, VERTICAL_UP, VERTICAL_DOWN }

    public int squaresCount = 1;
    public Direction direction;
    float duration, elapsed;

    public FadeState State { get; private set; }

    public void FadeIn(float time) { Fade(FadeDirection.In, time); }
    public void FadeOut(float time) { Fade(FadeDirection.Out, time); }

    public void Fade(FadeDirection fadeDirection, float time)
    {
        State = fadeDirection == FadeDirection.In ? FadeState.In : FadeState.Out;
        duration = time;
        elapsed = 0f;
        if (time <= 0f) Step(0f);
    }

    public void StopAllFadings()
    {
        State = FadeState.None;
    }

    void Update()
    {
        Step(Time.deltaTime);
    }

    void Step(float dt)
    {
        if (State != FadeState.In && State != FadeState.Out) return;
        elapsed += dt;
        float p = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        if (p >= 1f) State = State == FadeState.In ? FadeState.InEnd : FadeState.OutEnd;
    }
}
