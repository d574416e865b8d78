/*
 * Raises the maximum stack size of a few chosen items once the game's item data is loaded. Harmony
 * postfixes on ObjectDB.Awake, ObjectDB.CopyOtherDB and ItemDrop.Awake pass each item to Apply.
 * Apply skips items with durability, more than one quality level, or a type other than Material or
 * Misc, then asks StackPolicy.Limit for the new limit. When the ItemStacks plugin is present, its
 * ModifyItemStackSizeAndWeight is postfixed too, so these limits are set again after it runs.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace SolreTec.SafeItemStacks
{
    [BepInPlugin(Guid, "Safe Item Stacks", "1.0.0")]
    [BepInDependency("net.mtnewton.itemstacks", BepInDependency.DependencyFlags.SoftDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Guid = "SolreTec.SafeItemStacks";
        /// <summary>
        /// The config entries are static because the static patch methods and Apply read them.
        /// </summary>
        static ConfigEntry<int> eggSize;
        static ConfigEntry<int> sealSize;
        static ConfigEntry<int> meadSize;
        static ConfigEntry<int> utilitySize;
        Harmony harmony;

        void Awake()
        {
            eggSize = Config.Bind("Stacking", "StackSize", 50, new ConfigDescription("Maximum dragon eggs per stack. Applies only to dragon eggs.", new AcceptableValueRange<int>(2, 1000)));
            sealSize = Config.Bind("Stacking", "SealBreakerStackSize", 50, new ConfigDescription("Stack limit for completed seal breakers only. Does not reduce a higher existing limit. Restart after changing.", new AcceptableValueRange<int>(2, 1000)));
            meadSize = Config.Bind("Stacking", "MeadBaseStackSize", 50, new ConfigDescription("Stack limit for mead bases. Fermenters still consume one base per batch. Does not reduce a higher existing limit. Restart after changing.", new AcceptableValueRange<int>(2, 1000)));
            utilitySize = Config.Bind("Stacking", "UtilityStackSize", 50, new ConfigDescription("Stack limit for swamp keys and saddles only. Equipment and all Dyrnwyn items are excluded. Does not reduce higher existing limits. Restart after changing.", new AcceptableValueRange<int>(2, 1000)));
            // PatchAll finds the three nested classes marked with HarmonyPatch in this assembly.
            harmony = new Harmony(Guid); harmony.PatchAll(typeof(Plugin).Assembly);
            // TypeByName returns null when ItemStacks is not loaded, so the extra postfix is
            // skipped.
            var itemStacks = AccessTools.TypeByName("ItemStacks.ItemStacksPlugin");
            var method = itemStacks == null ? null : AccessTools.Method(itemStacks, "ModifyItemStackSizeAndWeight");
            if (method != null) harmony.Patch(method, postfix: new HarmonyMethod(typeof(Plugin), nameof(AfterItemStacks)));
            Logger.LogInfo("Stack limits: dragon eggs " + eggSize.Value + ", seal breakers " + sealSize.Value + ", mead bases " + meadSize.Value + ", selected utility items " + utilitySize.Value + ". Weight, teleport rules and fermenter consumption unchanged.");
        }

        static void Apply(ItemDrop item)
        {
            if (!item || item.m_itemData == null || item.m_itemData.m_shared == null) return;
            var s = item.m_itemData.m_shared;
            if (s.m_useDurability || s.m_maxQuality > 1 || s.m_itemType != ItemDrop.ItemData.ItemType.Material && s.m_itemType != ItemDrop.ItemData.ItemType.Misc) return;
            // The drop prefab name is preferred; a scene instance's own name may end in "(Clone)",
            // which Limit strips.
            var prefab = item.m_itemData.m_dropPrefab ? item.m_itemData.m_dropPrefab.name : item.gameObject.name;
            s.m_maxStackSize = StackPolicy.Limit(prefab, s.m_name, s.m_maxStackSize, eggSize.Value, sealSize.Value, meadSize.Value, utilitySize.Value);
        }

        static void ApplyDB(ObjectDB db)
        {
            if (!db || db.m_items == null) return;
            foreach (var entry in db.m_items) if (entry) Apply(entry.GetComponent<ItemDrop>());
        }

        /// <summary>
        /// Harmony binds __0 to the patched method's first argument, so that argument must be an
        /// ObjectDB.
        /// </summary>
        static void AfterItemStacks(ObjectDB __0) => ApplyDB(__0);

        /// <summary>
        /// Passing this instance's Id removes only the patches this plugin added.
        /// </summary>
        void OnDestroy() { if (harmony != null) harmony.UnpatchAll(harmony.Id); }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        static class DBAwake
        {
            /// <summary>
            /// Last priority and running after ItemStacks let this postfix write the final value.
            /// </summary>
            [HarmonyPriority(Priority.Last)]
            [HarmonyPostfix]
            [HarmonyAfter(new string[] { "net.mtnewton.itemstacks" })]
            static void Postfix(ObjectDB __instance) => ApplyDB(__instance);
        }

        [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
        static class DBCopy
        {
            [HarmonyPostfix]
            [HarmonyPriority(Priority.Last)]
            [HarmonyAfter(new string[] { "net.mtnewton.itemstacks" })]
            static void Postfix(ObjectDB __instance) => ApplyDB(__instance);
        }

        /// <summary>
        /// Also covers ItemDrop instances, whose shared data may not come from the database pass.
        /// </summary>
        [HarmonyPatch(typeof(ItemDrop), "Awake")]
        static class DropAwake
        {
            [HarmonyPostfix]
            [HarmonyPriority(Priority.Last)]
            static void Postfix(ItemDrop __instance) => Apply(__instance);
        }
    }

    internal static class StackPolicy
    {
        internal static int Limit(string prefab, string token, int current, int eggs, int seals, int mead, int utility = 50)
        {
            // Eggs are matched by name token, not prefab, and get exactly the configured value,
            // which can lower an existing limit.
            if (token == "$item_dragonegg") return eggs;
            // 7 is the length of "(Clone)", so "CryptKey(Clone)" becomes "CryptKey".
            if (prefab != null && prefab.EndsWith("(Clone)", System.StringComparison.Ordinal)) prefab = prefab.Substring(0, prefab.Length - 7);
            if (prefab == "DvergrKey") return System.Math.Max(current, seals);
            // Max never lowers a limit: with mead 50, a current limit of 10 becomes 50, but 100
            // stays 100.
            if (prefab == "BarleyWineBase" || (prefab != null && prefab.StartsWith("MeadBase", System.StringComparison.Ordinal))) return System.Math.Max(current, mead);
            switch (prefab)
            {
                case "CryptKey":
                case "SaddleLox":
                case "SaddleAsksvin":
                case "SaddleMoose":
                    return System.Math.Max(current, utility);
                default:
                    // Any other prefab keeps its current limit.
                    return current;
            }
        }
    }
}
