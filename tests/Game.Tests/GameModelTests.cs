/*
 * Tests the game model without a server: tag sets and their matching, whom a player may target or
 * vote for given the phase, game tags and earlier choices, the frame-driven text timer, and the
 * time formats. The Engine collection makes xUnit run these tests one at a time alongside the
 * other classes that share the engine.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// The game model's rules: tags, whom a player may target, and the timers the scenes count down with.
    [Collection("Engine")]
    public class GameModelTests
    {
        [Fact]
        public void TagSetMatchesAllAnyAndNoneAndANullListAsksNothing()
        {
            var tags = new TagSet<PlayerTag>();
            tags.Set(PlayerTag.Dead, PlayerTag.Cleaned, PlayerTag.Lover);
            // Unsetting Doused, which was never set, does no harm, so the set ends holding Dead
            // and Cleaned.
            tags.Unset(PlayerTag.Lover, PlayerTag.Doused);

            // The three lists mean all required, at least one of, and none allowed. A null list
            // skips its check, so three nulls match anything.
            Assert.True(tags.Matches(new[] { PlayerTag.Dead }, null, new[] { PlayerTag.Stoned, PlayerTag.Rotten }));
            Assert.False(tags.Matches(new[] { PlayerTag.Dead }, null, new[] { PlayerTag.Cleaned }));
            Assert.False(tags.Matches(new[] { PlayerTag.Dead, PlayerTag.Lover }, null, null));
            Assert.True(tags.Matches(null, new[] { PlayerTag.Stoned, PlayerTag.Cleaned }, null));
            Assert.False(tags.Matches(null, new[] { PlayerTag.Stoned }, null));
            Assert.True(tags.Matches(null, null, null));
        }

        /// <summary>
        /// The first behaviour accepts any living player, the chooser included. The second accepts
        /// only a living player who has not been chosen already.
        /// </summary>
        static Role TwoTargetRole()
        {
            var role = new Role(32, "Witch", Color.white);
            role.Tags.Set(RoleTag.NightAbility);
            role.TargetBehaviors.Add(new AnyAliveTargetBehavior());
            role.TargetBehaviors.Add(new DistinctAliveTargetBehavior());
            return role;
        }

        [Fact]
        public void CanTargetAsksTheBehaviourOfTheNextTargetToChoose()
        {
            var state = new GameState { CurrentPhase = GameState.Phase.Night };
            for (int i = 0; i < 3; i++)
                state.Players.Add(new Player(i));
            Player me = state.Players[0], other = state.Players[1], dead = state.Players[2];
            me.CurrentRole = TwoTargetRole();
            dead.IsAlive = false;

            Assert.True(me.CanTarget(state, other));
            Assert.True(me.CanTarget(state, me));
            Assert.False(me.CanTarget(state, dead));

            // With one target chosen, the second behaviour decides: the player already chosen is
            // refused, while the chooser is still accepted.
            me.AbilityTargets.Add(other);
            Assert.False(me.CanTarget(state, other));
            Assert.True(me.CanTarget(state, me));

            // Outside the night nothing can be targeted, and a player with no role can target
            // nobody.
            state.CurrentPhase = GameState.Phase.Discussion;
            Assert.False(me.CanTarget(state, me));
            Assert.False(new Player(4).CanTarget(state, other));
        }

        [Fact]
        public void ARolesInitialTagsHoldBackAFullMoonAttackUntilTheFullMoon()
        {
            var state = new GameState { CurrentPhase = GameState.Phase.Night };
            Role werewolf = TwoTargetRole();
            // The role's initial tags and defence are applied to the player when the role is set,
            // which is why DefenseType reads Basic below.
            werewolf.InitialPlayerTags.Add(PlayerTag.FullmoonAttack);
            werewolf.InitialDefenseType = DefenseType.Basic;
            var me = new Player(0) { CurrentRole = werewolf };
            var other = new Player(1);

            Assert.Equal(DefenseType.Basic, me.DefenseType);
            Assert.False(me.CanTarget(state, other));
            // FullmoonAttack holds targeting back until the game itself carries the FullMoon tag.
            state.Tags.Set(GameTag.FullMoon);
            Assert.True(me.CanTarget(state, other));
            Assert.True(me.CanVoteFor(state, other));
            Assert.False(me.CanVoteFor(state, me));
        }

        [Fact]
        public void ATextTimerCountsDownOverFramesAndFinishesOnce()
        {
            // Resetting the shared engine keeps objects and time from an earlier test out of this
            // one.
            Engine.Reset();
            var timer = new GameObject("timer").AddComponent<TextTimer>();
            int finished = 0;
            timer.onTimerFinished += () => finished++;

            timer.Seconds = 1.5f;
            Engine.Tick(0.5f);
            Assert.Equal(1f, timer.TimeRemaining, 3);
            Assert.Equal("0:01", timer.GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(timer.IsRunning);

            // These ticks add 1.6 seconds against the 1 second left, yet the finished event fires
            // a single time and the label stops at 0:00.
            Engine.Tick(0.5f);
            Engine.Tick(0.6f);
            Engine.Tick(0.5f);
            Assert.Equal(1, finished);
            Assert.False(timer.IsRunning);
            Assert.Equal("0:00", timer.GetComponent<TMPro.TextMeshProUGUI>().text);
            Object.Destroy(timer.gameObject);
        }

        [Fact]
        public void TimesAreWrittenWithTheirTwoLargestElements()
        {
            // 45 seconds has no minutes element, so only the seconds are shown.
            Assert.Equal("1:30", TimeUtils.ConvertToDHMSwLargestTwoElements(90));
            Assert.Equal("45", TimeUtils.ConvertToDHMSwLargestTwoElements(45));
            // Only days and hours are kept, so the 59 seconds drop. With the first flag alone,
            // 3600 uses short units and keeps the zero minutes as the second element.
            Assert.Equal("2 days 1 hour", TimeUtils.ConvertToDHMSwLargestTwoElements(2 * 86400 + 3600 + 59, true, false));
            Assert.Equal("1h 0m", TimeUtils.ConvertToDHMSwLargestTwoElements(3600, true));
            Assert.Equal("01:00:05", TimeUtils.ConvertToHMSWithZeros(3605));
            Assert.Equal("2:05", TimeUtils.ConvertToHMS(125));
        }
    }
}
