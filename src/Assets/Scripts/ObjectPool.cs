using System.Collections.Generic;
using UnityEngine;

namespace TankMerger
{
    // A fixed set of objects kept as children of the pool; a free object is an inactive one.
    // Users deactivate an object to give it back.
    public class ObjectPool : MonoBehaviour
    {
        public GameObject prefab;
        public int size = 10;

        private List<GameObject> objects;

        void Awake()
        {
            InitIfNeeded();
        }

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

        // Returns an inactive object, activated, or null when all of them are in use
        public GameObject GetFreeObject()
        {
            InitIfNeeded();

            for (int i = 0; i < objects.Count; ++i)
            {
                if (objects[i] != null && !objects[i].activeSelf)
                {
                    objects[i].transform.SetAsLastSibling();
                    objects[i].SetActive(true);
                    return objects[i];
                }
            }

            return null;
        }

        public List<T> GetAllObjectOfType<T>()
        {
            InitIfNeeded();

            List<T> result = new List<T>();
            for (int i = 0; i < objects.Count; ++i)
            {
                if (objects[i] != null)
                {
                    result.AddRange(objects[i].GetComponentsInChildren<T>(true));
                }
            }
            return result;
        }
    }
}
