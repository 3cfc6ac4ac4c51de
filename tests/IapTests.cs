/*
 * Tests the shop and its saved state: gems, the hourly reward, products read from a CSV table,
 * purchases, themes and the encrypted strings that hold these values in PlayerPrefs. Products
 * reads the manager's private static product list by reflection, and the two key constants name
 * PlayerPrefs entries that tests write directly to set up a reward time or read the stored gems.
 * Stored values are checked by decrypting them with EncryptedData, and times near now within five
 * seconds through AssertNear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IapExtension;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;

public class IapTests : EngineTest
{
    private const string GemKey = "IAP_EXT_GEM";
    private const string RewardKey = "IAP_EXT_REWARD_TIEMSTAMP";

    /// <summary>
    /// GetValue returns the manager's own list object, so later changes such as BuyCount show in
    /// it.
    /// </summary>
    private static List<ShopChargeData> Products()
    {
        return (List<ShopChargeData>)typeof(ShopChargeManager)
            .GetField("_shopChargeDatas", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    private static void AssertNear(DateTime expected, DateTime actual)
    {
        // Five seconds either way allows for the clock being read at different moments by the test
        // and the code under test.
        Assert.InRange((actual - expected).TotalSeconds, -5, 5);
    }

    [Fact]
    public void SettingsAndProductsLoadAndBadProductRowsAreDropped()
    {
        // The test relies on this table being registered before ShopChargeManager.Instance is
        // first read. Only the rows with index 1, 2 and 3 are expected to remain, in index order;
        // the header, the blank line and the rows with index 0, 4 (no name), 5 and 6 are expected
        // to be dropped.
        Host.Register(Constants.IapDataPath, new TextAsset(
            "序号,计费代码,计费点名称,资费（元）\n3,003,主题星空,6\n\n1,001,20个宝石,2\n0,000,10个宝石,1\n" +
            "2,002, 60个宝石 ,5\n4,004,,1\n5,005,多个宝石,1\n6,006,金币,1\n"));
        ShopChargeManager shop = ShopChargeManager.Instance;

        Assert.Equal(new[] { 10, 1, 5, 1, 30 },
            new[] { shop.StartingGem, shop.GemsPerRound, shop.ScoresForBonus, shop.GemsPerBonus, shop.ThemeProlongDays });
        List<ShopChargeData> products = Products();
        Assert.Equal(new[] { 1, 2, 3 }, products.Select(p => p.Index));
        Assert.Equal(new[] { ProductType.Gem, ProductType.Gem, ProductType.Theme }, products.Select(p => p.ProductType));
        // The tags 20 and 60 are the numbers in the two gem names, the second despite the spaces
        // around it.
        Assert.Equal(new[] { "20", "60", "theme1" }, products.Select(p => p.Tag));
        Assert.Equal(new[] { "gem3", "gem6", "theme1" }, products.Select(p => p.ProductIcon));
        Assert.Equal(6f, products[2].ProductCost);
    }

    [Fact]
    public void TheFirstReadGivesStartingGemAndChangesAreRaised()
    {
        ShopChargeManager shop = ShopChargeManager.Instance;
        // With the key gone, the first GetGem is expected to give StartingGem and to store it
        // encrypted rather than as plain digits.
        PlayerPrefs.DeleteKey(GemKey);
        Assert.Equal(shop.StartingGem, shop.GetGem());
        Assert.NotEqual(shop.StartingGem.ToString(), PlayerPrefs.GetString(GemKey));
        Assert.Equal(shop.StartingGem, new EncryptedData<int>(PlayerPrefs.GetString(GemKey), false).Value);

        List<string> changes = new List<string>();
        // The handler receives the new total and the change: AddGem(5) reports 5, and SetGem is
        // expected to report a change of 0.
        shop.OnGemChangedEvent += (current, change) => changes.Add(current + "/" + change);
        shop.AddGem(5);
        shop.SetGem(3);
        Assert.Equal(new[] { (shop.StartingGem + 5) + "/5", "3/0" }, changes);
        Assert.Equal(3, shop.GetGem());
    }

    [Fact]
    public void PlayOnceTakesGemsPerRoundOrShowsTheTimeToTheNextReward()
    {
        GameScene.Build();
        ShopChargeManager shop = ShopChargeManager.Instance;
        // The reward time is set half an hour back; with an hour between rewards, the message is
        // expected to show just under 30 minutes, 29分 and some seconds, since a little time passes
        // before it is written.
        PlayerPrefs.SetString(RewardKey, new EncryptedData<DateTime>(DateTime.Now.AddMinutes(-30)).EncryptedString);
        bool insufficient = false;
        shop.OnInsufficientGemEvent += () => insufficient = true;
        // Exactly one round's worth of gems, so the first PlayOnce spends them all and the second
        // finds too few.
        shop.SetGem(shop.GemsPerRound);

        Assert.True(shop.PlayOnce());
        Assert.Equal(0, shop.GetGem());
        Assert.False(insufficient);
        Assert.False(shop.PlayOnce());
        Assert.Equal(0, shop.GetGem());
        Assert.True(insufficient);
        string message = UnityEngine.Object.FindObjectOfType<MessagePopup>().contents.text;
        Assert.StartsWith("宝石不足请充值", message);
        Assert.Contains("29分", message);
    }

    [Fact]
    public void UpdateScoreAddsABonusEachTimeTheScorePassesAMultiple()
    {
        ShopChargeManager shop = ShopChargeManager.Instance;
        shop.SetGem(0);
        // Scores run from 0 to 2 × ScoresForBonus; for example, with 5 the scores are 0 to 10, and
        // passing 5 and 10 is expected to add GemsPerBonus twice, score 0 nothing.
        for (int score = 0; score < 2 * shop.ScoresForBonus + 1; score++)
        {
            shop.UpdateScore(score);
        }
        Assert.Equal(2 * shop.GemsPerBonus, shop.GetGem());
    }

    [Fact]
    public void AnHourAfterTheStoredTimeFiftyGemsAreAddedCheckedEveryTenSeconds()
    {
        // Set 61 minutes back before the manager is made, so its first check is expected to add 50
        // gems and move the stored time to now.
        PlayerPrefs.SetString(RewardKey, new EncryptedData<DateTime>(DateTime.Now.AddMinutes(-61)).EncryptedString);
        ShopChargeManager shop = ShopChargeManager.Instance;
        Assert.Equal(shop.StartingGem + 50, shop.GetGem());
        AssertNear(DateTime.Now, new EncryptedData<DateTime>(PlayerPrefs.GetString(RewardKey), false).Value);

        // At clock 10 the stored time is fresh, so nothing is expected to be added.
        Host.Run(1, 10f);
        Assert.Equal(shop.StartingGem + 50, shop.GetGem());
        // Stored time put back 61 minutes again; at clock 19 no check is expected, and the frame
        // that brings the clock to 20 is expected to add the second 50.
        PlayerPrefs.SetString(RewardKey, new EncryptedData<DateTime>(DateTime.Now.AddMinutes(-61)).EncryptedString);
        Host.Run(1, 9f);
        Assert.Equal(shop.StartingGem + 50, shop.GetGem());
        Host.Run(1, 1f);
        Assert.Equal(shop.StartingGem + 100, shop.GetGem());
    }

    [Fact]
    public void BuyingRedeemsTheProductOnlyWhenPaid()
    {
        ShopChargeManager shop = ShopChargeManager.Instance;
        int gems = shop.GetGem();
        // With PayForTests false the purchase is expected to go unpaid: no gems and no stored buy
        // count, which GetString reads as empty.
        shop.BuyProduct(Products()[0]);
        Assert.Equal(gems, shop.GetGem());
        Assert.Equal(string.Empty, PlayerPrefs.GetString("IAP_EXT_BUYCOUNT_1"));

        // Paid now: the first product is expected to add 20 gems and to count and store one
        // purchase.
        CMGCAndroid.Instance.PayForTests = true;
        shop.BuyProduct(Products()[0]);
        Assert.Equal(gems + 20, shop.GetGem());
        Assert.Equal(1, Products()[0].BuyCount);
        Assert.Equal(1, new EncryptedData<int>(PlayerPrefs.GetString("IAP_EXT_BUYCOUNT_1"), false).Value);

        // A theme with 5 days left is expected to be extended by 30 to about 35 days; one that
        // expired 5 days ago starts again from now with 30.
        shop.SetThemeExpireDate("theme1", DateTime.Now.AddDays(5));
        shop.BuyProduct(Products()[3]);
        AssertNear(DateTime.Now.AddDays(35), shop.GetExpireDateForTheme("theme1"));
        Assert.Equal("theme1", shop.GetThemeName());
        shop.SetThemeExpireDate("theme1", DateTime.Now.AddDays(-5));
        shop.BuyProduct(Products()[3]);
        AssertNear(DateTime.Now.AddDays(30), shop.GetExpireDateForTheme("theme1"));
        Assert.Equal(2, Products()[3].BuyCount);
    }

    [Fact]
    public void ThemesKeepTheirNameAndExpiryDate()
    {
        ShopChargeManager shop = ShopChargeManager.Instance;
        List<string> changed = new List<string>();
        shop.OnThemeChangedEvent += changed.Add;
        // A theme with no stored date is expected to report about now.
        AssertNear(DateTime.Now, shop.GetExpireDateForTheme("theme2"));

        DateTime expiry = new DateTime(2027, 1, 2, 3, 4, 5);
        shop.SetThemeExpireDate("theme2", expiry);
        shop.SetThemeName("theme2");
        Assert.Equal(expiry, shop.GetExpireDateForTheme("theme2"));
        Assert.Equal("theme2", shop.GetThemeName());
        // One change event is expected for each of the two calls.
        Assert.Equal(new[] { "theme2", "theme2" }, changed);
    }

    [Fact]
    public void EscapeOrTheExitButtonQuitsThroughTheSdk()
    {
        // The manager is made first; the test relies on it to watch for Escape during its frames.
        Assert.NotNull(ShopChargeManager.Instance);
        Host.Run(1, 0.1f);
        Assert.False(Host.Quit);
        // PressKey lasts for the next frame only, as Run clears keysUp at the end of each frame.
        Host.PressKey(KeyCode.Escape);
        Host.Run(1, 0.1f);
        Assert.True(Host.Quit);

        // Reset clears Host.Quit, so the next check shows that the exit button quits by itself,
        // without running a frame.
        Host.Reset();
        new GameObject("ExitButton").AddComponent<ExitButton>().OnExitClick();
        Assert.True(Host.Quit);
    }

    [Fact]
    public void EncryptedDataRoundTripsAndAnInvalidStringLeavesTheOldValue()
    {
        DateTime time = new DateTime(2026, 12, 13, 8, 30, 15);
        Assert.Equal(42, new EncryptedData<int>(new EncryptedData<int>(42).EncryptedString, false).Value);
        Assert.Equal("主题", new EncryptedData<string>(new EncryptedData<string>("主题").EncryptedString, false).Value);
        Assert.Equal(time, new EncryptedData<DateTime>(new EncryptedData<DateTime>(time).EncryptedString, false).Value);

        EncryptedData<int> data = new EncryptedData<int>(7);
        string encrypted = data.EncryptedString;
        // A string that is not valid Base64 is expected to throw and to leave both the stored
        // string and the value unchanged.
        Assert.Throws<FormatException>(() => data.EncryptedString = "not base64!");
        Assert.Equal(encrypted, data.EncryptedString);
        Assert.Equal(7, data.Value);
    }

    [Fact]
    public void PricesAndTimeSpansAreWrittenOut()
    {
        // Prices are written after the ￥ sign with two decimal places.
        Assert.Equal("￥6.00", ShopChargeManager.GetRmbString(6f));
        Assert.Equal("￥0.50", ShopChargeManager.GetRmbString(0.5f));
        // Units are written from the largest nonzero one down to seconds, zero units in between
        // included: 2 minutes gives 2分0秒, and 1 day 3 seconds gives 1天0小时0分3秒.
        Assert.Equal("5秒", ShopChargeManager.GetTimeSpanString(TimeSpan.FromSeconds(5)));
        Assert.Equal("2分0秒", ShopChargeManager.GetTimeSpanString(TimeSpan.FromMinutes(2)));
        Assert.Equal("1天0小时0分3秒", ShopChargeManager.GetTimeSpanString(new TimeSpan(1, 0, 0, 3)));
    }
}
