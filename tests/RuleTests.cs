/*
 * Checks the rule tables behind room and world generation, and several Util helpers. For rules, it
 * covers weighted draws of next rules, filtered by the critical-path flag. For Util, it covers
 * seeded shuffling, word wrapping and probability-filtered item picks. Parallel execution is
 * switched off for the assembly because the tests share the static EngineLoop, Scene and Random
 * state. Each rule test builds its rule set on a fresh GameObject after EngineLoop.Reset. Draws
 * are repeated many times so that each assertion holds over the whole sample.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    /// <summary>
    /// Builds one outgoing edge of a rule. The draws below show that a critical edge is picked only
    /// by critical draws and a non-critical edge only by non-critical ones.
    /// </summary>
    static NextRule Next(string name, float probability, bool critical)
    {
        return new NextRule { nextName = name, probability = probability, criticalPath = critical };
    }

    /// <summary>
    /// "start" gets three weighted edges, with boss only on the critical path. Three rules are dead
    /// ends. "light" has two edges whose weights add up to only 0.4.
    /// </summary>
    static RoomGeneratorRule RoomRules()
    {
        EngineLoop.Reset();
        var rules = new GameObject("rules").AddComponent<RoomGeneratorRule>();
        rules.ruleset = new[]
        {
            new RoomGeneratorRule.RoomGenRule { ruleName = "start", nextRules = new[] { Next("hall", 0.2f, false), Next("room", 0.8f, false), Next("boss", 0.3f, true) } },
            new RoomGeneratorRule.RoomGenRule { ruleName = "hall", nextRules = new NextRule[0] },
            new RoomGeneratorRule.RoomGenRule { ruleName = "room", nextRules = new NextRule[0] },
            new RoomGeneratorRule.RoomGenRule { ruleName = "boss", nextRules = new NextRule[0] },
            new RoomGeneratorRule.RoomGenRule { ruleName = "light", nextRules = new[] { Next("hall", 0.2f, false), Next("room", 0.2f, false) } },
        };
        return rules;
    }

    [Fact]
    public void RoomRuleDrawIsWeightedAndHonoursTheCriticalFlag()
    {
        RoomGeneratorRule rules = RoomRules();
        Random.InitState(7);
        Assert.Equal("start", rules.GetInitRule().ruleName);
        Assert.Equal(new[] { "hall", "room", "boss" }, rules.GetNextRulesOf("start").Select(r => r.ruleName));
        // A non-critical draw filters boss out, leaving weights 0.2 and 0.8, so hall's share is
        // 0.2. Over 2000 draws that expects 400, and 300 to 500 allows for spread.
        var draws = Enumerable.Range(0, 2000).Select(_ => rules.GetRandomNextRuleOf("start", false).ruleName).ToList();
        Assert.DoesNotContain("boss", draws);
        Assert.InRange(draws.Count(d => d == "hall"), 300, 500);
        // Boss is the only critical edge, so every critical draw must pick it.
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("boss", rules.GetRandomNextRuleOf("start", true).ruleName));
        // A dead-end rule and an unknown name both give null.
        Assert.Null(rules.GetRandomNextRuleOf("hall", false));
        Assert.Null(rules.GetRule("missing"));
        // Rounding that runs the last weight out early keeps drawing it.
        var light = Enumerable.Range(0, 200).Select(_ => rules.GetRandomNextRuleOf("light", false).ruleName).ToList();
        Assert.Contains("hall", light);
        Assert.Contains("room", light);
        // No edge of light is critical, so a critical draw finds nothing.
        Assert.Null(rules.GetRandomNextRuleOf("light", true));
    }

#pragma warning disable CS0612
    [Fact]
    public void WorldRuleDrawGivesNullWhenNoRuleHasTheWantedFlag()
    {
        EngineLoop.Reset();
        var rules = new GameObject("rules").AddComponent<WorldGeneratorRule>();
        rules.ruleset = new[]
        {
            new WorldGeneratorRule.WorldGenRule { ruleName = "start", nextRules = new[] { Next("a", 0.5f, false), Next("b", 0.5f, true) } },
            new WorldGeneratorRule.WorldGenRule { ruleName = "a", nextRules = new[] { Next("b", 0.25f, false) } },
            new WorldGeneratorRule.WorldGenRule { ruleName = "b", nextRules = new NextRule[0] },
            new WorldGeneratorRule.WorldGenRule { ruleName = "c", nextRules = new[] { Next("a", 0.5f, false), Next("b", 0, true) } },
            new WorldGeneratorRule.WorldGenRule { ruleName = "d", nextRules = new[] { Next("a", 0.005f, false) } },
        };
        Assert.Equal("start", rules.GetInitRule().ruleName);
        // start splits 0.5 and 0.5 by flag, so each flag always lands on its single matching edge.
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("b", rules.GetRandomNextRuleOf("start", true).ruleName));
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("a", rules.GetRandomNextRuleOf("start", false).ruleName));
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("b", rules.GetRandomNextRuleOf("a", false).ruleName));
        Assert.Null(rules.GetRandomNextRuleOf("a", true));
        Assert.Null(rules.GetRandomNextRuleOf("b", false));
        // A wanted rule without weight, or a total under one slot, gives nothing to draw.
        Assert.Null(rules.GetRandomNextRuleOf("c", true));
        Assert.Null(rules.GetRandomNextRuleOf("d", false));
    }
#pragma warning restore CS0612

    [Fact]
    public void ShuffleIsASeededPermutation()
    {
        // Two copies shuffled with the same seed must match, differ from sorted order and still
        // hold each value once. A one-element array stays as it is.
        int[] a = Enumerable.Range(0, 20).ToArray(), b = (int[])a.Clone();
        Util.Shuffle(new System.Random(3), a);
        Util.Shuffle(new System.Random(3), b);
        Assert.Equal(a, b);
        Assert.NotEqual(Enumerable.Range(0, 20), a);
        Assert.Equal(Enumerable.Range(0, 20), a.OrderBy(x => x));
        int[] one = { 5 };
        Util.Shuffle(new System.Random(1), one);
        Assert.Equal(new[] { 5 }, one);
    }

    [Fact]
    public void WrappedStringBreaksAfterTheWordThatPassesTheLimit()
    {
        // With a limit of 8, "one two " already fills the line, yet the break comes only after
        // "three", the word that crosses the limit. Every word keeps a trailing space except where
        // the newline takes its place.
        Assert.Equal("one two three\nfour ", Util.CreateWrappedString(8, "one two three four"));
        Assert.Equal("a b ", Util.CreateWrappedString(100, "a b"));
    }

    [Fact]
    public void WeightedItemKeepsOnlyItemsThatPassTheirRoll()
    {
        EngineLoop.Reset();
        // Probabilities 0 and 1 make each roll fixed. Null, empty and zero-only lists give null,
        // and a list with one certain item always returns that same instance.
        ItemBase never = new GameObject("never").AddComponent<ItemBase>(), always = new GameObject("always").AddComponent<ItemBase>();
        never.spawnProbability = 0;
        always.spawnProbability = 1;
        Assert.Null(Util.GetWeightedItemFromList(null));
        Assert.Null(Util.GetWeightedItemFromList(new ItemBase[0]));
        Assert.Null(Util.GetWeightedItemFromList(new[] { never }));
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Same(always, Util.GetWeightedItemFromList(new[] { never, always, never })));
    }
}
