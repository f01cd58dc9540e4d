/*
 * Holds the static probe state shared by all FakePointLight components: probe positions, the baked
 * coefficient array and a working copy, and a space partition for finding probes near a point.
 * OnLevelStart copies the scene's probes, builds the partition and has every light gather its
 * probes. Each frame, PreFrame and PostFrame bracket the lights' additions, and ResetLightProbe
 * restores the baked data. The bReset flag makes the copy and the upload each happen once per
 * frame, however many lights call them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Shading.Runtime
{
    public static class LightProbesManager
    {
        /// <summary>
        /// Working copy that the lights add into, laid out in 27-float blocks per probe to match
        /// FakePointLight's index*27 addressing.
        /// </summary>
        public static float[] coefficients = new float[0];
        public static float[] coefficientsOrg = new float[0];
        public static List<Vector3> probePositions = null;
        /// <summary>
        /// Scratch buffer for the nine basis values of one direction, overwritten on every
        /// AddSHDirectionalLight call.
        /// </summary>
        public static float[] dirFactors = new float[9];

        public static LightProbesSpacePartition lightprobesSP = null;

        public static bool bLevelStart = false;
        public static bool bInitialized = false;
        public static bool bReset = false;

        /// <summary>
        /// Runs after OnLevelStart sets bLevelStart, so each light's collectLightProbes passes its
        /// own level-start check.
        /// </summary>
        public static void CollectProbesForFLs()
        {
            if (!bInitialized || !bLevelStart)
                return;

            if (LightmapSettings.lightProbes == null)
                return;

            FakePointLight[] fl = Object.FindObjectsOfType<FakePointLight>();
            if (fl == null || fl.Length == 0)
                return;

            if (Application.isEditor)
                Debug.Log("CollectProbesForFLs : " + fl.Length);

            for (int i = 0; i < fl.Length; ++i)
            {
                fl[i].collectLightProbes();
            }
        }

        public static bool Initialize()
        {
            if (bInitialized)
                return true;

            if (probePositions == null)
                probePositions = new List<Vector3>();

            if (probePositions == null)
                return false;

            bInitialized = true;

            Debug.Log("LightProbesManager : Initialized ");

            return true;
        }

        public static bool OnLevelStart(ref LightProbesSPVoxel sp)
        {
            if (!Initialize())
                return false;

            LightProbes probes = LightmapSettings.lightProbes;
            if (probes == null)
                return false;

            probePositions.Clear();
            probePositions.AddRange(probes.positions);
            coefficientsOrg = probes.coefficients;
            // Clone gives the working array its own storage, so per-frame additions never change
            // coefficientsOrg.
            coefficients = (float[])coefficientsOrg.Clone();

            if (sp == null)
                sp = new LightProbesSPVoxel();
            sp.Build();
            lightprobesSP = sp;

            bLevelStart = true;
            bReset = false;

            // Collection must come after lightprobesSP and bLevelStart are set, because the lights
            // query the partition through CollectLightProbes.
            CollectProbesForFLs();

            return true;
        }

        //每帧第一个点光源加SH之前，恢复烘焙的系数
        public static void PreFrame()
        {
            if (!bLevelStart || bReset)
                return;

            // Copies the baked values over the working array; with three lights in a frame, the
            // first light's call copies and the next two return early.
            System.Array.Copy(coefficientsOrg, coefficients, coefficients.Length);
            bReset = true;
        }

        //每帧所有点光源加完SH之后，交给探针
        public static void PostFrame()
        {
            if (!bLevelStart || !bReset)
                return;

            LightmapSettings.lightProbes.coefficients = coefficients;
            bReset = false;
        }

        /// <summary>
        /// Puts the baked coefficients back on the scene probes and empties every light's probe
        /// list, so a later OnLevelStart gathers fresh indices.
        /// </summary>
        public static void ResetLightProbe()
        {
            if (bLevelStart && LightmapSettings.lightProbes != null)
                LightmapSettings.lightProbes.coefficients = coefficientsOrg;

            FakePointLight[] fl = Object.FindObjectsOfType<FakePointLight>();
            for (int i = 0; i < fl.Length; ++i)
            {
                fl[i].ClearLightProbes();
            }

            bLevelStart = false;
            bReset = false;
            lightprobesSP = null;
        }

        /// <summary>
        /// Requires lightprobesSP from OnLevelStart; FakePointLight calls it only after bLevelStart
        /// is set.
        /// </summary>
        public static bool CollectLightProbes(Vector3 center, float radius, ref List<int> result)
        {
            return lightprobesSP.GetLightProbes(center, radius, ref result);
        }
    }
}
