/*
 * Shows the reward-video button and the offer-wall object only while AdManager reports them
 * available, rechecking every half second. A finished video calls AddRewardCallback, which adds
 * rewardValue to saved cash, saves, and asks this object's components to refresh through
 * UpdateButtons.
 */
using UnityEngine;

[System.Serializable]
public class VideoReward : MonoBehaviour {

	public GameObject button;
	public TextMesh infoText;
	public GameObject ironSourceOfferWallReward;
	public static int rewardValue = 1000;

	protected float nextCheckTime;

	public void Start () {
		infoText.text = Trl.Get("tGetMoneyInfo") +" $"+rewardValue;
		CheckVisibleButton();
		nextCheckTime = Time.time + 0.5f;
	}

	public void Update () {
		if(nextCheckTime < Time.time) {
			nextCheckTime = Time.time + 0.5f;
			CheckVisibleButton();
		}
	}

	public void CheckVisibleButton (){
		if (button) {
			if(AdManager.IsWatchAdvertisementRewardPossible() && AdManager.IsAvailableRewardVideoAd()){
				// SetActive is called only when the state differs.
				if(!button.activeSelf) button.SetActive(true);
			} else{
				if(button.activeSelf) button.SetActive(false);
			}
		}
		if (ironSourceOfferWallReward) {
			if(AdManager.IsIronSourceOfferWallAvailable()) {
				if(!ironSourceOfferWallReward.activeSelf) ironSourceOfferWallReward.SetActive(true);
			} else {
				if(ironSourceOfferWallReward.activeSelf) ironSourceOfferWallReward.SetActive(false);
			}
		}
	}

	public void ShowRewardVideo() {
		AdManager.ShowRewardVideoAd(AddRewardCallback);
		// Rechecks at once instead of waiting for the next half-second tick.
		CheckVisibleButton();
	}

	public void AddRewardCallback () {
		SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + rewardValue);
		SaveWrapper.Save();
		// DontRequireReceiver avoids an error when no component handles UpdateButtons.
		gameObject.SendMessage("UpdateButtons", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ShowIronSourceOfferWall() {
		AdManager.ShowIronSourceOfferWall();
	}
}
