/*
 * What the player did while decorating one recipe in the cook lab, reported by the analytics
 * manager's TrackRecipe when the recipe is done.
 */
public class RecipeTracking
{
    public StrawberryRecipesManager.CookbookTypes RecipeType;
    public int NumColorChanges;
    public int NumUndos;
    public int NumClearAll;
    public bool PhotoTaken;
}
