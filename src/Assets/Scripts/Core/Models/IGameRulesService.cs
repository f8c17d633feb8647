/*
 * Abstract contract for a service loaded from an XML document that exposes the resulting
 * GameRules, named target behaviors and rating-tier lookups.
 */
using Rules;
using System.Xml;
using UnityEngine;

public abstract class IGameRulesService : ILoaded<XmlDocument> {
    public abstract void Load(XmlDocument xmlData);
    public abstract GameRules GetGameRules();
    public abstract TargetBehavior GetTargetBehavior(string targetBehaviorName);
    public abstract RatingTier GetRatingTierForRating(int rating);
    public abstract RatingTier GetNextRankUpTierForRating(int rating);
    public abstract RatingTier GetHighestPossibleRatingTier();
}
