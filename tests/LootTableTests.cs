/*
 * Checks that treasure rolls follow rarity weights: a dungeon asset gets its private treasure list
 * set by reflection, then 2000 rolls are counted per item.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LootTableTests
{
    /// <summary>
    /// Writes a field by name whatever its visibility, so a serialized list can be filled without
    /// the editor; a wrong name makes GetField return null and SetValue throw.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static ItemAsset Item(string name)
    {
        ItemAsset item = ScriptableObject.CreateInstance<ItemAsset>();
        item.name = name;
        return item;
    }

    [Fact]
    public void DungeonTreasureRollPicksByRarityWeight()
    {
        ItemAsset common = Item("common"), rare = Item("rare"), never = Item("never");
        DungeonAsset dungeon = ScriptableObject.CreateInstance<DungeonAsset>();
        Set(dungeon, "treasures", new[]
        {
            new DungeonTreasures { treasure = common, rarity = 9 },
            new DungeonTreasures { treasure = rare, rarity = 1 },
            new DungeonTreasures { treasure = never, rarity = 0 },
        });

        var rolled = dungeon.RollTreasure(2000);

        Assert.Equal(2000, rolled.Count);
        int commons = rolled.Count(i => i == common), rares = rolled.Count(i => i == rare);
        Assert.Equal(0, rolled.Count(i => i == never));
        // With weights 9, 1 and 0 the rare item has a chance of 1 in 10, so about 200 of 2000
        // rolls; the 120–290 range allows for random spread, and a zero weight must never be
        // picked.
        Assert.InRange(rares, 120, 290);
        Assert.Equal(2000, commons + rares);
    }
}
