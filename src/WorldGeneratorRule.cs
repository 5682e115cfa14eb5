using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NextRule
{
    public string nextName;
    /// <summary>
    /// Probabilities are weights and need not sum to 1. GetRandomNextRuleOf turns each 0.01 of
    /// weight into one slot of its lookup table.
    /// </summary>
    [Range(0, 1)]
    public float probability;
    public bool criticalPath;
    public bool onlyOnce;
    public string endPosNameConstraint;
}
[System.Obsolete]
public class WorldGeneratorRule : MonoBehaviour
{
    [System.Serializable]
    public class WorldGenRule
    {
        public string ruleName;
        public NextRule[] nextRules;
        public bool allowBoss;
        public bool allowStandard;
        public bool allowTrap;
        public bool allowDeadEnd;
        public bool allowSpecial;
        public bool allowSpecialMultiExit;
        public bool allowCorridor;
        [HideInInspector] public Vector2 nodePos;
    }

    public WorldGenRule[] ruleset;

    /// <summary>
    /// Throws if ruleset is empty; the first entry always acts as the start rule.
    /// </summary>
    public WorldGenRule GetInitRule()
    {
        return ruleset[0];
    }

    public WorldGenRule GetRule(string _ruleName)
    {
        foreach (var item in ruleset)
        {
            if (item.ruleName == _ruleName)
                return item;
        }

        return null;
    }

    public WorldGenRule[] GetNextRulesOf(string _ruleName)
    {
        List<WorldGenRule> foundRules = new List<WorldGenRule>();
        // Throws NullReferenceException if no rule has this name. A rule is added once for each
        // matching next entry, so duplicates can appear.
        var nextRules = GetRule(_ruleName).nextRules;

        foreach (var item in ruleset)
        {
            foreach (var nextRule in nextRules)
            {
                if (item.ruleName == nextRule.nextName)
                    foundRules.Add(item);
            }
        }

        return foundRules.ToArray();
    }
    /// <summary>
    /// Returns null when there are no next rules or none match the wanted critical flag, or none
    /// that match has a slot in the table. Otherwise it draws by weight and redraws until the
    /// critical flag matches.
    /// </summary>
    public WorldGenRule GetRandomNextRuleOf(string _ruleName, bool _critical)
    {
        var _nextRules = GetRule(_ruleName).nextRules;

        bool hasCrit = false;
        foreach (var nextRule in _nextRules)
        {
            if (nextRule.criticalPath && _critical)
                hasCrit = true;

            if (!nextRule.criticalPath && !_critical)
                hasCrit = true;
        }
        if (_nextRules == null || _nextRules.Length == 0 || !hasCrit)
            return null;
        float weight = 0;
        foreach (var item in _nextRules)
        {
            weight += item.probability;
        }

        // One slot per hundredth of total weight; truncation drops the remainder. Weights 0.5 and
        // 0.3 give 80 slots: 50 for rule 0 and 30 for rule 1.
        int[] arr = new int[(int)(weight * 100)];

        int currentRule = 0;
        float currProb = _nextRules[currentRule].probability;
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = currentRule;
            currProb -= 0.01f;

            // Float steps of 0.01 can end a rule a slot early or late.
            if (currProb <= 0f && currentRule < _nextRules.Length - 1)
            {
                currentRule++;
                currProb = _nextRules[currentRule].probability;
            }
        }

        // A total weight under 0.01 gives a zero-length table, and a matching rule whose weight
        // is used up gets no slot; then nothing can be drawn.
        if (!System.Array.Exists(arr, r => _nextRules[r].criticalPath == _critical))
            return null;

        // Random.Range with int arguments excludes the max, so every slot can be drawn.
        NextRule next = _nextRules[arr[Random.Range(0, arr.Length)]];
        // A mismatch redraws from the same table; the check above ensures a matching slot.
        while (next.criticalPath != _critical)
            next = _nextRules[arr[Random.Range(0, arr.Length)]];

        return GetRule(next.nextName);
    }
}
