/*
 * Lists the active daily missions in panel rows and queues one prize for each completed mission
 * that has not yet been rewarded. The prizes are then played one at a time. StartPrizeAnim credits
 * a prize at once and saves. UpdatePrizeAnimation, driven from Update, counts the shown total up,
 * launches flying sprites, fills the bar and, 1.25 s after each count ends, starts the next prize.
 * OnShowSaveMeFirstTime must run first, because it caches the pages, sprites and prize queue that
 * everything else reads. LateUpdate and OnEnable record and restore the panel clip's time, so
 * hiding and reshowing the panel resumes the clip where it stopped.
 */
using globalData;
using System;
using UnityEngine;
using System.Linq;
using StrawberryShortcake.Shop;

public class UIIngameMissionsPanel : MonoBehaviour
{
	/// <summary>
	/// Coin amount given for the second prize in the day's order; fruit uses fruitMissionPrize
	/// below for the first.
	/// </summary>
	public static int coinsMissionPrize = 100;

	public static int fruitMissionPrize = 50;

	public Sprite CoinsSprite;

	public Sprite PacketSprite;

	public Sprite PackIconSprite;

	public Animation panelAnim;

	public UIMissionPanel[] missionsPanels;

	public Animation packsAnchorAnim;

	public UITextField tfPacks;

	public ParticleSystem missionCompletedFX;

	protected Sprite currentFruitSprite;

	/// <summary>
	/// Index into currentPrizes of the prize being awarded. UpdatePrizeAnimation advances it when a
	/// count finishes, and reaching the array length ends the sequence.
	/// </summary>
	private int currentPrizeAnimIndex;

	protected UIIngameMissionsPanel.PrizeDatas[] currentPrizes;

	/// <summary>
	/// Index into currentPrizes of the prize started last; -1 means no prize has started. It picks
	/// which bar segment and OnPrize code apply.
	/// </summary>
	private int startedPrizeIndex = -1;

	protected UIIngamePage ingamePage;

	protected UIMissionsPage missionsPage;

	protected StrawberryMissions missionsManager;

	protected bool shouldBeActive;

	/// <summary>
	/// Pool of ten sprite copies that fly from a mission row to the counter; they are created in
	/// InitAnimatedObjects and destroyed in DisableAll.
	/// </summary>
	private UIRewardPage.AnimatedObject[] animatedObjects = new UIRewardPage.AnimatedObject[10];

	protected Vector3 startPosition = default(Vector3);

	protected Vector3 finalPosition = default(Vector3);

	/// <summary>
	/// Game time of the next one-unit counter step; countDt is the spacing between steps.
	/// </summary>
	protected float countTimer = -1f;

	protected float countDt = -1f;

	private bool adding;

	private bool wasPack;

	/// <summary>
	/// Total shown in the counter while it counts up; localCurrent is the prize amount and
	/// localDelta is how many units have been counted so far.
	/// </summary>
	protected int localTotal;

	protected int localDelta;

	protected int localCurrent;

	protected UITextField tfTotalPrize;

	protected Animation counterAnim;

	protected float addingObjectsTimer = -1f;

	protected float textTimer = -1f;

	protected float timerBetweenAnimations = -1f;

	protected float timerAfterReward = -1f;

	protected float floatingObjectAnimTime = 1f;

	protected string playedClip;

	protected float playedClipTime;

	protected int rewardedCount;

	/// <summary>
	/// barFill is the counted fraction of the current prize (0..1); barValue is the bar as shown
	/// and barValueTo is the value it moves toward.
	/// </summary>
	protected float barFill;

	protected float barValue;

	protected float barValueTo;

	protected bool isIngamePage;

	protected float prizeDownLimit = 10f;

	protected float prizeUpperLimit = 200f;

	public bool ShouldBeActive()
	{
		return this.shouldBeActive;
	}

	/// <summary>
	/// Rewind and Sample apply the clip's first frame at once. Update calls DisableAll once this
	/// clip's normalized time reaches 1.
	/// </summary>
	public void PlayExitAnim()
	{
		this.panelAnim.Rewind("GameMissionPanelAnimExit");
		this.panelAnim.Play("GameMissionPanelAnimExit");
		this.panelAnim.Sample();
		this.playedClip = "GameMissionPanelAnimExit";
		this.playedClipTime = 0f;
	}

