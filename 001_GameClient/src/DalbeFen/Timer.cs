/*
 * Runs a callback once after a delay in seconds by starting a coroutine on a caller-supplied
 * MonoBehaviour; a null behaviour schedules nothing.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DalbeFen
{
    public static class Timer
    {
        private static MonoBehaviour _behaviour;

        public static void WaitToDo(MonoBehaviour monoBehaviour, float delay, Action task)
        {
            _behaviour = monoBehaviour;
            if (_behaviour == null){ return; }
            monoBehaviour.StartCoroutine(Wait(delay, task));
        }
        private static IEnumerator Wait(float delay, Action task)
        {
            // WaitForSeconds counts scaled time, so Time.timeScale affects the delay.
            yield return new WaitForSeconds(delay);
            task();
        }
    }
}
