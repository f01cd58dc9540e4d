// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe (Hermite between keys, clamped outside).
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// The keys are fixed once the curve is built, while Unity's AnimationCurve also exposes
        /// keys, AddKey and pre- and post-wrap modes. Here a time outside the key range always
        /// gives the value of the nearest end key.
        /// </summary>
        readonly List<Keyframe> k = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) k.AddRange(keys);
            k.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float t)
        {
            if (k.Count == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[k.Count - 1].time) return k[k.Count - 1].value;
            int i = 1;
            while (k[i].time < t) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
