/*
 * Tests the shared game-value store and the achievement registry built on it. Counters hold
 * integers with a starting value and a group tag. Properties compare one counter with a target and
 * expose achieved and progress. Achievements complete once every property they list is achieved.
 * Both stores are static and keep their entries across tests, so each test uses its own id prefix
 * (v., a., u., g.) and filters results by it. GetData and SetData take a snapshot of the state and
 * restore it later.
 */
using System.Collections.Generic;
using System.Linq;
using Melmera.Game;
using Xunit;

/// <summary>GameValues and GameAchievements are static singletons: each test uses ids of its own.</summary>
public class GameValuesTests : HostTest
{
    [Fact]
    public void CountersAndPropertiesTrackValuesProgressAndRoundTrip()
    {
        // The second argument is the starting value that ResetValues restores; the third is the
        // group tag that a group reset selects by.
        GameValues.DefineCounter("v.coins", 5, 1);
        GameValues.DefineCounter("v.gems", 0, 2);
        // Arguments are the property id, the watched counter, that counter's starting value, the
        // comparison, the target and a group tag; the g. test shows the counter need not be
        // defined first.
        GameValues.DefineProperty("v.rich", "v.coins", 5, GVOperationType.GreaterOrEqual, 100, 1);
        Assert.Equal(5, GameValues.GetValue("v.coins"));
        Assert.True(GameValues.ContainsCounter("v.gems"));
        Assert.False(GameValues.ContainsCounter("v.none"));

        // The same amount goes to every listed counter: coins 5→15 and gems 0→10, then SetValue
        // overwrites gems with 3.
        GameValues.AddValue(10, "v.coins", "v.gems");
        GameValues.SetValue("v.gems", 3);
        Assert.Equal(15, GameValues.GetValue("v.coins"));
        Assert.Equal(3, GameValues.GetValue("v.gems"));
        // Progress is value over target, so 15/100 = 0.15, and achieved stays false below 100.
        Assert.Equal(0.15f, GameValues.GetPropertie("v.rich").progress, 3);
        Assert.False(GameValues.GetPropertie("v.rich").achieved);

        // 15 + 85 = 100 meets GreaterOrEqual 100, so the property is achieved at 100/100 = 1.
        GameValues.AddValue(85, "v.coins");
        Assert.True(GameValues.GetPropertie("v.rich").achieved);
        Assert.Equal(1f, GameValues.GetPropertie("v.rich").progress);

        GameValues.DefineProperty("v.over", "v.coins", 0, GVOperationType.GreaterThan, 100);
        GameValues.DefineProperty("v.under", "v.coins", 0, GVOperationType.LesserThan, 100);
        GameValues.DefineProperty("v.atMost", "v.coins", 0, GVOperationType.LesserOrEqual, 100);
        GameValues.DefineProperty("v.exact", "v.coins", 0, GVOperationType.EqualsTo, 100);
        // With coins at exactly 100: >100 false, <100 false, <=100 true, ==100 true. The results
        // come back in the order the ids were asked for.
        Assert.Equal(new[] { false, false, true, true }, GameValues.GetProperties("v.over", "v.under", "v.atMost", "v.exact").Select(p => p.achieved));

        // The snapshot is taken while coins = 100 and gems = 3, and is restored after both resets.
        var data = GameValues.GetData();
        GameValues.ResetValues("v.coins");
        Assert.Equal(5, GameValues.GetValue("v.coins"));
        GameValues.ResetAllValues();
        Assert.Equal(0, GameValues.GetValue("v.gems"));
        // An entry for an id that was never defined is put first, and SetData skips it without
        // throwing.
        GameValues.SetData(new[] { new GameValues.GVValueData("v.removed", 9) }.Concat(data).ToArray());
        Assert.Equal(100, GameValues.GetValue("v.coins"));
        Assert.Equal(3, GameValues.GetValue("v.gems"));
        Assert.Contains("v.rich", GameValues.ToString());
        Assert.Contains("counter(v.coins) [v:100g:1]", GameValues.ToString());
    }

