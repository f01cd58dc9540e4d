/*
 * Groups IProfilerStatistics modules under a scope name and passes lifecycle calls on to each one,
 * in the order they were registered. Callers register modules, then call Start, Update once per
 * frame, End and Print. The class does not enforce that order; it only logs a banner with the
 * scope around Start, End and Print. Null entries in the list are skipped on every pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.PerformanceProfiler
{
    public class GameProfiler
    {
        //游戏性能测试一般包括资源内存测试，CPU和GPU性能测试，平台功耗和温度测试几部分
        private enum EGP_CATEGORY
        {
            EGPC_MEMORY = 1 << 0,   //内存
            EGPC_TOTAL = EGPC_MEMORY
        }
        //内存测试单独抽出来
        private enum EGP_LEVEL
        {
            EGPL_NORMAL,
            EGPL_CRITICAL,
            EGPL_MINMAX,
            EGPL_TOTAL
        }

        string _strScope;
        /// <summary>
        /// Calls reach the modules in registration order; RegisterStatistics keeps duplicates out.
        /// </summary>
        List<IProfilerStatistics> _listStatistics = new List<IProfilerStatistics>();

        public GameProfiler(string  scope)
        {
            _strScope = scope;
        }

        /**注册统计模块*/
        public void RegisterStatistics(IProfilerStatistics statistics)
        {
            // Registering the same module again is ignored, so no module is called twice in one
            // pass.
            if (_listStatistics.Contains(statistics))
            {
                return;
            }
            _listStatistics.Add(statistics);
        }
        /**反注册统计模块*/
        public void UnRegisterStatistics(IProfilerStatistics statistics)
        {
            // Removing a module that is not registered does nothing.
            if (!_listStatistics.Contains(statistics))
            {
                return;
            }
            _listStatistics.Remove(statistics);
        }
        /**开始统计*/
        public void Start()
        {
            Debug.Log("******************* Game Profiler Start : " + _strScope + " *******************");
            for (int i = 0; i < _listStatistics.Count; i++)
            {
                if (_listStatistics[i] != null)
                {
                    _listStatistics[i].Start();
                }
            }
        }
        /**帧回调*/
        public void Update()
        {
            // The owner calls this each frame between Start and End; each module's Update is
            // called in turn.
            for (int i = 0; i < _listStatistics.Count; i++)
            {
                if (_listStatistics[i] != null)
                {
                    _listStatistics[i].Update();
                }
            }
        }
        /**结束统计*/
        public void End()
        {
            Debug.Log("******************* Game Profiler End : " + _strScope + " *******************");
            for (int i = 0; i < _listStatistics.Count; i++)
            {
                if (_listStatistics[i] != null)
                {
                    _listStatistics[i].End();
                }
            }
        }
        /**打印*/
        public void Print()
        {
            // These banners bracket each module's own Print output, so one scope's report can be
            // found in the log.
            Debug.Log("=================== Game Profiler Result Begin : " + _strScope + " ===================");
            for (int i = 0; i < _listStatistics.Count; i++)
            {
                if (_listStatistics[i] != null)
                {
                    _listStatistics[i].Print();
                }
            }
            Debug.Log("=================== Game Profiler Result End : " + _strScope + " ===================");
        }
    }
}
