/*
 * The shop page. It shows one tab of items at a time; ShowTab picks it, e.g. the fruit tab after
 * "not enough fruit" or the dresses tab after a locked recipe class.
 */
using UnityEngine;

public class UIShopPage : UIPage
{
    public enum ShopType { Fruit, Dress }

    public GameObject[] tabs;       //one per ShopType

    public void ShowTab(ShopType type)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(i == (int)type);
        }
    }
}
