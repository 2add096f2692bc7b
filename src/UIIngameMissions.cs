/*
 * Plays the mission panels' enter and exit clips, by name, on the assigned Animation component.
 */
using globalData;
using UnityEngine;

public class UIIngameMissions : MonoBehaviour
{
	public Animation panelsAnim;

	public void PlayEnterAnim()
	{
		this.panelsAnim.Play("GameMissionPanelAnimEnter");
	}

	public void PlayExitAnim()
	{
		this.panelsAnim.Play("GameMissionPanelAnimExit");
	}
}
