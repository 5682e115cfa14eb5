// Stand-in of the Unity engine (the post-processing stack's profile, UnityEngine.PostProcessing). Written from what src/ calls; not Unity's code.
namespace UnityEngine.PostProcessing
{
    public class AmbientOcclusionModel
    {
        public bool enabled;
    }

    public class PostProcessingProfile : Object
    {
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
    }
}
