// Stand-in for the Unity engine (UnityEngine): particles, animation, lights, terrain, quality and lightmap settings, light probes. Values only.
namespace UnityEngine
{
    // Adding one adds its renderer, as in the engine. isPlaying follows playOnAwake.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public bool playOnAwake { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying => playOnAwake && gameObject.activeInHierarchy;
    }

    // isPlaying follows playAutomatically (with a clip).
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying => clip != null && playAutomatically && isActiveAndEnabled;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Animator : Behaviour
    {
        public bool applyRootMotion { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public LightShadows shadows { get; set; }
    }

    public sealed class Terrain : Behaviour { }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int pixelLightCount { get; set; } = 4;
        public static int antiAliasing { get; set; }
        public static int shadowCascades { get; set; } = 4;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static float shadowDistance { get; set; } = 150f;
        public static int masterTextureLimit { get; set; }

        internal static void ResetState()
        {
            anisotropicFiltering = AnisotropicFiltering.Enable;
            pixelLightCount = 4;
            antiAliasing = 0;
            shadowCascades = 4;
            shadowProjection = ShadowProjection.StableFit;
            shadowDistance = 150f;
            masterTextureLimit = 0;
        }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public sealed class LightProbes : Object
    {
        float[] _coefficients = new float[0];

        public Vector3[] positions { get; set; } = new Vector3[0];
        // 27 floats a probe (9 SH terms × RGB); as in Unity, reading and writing copy the array.
        public float[] coefficients { get => (float[])_coefficients.Clone(); set => _coefficients = (float[])value.Clone(); }
    }
}
