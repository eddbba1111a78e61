// Stand-in of the OneP InfinityScrollView asset: a list that holds one copy of its item prefab for
// each element, and the SingletonMono base of the asset's samples.
using System.Linq;
using UnityEngine;

namespace OneP.InfinityScrollView
{
    public class InfinityBaseItem : MonoBehaviour
    {
        public int Index;

        public virtual void Reload(InfinityScrollView _infinity, int _index)
        {
            Index = _index;
        }
    }

    public class InfinityScrollView : MonoBehaviour
    {
        public GameObject prefab;

        // sostituisce gli elementi con n copie del prefab, come figli della lista
        public void Reset(int n)
        {
            while (transform.childCount > 0)
            {
                Scena.Distruggi(transform.GetChild(0).gameObject);
            }
            for (int i = 0; i < n; i++)
            {
                GameObject item = Instantiate(prefab);
                item.transform.SetParent(transform);
            }
            InternalReload();
        }

        public void InternalReload()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).GetComponent<InfinityBaseItem>().Reload(this, i);
            }
        }
    }
}

namespace OneP.Samples
{
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
