/*
 * Plays a sprite-sheet animation by stepping the material's main texture through an mTilingsX by
 * mTilingsY grid of frames. Awake takes the renderer's own material, sets frame 0 and hides the renderer.
 * The Start coroutine waits mStartTime, shows the renderer with mTex, then moves to the next frame
 * every changeInterval seconds. A negative LoopTimes cycles forever. Otherwise it counts full
 * passes over the grid, and after LoopTimes passes it destroys the object when isDestroyMyself is
 * set.
 */
using UnityEngine;
using System.Collections;

namespace Game.Extend.Effect
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextureUVAnimation : MonoBehaviour
    {
        public Texture2D mTex;

        public bool isDestroyMyself = true;
        public int LoopTimes = 1;
        private int mLoopCount = 0;

        public int mTilingsX = 1, mTilingsY = 1;
        private int mTilingsCount;
        private int mTilingsClick = 0;

        public float mStartTime = 0f;

        public float changeInterval = 1f;


        private Texture2D mTargetTex;

        private Material mMat;

        private MeshRenderer mMR;
       

        void Awake()
        {
            mMR = GetComponent<MeshRenderer>();
            mMat = mMR.material;

            if (mMat == null)
            {
                Debug.LogError("mMat == null fatal error !!!");
                enabled = false;
                return;
            }
            SetTilingTex(0);

            mMR.enabled = false;
      

           

        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(mStartTime);
            mMR.enabled = true;
            // The last frame index; a 4 by 2 sheet gives 7.
            mTilingsCount = (mTilingsX * mTilingsY) - 1;
            mMat.mainTexture = mTex;

            //LoopTimes 小于 0 表示一直循环，不销毁
            if (LoopTimes < 0)
            {
                while (true)
                {
                    yield return new WaitForSeconds(changeInterval);
                    // The first tick sets index 0 again, the frame shown since Awake, so the first
                    // frame stays up for an extra interval.
                    SetTilingTex(mTilingsClick);
                    mTilingsClick++;
                    if (mTilingsClick > mTilingsCount)
                    {
                        mTilingsClick = 0;
                    }
                }
            }
            else
            {
                while (mLoopCount < LoopTimes)
                {
                    yield return new WaitForSeconds(changeInterval);
                    SetTilingTex(mTilingsClick);
                    mTilingsClick++;
                    if (mTilingsClick > mTilingsCount)
                    {
                        mTilingsClick = 0;
                        mLoopCount++;
                        // With isDestroyMyself false, the loop ends after LoopTimes passes and the
                        // last frame stays on screen.
                        if (mLoopCount >= LoopTimes && isDestroyMyself)
                        {
                            Destroy(gameObject);
                        }
                    }
                }   
            }   
        }

        private void SetTilingTex(int index)
        {
            // Translate index to uv
            float eachLenX = 1f / mTilingsX;
            float eachLenY = 1f / mTilingsY;

            // Frames are numbered row by row from the top: with mTilingsX 4, index 6 gives u 2 and
            // v 1.
            int v = index / mTilingsX;
            int u = index % mTilingsX;


            mMat.SetTextureScale("_MainTex", new Vector2(eachLenX, eachLenY));
            // UV rows count from the bottom, so row v uses offset (mTilingsY - 1 - v) / mTilingsY;
            // in a 4 by 2 sheet, index 6 gives offset (0.5, 0).
            mMat.SetTextureOffset("_MainTex",
                new Vector2(eachLenX * u, (mTilingsY - 1 - v) * eachLenY));
        }

        void OnDestroy()
        {
            //Destroy instance mat ! fatal for memory !!!
            if (mMat != null && mMat.name.Contains("(Instance)"))
            {
                Destroy(mMat);
            }
        }
    }
}
