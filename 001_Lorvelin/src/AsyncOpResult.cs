/*
 * Carries the outcome of an asynchronous call: a status, a typed result and a PlayFab error. It is
 * also an enumerator that a coroutine can yield on. MoveNext returns true until Finished is
 * called, so the wait ends only then.
 */
using System.Collections;

public class AsyncOpResult<ResultType> : IEnumerator
{

    private bool m_isDone;
    public E_Status m_Status;
    public ResultType Result;
    public PlayFab.PlayFabError Error;

    public AsyncOpResult()
    {
        m_isDone = false;
    }

    /// <summary>
    /// Status is set separately through SetStatus and has no effect on when the wait ends.
    /// </summary>
    public E_Status status
    {
        get
        {
            return m_Status;
        }
    }

    public void Finished()
    {
        m_isDone = true;
    }

    public bool IsFinished
    {
        get
        {
            return m_isDone;
        }
    }

    public void SetStatus(E_Status status)
    {
        m_Status = status;
    }

    public object Current
    {
        get
        {
            return null;
        }
    }

    public bool MoveNext()
    {
        return !m_isDone;
    }

    public void Reset()
    {
    }
}
