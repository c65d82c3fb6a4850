using System;

/// <summary>
/// One instance of T for the whole app, made on first use. T keeps its constructor private, so it is called through
/// reflection. Release drops the instance; the next use makes a new one.
/// </summary>
public class Singleton<T> where T : class
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = (T)Activator.CreateInstance(typeof(T), true);
            }
            return m_instance;
        }
    }

    public virtual void Release()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
}
