/*
 * Four pass identifiers, numbered 0 to 3 in declaration order.
 */
namespace Game.Shading.Runtime
{
    // RenderPassPipeline按ID的顺序执行：RTT最先，后处理最后
    public enum RenderPassID
    {
        RPID_RTT = 0,
        RPID_NORMALDEPTH,
        RPID_DISTORTION,
        RPID_POSTPROCESS,
    }
}
