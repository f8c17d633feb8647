using System.Collections.Generic;
using UnityEngine;

/// One taunt: its files and, for each phase it can be shown in, where it stands at each seat.
public class TauntData
{
    public class PositionInfo
    {
        public Vector3 Position;
        public Vector2 Scale;
    }

    public int Id;
    public string Name;
    public string Path;
    public string SoundFile;
    public int RemoveCharacterFrame;
    public Dictionary<TauntPhase, PositionInfo[]> Positions = new Dictionary<TauntPhase, PositionInfo[]>();

    public bool IsDayTaunt()
    {
        return Positions.ContainsKey(TauntPhase.Day);
    }

    public bool IsNightTaunt()
    {
        return Positions.ContainsKey(TauntPhase.Night);
    }
}
