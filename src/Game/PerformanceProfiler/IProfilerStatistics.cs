/*
 * Statistics module contract with four calls, Start, Update, End and Print; the interface sets no
 * order among them.
 */
namespace Game.PerformanceProfiler
{
    /// <summary>
    /// GameProfiler的统计模块
    /// </summary>
    public interface IProfilerStatistics
    {
        void Start();
        void Update();
        void End();
        void Print();
    }
}
