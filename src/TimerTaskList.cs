/*
 * Serializable pair of a task name and a float time for that task.
 */
using System;

[Serializable]
public class TimerTaskList
{
    public string taskName;
    public float timeForTaskExecution;
}
