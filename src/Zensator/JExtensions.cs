using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public static class JExtensions
    {
        /// <summary>
        /// Calls action on each element, arrays included.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// For a task nobody awaits: its exception is logged instead of lost.
        /// </summary>
        public static async void WrapErrors(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
