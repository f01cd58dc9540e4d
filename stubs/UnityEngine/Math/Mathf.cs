// Stand-in for the Unity engine (UnityEngine): Mathf and Random. Plain float helpers.
namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => MathF.Abs(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Tan(float f) => MathF.Tan(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// max is never returned, because NextDouble stays below 1, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
    }
}
