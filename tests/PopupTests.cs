/*
 * Tests the game's popups against a built scene: the shop charge list, the message popup, the
 * about button, the exit popup, the auto-hide and close buttons, and the popup events. xUnit makes
 * a new instance for each test, so each test starts from a scene built in the constructor. Popup
 * animations advance only when the test runs the host loop, so the tests alternate actions with
 * Host.Run and then check scale, active state, labels, billing calls and events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IapExtension;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PopupTests : EngineTest
{
    /// <summary>
    /// Shop singleton, read only after the scene is built; every test opens its popups through it.
    /// </summary>
    private readonly ShopChargeManager shop;

    public PopupTests()
    {
        GameScene.Build();
        shop = ShopChargeManager.Instance;
    }

    /// <summary>
    /// Runs the host loop once so an opening popup settles, then returns the first active object of
    /// type T.
    /// </summary>
    private static T Shown<T>() where T : PopupBase
    {
        Host.Run(1, 0.5f);
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void TheShopListsTheProductsOnceShownAndClearsThemWhenHidden()
    {
        shop.ShowShopChargePopup();
        ShopChargePopup popup = Object.FindObjectOfType<ShopChargePopup>();
        Assert.Same(UIRoot.list[0].transform, popup.transform.parent);
        // Right after showing, the scale is 0.1 and there are no cells; after one run the scale is
        // 0.9 and the cells exist, so the list fills only once showing has finished.
        Assert.Equal(0.1f, popup.transform.localScale.x, 3);
        Assert.Empty(Object.FindObjectsOfType<ShopChargeButton>());

        Host.Run(1, 0.5f);
        Assert.Equal(0.9f, popup.transform.localScale.x, 3);
        ShopChargeButton[] cells = Object.FindObjectsOfType<ShopChargeButton>();
        Assert.Equal(new[] { "20个宝石", "60个宝石", "150个宝石", "主题星空" }, cells.Select(c => c.nameLabel.text));
        Assert.Equal(new[] { "￥2.00", "￥5.00", "￥10.00", "￥6.00" }, cells.Select(c => c.priceLabel.text));
        // The second cell sits lower than the first, so the rows stack downward.
        Assert.True(cells[1].transform.localPosition.y < cells[0].transform.localPosition.y);
        Assert.Equal(string.Empty, cells[3].deadlineLabel.text);

        // With test payment on, clicking the fourth cell sets its deadline label in place, and the
        // cell count stays the same.
        CMGCAndroid.Instance.PayForTests = true;
        cells[3].OnButtonClick();
        Assert.Equal("剩余30天", cells[3].deadlineLabel.text);
        Assert.Equal(cells.Length, Object.FindObjectsOfType<ShopChargeButton>().Length);

        shop.HideShopChargePopup();
        Host.Run(1, 0.5f);
        Assert.False(popup.gameObject.activeSelf);
        // Unity's overloaded == reports destroyed objects as null, so hiding the popup destroys
        // every cell.
        Assert.All(cells, c => Assert.True(c == null));
    }

    [Fact]
    public void ACellsClickBillsItsProduct()
    {
        shop.ShowShopChargePopup();
        Host.Run(1, 0.5f);
        List<string> bills = new List<string>();
        // Each billing result is logged as the result and pay code; clicking the second cell
        // yields "2 002" but leaves the gem count unchanged.
        CMGCAndroid.Instance.OnBillingResultEvent += (result, payCode, orderId) => bills.Add(result + " " + payCode);
        int gems = shop.GetGem();

        Object.FindObjectsOfType<ShopChargeButton>()[1].OnButtonClick();
        Assert.Equal(new[] { "2 002" }, bills);
        Assert.Equal(gems, shop.GetGem());
    }

    [Fact]
    public void TheMessagePopupShowsItsTextAgainWhenOpenAndHides()
    {
        shop.ShowMessagePopup("一");
        MessagePopup popup = Shown<MessagePopup>();
        Assert.Equal("一", popup.contents.text);
        // Showing the popup while it is open swaps the text on the same instance and restarts its
        // scale at 0.1; the scene still holds a single instance.
        shop.ShowMessagePopup("二");
        Assert.Equal("二", popup.contents.text);
        Assert.Equal(0.1f, popup.transform.localScale.x, 3);
        Assert.Single(Object.FindObjectsOfType<MessagePopup>());
        Assert.Same(popup, PopupManager.Instance.GetPopup<MessagePopup>(true));

        shop.HideMessagePopup();
        Host.Run(1, 0.5f);
        Assert.False(popup.gameObject.activeSelf);
        shop.ShowMessagePopup("三");
        // The close button hides the popup just as HideMessagePopup does.
        Shown<MessagePopup>().OnCloseButtonClicked();
        Host.Run(1, 0.5f);
        Assert.False(popup.gameObject.activeSelf);

        // Configure applies the text, font size and colour directly, with no show call.
        popup.Configure("四", 30, new Color(1f, 0f, 0f, 1f));
        Assert.Equal(30, popup.contents.fontSize);
        Assert.Equal(new Color(1f, 0f, 0f, 1f), popup.contents.color);
    }

    [Fact]
    public void TheAboutButtonShowsItsText()
    {
        AboutButton about = Object.FindObjectOfType<AboutButton>();
        about.OnAboutClick();
        Assert.Equal(about.aboutText, Shown<MessagePopup>().contents.text);
    }

    [Fact]
    public void TheExitPopupHidesOnNoAndQuitsOnYes()
    {
        shop.ShowExitPopup();
        ExitPopup popup = Shown<ExitPopup>();
        popup.OnNoButtonClick();
        Host.Run(1, 0.5f);
        Assert.False(popup.gameObject.activeSelf);
        // No only hides the popup; Yes sets Host.Quit at once, without a loop run.
        Assert.False(Host.Quit);

        shop.ShowExitPopup();
        Shown<ExitPopup>().OnYesButtonClick();
        Assert.True(Host.Quit);
    }

    [Fact]
    public void AutoHideButtonHidesItsParentAndCloseButtonDeactivatesAtOnce()
    {
        shop.ShowMessagePopup("一");
        MessagePopup popup = Shown<MessagePopup>();
        GameObject button = new GameObject("Hide");
        button.transform.parent = popup.transform;
        // AutoHideButton hides its parent popup only after the loop runs, whereas CloseButton
        // deactivates its target immediately.
        button.AddComponent<AutoHideButton>().OnButtonClick();
        Assert.True(popup.gameObject.activeSelf);
        Host.Run(1, 0.5f);
        Assert.False(popup.gameObject.activeSelf);

        CloseButton close = new GameObject("Close").AddComponent<CloseButton>();
        close.popup = popup.gameObject;
        shop.ShowMessagePopup("二");
        close.Close();
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void PopupsRaiseTheirEventsAndAThrowingHandlerIsLogged()
    {
        List<string> events = new List<string>();
        shop.ShowMessagePopup("一");
        MessagePopup popup = Object.FindObjectOfType<MessagePopup>();
        popup.OnPopupFinishedShowingEvent += sender => events.Add("shown");
        // The throwing handler's message shows up in the captured log rather than escaping
        // Host.Run, and the hiding handler already sees the object inactive.
        popup.OnPopupFinishedShowingEvent += sender => { throw new InvalidOperationException("handler failed"); };
        popup.OnPopupFinishedHidingEvent += sender => events.Add("hidden " + ((MessagePopup)sender).gameObject.activeSelf);

        Assert.Contains("handler failed", CaptureLog(() => Host.Run(1, 0.5f)));
        shop.HideMessagePopup();
        Host.Run(1, 0.5f);
        Assert.Equal(new[] { "shown", "hidden False" }, events);
    }
}
