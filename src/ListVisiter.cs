/*
 * Wraps a List<T> with a stored enumerator so callers can walk it with MoveNext and Current and
 * restart with MoveToHead.
 */
using UnityEngine;
public class ListVisiter<T> where T : class
{
    /// <summary>
    /// Kept as a struct field so MoveNext advances this stored copy. Changing the list mid-walk
    /// makes the next MoveNext throw.
    /// </summary>
    private System.Collections.Generic.List<T>.Enumerator m_e;
    public ListVisiter(System.Collections.Generic.List<T> list)
    {
        m_list = list;
        m_e = m_list.GetEnumerator();
    }

    private System.Collections.Generic.List<T> m_list;

    public void MoveToHead()
    {
        m_e = m_list.GetEnumerator();
    }

    //推荐使用遍历
    public bool MoveNext()
    {
        return m_e.MoveNext();
    }

    public int Count
    {
        get
        {
            return m_list.Count;
        }
    }

    public T Current
    {
        get
        {
            return m_e.Current;
        }
    }
}
