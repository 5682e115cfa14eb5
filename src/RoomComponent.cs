/*
 * Describes one generator piece: its attach point, its further connect points, its pick weight and
 * objects that may be removed. ApplyComponentOptions runs after placement. It rolls each object in
 * mayDeletes separately, resolves the EitherOr and ChanceToDestroyOnSpawn children, destroys the
 * connect point markers, and lets an optional RandomComponentAttach attach its part.
 */
using UnityEngine;

public class RoomComponent : MonoBehaviour
{
    [Header("Configuration")]
    public Transform startConnectPos;
    public Transform[] nextConnectPos;

    [Range(0,1)]
    public float probability = 1.0f;


    [System.Serializable]
    public struct MayDelete
    {
        [Range(0, 1)]
        public float probToStay;
        public GameObject[] objs;
    }

    [Header("Other")]
    public RoomGeneratorRule.RoomGenRule spawnedFromRule;

    public MayDelete[] mayDeletes;

    public void ApplyComponentOptions(float _mayDeleteMultiplier = 1.0f)
    {
        if (mayDeletes != null) {
            foreach (MayDelete md in mayDeletes) {
                foreach (GameObject g in md.objs) {
                    if (g != null) {
                        if (g.gameObject != null) {
                            // Probability to stay is scaled by the multiplier. For example, 0.8
                            // times 0.5 checks 0.4.
                            if (!Util.IsValid(md.probToStay * _mayDeleteMultiplier)) {
                                DestroyImmediate(g.gameObject);
                            }
                        }
                    }
                }
            }
        }

        foreach (EitherOr eo in GetComponentsInChildren<EitherOr>()) {
            eo.DecideEitherOr();
        }

        foreach (ChanceToDestroyOnSpawn cd in GetComponentsInChildren<ChanceToDestroyOnSpawn>()) {
            cd.Execute();
        }

        // After this, the piece has no connect points left, so it cannot be grown further.
        if (startConnectPos != null) {
            DestroyImmediate(startConnectPos.gameObject);
        }

        foreach (Transform c1 in nextConnectPos) {
            if (c1 != null) {
                DestroyImmediate(c1.gameObject);
            }
        }

        RandomComponentAttach rcomp = GetComponent<RandomComponentAttach>();
        if (rcomp != null) {
            rcomp.AttachRandomComponent();
        }
    }

    [System.ObsoleteAttribute]
    public void ConnectToComponent(Transform comp) {
        transform.rotation = comp.rotation;
        Vector3 dist = startConnectPos.transform.position - transform.position;
        transform.position = comp.position - dist;
    }
}
