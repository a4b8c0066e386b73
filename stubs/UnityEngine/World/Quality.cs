// Stand-in for UnityEngine.QualitySettings, Rendering.RenderPipelineAsset and URP's UniversalRenderPipelineAsset and UniversalAdditionalCameraData.
namespace UnityEngine
{
    /// <summary>The project's three quality levels, each with its own URP asset.</summary>
    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Performant", "Balanced", "HighFidelity" };
        static Rendering.RenderPipelineAsset[] pipelines;
        static int level;

        static QualitySettings() { Start(); Engine.Resetting += Start; }
        /// <summary>The level and assets a new start of the player has.</summary>
        static void Start()
        {
            level = 1;
            pipelines = new Rendering.RenderPipelineAsset[]
                { new Rendering.Universal.UniversalRenderPipelineAsset(), new Rendering.Universal.UniversalRenderPipelineAsset(), new Rendering.Universal.UniversalRenderPipelineAsset() };
        }

        public static string[] names => (string[])levelNames.Clone();
        public static int GetQualityLevel() => level;
        /// <summary>
        /// applyExpensiveChanges is ignored here, while Unity uses it to decide whether expensive
        /// settings such as anti-aliasing change at once; an out-of-range index keeps the level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            if (index >= 0 && index < levelNames.Length) level = index;
        }
        public static Rendering.RenderPipelineAsset renderPipeline => pipelines[level];
    }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : Object { }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public float renderScale = 1f;
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
    }
}
