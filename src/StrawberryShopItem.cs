/*
 * Marks a dress model under the player: id is the shop id of the dress it shows. The first one
 * found under the player is the dress being worn.
 */
using UnityEngine;

public class StrawberryShopItem : MonoBehaviour
{
    public string id;
}
