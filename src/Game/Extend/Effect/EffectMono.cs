/*
 * Removes a one-shot effect object once its lifetime runs out. Start mirrors the effect for the
 * right-side launcher if needed. It then takes the lifetime from LifeTime or, when that is zero or
 * less, from the longest playing particle system or animation clip among its children. Update adds
 * frame time each frame and destroys the whole object when the count passes that lifetime. Looping
 * effects skip both steps and are never removed by this component.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    public class EffectMono : MonoBehaviour
    {

        public bool isLoop;     //是否循环播放

        public float LifeTime;  //生存时间
        public bool isNeedMirror = false;   //是否需要镜像翻转特效
        [HideInInspector]
        public byte launcherForce = 0;      //施放着的阵营 0 = 左侧营地  1 = 右侧营地

        float lifeTime;

        float timeCount = 0;

        void Start()
        {
            if (isNeedMirror && launcherForce == 1)
            {
                // A negative X scale flips the effect horizontally, so effects cast from side 1
                // face the other way.
                transform.localScale = new Vector3(-1, 1, 1);
            }

            if (isLoop)
            {
                return;
            }
            //注意如果特效不是循环播放，但是设置了循环播放的子特效，那么将会一直播放。
            lifeTime = LifeTime;
            if (lifeTime <=0)
            {           
                // For example, a playing particle system with duration 2 and start lifetime 1.5
                // gives 3.5, which wins over a 3 second animation clip.
                lifeTime = getLifeTime();
            }
        }

        // 遍历该对象下所有的子对象，获取粒子特效或特效的生命周期。返回最常的生命周期
        private float getLifeTime()
        {
            float lt = 0f;
            // 遍历得到的都是Enable的
            ParticleSystem[] pslist = gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in pslist)
            {
                if (ps.isPlaying)
                {
                    // Adding startLifetime to duration lets the last particle, emitted at the end
                    // of the run, live out its full lifetime.
                    if (lt < ps.duration + ps.startLifetime)
                        lt = ps.duration + ps.startLifetime;
                }
            }

            Animation[] als = gameObject.GetComponentsInChildren<Animation>();
            if (als.Length > 0)
            {
                foreach (Animation al in als)
                {
                    if (al.clip != null && al.isPlaying)
                    {
                        if (lt < al.clip.length)
                        {
                            lt = al.clip.length;
                        }
                    }
                }
            }

            // Returns 0 when nothing is playing, so the object is destroyed on the first frame
            // with positive elapsed time.
            return lt;
        }

        void Update()
        {
            if (isLoop)
            {
                return;
            }
            timeCount += Time.deltaTime;
            if (timeCount > lifeTime)
            {
                isLoop = true;
                DestroyImmediate(this.gameObject);
            }
        }
    }

}