	/// <summary>
	/// Entry point that every other call depends on. ingamePage must be found before
	/// InitAnimatedObjects clones its score icon. isIngamePage decides whether prizes go to the
	/// current run's player or to persistent data.
	/// </summary>
	public void OnShowSaveMeFirstTime()
	{
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
		this.panelAnim.Rewind("GameMissionPanelAnimEnter");
		this.panelAnim.Play("GameMissionPanelAnimEnter");
		this.panelAnim.Sample();
		this.playedClip = "GameMissionPanelAnimEnter";
		this.playedClipTime = 0f;
		this.ingamePage = UIRoot.Instance.transform.FindChild("IngamePage").GetComponent<UIIngamePage>();
		this.missionsPage = UIRoot.Instance.transform.FindChild("MissionsPage").GetComponent<UIMissionsPage>();
		this.currentFruitSprite = Manager<UIDatas>.Get().GetFruitSprite(StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit());
		this.isIngamePage = this.ingamePage.gameObject.activeInHierarchy;
		this.localCurrent = 0;
		this.localDelta = 0;
		this.InitAnimatedObjects();
		this.FillMissionData();
		// Leaves the sticker-pack counter hidden at the first frame of its enter clip until a pack
		// prize plays it.
		this.packsAnchorAnim.gameObject.SetActive(false);
		this.packsAnchorAnim.Stop();
		this.packsAnchorAnim["stickerPackFruitsPanelEnter"].time = 0f;
		this.packsAnchorAnim.Sample();
		this.missionCompletedFX.gameObject.SetActive(false);
		this.shouldBeActive = true;
	}

