/*
 * CreateTask only wraps an IEnumerator in a TaskState; Start runs it through CallWrapper on one
 * shared CoroutineBehaviour that survives scene loads. The wrapper steps the inner enumerator
 * itself. Pause therefore idles it one frame at a time, and Stop ends it at its next resume.
 * Finished fires once the loop exits, with true only if Stop was called.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 协程任务的管理：任务在CoroutineBehaviour上运行，可暂停、停止
/// </summary>
public class TaskManager
{
    public class TaskState
    {
        public delegate void FinishedHandler(bool manual);
        public event FinishedHandler Finished;

        private IEnumerator coroutine;
        private bool running;
        private bool paused;
        private bool stopped;
        private Coroutine routine;

        public TaskState(IEnumerator c)
        {
            coroutine = c;
        }

        public bool Running
        {
            get { return running; }
        }

        public bool Paused
        {
            get { return paused; }
        }

        public Coroutine Routine
        {
            get { return routine; }
        }

        public void Pause()
        {
            paused = true;
        }

        public void Unpause()
        {
            paused = false;
        }

        public void Start()
        {
            running = true;
            routine = GetBehaviour().StartCoroutine(CallWrapper());
        }

        public void Stop()
        {
            // Only sets flags; the wrapper sees them when it next resumes, and the inner routine
            // is not advanced again.
            stopped = true;
            running = false;
        }

        private IEnumerator CallWrapper()
        {
            IEnumerator e = coroutine;
            while (running)
            {
                if (paused)
                {
                    yield return null;
                }
                else if (e != null && e.MoveNext())
                {
                    // Handing on Current lets Unity carry out the inner routine's waits on the
                    // wrapper's behalf.
                    yield return e.Current;
                }
                else
                {
                    // A null or finished routine ends the loop.
                    running = false;
                }
            }

            if (Finished != null)
            {
                Finished(stopped);
            }
        }
    }

    private static CoroutineBehaviour singleton;

    public static TaskState CreateTask(IEnumerator coroutine)
    {
        return new TaskState(coroutine);
    }

    private static CoroutineBehaviour GetBehaviour()
    {
        if (singleton == null)
        {
            GameObject go = new GameObject("TaskManager");
            Object.DontDestroyOnLoad(go);
            singleton = go.AddComponent<CoroutineBehaviour>();
        }
        return singleton;
    }
}