    [Fact]
    public void AnAchievementIsReportedOnceWhenAllItsPropertiesAreMet()
    {
        // Coins start at 5, which gives a.rich a progress of 0.05 before anything is added.
        GameValues.DefineProperty("a.rich", "a.coins", 5, GVOperationType.GreaterOrEqual, 100, 1);
        GameValues.DefineProperty("a.spender", "a.spent", 0, GVOperationType.GreaterOrEqual, 10, 1);
        GameAchievements.DefineAchievement("a.first", "First", "Get rich", 1, "a.rich");
        // This overload takes an extra string after the id, which is stored as otherId.
        GameAchievements.DefineAchievement("a.both", "store-both", "Both", "Get rich and spend", 1, "a.rich", "a.spender");
        GAAchievement both = GameAchievements.GetAchievements().Single(a => a.id == "a.both");
        Assert.Equal("store-both", both.otherId);
        // Achievement progress is the mean of its properties' progress: (5/100 + 0/10) / 2 =
        // 0.025.
        Assert.Equal(0.025f, both.GetProgress(), 3);

        // Achievements left by other tests stay in the static registry, so only ids with this
        // test's prefix are considered.
        Assert.DoesNotContain(GameAchievements.CheckCompleteAchievements(), a => a.id.StartsWith("a."));
        GameValues.AddValue(95, "a.coins");
        // Adding 95 coins gives 100, which achieves a.rich and completes a.first; a.both still
        // waits on a.spender.
        Assert.Equal(new[] { "a.first" }, GameAchievements.CheckCompleteAchievements().Select(a => a.id).Where(id => id.StartsWith("a.")));
        // A second check right after returns nothing, so a completed achievement is reported only
        // once.
        Assert.DoesNotContain(GameAchievements.CheckCompleteAchievements(), a => a.id.StartsWith("a."));
        // (1 + 0) / 2 = 0.5.
        Assert.Equal(0.5f, both.GetProgress());

        var data = GameAchievements.GetData();
        // The reset clears the achieved flags, but a.rich is still met, so the next check reports
        // a.first again; group 0 still reaches a.first, whose tag is 1, and each completion is
        // passed to the callback.
        GameAchievements.ResetAchievements();
        List<string> reported = new List<string>();
        GameAchievements.CheckCompleteAchievements(0, a => reported.Add(a.id));
        Assert.Contains("a.first", reported);

        GameAchievements.ResetAchievements();
        // Restoring the snapshot marks a.first achieved again and leaves a.both unachieved; the
        // unknown id is skipped.
        GameAchievements.SetData(new[] { new GameAchievements.GAAchievementData("a.removed", true) }.Concat(data).ToArray());
        Assert.True(GameAchievements.GetAchievements().Single(a => a.id == "a.first").achieved);
        Assert.False(both.achieved);
        Assert.Contains("(First[id:a.first  a:True p:100", GameAchievements.ToString());
    }

    [Fact]
    public void UnknownIdsThrowKeyNotFound()
    {
        // Every lookup of an undefined id throws KeyNotFoundException, including defining an
        // achievement on a missing property.
        GameValues.DefineCounter("u.known", 0, 0);
        Assert.Throws<KeyNotFoundException>(() => GameValues.GetValue("u.none"));
        Assert.Throws<KeyNotFoundException>(() => GameValues.SetValue("u.none", 1));
        // The ids are handled in order: u.known is incremented before u.none throws, which is why
        // it reads 1 at the end.
        Assert.Throws<KeyNotFoundException>(() => GameValues.AddValue(1, "u.known", "u.none"));
        Assert.Throws<KeyNotFoundException>(() => GameValues.ResetValues("u.none"));
        Assert.Throws<KeyNotFoundException>(() => GameValues.GetProperties("u.none"));
        Assert.Throws<KeyNotFoundException>(() => GameValues.GetPropertie("u.none"));
        Assert.Throws<KeyNotFoundException>(() => GameAchievements.DefineAchievement("u.ach", "U", "", 0, "u.none"));
        Assert.Equal(1, GameValues.GetValue("u.known"));
    }

    [Fact]
    public void GroupTagsChooseWhatIsResetAndChecked()
    {
        // Both properties are already met because their counters start at 1 and 2, against a
        // target of 1; they differ only in group tag, 7 and 8.
        GameValues.DefineProperty("g.one", "g.first", 1, GVOperationType.GreaterOrEqual, 1, 7);
        GameValues.DefineProperty("g.two", "g.second", 2, GVOperationType.GreaterOrEqual, 1, 8);
        GameAchievements.DefineAchievement("g.ach1", "One", "", 7, "g.one");
        GameAchievements.DefineAchievement("g.ach2", "Two", "", 8, "g.two");

        // A check for group 8 reports only g.ach2 and does not consume g.ach1, which the group 7
        // check then reports.
        Assert.Equal(new[] { "g.ach2" }, GameAchievements.CheckCompleteAchievements(8).Select(a => a.id));
        Assert.Equal(new[] { "g.ach1" }, GameAchievements.CheckCompleteAchievements(7).Select(a => a.id));

        GameValues.AddValue(10, "g.first", "g.second");
        // Resetting group 8 only restores g.second to 2; g.first keeps 1 + 10 = 11.
        GameValues.ResetValues((ushort)8);
        Assert.Equal(11, GameValues.GetValue("g.first"));
        Assert.Equal(2, GameValues.GetValue("g.second"));
        GameValues.AddValue(10, "g.second");
        // Group 0 resets every counter: g.first goes back to 1 and g.second goes from 12 back to
        // 2.
        GameValues.ResetValues((ushort)0);
        Assert.Equal(1, GameValues.GetValue("g.first"));
        Assert.Equal(2, GameValues.GetValue("g.second"));
    }
}
