/*
 * Holds the named rule graph for the piece generator and draws weighted successors. Each rule
 * lists NextRule entries naming other rules. GetInitRule returns the first rule, and GetRule
 * returns the first rule with a given name or null. GetNextRulesOf collects the named successors
 * in ruleset order. GetRandomNextRuleOf spreads entry weights over a table of hundredths and draws
 * from it until criticalPath matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RoomGeneratorRule : MonoBehaviour
{
    [System.Serializable]
    public class RoomGenRule
    {
        public string ruleName;

        public NextRule[] nextRules;

        public GameObject[] possibleSpawns;

        public Vector2 nodePos;
    }


    [Header("Ruleset")]
    public RoomGenRule[] ruleset;

    [Header("Misc Generation Configuration")]
    public float minDistanceBetweenTorches = 6;

    public bool rotateGroundToSameRotation = true;

    public bool needsIntersectionCheck = true;

    public bool mergeWallsFromSamePos = true;



    public RoomGenRule GetInitRule() {
        return ruleset[0];
    }

    public RoomGenRule GetRule(string _ruleName) {
        foreach (RoomGenRule r in ruleset) {
            if (r.ruleName == _ruleName) {
                return r;
            }
        }
        return null;
    }

    public RoomGenRule[] GetNextRulesOf(string _ruleName) {
        List<RoomGenRule> list = new List<RoomGenRule>();
        // _ruleName must name an existing rule, since GetRule's null result is not checked. A
        // successor named twice is added twice.
        NextRule[] nextRules = GetRule(_ruleName).nextRules;
        foreach (RoomGenRule r in ruleset) {
            foreach (NextRule nr in nextRules) {
                if (r.ruleName == nr.nextName) {
                    list.Add(r);
                }
            }
        }
        return list.ToArray();
    }

    public RoomGenRule GetRandomNextRuleOf(string _ruleName, bool _critical)
    {
        NextRule[] nextRules = GetRule(_ruleName).nextRules;
        if (nextRules == null || nextRules.Length == 0) {
            return null;
        }

        float maxValue = 0;
        foreach (NextRule nr in nextRules) {
            maxValue += nr.probability;
        }

        // The total is truncated, so a sum like 0.999 yields 99 slots, and a total under 0.01
        // gives an empty table.
        int[] chances = new int[(int)(maxValue * 100)];
        int cRuleIndex = 0;
        float currentProb = nextRules[cRuleIndex].probability;
        // Each slot takes 0.01 of the current entry's weight. Weights 0.3 and 0.7 fill about 30
        // slots for entry 0 and the rest for entry 1. The last entry absorbs any leftover slots,
        // and a zero-weight entry still gets one slot once reached.
        for (int i = 0; i < chances.Length; i++) {
            chances[i] = cRuleIndex;
            currentProb -= 0.01f;

            if (currentProb <= 0 && cRuleIndex < nextRules.Length - 1) {
                cRuleIndex += 1;
                currentProb = nextRules[cRuleIndex].probability;
            }
        }

        // Null when no slot holds a next rule whose criticalPath matches _critical: none has it,
        // or its weight got no slot.
        if (!chances.Any(c => nextRules[c].criticalPath == _critical)) {
            return null;
        }

        int index = chances[Random.Range(0, chances.Length)];
        NextRule final = nextRules[index];
        // Rerolls on the same table until criticalPath matches _critical.
        while (final.criticalPath != _critical) {
            final = nextRules[chances[Random.Range(0, chances.Length)]];
        }
        return GetRule(final.nextName);
    }

}
