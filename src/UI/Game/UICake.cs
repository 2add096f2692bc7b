/*
 * A recipe shown in the cookbook. Its GameObject name is the recipe id; its ingredients come from
 * the configuration's recipe of that id, and cakes sort in the configuration's recipe order.
 */
using System;
using UnityEngine;

public class UICake : MonoBehaviour, IComparable<UICake>
{
    protected StrawberryDataLoader.Recipe recipe;
    protected int recipeIndex = -1;

    protected void LoadRecipe()
    {
        if (recipeIndex < 0)
            StrawberryDataLoader.Instance.GetRecipe(name, ref recipe, ref recipeIndex);
    }

    public StrawberryDataLoader.RecipeIngredient[] GetIngredients()
    {
        LoadRecipe();
        return recipe.ingredients;
    }

    public int CompareTo(UICake other)
    {
        LoadRecipe();
        other.LoadRecipe();
        return recipeIndex.CompareTo(other.recipeIndex);
    }
}
