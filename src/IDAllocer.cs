/*
 * Two ID allocators, for 64-bit and 32-bit values. AllocID returns the most recently collected ID
 * first; otherwise it returns the next value of a counter that starts at startID.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IDAllocer_Int64
{
    public IDAllocer_Int64(Int64 startID)
    {
        m_StartID = startID;
        m_NextID = startID;
    }
    public Int64 AllocID()
    {
        if (m_IDStack.Count > 0)
            return m_IDStack.Pop();
        return m_NextID++;

    }
    public void Collect(Int64 id)
    {
        // There is no duplicate check, so an ID collected twice is handed out by two later AllocID
        // calls.
        m_IDStack.Push(id);
    }
    public void Clear()
    {
        // Only recycled IDs are dropped; the counter is not reset.
        m_IDStack.Clear();
    }
    Int64 m_StartID;
    Int64 m_NextID;
    Stack<Int64> m_IDStack = new Stack<Int64>();

}

public class IDAllocer_Int32
{
    public IDAllocer_Int32(Int32 startID)
    {
        m_StartID = startID;
        m_NextID = startID;
    }
    public Int32 AllocID()
    {
        if (m_IDStack.Count > 0)
            return m_IDStack.Pop();
        return m_NextID++;

    }
    public void Collect(Int32 id)
    {
        m_IDStack.Push(id);
    }
    public void Clear()
    {
        m_IDStack.Clear();
    }
    Int32 m_StartID;
    Int32 m_NextID;
    Stack<Int32> m_IDStack = new Stack<Int32>();

}
