/*
 * Shows the daily reward panel. Show lays out the day tiles and either offers a claim or counts
 * down to the next one; Claim pays the day's coins and restarts a 24-hour countdown; Close fades
 * the panel out. The countdown is a once-per-second SetTimer invoke that shares timer,
 * readyToReward and currentToggle with these methods. Init must run first, since the coin
 * animation reuses the icons it creates.
 */
using DynamicUI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Analytics;
using System.Collections.Generic;

public class WeeklyReward : MonoBehaviour
{
    public GameObject[] toggles;
    public CanvasGroup group;
    public RectTransform coinIcon;
    bool isShown;
    RectTransform[] coins;
    Vector2[] coinPositions;
    float[] coinTimers;
    float[] coinSpeeds;
    public AnimationCurve coinCurve;
    public Text message;
    bool closing;
    bool readyToReward;
    public GameObject claimButton;
    public GameObject closeButton;
    int rewardDay = 0;
    public Text levelText;
    public Text coinTextRB;
    public Text mins;
    public Text secs;
    public Text hours;
    public GameObject timers;
    GameObject currentToggle;

    int currentDay;
    System.TimeSpan timer;
    int coinCount = 10;
    /// <summary>
    /// coinCount coin icons are created once and reused by every reward animation. The panel
    /// starts hidden.
    /// </summary>
    public void Init()
    {


        coins = new RectTransform[coinCount];
        for (int i = 0; i < coinCount; i++)
        {
            coins[i] = Instantiate(coinIcon);
            coins[i].gameObject.SetActive(false);
            coins[i].SetParent(transform);
        }
        coinPositions = new Vector2[coinCount];
        coinTimers = new float[coinCount];
        coinSpeeds = new float[coinCount];

        gameObject.SetActive(false);
    }

    

    /// <summary>
    /// Shows whole hours, so 24 h reads 24:00:00 and 1 h 5 min 9 s reads 01:05:09, then takes off
    /// one second. When the seconds component goes negative, it re-shows the panel as ready with a
    /// new 24-hour span and cancels the invokes.
    /// </summary>
    void SetTimer()
    {
        if (timer.Seconds < 0)
        {
            
            Show(currentDay, true, new System.TimeSpan(24, 0, 0));
            CancelInvoke();
            return;
        }

        mins.text = timer.Minutes.ToString("00");
        hours.text = ((int)timer.TotalHours).ToString("00");
        secs.text = timer.Seconds.ToString("00");
        timer -= new System.TimeSpan(0, 0, 0, 1, 0);
    }

    public void Show(int days, bool rewardReady, System.TimeSpan timeTillNext)
    {
        currentDay = days;
        timers.SetActive(!rewardReady);
        timer = timeTillNext;
        levelText.text = Game.userData.endlessMode ? Local.Localize("BEST") + " " + Game.userData.highscore.ToString() : Local.Localize("LEVEL") + " " + Game.userData.currentLevel.ToString();
        coinTextRB.text = Game.userData.coins.ToString();
        readyToReward = rewardReady;
        gameObject.SetActive(true);
        if (!readyToReward)
        {
            // Starts the countdown at once; a ready reward gets no timer.
            InvokeRepeating("SetTimer", 0f, 1f);
        }

        // Tiles start at the current day, or at day 4 from day 4 on, and a tile counts as reached
        // when its day is at most days. For days 6, the tiles read DAY 4, DAY 5, DAY 6 and onward,
        // and the first three are reached.
        int firstTileDay = days < 4 ? days : 4;
        rewardDay = days;
        for (int i = 0; i < toggles.Length; i++)
        {
            GameObject toggle = toggles[i];
            Transform check = toggle.transform.Find("check");
            Text day = toggle.transform.Find("dayText").GetComponent<Text>();
            Text txtCoins = toggle.transform.Find("coinText").GetComponent<Text>();
            day.text = "DAY " + (firstTileDay + i);
            bool reached = firstTileDay + i < days + 1;
            txtCoins.text = string.Format("{0}", GetRewardAmount(firstTileDay+i));
            toggle.transform.Find("blue").gameObject.SetActive(!reached);
            toggle.transform.Find("pink").gameObject.SetActive(reached);
            if (reached)
            {
                // currentToggle ends as the last reached tile, which is today's.
                currentToggle = toggle;
            }
            check.gameObject.SetActive(reached);
        }

        // Today's check stays hidden until Claim shows it.
        if(readyToReward && currentToggle)
        {
            currentToggle.transform.Find("check").gameObject.SetActive(false);
        }

        StartCoroutine(Showing(days));

        claimButton.SetActive(readyToReward);
        closeButton.SetActive(!readyToReward);
    }

