/*
 * Plain holder of an actor's identity, name-plate spot, and positions and animations by key; both
 * dictionaries start empty so entries can be added directly.
 */
using System.Collections.Generic;

using UnityEngine;

public class ActorData
{
    public int Position;
    public int Id;
    public string Name;

    public Vector2 NamePlatePosition;

    public Dictionary<ActorPositions, Vector3> Positions = new Dictionary<ActorPositions, Vector3>();
    public Dictionary<ActorAnimation, ActorAnimationData> Animations = new Dictionary<ActorAnimation, ActorAnimationData>();

    public string DeathAnimationSound;
    public float ExtraDeathAnimationTime;
}
