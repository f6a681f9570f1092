// Stand-in for what Unity's Object.Instantiate does: clones an object with its children and components and
// copies their serialized fields (public and [SerializeField]; through [Serializable] classes, arrays and lists).
// References to objects or components inside the cloned hierarchy point at their clones, others are kept.
// Engine stand-in components (this assembly) copy all their fields except [NonSerialized] ones. Event listeners
// whose target lies inside the hierarchy are pointed at the clone, like Unity's persistent listeners.
// The clone goes under the given parent or into the active scene; Awake/OnEnable run before Instantiate returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Assembly Own = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        public static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            clone.name = src.name + "(Clone)";

            Transform ct = clone.m_Transform, st = src.m_Transform;
            if (parent != null && !Object.IsNull(parent))
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
                if (position.HasValue) { ct.position = position.Value; ct.rotation = rotation ?? Quaternion.identity; }
                else if (worldStays) { ct.position = st.position; ct.rotation = st.rotation; }
            }
            else
            {
                SceneManagement.SceneData scene = SceneManagement.SceneManager.TargetScene;
                clone.m_Scene = scene;
                scene.roots.Add(clone);
                ct.m_LocalPosition = position ?? st.position;
                ct.m_LocalRotation = rotation ?? st.rotation;
            }
            Engine.Refresh(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                if (c is Transform t)
                {
                    go.m_Transform = (Transform)copy;
                    go.m_Transform.CopyFrom(t);
                }
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.gameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        // ScriptableObjects and other assets: a copy of their fields, named "(Clone)".
        private static Object CloneAsset(Object original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                Engine.AwakeAsset(copy);
                return copy;
            }
            Object clone = original is Texture2D tex ? tex.CloneTexture() : original is Material m ? new Material(m) : original.ShallowClone();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsToCopy(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        private static List<FieldInfo> FieldsToCopy(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (t.Assembly == Own || JsonUtility.IsSerializedField(f)) list.Add(f);
                    }
                }
                fieldCache[type] = list;
                return list;
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is UnityEventBase ev) return ev.CloneWith(d => Remap(d, map));
            // Unity does not serialize plain delegate fields, so its clone keeps whatever the
            // clone's constructor set; here the delegate is carried over, and each call whose
            // target is an object of the cloned hierarchy is rebound to that object's clone.
            if (v is Delegate del) return Remap(del, map);
            // At depth 10 the value is shared with the original rather than copied, whereas
            // Unity's serializer stops at its depth limit of 10 and copies nothing deeper.
            if (depth >= MaxDepth) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // Unity does not serialize dictionaries, so its Instantiate leaves such a field as the
            // clone's constructor set it; here a new dictionary of the same type gets every entry,
            // with keys and values copied by the same rules as other values.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (t.Assembly == typeof(object).Assembly) return v;
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == Own)
            {
                object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? RuntimeHelpers.GetUninitializedObject(t)
                    : Activator.CreateInstance(t, true);
                foreach (FieldInfo f in FieldsToCopy(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        private static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            if (d == null) return null;
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object target && map.TryGetValue(target, out Object clone))
                    p = Delegate.CreateDelegate(part.GetType(), clone, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
