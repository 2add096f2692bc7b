/*
 * Sprite tables of the interface: one sprite per fruit (indexed by FruitType) and one icon per
 * mission class (indexed by the mission class). An entry the tables lack gets a blank placeholder
 * sprite named after what was asked for.
 */
using UnityEngine;
using StrawberryShortcake.Shop;

public class UIDatas : Manager<UIDatas>
{
    public Sprite[] fruitSprites;
    public Sprite[] missionIcons;

    public Sprite GetFruitSprite(FruitType fruit)
    {
        return Pick(fruitSprites, (int)fruit, "fruit_" + fruit);
    }

    public Sprite GetMissionIcon(StrawberryMissions.MissionClass clazz)
    {
        return Pick(missionIcons, (int)clazz, "mission_" + clazz);
    }

    protected static Sprite Pick(Sprite[] sprites, int index, string name)
    {
        if (null != sprites && index >= 0 && index < sprites.Length && null != sprites[index])
            return sprites[index];

        Sprite blank = new Sprite();
        blank.name = name;
        return blank;
    }
}
