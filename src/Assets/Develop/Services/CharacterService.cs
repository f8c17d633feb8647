/*
 * Builds per-character display data from a characters XML document. Load keeps both the raw
 * XmlDocument and its deserialized model, and GetCharacterData combines them with a seat position
 * and a death animation to produce world positions, animation file names, scales and a death
 * sound. Design-space coordinates from the XML are converted to world units against a fixed 3000
 * by 1600 design resolution. Facing names come from two 15-entry tables indexed by position, and
 * per-character XML entries can override each animation's loop point. Load must run before any
 * lookup, because every lookup reads the stored document or model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using System.Xml;
using BMG;
using Random = System.Random;

public class CharacterService : ICharacterService
{
        private XmlDocument xmlDoc_;
        private CharactersXML.Characters charactersXML_;
        private Vector2 designResolution_;

        /// <summary>
        /// Indexed by seat position (0 to 14) to choose the facing prefix of the idle and
        /// walk-forward animation names. Position 3, for instance, yields "Right", which gives
        /// "RightIdle". A position past 14 throws IndexOutOfRangeException.
        /// </summary>
        private   string[] ForwardFaces = { "Top", "TopRight", "TopRight", "Right", "Right", "BottomRight", "BottomRight", "Bottom", "Bottom", "BottomRight", "BottomRight", "Right", "Right", "TopRight", "TopRight" };
        /// <summary>
        /// Walk-backward counterpart of ForwardFaces. Position 0 faces Bottom here but Top there,
        /// so walking away and walking back use opposite sprites.
        /// </summary>
        private   string[] BackwardFaces = { "Bottom", "BottomRight", "BottomRight", "Right", "Right", "TopRight", "TopRight", "Top", "Top", "TopRight", "TopRight", "Right", "Right", "BottomRight", "BottomRight" };

        /// <summary>
        /// Suffixes appended to the facing prefix. Only the three animations built from the face
        /// tables are listed; FrontIdle, Dead and Execute use literal or death names instead.
        /// </summary>
        private Dictionary<ActorAnimation, string> AnimationNames;

        /// <summary>
        /// Each death type's string serves as its animation name and also as the prefix of its
        /// position and scale elements under SharedData in the XML.
        /// </summary>
        private Dictionary<DeathAnimation, string> DeathNames;

        /// <summary>
        /// Per-gender death sound paths, used only when a character has no special death.
        /// </summary>
        private Dictionary<CharacterGender, Dictionary<DeathAnimation, string>> DeathAnimationSounds;

        /// <summary>
        /// The raw document is kept alongside the model because GetCharacterData reads the death
        /// elements through XPath, using element names computed at run time.
        /// </summary>
        public override void Load(XmlDocument xmlData)
        {
            xmlDoc_ = xmlData;
            charactersXML_ = CharactersXML.Load(xmlData);
        }

        public override bool IsValidCharacter(int id)
        {
            return Array.Exists(charactersXML_.characters, character => character.id == id);
        }

        public override string GetCharacterGenderStringTableKey(int id)
        {
	        string genderKey = "";
	        var characterGender = GetCharacterData(id).Gender;
	        
	        // Any gender other than Female, Male included, maps to the GUI_HE key.
	        if (characterGender == CharacterGender.Female)
	        {
		        genderKey = "GUI_SHE";
	        }
	        else
	        {
		        genderKey = "GUI_HE";
	        }
	        
	        return genderKey;
        }

        /// <summary>
        /// position selects the per-seat entry in PositionData and the facing prefix from both face
        /// tables, so it must be a valid index into all of them. deathAnimation selects the Execute
        /// animation, the Hanging position and the death sound.
        /// </summary>
        public override CharacterData GetCharacterData(int id, int position = 0, DeathAnimation deathAnimation = DeathAnimation.Hanging)
        {
            CharacterData data = new CharacterData();

            data.Position = position;

            // Check to make sure character is valid
            if (!Array.Exists(charactersXML_.characters, character => character.id == id))
            {
                Debug.LogWarningFormat("Unable to load Character id: {0}. Reverting to character 0.", id);
                // An unknown id is logged and replaced with 0, so every later lookup, including
                // the XPath query, uses character 0.
                id = 0;
            }

            data.Id = id;
            var character = Array.Find(charactersXML_.characters, c => c.id == id);
            var shared = character.SharedData;
            var positionData = character.PositionData.Position[position];



            // Set up Sound data
            if (character.IsMale)
            {
                data.Gender = CharacterGender.Male;
            }
            else
            {
                data.Gender = CharacterGender.Female;
            }

            data.SpecialDeath       = character.SpecialDeath;

            // The sound is chosen in three tiers: the character's own DeathSound for a special
            // death, then the gender table entry for this death type, then the gender's hanging
            // sound. Example: a female character with Burning and no special death gets
            // Sound/Game/BurningSoundFemale.
            if (data.SpecialDeath)
            {
                data.DeathAnimationSound = character.DeathSound;
            }
            else if (DeathAnimationSounds.ContainsKey(data.Gender) && DeathAnimationSounds[data.Gender].ContainsKey(deathAnimation))
            {
                data.DeathAnimationSound = DeathAnimationSounds[data.Gender][deathAnimation];
            }
            else
            {
                // Fall back to the regular hanging sounds if there isn't one for this character/death type
                switch (data.Gender)
                {
                    case CharacterGender.Male:
                        data.DeathAnimationSound = "Sound/Game/HangingSoundMale";
                        break;
                    case CharacterGender.Female:
                        data.DeathAnimationSound = "Sound/Game/HangingSoundFemale";
                        break;
                    default:
                        Debug.LogError("[CharacterService] Unknown Gender for death sound");
                        break;
                }
            }

            data.ExtraDeathAnimationTime = character.ExtraDeathAnimationTime;


            // Home uses the walk-forward coordinates and Town the idle ones. Center comes from the
            // TopIdle coordinates in SharedData, so it is the same for every seat.
            data.NamePlatePosition = WorldVectorFromDesignCoordinates(positionData.NameX, positionData.NameY);
            data.Positions.Add(ActorPositions.Home, WorldVectorFromDesignCoordinates(positionData.WalkForwardX, positionData.WalkForwardY));
            data.Positions.Add(ActorPositions.Town, WorldVectorFromDesignCoordinates(positionData.IdleX, positionData.IdleY));
            data.Positions.Add(ActorPositions.Center, WorldVectorFromDesignCoordinates(shared.TopIdleX, shared.TopIdleY));
            data.Positions.Add(ActorPositions.Dead, WorldVectorFromDesignCoordinates(positionData.DeadX, positionData.DeadY));

            data.Animations[ActorAnimation.Idle]                        = new ActorAnimationData();
            data.Animations[ActorAnimation.Idle].Scale                  = new Vector2(positionData.IdleScaleX, positionData.IdleScaleY);
            // Example for position 3: Name is "RightIdle" and FileName is character.File +
            // "/RightIdle".
            data.Animations[ActorAnimation.Idle].FileName               = character.File + "/" + ForwardFaces[position] + AnimationNames[ActorAnimation.Idle];
            data.Animations[ActorAnimation.Idle].Name                   = ForwardFaces[position] + AnimationNames[ActorAnimation.Idle];
            // Idle, FrontIdle and both walks are marked persistent; Dead and Execute leave
            // Persistent unset.
            data.Animations[ActorAnimation.Idle].Persistent = true;

            data.Animations[ActorAnimation.FrontIdle]                        = new ActorAnimationData();
            data.Animations[ActorAnimation.FrontIdle].Scale                  = new Vector2(positionData.IdleScaleX, positionData.IdleScaleY);
            data.Animations[ActorAnimation.FrontIdle].FileName               = character.File + "/TopIdle";
            data.Animations[ActorAnimation.FrontIdle].Name                   = "TopIdle";
            data.Animations[ActorAnimation.FrontIdle].Persistent = true;

            data.Animations[ActorAnimation.WalkingForward]              = new ActorAnimationData();
            data.Animations[ActorAnimation.WalkingForward].Scale        = new Vector2(positionData.WalkForwardScaleX, positionData.WalkForwardScaleY);
            data.Animations[ActorAnimation.WalkingForward].FileName     = character.File + "/" + ForwardFaces[position] + AnimationNames[ActorAnimation.WalkingForward];
            data.Animations[ActorAnimation.WalkingForward].Name         = ForwardFaces[position] + AnimationNames[ActorAnimation.WalkingForward];
            data.Animations[ActorAnimation.WalkingForward].Persistent = true;

            // At position 3 both face tables give "Right", so the forward and backward walks share
            // the name "RightWalking" and therefore pick up the same override below.
            data.Animations[ActorAnimation.WalkingBackward]             = new ActorAnimationData();
            data.Animations[ActorAnimation.WalkingBackward].Scale       = new Vector2(positionData.WalkBackwardScaleX, positionData.WalkBackwardScaleY);
            data.Animations[ActorAnimation.WalkingBackward].FileName    = character.File + "/" + BackwardFaces[position] + AnimationNames[ActorAnimation.WalkingBackward];
            data.Animations[ActorAnimation.WalkingBackward].Name        = BackwardFaces[position] + AnimationNames[ActorAnimation.WalkingBackward];
            data.Animations[ActorAnimation.WalkingBackward].Persistent = true;

            data.Animations[ActorAnimation.Dead]                        = new ActorAnimationData();
            data.Animations[ActorAnimation.Dead].Scale                  = new Vector2(positionData.DeadScaleX, positionData.DeadScaleY);
            data.Animations[ActorAnimation.Dead].FileName               = character.File + "/Dead";
            data.Animations[ActorAnimation.Dead].Name                   = "Dead";
        

            // The death elements are read from the raw XML because their names depend on
            // deathAnimation. The query uses the id after any fallback to 0.
            XmlNode xmlNode = xmlDoc_.SelectSingleNode("/Characters/Character[id/text()='" + id + "']");

            // Element names are built from the death name; Burning, for example, reads BurningX,
            // BurningY, BurningScaleX and BurningScaleY under SharedData. The XML must contain all
            // four elements for every death type a player can have. InvariantCulture makes a
            // decimal point parse the same way under any device locale.
            float deathX = float.Parse(xmlNode["SharedData"][DeathNames[deathAnimation] + "X"].InnerText, CultureInfo.InvariantCulture);
            float deathY = float.Parse(xmlNode["SharedData"][DeathNames[deathAnimation] + "Y"].InnerText, CultureInfo.InvariantCulture);

            data.Positions.Add(ActorPositions.Hanging, WorldVectorFromDesignCoordinates(deathX, deathY));

            float deathScaleX = float.Parse(xmlNode["SharedData"][DeathNames[deathAnimation] + "ScaleX"].InnerText, CultureInfo.InvariantCulture);
            float deathScaleY = float.Parse(xmlNode["SharedData"][DeathNames[deathAnimation] + "ScaleY"].InnerText, CultureInfo.InvariantCulture);

            data.Animations[ActorAnimation.Execute]                        = new ActorAnimationData();
            data.Animations[ActorAnimation.Execute].Scale                  = new Vector2(deathScaleX, deathScaleY);
            data.Animations[ActorAnimation.Execute].FileName               = character.File + "/" + DeathNames[deathAnimation];
            data.Animations[ActorAnimation.Execute].Name                   = DeathNames[deathAnimation];
            // The execution animation plays once instead of looping.
            data.Animations[ActorAnimation.Execute].Looping                = false;

            // Apply animation overrides
            if (character.Animations != null)
            {
                // Names must be unique within a character's Animations, because Dictionary.Add
                // throws on a repeated key.
                Dictionary<string,CharactersXML.Animation> AnimationOverrides = new Dictionary<string, CharactersXML.Animation>();
                foreach(CharactersXML.Animation AnimXml in character.Animations)
                {
                    AnimationOverrides.Add(AnimXml.Name, AnimXml);
                }

                // Check each animation to see if we have any overrides
                foreach (KeyValuePair<ActorAnimation, ActorAnimationData> animationData in data.Animations)
                {
                    if(AnimationOverrides.ContainsKey(animationData.Value.Name))
                    {
                        animationData.Value.LoopTo = AnimationOverrides[animationData.Value.Name].LoopTo;
                    }
                }
            }

            return data;
        }

        public override CharacterData GetCharacterData(Player player)
        {
            // Reads the id, seat position and death animation from the player and forwards them to
            // the main overload.
            return GetCharacterData(player.CharacterId,player.Position,player.DeathAnimation);
        }


        /// <summary>
        /// Converts design pixels, with the origin at the top left and y growing downward, into
        /// world units, with the origin at the centre and y growing upward, at 100 pixels per unit.
        /// With the 3000 by 1600 design size, (1500, 800) maps to (0, 0) and (3000, 0) maps to (15,
        /// 8).
        /// </summary>
        private Vector2 WorldVectorFromDesignCoordinates(float x, float y)
        {
            return new Vector2((x - (float)designResolution_.x / 2) / 100, ((float)designResolution_.y - y - (float)designResolution_.y / 2) / 100);
        }

        public CharacterService()
        {
            AnimationNames = new Dictionary<ActorAnimation, string>()
            {
                { ActorAnimation.Idle,  "Idle" },
                { ActorAnimation.WalkingForward, "Walking" },
                { ActorAnimation.WalkingBackward, "Walking" },
            };

            DeathNames = new Dictionary<DeathAnimation, string>()
            {
                { DeathAnimation.Hanging,  "Hanging" },
                { DeathAnimation.Burning,  "Burning" },
                { DeathAnimation.Rock,  "Rock" },
                { DeathAnimation.Lightning,  "Lightning" },
                { DeathAnimation.Guillotine,  "Guillotine" },
                { DeathAnimation.Pixel,  "Pixel" },
                { DeathAnimation.Drowning,  "Drowning" },
                { DeathAnimation.BlastOff,  "BlastOff" }
            };

            DeathAnimationSounds = new Dictionary<CharacterGender, Dictionary<DeathAnimation, string>>()
            {
                {
                    CharacterGender.Male, new Dictionary<DeathAnimation, string>()
                    {
                        { DeathAnimation.Hanging,  "Sound/Game/HangingSoundMale" },
                        { DeathAnimation.Burning,  "Sound/Game/BurningSoundMale" },
                        { DeathAnimation.Rock,  "Sound/Game/RockDeathSound" },
                        { DeathAnimation.Lightning,  "Sound/Game/LightningDeathSound" },
                        { DeathAnimation.Guillotine,  "Sound/Game/GuillotineDeathSound" },
                        { DeathAnimation.Pixel,  "Sound/Game/PixelDeathSound" },
                        { DeathAnimation.Drowning,  "Sound/Game/DrowningDeathSound" },
                        { DeathAnimation.BlastOff,  "Sound/Game/BlastOffDeathSound" },
                    }
                },
                {
                    CharacterGender.Female, new Dictionary<DeathAnimation, string>()
                    {
                        { DeathAnimation.Hanging,  "Sound/Game/HangingSoundFemale" },
                        { DeathAnimation.Burning,  "Sound/Game/BurningSoundFemale" },
                        { DeathAnimation.Rock,  "Sound/Game/RockDeathSound" },
                        { DeathAnimation.Lightning,  "Sound/Game/LightningDeathSound" },
                        { DeathAnimation.Guillotine,  "Sound/Game/GuillotineDeathSound" },
                        { DeathAnimation.Pixel,  "Sound/Game/PixelDeathSound" },
                        { DeathAnimation.Drowning,  "Sound/Game/DrowningDeathSound" },
                        { DeathAnimation.BlastOff,  "Sound/Game/BlastOffDeathSound" },
                    }
                }
            };

            // Design size that WorldVectorFromDesignCoordinates centres on; positions in the XML
            // are measured in this space.
            designResolution_ = new Vector2(3000, 1600);
        }
}
