/*
 * Coroutine that waits delaySeconds of scaled game time, then runs the action unless it is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DelayToInvoke
{
    public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action?.Invoke();
    }
}
