/*
 * Runs one round. GameInit subscribes to the shop's gem events, and only when
 * ShopChargeManager.PlayOnce returns true does it record the start time, push every shape and
 * start playing. While playing, a held pointer pulls the player toward it by followPercentage each
 * frame. GameOver stops the shapes once and stores a longer round time as the best time in
 * PlayerPrefs, raising BestTimeChangeEvent. Each coin goes back to the spawner and is reported to
 * the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;
using IapExtension;

public class GameManager : UnitySingleton<GameManager>
{
    public delegate void BestTimeChangeCallback(int newTime);

    public event BestTimeChangeCallback BestTimeChangeEvent;

    private const string BEST_TIME = "BEST_TIME";

    public Player player;
    public List<RectShape> shapes = new List<RectShape>();
    public ObjectSpawner spawner;
    public GemChangeEffect gemChangeEffect;
    public float followPercentage = 0.2f;

    private bool playing;
    private float startTime;
    private int coins;

    public void GameInit()
    {
        ShopChargeManager.Instance.OnGemChangedEvent += HandleGemChangedEvent;
        ShopChargeManager.Instance.OnInsufficientGemEvent += gemChangeEffect.PlayInsufficientGemEffect;

        if (ShopChargeManager.Instance.PlayOnce())
        {
            startTime = Time.time;
            coins = 0;
            foreach (RectShape shape in shapes)
            {
                shape.GiveAPush();
            }
            playing = true;
        }
    }

    /// <summary>
    /// The round's time in ms becomes the best time when it is longer.
    /// </summary>
    public void GameOver()
    {
        if (!playing)
        {
            return;
        }

        playing = false;
        foreach (RectShape shape in shapes)
        {
            shape.StopMoving();
        }

        // Truncated to whole milliseconds: a round of 3.2567 s gives 3256.
        int time = (int)((Time.time - startTime) * 1000);
        if (time > GetBestTime())
        {
            PlayerPrefs.SetInt(BEST_TIME, time);
            if (BestTimeChangeEvent != null)
            {
                BestTimeChangeEvent(time);
            }
        }
    }

    public void GetCoin(GameObject coin)
    {
        spawner.Remove(coin);
        PlaySound("coin");
        // The count before the increment is passed, so the first coin reports 0 and the second 1.
        ShopChargeManager.Instance.UpdateScore(coins++);
    }

    public void PlaySound(string soundName)
    {
        AudioManager.Instance.PlaySound(soundName);
    }

    public int GetBestTime()
    {
        return PlayerPrefs.GetInt(BEST_TIME, 0);
    }

    void Update()
    {
        if (playing && Input.GetMouseButton(0))
        {
            player.GetCloseTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), followPercentage);
        }
    }

    private void HandleGemChangedEvent(int currentGem, int gemChanged)
    {
        gemChangeEffect.PlayGemChangeEffect(gemChanged);
    }
}
