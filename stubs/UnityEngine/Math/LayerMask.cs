// Stand-in for Unity's LayerMask (bit mask of layers; names from a table the Host fills).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>
        /// Unity's LayerMask has no such setter; here layer names come only from this table, and
        /// this is the only way to change it.
        /// </summary>
        internal static void SetName(int layer, string name)
        {
            names[layer] = name;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
