/*
 * Lets any thread queue actions, which this component then runs on the main thread in its next
 * Update. The queue is static, shared by all instances and guarded by a lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 其他线程把要做的事排进来,在主线程的Update里执行
/// </summary>
public class UnityThread : MonoBehaviour
{
    static List<Action> actions = new List<Action>();

    public static void executeInUpdate(Action action)
    {
        lock (actions)
        {
            actions.Add(action);
        }
    }

    void Update()
    {
        Action[] todo;
        lock (actions)
        {
            // The queue is copied and cleared under the lock and run outside it. An action can
            // therefore queue more work, which then runs in the next frame.
            todo = actions.ToArray();
            actions.Clear();
        }
        foreach (var action in todo)
        {
            action();
        }
    }
}
