// Stand-in for HandyUtilities.PoolSystem (an outside utility package, not in this repo): pools that
// make their copies once with Object.Instantiate and hand them out again and again.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HandyUtilities.PoolSystem
{
    /// <summary>A component kept in a Pool; subclasses say when it may be handed out again.</summary>
    public abstract class PooledObject<T> : MonoBehaviour
    {
        Transform m_transform;

        public Transform cachedTransform
        {
            get
            {
                if (m_transform == null)
                    m_transform = transform;
                return m_transform;
            }
        }

        public bool isActive { get { return gameObject.activeSelf; } }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>Called once by the pool right after the copy is made.</summary>
        public virtual void Init()
        {
            m_transform = transform;
        }

        public abstract bool isVisible { get; }
        public abstract T Object { get; }
        public abstract bool IsReadyToPick();
        /// <summary>Called by the pool when it hands the object out.</summary>
        public abstract void Pick();
        /// <summary>Called by the pool when the copy is made, to put it back to rest.</summary>
        public abstract void ResetObject();
    }

    public class Pool<T> : IEnumerable<T> where T : PooledObject<T>
    {
        List<T> m_objects;
        int m_next;

        /// <summary>Makes size copies of source; each is initialized and put to rest.</summary>
        public Pool(T source, int size)
        {
            m_objects = new List<T>(size);
            for (int i = 0; i < size; i++)
            {
                T copy = UnityEngine.Object.Instantiate(source);
                copy.Init();
                copy.ResetObject();
                m_objects.Add(copy);
            }
        }

        public IEnumerable<T> objects { get { return m_objects; } }

        /// <summary>The next copy in turn (round-robin), picked.</summary>
        public T Pick()
        {
            T obj = m_objects[m_next];
            m_next = (m_next + 1) % m_objects.Count;
            obj.Pick();
            return obj;
        }

        /// <summary>The first copy that is ready to be picked, picked; null when none is.</summary>
        public T PickReadyOne()
        {
            foreach (T obj in m_objects)
            {
                if (obj.IsReadyToPick())
                {
                    obj.Pick();
                    return obj;
                }
            }
            return null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A pool of plain transforms (copies of one source or of several sources in turn).</summary>
    public class TransformPool
    {
        List<Transform> m_list;
        int m_next;

        public TransformPool(Transform source, int size) : this(new Transform[] { source }, size) { }

        public TransformPool(Transform[] sources, int size)
        {
            m_list = new List<Transform>(size);
            for (int i = 0; i < size; i++)
                m_list.Add(UnityEngine.Object.Instantiate(sources[i % sources.Length]));
        }

        public IEnumerable<Transform> m_objects { get { return m_list; } }

        /// <summary>The next copy in turn (round-robin).</summary>
        public Transform Pick()
        {
            Transform t = m_list[m_next];
            m_next = (m_next + 1) % m_list.Count;
            return t;
        }

        /// <summary>Starts handing out from the first copy again.</summary>
        public void Reset()
        {
            m_next = 0;
        }
    }
}
