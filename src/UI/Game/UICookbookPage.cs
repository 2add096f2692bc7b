/*
 * The cookbook page ("CookbookPage"). When the recipes manager has loaded a category it sends the
 * active page CakesLoaded; the page then takes the loaded cakes under itself, in the manager's
 * order, so they show with it.
 */
using UnityEngine;

public class UICookbookPage : UIPage
{
    void CakesLoaded()
    {
        foreach (UICake cake in StrawberryRecipesManager.Instance.GetRecipesList())
        {
            cake.transform.parent = transform;
        }
    }
}
