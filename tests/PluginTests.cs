/*
 * Checks the plug-in through the stubs: every test writes a config file, captures console output
 * and loads a new Plugin, which Dispose destroys again. Items are built with chosen limits, type,
 * quality and durability, then reached through a cloned or copied ObjectDB, a spawned clone or the
 * ItemStacks rewrite, and their m_maxStackSize is read back.
 */
using System.IO;
using ItemStacks;
using SolreTec.SafeItemStacks;
using UnityEngine;
using Xunit;
using static ItemDrop.ItemData;

// One class, so that no two tests patch the game at once.
public sealed class PluginTests : System.IDisposable
{
    readonly StringWriter log = new();
    readonly Plugin plugin;

    public PluginTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // StackSize 7 is kept, 5000 is held to 1000 and 1 is raised to 2, as the logged line
        // shows; the utility setting is absent here and comes out as 50.
        File.WriteAllText("BepInEx/config/" + Plugin.Guid + ".cfg", "[Stacking]\nStackSize = 7\nSealBreakerStackSize = 5000\nMeadBaseStackSize = 1\n");
        System.Console.SetOut(log);
        plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    public void Dispose() => Object.Destroy(plugin);

    static GameObject Item(string prefab, int limit, string token = "", ItemType type = ItemType.Material, int quality = 1, bool durability = false)
    {
        var item = new GameObject(prefab).AddComponent<ItemDrop>();
        item.m_itemData.m_shared = new() { m_name = token, m_maxStackSize = limit, m_itemType = type, m_maxQuality = quality, m_useDurability = durability };
        return item.gameObject;
    }

    static GameObject Egg() => Item("DragonEgg", 100, "$item_dragonegg");

    /// <summary>
    /// AddComponent wakes the database while its list is still empty, so these items are reached
    /// only by a later Instantiate or CopyOtherDB.
    /// </summary>
    static ObjectDB Database(params GameObject[] items)
    {
        var db = new GameObject("ObjectDB").AddComponent<ObjectDB>();
        db.m_items = [.. items];
        return db;
    }

    static int Limit(GameObject item) => item.GetComponent<ItemDrop>().m_itemData.m_shared.m_maxStackSize;

    [Fact]
    public void LoadingLogsTheSettingsHeldInRange() =>
        Assert.Contains("dragon eggs 7, seal breakers 1000, mead bases 2, selected utility items 50.", log.ToString());

    [Fact]
    public void DatabaseAwakeSetsListedItemsOnly()
    {
        GameObject[] items =
        [
            Egg(), Item("DvergrKey", 1, type: ItemType.Misc), Item("MeadBaseTasty", 10), Item("BarleyWineBase", 1), Item("SaddleLox", 1),
            Item("CryptKey", 1, durability: true), Item("SaddleMoose", 1, quality: 2), Item("SaddleAsksvin", 1, type: ItemType.OneHandedWeapon), Item("Wood", 1),
        ];
        // The stub's shallow clone shares this list, so waking the clone changes the very items
        // checked below.
        Object.Instantiate(Database(items).gameObject);
        Assert.Equal([7, 1000, 10, 2, 50, 1, 1, 1, 1], System.Array.ConvertAll(items, Limit));
    }

    [Fact]
    public void CopyOtherDBSetsTheCopy()
    {
        var egg = Egg();
        Database().CopyOtherDB(Database(egg));
        Assert.Equal(7, Limit(egg));
    }

    [Fact]
    public void SpawnedItemGoesByDropPrefabElseByNameLessClone()
    {
        // Named Wood but dropping as DvergrKey, this item gets DvergrKey's 1000; the SaddleLox
        // clone still gets 50 under the name SaddleLox(Clone).
        var dropped = Item("Wood", 1);
        dropped.GetComponent<ItemDrop>().m_itemData.m_dropPrefab = new GameObject("DvergrKey");
        Assert.Equal(1000, Limit(Object.Instantiate(dropped)));
        Assert.Equal(50, Limit(Object.Instantiate(Item("SaddleLox", 1))));
    }

    [Fact]
    public void ItemStacksRewriteIsUndoneForListedItems()
    {
        GameObject[] items = [Egg(), Item("DvergrKey", 1), Item("Wood", 10)];
        // Times 3 would give 300, 3 and 30; the listed egg and key go back to 7 and 1000, while
        // Wood keeps 30.
        ItemStacksPlugin.ModifyItemStackSizeAndWeight(Database(items), 3);
        Assert.Equal([7, 1000, 30], System.Array.ConvertAll(items, Limit));
    }

    [Fact]
    public void UnloadingLeavesDatabasesAndItemsAlone()
    {
        Object.Destroy(plugin);
        var egg = Egg();
        Object.Instantiate(Database(egg).gameObject);
        ItemStacksPlugin.ModifyItemStackSizeAndWeight(Database(egg), 3);
        // With the plug-in gone, the clone leaves the egg at 100, so times 3 gives 300.
        Assert.Equal(300, Limit(egg));
        Assert.Equal(1, Limit(Object.Instantiate(Item("DvergrKey", 1))));
    }
}
