// Stand-in for the Unity engine: the script attributes, HideFlags and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        // The component the engine adds along with the script.
        internal readonly Type Type;

        public RequireComponent(Type t)
        {
            Type = t;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        DontSaveInEditor = 4,
        NotEditable = 8
    }

    public struct LayerMask
    {
        // Layer names by index; "" for an unnamed layer, as in Unity.
        static readonly string[] Names = new string[32];

        internal int value;

        static LayerMask()
        {
            string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "FireBlock", "HosepipeBones" };
            for (int i = 0; i < Names.Length; i++)
            {
                Names[i] = i < builtIn.Length ? builtIn[i] : "";
            }
        }

        // -1 for a name no layer has.
        public static int NameToLayer(string n)
        {
            return string.IsNullOrEmpty(n) ? -1 : Array.IndexOf(Names, n);
        }

        public static string LayerToName(int l)
        {
            return l >= 0 && l < Names.Length ? Names[l] : "";
        }

        internal static void AddLayer(string name, int index)
        {
            Names[index] = name;
        }
    }
}