	/// <summary>
	/// Reshows the panel only between OnShowSaveMeFirstTime and DisableAll.
	/// </summary>
	public void OnShowSaveMeOrMissions()
	{
		if (this.shouldBeActive && !base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
	}

	public void OnHideSaveMeOrMissions()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Also clears playedClip, so OnEnable does not replay the exit clip, and clears
	/// shouldBeActive, so OnShowSaveMeOrMissions cannot reshow the panel.
	/// </summary>
	public void DisableAll()
	{
		this.shouldBeActive = false;
		if (this.animatedObjects != null)
		{
			for (int i = 0; i < this.animatedObjects.Length; i++)
			{
				if (this.animatedObjects[i] != null && null != this.animatedObjects[i].obj)
				{
					UnityEngine.Object.DestroyImmediate(this.animatedObjects[i].obj);
					this.animatedObjects[i].obj = null;
					this.animatedObjects[i].rndr = null;
				}
			}
		}
		this.timerAfterReward = -1f;
		this.panelAnim.Stop();
		this.playedClip = null;
		this.missionCompletedFX.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reads the queue built by FillMissionData, so it needs OnShowSaveMeFirstTime to have run.
	/// </summary>
	public bool WillPlayMissionsReward()
	{
		return this.currentPrizes.Length > 0;
	}

	public bool isAnimating()
	{
		return this.adding;
	}

	/// <summary>
	/// The full prize is written to the store straight away, while localTotal starts at the old
	/// value and counts up on screen. Example: 100 coins with 250 held shows 250, stores 350, then
	/// counts to 350. Past the last prize it ends the sequence instead. SaveData runs in both
	/// cases.
	/// </summary>
	public void StartPrizeAnim()
	{
		if (this.currentPrizeAnimIndex < this.currentPrizes.Length)
		{
			Manager<UIRoot>.Get().GetComponent<StrawberryInterfaceSounds>().PlayReward();
			this.startedPrizeIndex++;
			// Keeps the index in range; it otherwise moves in step with currentPrizeAnimIndex.
			if (this.startedPrizeIndex >= this.currentPrizes.Length)
			{
				this.startedPrizeIndex = this.currentPrizes.Length - 1;
			}
			// Counting and sprite launching both start from this moment.
			this.addingObjectsTimer = TimeManager.Instance.MasterSource.TotalTime;
			this.countTimer = this.addingObjectsTimer;
			this.adding = true;
			// Scale and rotation given to the flying sprites; a pack sets the scale to 0.5.
			float scale = 1f;
			float rotation = 0f;
			Sprite prizeSprite = this.CoinsSprite;
			// Marks the mission rewarded in both managers before the animation plays.
			StrawberryFeats.Instance.OnMissionRewarded(this.currentPrizes[this.currentPrizeAnimIndex].mission.id);
			StrawberryMissions.Instance.OnMissionRewarded(this.currentPrizes[this.currentPrizeAnimIndex].mission.index);
			this.missionCompletedFX.gameObject.SetActive(true);
			this.missionCompletedFX.transform.position = this.currentPrizes[this.currentPrizeAnimIndex].panel.transform.position;
			if (this.currentPrizes[this.currentPrizeAnimIndex].type == UIDailyBonusPopup.DailyPrizesTypes.Fruits)
			{
				FruitType selectedCharacterFruit = StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit();
				this.localCurrent = this.currentPrizes[this.currentPrizeAnimIndex].quantity;
				// In a run the total comes from the player; elsewhere it is the stored amount of
				// the selected character's fruit.
				this.localTotal = !this.isIngamePage ? StrawberryPersistentData.Instance.GetFruitQuantity(selectedCharacterFruit) : StrawberryGame.Instance.player.GetFruits();
				this.localDelta = 0;
				this.tfTotalPrize = (!this.isIngamePage ? this.missionsPage.tfCounter : this.ingamePage.tfScore);
				this.tfTotalPrize.text = this.localTotal.ToString();
				if (this.isIngamePage)
				{
					StrawberryGame.Instance.player.SetFruits(this.localTotal + this.localCurrent);
				}
				else
				{
					StrawberryPersistentData.Instance.SetFruitQuantity(selectedCharacterFruit, this.localTotal + this.localCurrent);
				}
				this.startPosition = this.currentPrizes[this.currentPrizeAnimIndex].panel.prizeIcon.transform.position;
				// Sprites fly to the icon beside the counter text.
				this.finalPosition = this.tfTotalPrize.transform.parent.FindChild((!this.isIngamePage ? "CounterIcon" : "ScoreIcon")).position;
				this.counterAnim = this.tfTotalPrize.transform.parent.animation;
				prizeSprite = Manager<UIDatas>.Get().GetFruitSprite(StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit());
				this.floatingObjectAnimTime = 1f;
				if (!this.isIngamePage)
				{
					this.missionsPage.counterAnim.gameObject.SetActive(true);
					this.missionsPage.counterAnim["stickerPackFruitsPanelEnter"].speed = 1.6f;
					this.missionsPage.counterAnim.Play("stickerPackFruitsPanelEnter");
					// On the missions page one shared counter shows every prize kind, so its icon
					// is swapped to match.
					this.tfTotalPrize.transform.parent.FindChild("CounterIcon").GetComponent<SpriteRenderer>().sprite = prizeSprite;
				}
			}
			else if (this.currentPrizes[this.currentPrizeAnimIndex].type == UIDailyBonusPopup.DailyPrizesTypes.Coins)
			{
				this.localCurrent = this.currentPrizes[this.currentPrizeAnimIndex].quantity;
				this.localTotal = (!this.isIngamePage ? StrawberryPersistentData.Instance.GetTotalCoins() : StrawberryGame.Instance.player.GetCoins());
				this.localDelta = 0;
				this.tfTotalPrize = (!this.isIngamePage ? this.missionsPage.tfCounter : this.ingamePage.tfCoins);
				this.tfTotalPrize.text = this.localTotal.ToString();
				if (this.isIngamePage)
				{
					StrawberryGame.Instance.player.SetCoins(this.localTotal + this.localCurrent);
				}
				else
				{
					StrawberryPersistentData.Instance.SetTotalCoins(this.localTotal + this.localCurrent);
				}
				this.startPosition = this.currentPrizes[this.currentPrizeAnimIndex].panel.prizeIcon.transform.position;
				this.finalPosition = this.tfTotalPrize.transform.parent.FindChild((!this.isIngamePage ? "CounterIcon" : "CoinsIcon")).position;
				this.counterAnim = this.tfTotalPrize.transform.parent.animation;
				prizeSprite = this.CoinsSprite;
				this.floatingObjectAnimTime = 1f;
				if (!this.isIngamePage)
				{
					this.missionsPage.counterAnim.gameObject.SetActive(true);
					this.missionsPage.counterAnim["stickerPackFruitsPanelEnter"].speed = 1.6f;
					this.missionsPage.counterAnim.Play("stickerPackFruitsPanelEnter");
					this.tfTotalPrize.transform.parent.FindChild("CounterIcon").GetComponent<SpriteRenderer>().sprite = prizeSprite;
				}
			}
			else
			{
				this.wasPack = true;
				this.packsAnchorAnim.gameObject.SetActive(true);
				this.packsAnchorAnim["stickerPackFruitsPanelEnter"].speed = 2f;
				this.packsAnchorAnim.Play("stickerPackFruitsPanelEnter");
				this.localCurrent = this.currentPrizes[this.currentPrizeAnimIndex].quantity;
				int stickerPacksCount = StrawberryPersistentData.Instance.GetStickerPacksCount();
				// In a run, when a sticker was taken last run, the shown pack total starts one
				// above the stored count.
				bool tookStickerLastRun = (!this.isIngamePage ? false : StrawberryStickersManager.Instance.HasTakenStickerLastRun());
				this.localTotal = stickerPacksCount + (tookStickerLastRun ? 1 : 0);
				this.localDelta = 0;
				// Always gives a single Medium pack; localCurrent, set to 1 by FillMissionData,
				// only drives the count-up.
				StrawberryPersistentData.Instance.GiveStickerPack(StrawberryStickersManager.StickerPackType.Medium);
				this.tfTotalPrize = (!this.isIngamePage ? this.missionsPage.tfCounter : this.tfPacks);
				this.tfTotalPrize.text = this.localTotal.ToString();
				this.startPosition = this.currentPrizes[this.currentPrizeAnimIndex].panel.prizeIcon.transform.position;
				this.finalPosition = this.tfTotalPrize.transform.parent.FindChild((!this.isIngamePage ? "CounterIcon" : "PacksIcon")).position;
				this.counterAnim = this.tfTotalPrize.transform.parent.animation;
				prizeSprite = this.PacketSprite;
				scale = 0.5f;
				rotation = 0f;
				this.floatingObjectAnimTime = 2f;
				if (!this.isIngamePage)
				{
					this.missionsPage.counterAnim.gameObject.SetActive(true);
					this.missionsPage.counterAnim["stickerPackFruitsPanelEnter"].speed = 1.6f;
					this.missionsPage.counterAnim.Play("stickerPackFruitsPanelEnter");
					this.tfTotalPrize.transform.parent.FindChild("CounterIcon").GetComponent<SpriteRenderer>().sprite = this.PackIconSprite;
				}
			}
			// Resets every pooled sprite to this prize's look and start point;
			// UpdatePrizeAnimation activates them one by one.
			for (int i = 0; i < this.animatedObjects.Length; i++)
			{
				this.animatedObjects[i].rndr.sprite = prizeSprite;
				this.animatedObjects[i].rndr.sortingOrder = 35;
				this.animatedObjects[i].obj.transform.position = this.startPosition;
				this.animatedObjects[i].obj.transform.localScale = Vector3.one * scale;
				this.animatedObjects[i].obj.transform.localEulerAngles = Vector3.one * rotation;
			}
		}
		else
		{
			// In a run the panel closes after a 2.5 s wait or a touch. On the missions page the
			// counter slides out and the timers stop.
			this.adding = false;
			if (this.isIngamePage)
			{
				this.timerAfterReward = TimeManager.Instance.MasterSource.TotalTime;
			}
			else
			{
				if (this.missionsPage.counterAnim.gameObject.activeInHierarchy)
				{
					this.missionsPage.counterAnim.Play("stickerPackFruitsPanelExit");
				}
				this.countTimer = -1f;
				this.addingObjectsTimer = -1f;
			}
		}
		StrawberryDataLoader.Instance.SaveData();
	}

	/// <summary>
	/// Hides the sprites, stops the timers and plays the exit clips on the front popup and this
	/// panel. Resetting startedPrizeIndex to -1 stops the bar following a prize.
	/// </summary>
	private void RewardAnimFinished()
	{
		this.timerAfterReward = -1f;
		if (this.wasPack)
		{
			this.packsAnchorAnim.Play("stickerPackFruitsPanelExit");
		}
		this.wasPack = false;
		for (int i = 0; i < this.animatedObjects.Length; i++)
		{
			this.animatedObjects[i].obj.SetActive(false);
		}
		this.countTimer = -1f;
		this.addingObjectsTimer = -1f;
		Manager<UIManager>.Get().FrontPopup.GetComponent<UIMissionsPopup>().PlayExitAnimation();
		this.PlayExitAnim();
		this.startedPrizeIndex = -1;
	}

	/// <summary>
	/// The first pass counts already-rewarded missions and completed, unrewarded ones, and uses
	/// that count to size currentPrizes. The second pass fills one row per valid mission, in order,
	/// and queues the prizes.
	/// </summary>
	private void FillMissionData()
	{
		this.startedPrizeIndex = -1;
		this.currentPrizeAnimIndex = 0;
		this.missionsManager = StrawberryMissions.Instance;
		StrawberryMissions.Mission[] missions = null;
		this.missionsManager.GetActiveMissions(ref missions);
		this.rewardedCount = 0;
		int panelIndex = 0;
		int prizesCount = 0;
		foreach (StrawberryMissions.Mission mission in missions)
		{
			if (mission.isValid)
			{
				if (mission.rewarded)
				{
					this.rewardedCount++;
				}
				else if (mission.count >= mission.total)
				{
					prizesCount++;
				}
			}
		}
		// Bar starts at a third per rewarded mission, 0, 0.33, 0.66, with three or more shown as
		// full.
		if (this.rewardedCount == 0)
		{
			this.barValue = 0f;
		}
		else if (this.rewardedCount == 1)
		{
			this.barValue = 0.33f;
		}
		else if (this.rewardedCount != 2)
		{
			this.barValue = 1f;
		}
		else
		{
			this.barValue = 0.66f;
		}
		this.barValueTo = this.barValue;
		this.currentPrizes = new UIIngameMissionsPanel.PrizeDatas[prizesCount];
		int prizeIndex = 0;
		foreach (StrawberryMissions.Mission mission in missions)
		{
			if (mission.isValid)
			{
				// panelIndex counts valid missions, so rows fill in order with no gaps.
				this.missionsPanels[panelIndex].gameObject.SetActive(true);
				this.missionsPanels[panelIndex].tfPartial.gameObject.SetActive(false);
				this.missionsPanels[panelIndex].Icon.sprite = Manager<UIDatas>.Get().GetMissionIcon(mission.clazz);
				this.missionsPanels[panelIndex].tfLeft.text = mission.count.ToString();
				// Rows show "count" and "/total", except single-run missions on the missions page,
				// which hide both.
				this.missionsPanels[panelIndex].tfTotal.text = (!this.missionsPage.gameObject.activeInHierarchy || !mission.singleRun ? string.Concat("/", mission.total.ToString()) : mission.total.ToString());
				this.missionsPanels[panelIndex].tfLeft.gameObject.SetActive(!this.missionsPage.gameObject.activeInHierarchy || !mission.singleRun);
				this.missionsPanels[panelIndex].tfTotal.gameObject.SetActive(!this.missionsPage.gameObject.activeInHierarchy || !mission.singleRun);
				this.missionsPanels[panelIndex].tfPartial.gameObject.SetActive(!this.isIngamePage && mission.singleRun);
				// Text key is "daily_mission_" plus the lowercased class name; single-run missions
				// add a second localized line.
				this.missionsPanels[panelIndex].tfDescription.text = string.Concat(StrawberryDataLoader.Instance.GetLocaleString(string.Concat("daily_mission_", mission.clazz.ToString().ToLower())), (!mission.singleRun ? string.Empty : string.Concat("\n", StrawberryDataLoader.Instance.GetLocaleString("daily_missions_single_run"))));
				StrawberryMissions.MissionStates missionState = StrawberryMissions.MissionStates.InProgress;
				// Shows the target n when the partial field was enabled above.
				if (this.missionsPanels[panelIndex].tfPartial.gameObject.activeInHierarchy)
				{
					this.missionsPanels[panelIndex].tfPartial.text = mission.n.ToString();
				}
				if (mission.count >= mission.total)
				{
					if (mission.rewarded)
					{
						missionState = StrawberryMissions.MissionStates.Rewarded;
					}
					else
					{
						missionState = StrawberryMissions.MissionStates.Completed;
						this.missionsPanels[panelIndex].prizeIcon.transform.localScale = Vector3.one;
						this.missionsPanels[panelIndex].prizeIcon.transform.localEulerAngles = Vector3.zero;
						this.missionsPanels[panelIndex].prizeIcon.transform.FindChild("rays").localScale = Vector3.one * 0.2f;
						// rewardedCount rises with each queued prize, so prizes go in day order:
						// fruit, then coins, then a pack. Example: one mission already rewarded
						// and two newly completed gives coins, then a pack.
						if (this.rewardedCount < 1)
						{
							this.missionsPanels[panelIndex].prizeIcon.sprite = this.currentFruitSprite;
							this.currentPrizes[prizeIndex].type = UIDailyBonusPopup.DailyPrizesTypes.Fruits;
							this.currentPrizes[prizeIndex].quantity = UIIngameMissionsPanel.fruitMissionPrize;
						}
						else if (this.rewardedCount < 2)
						{
							this.missionsPanels[panelIndex].prizeIcon.sprite = this.CoinsSprite;
							this.currentPrizes[prizeIndex].type = UIDailyBonusPopup.DailyPrizesTypes.Coins;
							this.currentPrizes[prizeIndex].quantity = UIIngameMissionsPanel.coinsMissionPrize;
						}
						else if (this.rewardedCount < 3)
						{
							this.missionsPanels[panelIndex].prizeIcon.transform.localEulerAngles = Vector3.forward * 30f;
							this.missionsPanels[panelIndex].prizeIcon.transform.localScale = Vector3.one * 0.5f;
							this.missionsPanels[panelIndex].prizeIcon.sprite = this.PacketSprite;
							this.missionsPanels[panelIndex].prizeIcon.transform.FindChild("rays").localScale = Vector3.one * 0.4f;
							this.currentPrizes[prizeIndex].type = UIDailyBonusPopup.DailyPrizesTypes.MediumStickerPack;
							this.currentPrizes[prizeIndex].quantity = 1;
						}
						this.currentPrizes[prizeIndex].panel = this.missionsPanels[panelIndex];
						this.currentPrizes[prizeIndex].mission = mission;
						prizeIndex++;
						this.rewardedCount++;
					}
				}
				this.missionsPanels[panelIndex].SetState(missionState);
				panelIndex++;
			}
		}
		// Hides rows that no valid mission used.
		for (int j = panelIndex; j < this.missionsPanels.Length; j++)
		{
			this.missionsPanels[j].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Every pooled sprite is a copy of the in-game score icon and starts inactive with a start
	/// time of -1.
	/// </summary>
	private void InitAnimatedObjects()
	{
		GameObject scoreIcon = this.ingamePage.tfScore.transform.parent.FindChild("ScoreIcon").gameObject;
		for (int i = 0; i < this.animatedObjects.Length; i++)
		{
			this.animatedObjects[i] = new UIRewardPage.AnimatedObject();
			this.animatedObjects[i].obj = UnityEngine.Object.Instantiate(scoreIcon) as GameObject;
			this.animatedObjects[i].rndr = this.animatedObjects[i].obj.GetComponent<SpriteRenderer>();
			this.animatedObjects[i].obj.SetActive(false);
			this.animatedObjects[i].obj.name = string.Concat("AnimObj_", i + 1);
			this.animatedObjects[i].startAnimTime = -1f;
		}
	}

	private void UpdatePrizeAnimation()
	{
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		// InverseLerp clamps the amount into 5..50, and the step is 2×Lerp(0.024, 0.008, t).
		// Example: 50 fruit gives t = 1 and 0.016 s per unit, so 0.8 s in all; 100 coins clamp to
		// the same 0.016 s, so 1.6 s; one pack gives 0.048 s.
		this.countDt = 2f * Mathf.Lerp(0.024f, 0.008f, Mathf.InverseLerp(5f, 50f, this.localCurrent));
		UIPopup frontPopup = Manager<UIManager>.Get().FrontPopup;
		UIMissionsPopup missionsPopup = (null == frontPopup ? null : frontPopup.GetComponent<UIMissionsPopup>());
		if (this.adding)
		{
			// Takes every step whose time has passed since the last frame, so the count rate does
			// not depend on frame rate.
			while (this.localDelta < this.localCurrent && this.countTimer < totalTime)
			{
				this.localTotal++;
				this.localDelta++;
				this.countTimer += this.countDt;
			}
			this.barFill = (float)this.localDelta / this.localCurrent;
			// Count done: the next prize index is set, and a 1.25 s gap is timed before
			// StartPrizeAnim runs again.
			if (this.localDelta == this.localCurrent)
			{
				this.countTimer = -1f;
				this.addingObjectsTimer = totalTime;
				this.textTimer = totalTime;
				this.adding = false;
				this.currentPrizes[this.currentPrizeAnimIndex].panel.SetState(StrawberryMissions.MissionStates.Rewarded);
				this.currentPrizeAnimIndex++;
				this.timerBetweenAnimations = totalTime;
				this.barFill = 1f;
				if (!this.isIngamePage)
				{
					this.missionsPage.counterAnim.Play("stickerPackFruitsPanelEnter");
				}
				// startedPrizeIndex still points at the prize just finished. OnPrize gets 1 for
				// fruit, 2 for coins and 3 for anything else.
				if (this.currentPrizes[this.startedPrizeIndex].type == UIDailyBonusPopup.DailyPrizesTypes.Fruits)
				{
					this.tfTotalPrize.text = this.localTotal.ToString();
					missionsPopup.OnPrize(1);
				}
				else if (this.currentPrizes[this.startedPrizeIndex].type != UIDailyBonusPopup.DailyPrizesTypes.Coins)
				{
					missionsPopup.OnPrize(3);
				}
				else
				{
					this.tfTotalPrize.text = this.localTotal.ToString();
					missionsPopup.OnPrize(2);
				}
				this.missionCompletedFX.Play();
				Manager<UIRoot>.Get().GetComponent<StrawberryInterfaceSounds>().StopReward();
			}
			// Launches one sprite per 0.15 s of elapsed time. If no pooled sprite is free, that
			// launch is skipped rather than queued.
			while (this.addingObjectsTimer <= totalTime)
			{
				UIRewardPage.AnimatedObject freeAnimatedObject = UIRewardPage.GetFreeAnimatedObject(this.animatedObjects);
				if (freeAnimatedObject != null)
				{
					freeAnimatedObject.obj.SetActive(true);
					freeAnimatedObject.obj.transform.position = this.startPosition;
					freeAnimatedObject.startAnimTime = this.addingObjectsTimer;
				}
				this.addingObjectsTimer += 0.15f;
			}
			// Refreshes the text and replays counter_inc at most about every 0.066 s, not on every
			// count step.
			if (this.textTimer < totalTime)
			{
				while (this.textTimer <= totalTime)
				{
					this.textTimer += 0.066f;
				}
				this.tfTotalPrize.text = this.localTotal.ToString();
				this.counterAnim.Play("counter_inc", PlayMode.StopAll);
				AnimationState counterIncState = this.counterAnim["counter_inc"];
				counterIncState.speed = 1.25f;
				counterIncState.normalizedTime = 0f;
			}
		}
		float scaleFrom = 1f;
		float scaleTo = 1f;
		float arcHeight = 1f;
		// Each prize fills one bar segment: fruit 0 to 0.33, coins 0.33 to 0.66, pack 0.66 to 1.
		// Example: coins at barFill 0.5 give 0.495. Fruit and coins set the bar directly; a pack
		// only sets the target and passes other values to UpdateAnimatedObject.
		if (this.startedPrizeIndex >= 0)
		{
			if (this.currentPrizes[this.startedPrizeIndex].type == UIDailyBonusPopup.DailyPrizesTypes.Fruits)
			{
				this.barValueTo = 0.33f * this.barFill;
				this.barValue = this.barValueTo;
			}
			else if (this.currentPrizes[this.startedPrizeIndex].type == UIDailyBonusPopup.DailyPrizesTypes.Coins)
			{
				this.barValueTo = 0.33f + 0.33f * this.barFill;
				this.barValue = this.barValueTo;
			}
			else
			{
				this.barValueTo = 0.66f + 0.34f * this.barFill;
				scaleFrom = 0.4f;
				scaleTo = 1f;
				arcHeight = 0.2f;
			}
		}
		if (missionsPopup != null)
		{
			// Moves 0.34 per second, so a pack's segment fills in about one second.
			this.barValue = Mathf.MoveTowards(this.barValue, this.barValueTo, TimeManager.Instance.MasterSource.DeltaTime * 0.34f);
			missionsPopup.UpdateBar(this.barValue);
		}
		UIRewardPage.UpdateAnimatedObject(this.animatedObjects, this.startPosition, this.finalPosition, scaleFrom, scaleTo, arcHeight, this.floatingObjectAnimTime);
		if (this.timerBetweenAnimations > 0f && totalTime - this.timerBetweenAnimations > 1.25f)
		{
			this.timerBetweenAnimations = -1f;
			this.StartPrizeAnim();
		}
		// In a run the panel closes 2.5 s after the last prize; a touch that begins (checked
		// below) closes it sooner.
		if (this.timerAfterReward > 0f && totalTime - this.timerAfterReward > 2.5f)
		{
			this.timerAfterReward = -1f;
			this.RewardAnimFinished();
		}
		bool touchBegan = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
				touchBegan = true;
			}
		}
		if (touchBegan && this.timerAfterReward > 0f)
		{
			this.timerAfterReward = -1f;
			this.RewardAnimFinished();
		}
	}

	private void LastPrizeTaken()
	{
		this.tfTotalPrize.text = this.localTotal.ToString();
	}

	/// <summary>
	/// The panel starts hidden until OnShowSaveMeFirstTime shows it.
	/// </summary>
	private void Start()
	{
		this.panelAnim.Stop();
		this.missionCompletedFX.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		for (int i = 0; i < this.missionsPanels.Length; i++)
		{
			this.missionsPanels[i].UpdateRays();
		}
		this.UpdatePrizeAnimation();
		// DisableAll runs only once the exit clip has played to its end.
		if (this.panelAnim.IsPlaying("GameMissionPanelAnimExit") && this.panelAnim["GameMissionPanelAnimExit"].normalizedTime >= 1f)
		{
			this.DisableAll();
		}
	}

	/// <summary>
	/// Records the clip time each frame so OnEnable can resume after OnHideSaveMeOrMissions
	/// deactivates the object.
	/// </summary>
	private void LateUpdate()
	{
		if (this.playedClip != null)
		{
			this.playedClipTime = this.panelAnim[this.playedClip].time;
		}
	}

	private void OnEnable()
	{
		if (this.playedClip != null)
		{
			this.panelAnim.Play(this.playedClip);
			this.panelAnim[this.playedClip].time = this.playedClipTime;
			this.panelAnim.Sample();
		}
	}

	/// <summary>
	/// One queued prize: its kind and amount, the row it flies from and the mission to mark
	/// rewarded. currentPrizes holds these as array elements, so field writes change them in place.
	/// </summary>
	public struct PrizeDatas
	{
		public UIDailyBonusPopup.DailyPrizesTypes type;

		public UIMissionPanel panel;

		public int quantity;

		public StrawberryMissions.Mission mission;
	}
}
