using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    // A fixed set of objects kept as children of the pool. Users deactivate an object to give it back;
    // when none is free, the one handed out longest ago is taken back and handed out again.
    public class ObjectPool : MonoBehaviour
    {
        public GameObject prefab;
        public int size = 10;

        private List<GameObject> objects;
        private int nextIndex;

        // The objects are made on first use, when the prefab and size have been set
        private void InitIfNeeded()
        {
            if (objects != null)
            {
                return;
            }

            objects = new List<GameObject>();
            for (int i = 0; i < transform.childCount; ++i)
            {
                objects.Add(transform.GetChild(i).gameObject);
            }

            while (prefab != null && objects.Count < size)
            {
                GameObject obj = Instantiate(prefab, transform);
                obj.SetActive(false);
                objects.Add(obj);
            }
        }

        // Returns a free object, activated, or null when the pool has no objects
        public GameObject GetFreeObject()
        {
            InitIfNeeded();

            if (objects.Count == 0)
            {
                return null;
            }

            int chosen = nextIndex;
            for (int i = 0; i < objects.Count; ++i)
            {
                int index = (nextIndex + i) % objects.Count;
                if (!objects[index].activeSelf)
                {
                    chosen = index;
                    break;
                }
            }
            nextIndex = (chosen + 1) % objects.Count;

            GameObject obj = objects[chosen];
            obj.SetActive(false);
            obj.transform.SetAsLastSibling();
            obj.SetActive(true);
            return obj;
        }

        public List<T> GetAllObjectOfType<T>()
        {
            InitIfNeeded();

            List<T> result = new List<T>();
            for (int i = 0; i < objects.Count; ++i)
            {
                result.AddRange(objects[i].GetComponentsInChildren<T>(true));
            }
            return result;
        }
    }
}
