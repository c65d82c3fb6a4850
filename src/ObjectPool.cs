using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps made components for reuse. The pool makes preloadCount of them up front and more when it runs dry. With
/// autoActive, Get shows an object and Return hides it. Release destroys every object the pool made.
/// </summary>
public class ObjectPool<T> where T : Component
{
    private readonly Func<T> m_create;
    private readonly bool m_autoActive;
    private readonly Stack<T> m_free = new Stack<T>();
    private readonly List<T> m_all = new List<T>();

    public ObjectPool(int preloadCount, Func<T> create, bool autoActive = false)
    {
        m_create = create;
        m_autoActive = autoActive;
        for (int i = 0; i < preloadCount; i++)
        {
            Return(Create());
        }
    }

    private T Create()
    {
        T item = m_create();
        m_all.Add(item);
        return item;
    }

    public T Get()
    {
        T item = m_free.Count > 0 ? m_free.Pop() : Create();
        if (m_autoActive)
        {
            item.gameObject.SetActive(true);
        }
        return item;
    }

    public void Return(T item)
    {
        if (m_autoActive)
        {
            item.gameObject.SetActive(false);
        }
        m_free.Push(item);
    }

    public void Release()
    {
        foreach (T item in m_all)
        {
            if (item != null)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }
        m_all.Clear();
        m_free.Clear();
    }
}
