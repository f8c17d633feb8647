using System;
using UnityEngine;
using System.Xml;

/// <summary>
/// Pet Data is data you'll have to pass around.
/// </summary>
public class PetData : ActorData
{
    /// <summary>
    /// the unique pet id, after conversion from the protocol ActorType to LWFName
    /// or returned default LWF if we don't have one
    /// </summary>
    public string LWFName;

    /// <summary>
    /// returns a valid index to play from for hanging
    /// </summary>
    public int HangingLoopFrom = 1;
}

/// <summary>
/// Base class for our service that handles our pets
/// </summary>
public abstract class IPetService : ILoaded<XmlDocument>
{
    /// <summary>
    /// uses game data to create a cached lookup table for quick access
    /// </summary>
    /// <param name="xmlDoc">XML.</param>
    public abstract void Load(XmlDocument xmlDoc);

    /// <summary>
    /// Returns the pet data based on a protocol ProtocolsActor entry
    /// </summary>
    /// <returns>The pet data.</returns>
    /// <param name="id">Identifier.</param>
    public abstract PetData GetPetData(int id, System.Int32 position);

    /// <summary>
    /// Determines whether this instance is a valid pet. For use as a final check
    /// after there's going to be one.
    /// </summary>
    /// <returns><c>true</c> if this instance is valid pet the specified id; otherwise, <c>false</c>.</returns>
    /// <param name="id">Identifier.</param>
    public abstract bool IsValidPet(int id);
}
