/*
 * A pickup on the track. Only its Type is used: what a pickup gives (coins, the character's
 * fruit) or which boost it starts; boosts are upgraded in the shop (<boosts> in the configuration).
 */
public class StrawberryBonus
{
    public enum Type
    {
        Coin,
        Fruit,
        Magnet,
        Multiplier,
        Shield
    }
}
