/*
 * Keeps the loaded Pets.xml and builds a PetData on each request for a pet at a seat position: the
 * pet's file, the seat's spots turned into world points by Point, and six animations named from
 * the file and a facing chosen by the seat. Load must run first, since every lookup reads the
 * stored document.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

/// Reads Pets.xml: Pet[@id] with its File, and the places all pets share, in design coordinates:
/// one Seats/Seat per seat (home, town and dead spots, and the scale there) and the Center and Hanging spots.
public class PetService : IPetService
{
    /// <summary>
    /// Indexed by seat position, so position must be 0 to 14; BackwardFaces is this sequence with
    /// Top and Bottom swapped, e.g. position 2 walks forward as TopRight and back as BottomRight.
    /// </summary>
    private static readonly string[] ForwardFaces = { "Top", "TopRight", "TopRight", "Right", "Right", "BottomRight", "BottomRight", "Bottom", "Bottom", "BottomRight", "BottomRight", "Right", "Right", "TopRight", "TopRight" };
    private static readonly string[] BackwardFaces = { "Bottom", "BottomRight", "BottomRight", "Right", "Right", "TopRight", "TopRight", "Top", "Top", "TopRight", "TopRight", "Right", "Right", "BottomRight", "BottomRight" };

    private XmlDocument xmlDoc_;
    /// <summary>
    /// Pixel size of the design space the XML coordinates are written in.
    /// </summary>
    private Vector2 designResolution_ = new Vector2(3000, 1600);

    public PetService()
    {
    }

    public override void Load(XmlDocument xmlDoc)
    {
        xmlDoc_ = xmlDoc;
    }

    public override bool IsValidPet(int id)
    {
        return GetPetNode(id) != null;
    }

    public override PetData GetPetData(int id, int position)
    {
        XmlElement pet = GetPetNode(id);
        // XPath positions are 1-based, hence position + 1; position 0 reads the first Seat.
        XmlElement seat = (XmlElement)xmlDoc_.SelectSingleNode("/Pets/Seats/Seat[" + (position + 1) + "]");
        // A missing pet or seat gives null after a warning, before either face table is indexed.
        if (pet == null || seat == null)
        {
            Debug.LogWarningFormat("Unable to load Pet id: {0} at position {1}.", id, position);
            return null;
        }
        XmlElement center = xmlDoc_.DocumentElement["Center"];
        XmlElement hanging = xmlDoc_.DocumentElement["Hanging"];
        string file = pet["File"].InnerText;

        PetData data = new PetData();
        data.Id = id;
        data.Position = position;
        data.LWFName = file;
        data.Positions.Add(ActorPositions.Home, Point(seat, "homeX", "homeY"));
        data.Positions.Add(ActorPositions.Town, Point(seat, "townX", "townY"));
        data.Positions.Add(ActorPositions.Dead, Point(seat, "deadX", "deadY"));
        data.Positions.Add(ActorPositions.Center, Point(center, "x", "y"));
        data.Positions.Add(ActorPositions.Hanging, Point(hanging, "x", "y"));

        Vector2 scale = Scale(seat);
        AddAnimation(data, ActorAnimation.Idle, file, ForwardFaces[position] + "Idle", scale, true);
        AddAnimation(data, ActorAnimation.WalkingForward, file, ForwardFaces[position] + "Walking", scale, true);
        AddAnimation(data, ActorAnimation.WalkingBackward, file, BackwardFaces[position] + "Walking", scale, true);
        AddAnimation(data, ActorAnimation.FrontIdle, file, "TopIdle", Scale(center), true);
        AddAnimation(data, ActorAnimation.Dead, file, "Hanging", scale, false);
        AddAnimation(data, ActorAnimation.Execute, file, "Hanging", Scale(hanging), false);
        data.Animations[ActorAnimation.Execute].LoopTo = data.HangingLoopFrom;
        return data;
    }

    private XmlElement GetPetNode(int id)
    {
        // Null when no Pet has this id.
        return (XmlElement)xmlDoc_.SelectSingleNode("/Pets/Pet[@id='" + id + "']");
    }

    private static void AddAnimation(PetData data, ActorAnimation anim, string file, string name, Vector2 scale, bool persistent)
    {
        ActorAnimationData animation = new ActorAnimationData();
        animation.Name = name;
        animation.FileName = file + "/" + name;
        animation.Scale = scale;
        animation.Persistent = persistent;
        // The indexer replaces any animation already stored under this key.
        data.Animations[anim] = animation;
    }

    private Vector3 Point(XmlElement node, string xName, string yName)
    {
        float x = Parse(node, xName), y = Parse(node, yName);
        // Moves the origin from the top-left, y down, to the centre, y up, at 100 pixels per unit;
        // e.g. (1500, 800) gives (0, 0) and (3000, 0) gives (15, 8), with z 0.
        return new Vector2((x - designResolution_.x / 2) / 100, (designResolution_.y - y - designResolution_.y / 2) / 100);
    }

    private static Vector2 Scale(XmlElement node)
    {
        return new Vector2(Parse(node, "scaleX"), Parse(node, "scaleY"));
    }

    private static float Parse(XmlElement node, string name)
    {
        // Invariant culture keeps the point as decimal separator whatever the device locale; an
        // absent or non-numeric attribute throws FormatException.
        return float.Parse(node.GetAttribute(name), CultureInfo.InvariantCulture);
    }
}
