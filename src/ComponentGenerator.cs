/*
 * Grows a room out of prefab pieces by following a RoomGeneratorRule graph. CreateRoomComponent
 * clears the old children and places a piece from the init rule at genStartOffset. For up to 25
 * rounds, it then takes a random open piece, tries to attach a successor piece at each of its
 * connect points, and drops it from the open list. New pieces that overlap others are destroyed,
 * while kept ones join the open list and get their door sides set. After growth, every piece
 * applies its options, surplus enemy spawn points are removed, and ground-layer objects may be
 * reset to identity rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComponentGenerator : MonoBehaviour
{
    [Header("Configuration")]
    public RoomGeneratorRule generatorRule;

    public Vector3Int genStartOffset;

    public GameObject closingObj;

    /// <summary>
    /// Names of onlyOnce next rules already spawned. It is recreated at the start of each
    /// CreateRoomComponent, so the limit holds per generation.
    /// </summary>
    private HashSet<string> onlyOnceRules;


    public void CreateRoomComponent()
    {
        onlyOnceRules = new HashSet<string>();
        // Children tagged DoorMarker, NotDelete or Enemy survive. The rest are gathered first and
        // destroyed afterwards, because destroying while enumerating the transform would change
        // the collection being iterated.
        List<Transform> allToDelete = new List<Transform>();
        foreach (Transform child in transform) {
            if (child.tag != "DoorMarker" &&
                child.tag != "NotDelete" &&
                child.tag != "Enemy") {
                allToDelete.Add(child);
            }
        }

        foreach (Transform child in allToDelete) {
            DestroyImmediate(child.gameObject);
        }
        
        RoomGeneratorRule.RoomGenRule rule = generatorRule.GetInitRule();
        GameObject r1 = Instantiate(rule.possibleSpawns[Random.Range(0,rule.possibleSpawns.Length)], transform, true);
        // The piece is created with worldPositionStays and then given a local pose, so it sits at
        // the offset in the generator's own space.
        r1.transform.localPosition = genStartOffset;
        r1.transform.localRotation = Quaternion.identity;

        RoomComponent roomComponent = r1.GetComponent<RoomComponent>();
        roomComponent.spawnedFromRule = rule;

        List<RoomComponent> additionalPlacementRooms = new List<RoomComponent>();
        additionalPlacementRooms.Add(roomComponent);

        // Each round removes one open piece and may add several. The open list can still be
        // non-empty when the 25 rounds run out, leaving those connect points unused.
        for (int i = 0; i < 25; i++) {
            if (additionalPlacementRooms.Count == 0) { break; }

            int ap = Random.Range(0, additionalPlacementRooms.Count);

            roomComponent = additionalPlacementRooms[ap];

            rule = roomComponent.spawnedFromRule;
            // should not be null but last check
            if (rule != null) {
                foreach (Transform nextConnectPos in roomComponent.nextConnectPos) {
                    // This is drawn from non-critical entries only and is null when the rule has
                    // no successors or none is non-critical.
                    RoomGeneratorRule.RoomGenRule nextRule = generatorRule.GetRandomNextRuleOf(rule.ruleName, false);
                    if (nextRule != null)
                    {
                        bool canSpawn = false;

                        // search
                        for (int l = 0; l < 15; l++)
                        {
                            foreach (NextRule nr1 in rule.nextRules) {
                                if (nr1.nextName == nextRule.ruleName &&
                                    nr1.endPosNameConstraint != null && nr1.endPosNameConstraint.Length > 0) {
                                    if (nextConnectPos.name == nr1.endPosNameConstraint) {
                                        // Setting l past 15 makes the outer loop stop after this
                                        // break.
                                        l = 100; // break out
                                        canSpawn = true;
                                        break;
                                    }

                                    // only here because the next rule is still not favored, otherwise we do a infi loop
                                    nextRule = generatorRule.GetRandomNextRuleOf(rule.ruleName, false);
                                }
                                else if (nr1.nextName == nextRule.ruleName) {
                                    if (nr1.endPosNameConstraint == null || nr1.endPosNameConstraint.Length == 0) {
                                        canSpawn = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (canSpawn) {
                            // only spawn once rules; a rerolled rule (canSpawn false) must pass this and the
                            // connect point constraint again, and nothing spawns here if no try passes
                            for (int l = 0; l < 25; l++) {
                                foreach (NextRule nr2 in rule.nextRules) {
                                    // On the first pass, only onlyOnce entries are checked. After
                                    // a reroll clears canSpawn, any entry naming the new rule is
                                    // checked, which also re-applies the name constraint. For
                                    // example, if rule X is onlyOnce and already spawned, a new
                                    // rule is drawn and checked on the next pass.
                                    if (nr2.nextName == nextRule.ruleName && (nr2.onlyOnce || !canSpawn)) {
                                        if (!onlyOnceRules.Contains(nr2.nextName) &&
                                            (nr2.endPosNameConstraint == null || nr2.endPosNameConstraint.Length == 0 || nextConnectPos.name == nr2.endPosNameConstraint)) {
                                            if (nr2.onlyOnce) onlyOnceRules.Add(nr2.nextName);
                                            canSpawn = true;
                                            l = 100; // break out
                                            // we don't say the next rule isn't parsed in the "more than one same pos issue" check
                                            // we are fine with that
                                            break;
                                        } else {
                                            nextRule = generatorRule.GetRandomNextRuleOf(rule.ruleName, false);
                                            canSpawn = false;
                                        }
                                    }
                                }
                            }
                            if (!canSpawn) { continue; }

                            GameObject target = nextRule.possibleSpawns[Random.Range(0, nextRule.possibleSpawns.Length)];

                            float rotateBy = nextConnectPos.GetComponent<RoomGenPosInfo>().rotateBy;

                            // Yaw is the owner piece's yaw plus the connect point's rotateBy. For
                            // example, 90 plus 180 gives 270.
                            GameObject r = Instantiate(target, transform.position, Quaternion.Euler(0, roomComponent.transform.eulerAngles.y + rotateBy, 0));
                            RoomComponent rComp = r.GetComponent<RoomComponent>();
                            rComp.spawnedFromRule = nextRule;

                            // Moves the piece by the gap between its start connect point and the
                            // target, so its startConnectPos lands exactly on nextConnectPos.
                            r.transform.position = nextConnectPos.transform.position - (rComp.startConnectPos.transform.position - r.transform.position);
                            // Parenting comes after positioning, and assigning transform.parent
                            // keeps the world pose. The intersection check below relies on the
                            // piece already being a child.
                            r.transform.parent = transform;

                            // Test collision
                            bool removed = false;
                            if (IntersectsWithWorld(r, nextConnectPos)) {
                                DestroyImmediate(r.gameObject);
                                removed = true;
                            }

                            if (!removed) {
                                additionalPlacementRooms.Add(rComp);
                                foreach (Door d in r.GetComponentsInChildren<Door>()) {
                                    // Door sides are derived from the new piece's own box.
                                    d.CalcDirection(r.GetComponent<BoxCollider>().bounds);
                                }
                            }
                        }
                    }
                }

                // ap still points at the processed piece, because new pieces were only appended
                // after it.
                additionalPlacementRooms.RemoveAt(ap);
            }
        }

        // Options are applied only now, because ApplyComponentOptions destroys the connect point
        // markers that growth relies on.
        RoomComponent[] componentsToInit = GetComponentsInChildren<RoomComponent>();
        foreach (RoomComponent comp in componentsToInit)
        {
            comp.ApplyComponentOptions();
        }

        GetComponent<Room>().RemoveTooManySpawnPositions();
        Transform[] allT = GetComponentsInChildren<Transform>();
        List<Transform> torches = new List<Transform>();
        foreach (Transform t in allT) {
            if (t.tag == "DungeonTorch") {
                torches.Add(t);
            }
        }

        if (generatorRule.rotateGroundToSameRotation) {
            foreach (Transform t in allT) {
                if (t.gameObject.layer == LayerMask.NameToLayer("Ground")) {
                    t.rotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// While the rule asks for it, tells whether the new piece's box overlaps a piece already grown
    /// in this room, other than the one it attaches to; touching faces do not count.
    /// </summary>
    bool IntersectsWithWorld(GameObject _obj, Transform _connectPos)
    {
        BoxCollider box = _obj.GetComponent<BoxCollider>();
        if (!generatorRule.needsIntersectionCheck || box == null) return false;
        Bounds bounds = box.bounds;
        // Expand(-0.01) shrinks the size by 0.01, moving each face 0.005 inward, so boxes that
        // only share a face do not intersect.
        bounds.Expand(-0.01f);
        // The piece owning the connect point is skipped because the new piece necessarily meets it
        // there.
        RoomComponent attachedTo = _connectPos.GetComponentInParent<RoomComponent>();
        foreach (RoomComponent other in GetComponentsInChildren<RoomComponent>()) {
            BoxCollider otherBox = other.GetComponent<BoxCollider>();
            if (other.gameObject != _obj && other != attachedTo && otherBox != null && bounds.Intersects(otherBox.bounds)) {
                return true;
            }
        }
        return false;
    }
}
