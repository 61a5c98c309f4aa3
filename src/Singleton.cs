/*
 * Generic base for MonoBehaviours that keeps one shared instance per type T in a static field.
 * Instance only searches the loaded scenes and may return null, while GetOrCreateInstance builds a
 * hidden GameObject that survives scene loads. Both reuse the cached field once it is set.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Unity's overloaded null check treats a destroyed instance as null, so both accessors look it
    /// up or create it again.
    /// </summary>
    internal static T _instance;

    #endregion

    #region Properties

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                // With duplicates, the first object found is still cached and returned after the
                // error is logged.
                if (FindObjectsOfType(typeof(T)).Length > 1)
                {
                    Debug.LogError("[Singleton] Something went really wrong " +
                        " - there should never be more than 1 singleton!" +
                        " Reopening the scene might fix it.");
                    return _instance;
                }

                if (_instance == null)
                {
                    Debug.Log("[Singleton] Could not find singletone " + typeof(T));
                }
                else
                {
                    Debug.Log("[Singleton] Using instance already created: " +
                        _instance.gameObject.name);
                }
            }

            return _instance;
        }
    }

    #endregion

    #region Methods

    public static T GetOrCreateInstance()
    {
        if (_instance == null)
        {
            GameObject singleton = new GameObject();
            // Hidden from the hierarchy, not editable, and never saved with the scene in the
            // editor.
            singleton.hideFlags = HideFlags.NotEditable | HideFlags.DontSaveInEditor | HideFlags.HideInHierarchy;
            _instance = singleton.AddComponent<T>();
            singleton.name = typeof(T).Name;
            DontDestroyOnLoad(singleton);
        }

        return _instance;
    }

    #endregion
}
