// Stand-in for the Analytics package's MonoSingleton (an outside package, not in this repo): a
// component of which there is one; Instance is the existing one or a new object carrying it.
using UnityEngine;

namespace Analytics
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = FindObjectOfType<T>();
                if (s_instance == null)
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return s_instance;
            }
        }
    }
}
