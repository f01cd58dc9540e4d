/*
 * Post-process effect identifiers; one entry, numbered 0.
 */
namespace Game.Shading.Runtime
{
    public enum PostProcessEffectID
    {
        PPEID_BLOOMDOFCG = 0,
    }
}
