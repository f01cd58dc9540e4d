/*
 * Wraps a TaskManager.TaskState in an object that forwards start, stop, pause and unpause calls
 * and the Running, Paused and Routine values to that one state object. The state's finished
 * notification is relayed through this class's own Finished event, and the manual flag is passed
 * on unchanged.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 协程任务自定义类
/// </summary>
public class CoroutineBehaviour : MonoBehaviour
{
}

public class Task
{
    public delegate void FinishedHandler(bool manual);

    private TaskManager.TaskState task;

    public Task(IEnumerator c, bool autoStart = true)
    {
        task = TaskManager.CreateTask(c);
        task.Finished += new TaskManager.TaskState.FinishedHandler(TaskFinished);
        // With autoStart true the task starts inside the constructor, before any caller has had a
        // chance to subscribe to Finished.
        if (autoStart)
        {
            Start();
        }
    }

    public event FinishedHandler Finished;

    /// <summary>
    /// Begin and Start make the same call on the wrapped state.
    /// </summary>
    public void Begin()
    {
        task.Start();
    }

    public bool Running
    {
        get
        {
            return task.Running;
        }
    }

    public bool Paused
    {
        get
        {
            return task.Paused;
        }
    }

    public Coroutine Routine
    {
        get
        {
            return task.Routine;
        }
    }

    public void Start()
    {
        task.Start();
    }

    public void Stop()
    {
        task.Stop();
    }

    public void Pause()
    {
        task.Pause();
    }

    public void Unpause()
    {
        task.Unpause();
    }

    private void TaskFinished(bool manual)
    {
        if (Finished != null)
        {
            Finished(manual);
        }
    }
}
