/*
 * Starts a fresh game and checks that bundled data is loaded: the orange dress item reads as a
 * dress, recipe cake_0 is found with two ingredients, and a locale string is non-empty.
 */
using StrawberryShortcake.Shop;

public class StartupTests
{
    [Fact]
    public void GameStartsAndLoadsBundledData()
    {
        TestGame.StartFresh();
        StrawberryDataLoader loader = StrawberryDataLoader.Instance;

        Assert.Equal(ItemType.Dress, loader.GetItemFromId("orange_dress_1").type);
        StrawberryDataLoader.Recipe recipe = new StrawberryDataLoader.Recipe();
        int index = -1;
        Assert.True(loader.GetRecipe("cake_0", ref recipe, ref index));
        Assert.Equal(2, recipe.ingredients.Length);
        Assert.NotEqual(string.Empty, loader.GetLocaleString("quit_confirm"));
    }
}
