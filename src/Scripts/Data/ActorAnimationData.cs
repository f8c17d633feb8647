/*
 * Plain holder of one actor animation's settings; Looping defaults to true.
 */
using UnityEngine;

public class ActorAnimationData
{
    public string Name;
    public string FileName;
    public Vector2 Scale;
    public int StartFrame;
    public int EndFrame;
    public int LoopTo;
    public bool Looping = true;
    public bool Persistent;
}
