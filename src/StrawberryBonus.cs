/*
 * A pickup on the track. Its type says what it gives (coins, the character's fruit) or which
 * boost it starts; boosts are upgraded in the shop (<boosts> in the configuration).
 */
using UnityEngine;

public class StrawberryBonus : MonoBehaviour
{
    public enum Type
    {
        Coin,
        Fruit,
        Magnet,
        Multiplier,
        Shield
    }

    public Type type;
}
