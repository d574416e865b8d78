// Stand-in for the other stacking add-on (ItemStacks), which can't be had here: it multiplies
// every item's stack limit by a factor.
using System.Runtime.CompilerServices;

namespace ItemStacks
{
    public static class ItemStacksPlugin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ModifyItemStackSizeAndWeight(ObjectDB db, int factor)
        {
            foreach (var item in db.m_items) item.GetComponent<ItemDrop>().m_itemData.m_shared.m_maxStackSize *= factor;
        }
    }
}