    public void Claim()
    {

        if (readyToReward)
        {
            Game.sound.Play(Game.sound.coin1);
            Reward(GetRewardAmount(rewardDay));
            
            readyToReward = false;
            claimButton.SetActive(false);
            closeButton.SetActive(true);
            // SetTimer runs once now to show 24:00:00, and the repeat starts a second later so
            // that value stays up for a full second.
            timer = new System.TimeSpan(24, 0, 0);
            SetTimer();
            currentToggle.transform.Find("check").gameObject.SetActive(true);
            InvokeRepeating("SetTimer", 1f, 1f);
            timers.SetActive(true);
        }
    }

    /// <summary>
    /// Days 1 to 6 pay 20 more each, from 20 up to 120, and day 7 pays 200. Any other day,
    /// including 0 or 8, pays 20.
    /// </summary>
    int GetRewardAmount(int day)
    {
        switch (day)
        {
            case 1:
                return 20;
            
            case 2:
                return 40;
            
            case 3:
                return 60;
            
            case 4:
                return 80;
            
            case 5:
                return 100;

            case 6:
                return 120;

            case 7:
                return 200;

            default:
                return 20;
        }
    }


	/// <summary>
	/// Fades in after 0.5 s at 2 alpha per second, so the fade itself takes 0.5 s.
	/// </summary>
	IEnumerator Showing(int days)
	{
		group.alpha = 0;
        yield return new WaitForSeconds(0.5f);
        int t = 1;
		while (group.alpha != t) {
			group.alpha = Mathf.MoveTowards (group.alpha, t, Time.deltaTime * 2);
			yield return null;
		}

        yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Fades out at the same rate, then stops the countdown and clears closing before deactivating
	/// the panel.
	/// </summary>
	IEnumerator Closing ()
	{
		while (group.alpha != 0) {
			group.alpha = Mathf.MoveTowards (group.alpha, 0, Time.deltaTime * 2);
			yield return null;
		}

		CancelInvoke ();
		closing = false;
		gameObject.SetActive (false);
	}

	public void Close ()
	{
		// Once closing is set, later calls return at once until the fade-out has finished.
		if (closing)
		{
			return;
		}

		closing = true;

		StartCoroutine (Closing ());
	}

	public void Reward (int amount)
	{
		// Runs on the game's object, so closing the panel mid-flight still credits every coin and
		// saves.
		Game.instance.StartCoroutine (GiftAnimation (amount));
	}

    /// <summary>
    /// Coins fly out to random points around the panel in about a third of a second, then home in
    /// on coinIcon one at a time.
    /// </summary>
    IEnumerator GiftAnimation(int total = 100)
    {
        Game.sound.Play(Game.sound.coinAnimation);
        yield return null;

        // Stored as local time text in the round-trip format, which parses in any culture.
        Game.userData.lastTimeGiftWasRecieved = System.DateTime.Now.ToString("o");
        
        Vector3 coinStartPoint = transform.position;
        Vector3 coinEndPoint = coinIcon.position;

        for (int i = 0; i < coinCount; i++)
        {
            coinPositions[i] = coinStartPoint + (Vector3)HandyUtilities.Geometry.RandomVector2(10f, 100f);
            coinTimers[i] = 0;
            // The int overload of Random.Range excludes 12, so speeds run from 8 to 11, and each
            // coin's timer reaches 1 after 1/11 to 1/8 s.
            coinSpeeds[i] = Random.Range(8, 12);
        }

        foreach (RectTransform coin in coins)
        {
            coin.gameObject.SetActive(true);
            coin.position = coinStartPoint;
        }

        float timer = 0f;
        while (timer <1f)
        {
            timer += Time.deltaTime * 3;
            for (int i = 0; i < coinCount; i++)
            {
                RectTransform icon = coins[i];
                Vector2 startPos = coinPositions[i];
                // Lerping from the current position with a growing factor eases each coin toward
                // its point.
                icon.position = Vector3.Lerp(icon.position, startPos, timer);
            }
            yield return null;
        }

        for (int i = 0; i < coinCount; i++)
        {
            RectTransform icon = coins[i];

            while (coinTimers[i] < 1)
            {

                coinTimers[i] += Time.deltaTime * coinSpeeds[i];
                float v = coinCurve.Evaluate(coinTimers[i]);
                icon.position = Vector3.Lerp(icon.position, coinEndPoint, v);
               
                yield return null;
            }

            coins[i].gameObject.SetActive(false);

            // Each coin credits an even share, e.g. 200 / 10 = 20 for day 7, and the balance is
            // saved once all coins have landed.
            Game.coins += total / coinCount;
            coinTextRB.text = Game.coins.ToString();

            yield return null;
        }
        
        Game.SaveGame();
    }

}
