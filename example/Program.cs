// Does the host's part: loads the plug-in, then builds, copies and spawns the game's items.
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.SafeItemStacks;
using UnityEngine;
using Object = UnityEngine.Object;

// Adding the component sends its Awake at once, so the plug-in is loaded before any database below
// wakes.
var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();

GameObject Item(string prefab, int limit, string token = "")
{
    var item = new GameObject(prefab).AddComponent<ItemDrop>();
    item.m_itemData.m_shared = new() { m_name = token, m_maxStackSize = limit };
    return item.gameObject;
}

void Print(string step, IEnumerable<GameObject> items) => Console.WriteLine(step + ": " + string.Join(", ", items.Select(item => item.name + " " + item.GetComponent<ItemDrop>().m_itemData.m_shared.m_maxStackSize)));

var holder = new GameObject("_GameMain");
// AddComponent wakes this ObjectDB while m_items is still empty; the list is assigned only
// afterwards, so the first Awake that sees these items is the clone's.
holder.AddComponent<ObjectDB>().m_items =
[
    Item("DragonEgg", 1, "$item_dragonegg"), Item("DvergrKey", 1), Item("MeadBaseMinorHealth", 10), Item("SaddleLox", 1), Item("Wood", 30),
];

var db = Object.Instantiate(holder).GetComponent<ObjectDB>();
Print("ObjectDB.Awake", db.m_items);

var copy = new GameObject("_GameMain").AddComponent<ObjectDB>();
copy.CopyOtherDB(db);
Print("ObjectDB.CopyOtherDB", copy.m_items);

// Multiplies the stack sizes in db by 2; the printout shows which items end up with other limits.
ItemStacks.ItemStacksPlugin.ModifyItemStackSizeAndWeight(db, 2);
Print("ItemStacks x2", db.m_items);

// The spawned clone is named SaddleLox(Clone).
Print("Spawned", [Object.Instantiate(Item("SaddleLox", 1))]);

Object.Destroy(plugin);
