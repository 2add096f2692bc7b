/*
 * The in-app store page. It shows one category of products at a time; ShowCategory picks it.
 */
using UnityEngine;

public class UIInAppPage : UIPage
{
    public enum InAppCategories { Coins, Stickerpacks }

    public GameObject[] categories;     //one per InAppCategories

    public void ShowCategory(InAppCategories category)
    {
        for (int i = 0; i < categories.Length; i++)
        {
            categories[i].SetActive(i == (int)category);
        }
    }
}
