// Stand-in for the game's item classes; the methods that the plug-in patches are never inlined.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake() { }

    public class ItemData
    {
        public SharedData m_shared = new();
        public GameObject m_dropPrefab;

        public enum ItemType { Material, Misc, OneHandedWeapon }

        public class SharedData
        {
            public string m_name;
            public ItemType m_itemType;
            public int m_maxStackSize;
            public int m_maxQuality = 1;
            public bool m_useDurability;
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public List<GameObject> m_items = new();

    /// <summary>
    /// Empty body, unlike the game's own ObjectDB.Awake: here only what a patch adds runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other) { m_items = [.. other.m_items]; }
}
