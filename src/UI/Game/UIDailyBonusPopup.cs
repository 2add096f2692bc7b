/*
 * The daily bonus popup, pushed as "DailyBonusPopup". Its prize kinds are shared with the daily
 * missions reward.
 */
public class UIDailyBonusPopup : UIPopup
{
    public enum DailyPrizesTypes { Fruits, Coins, MediumStickerPack }
}
