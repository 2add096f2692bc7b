/*
 * The in-run page ("IngamePage"). Its fruit and coin counters are what mission prizes count up
 * into; each counter's parent holds the icon the prize sprites fly to ("ScoreIcon", "CoinsIcon")
 * and an Animation with the "counter_inc" clip.
 */
public class UIIngamePage : UIPage
{
    public UITextField tfScore;
    public UITextField tfCoins;
}
