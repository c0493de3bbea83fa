using UnityEngine;
using System.Collections;

/**
 * @brief Single use Coroutine handle. Use similar to Unity coroutines.
 */
public class AsyncHandle : IEnumerator
{
    //provides an error code or description on error.
    public object error{get; set;}

    //-return data of the coroutine as an object.
    public object data{get; set;}

    /**
     * True when the operation finishes, is cancelled or recieves an error.
     */
    public bool finished { get; internal set; }

    /**
     * Returns null. Uneeded by users, but needed by coroutine system.
     */
    public object Current { get { return null; } }

    /**
     * Returns !finished. Uneeded by users, but needed by coroutine system.
     */
    public bool MoveNext() { return !finished; }

    /// <summary>
    /// Clears the result and the error and marks the handle unfinished, so MoveNext returns true
    /// again and a coroutine yielding on it waits until finished is set.
    /// </summary>
    public virtual void Reset() {
        data = null;
        error = null;
        finished = false;
    }
}
