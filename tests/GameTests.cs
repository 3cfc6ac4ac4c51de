using System.Collections.Generic;
using System.Linq;
using Framework;
using IapExtension;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;

public class GameTests : EngineTest
{
    /// <summary>
    /// Only objects active in the hierarchy are searched, as FindObjectsOfType does in this stub,
    /// so a coin that is destroyed or inactive is not counted.
    /// </summary>
    private static GameObject[] Coins()
    {
        return Object.FindObjectsOfType<Collider>().Select(c => c.gameObject).Where(g => g.tag == "consumable").ToArray();
    }

    /// <summary>
    /// The message carries the Collider found on other's GameObject, so other needs one for the
    /// contact to identify it.
    /// </summary>
    private static void Trigger(Component target, Component other)
    {
        target.gameObject.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
    }

    [Fact]
    public void ARoundStartsAndCostsGemsPerRound()
    {
        GameScene.Build();
        // One frame of 0.5 s is enough, because Run gives each enabled behaviour Start and then
        // Update in that same frame, so the round is expected to have begun and charged its gems
        // when Run returns.
        Host.Run(1, 0.5f);

        ShopChargeManager shop = ShopChargeManager.Instance;
        Assert.Equal(shop.StartingGem - shop.GemsPerRound, shop.GetGem());
        Assert.All(GameManager.Instance.shapes, s => Assert.Equal(s.pushSpeed, s.GetComponent<Rigidbody>().velocity.magnitude, 3));
        Assert.Equal("-" + shop.GemsPerRound, GameManager.Instance.gemChangeEffect.gemChangeValueLabel.text);
    }

    [Fact]
    public void ShortOfGemsNoRoundStarts()
    {
        GameScene.Build();
        // The gems are cleared before the first frame, so the Start calls already see zero; the
        // round is expected not to charge, not to push the shapes and to show the shortage text
        // instead of a change.
        ShopChargeManager.Instance.SetGem(0);
        Host.Run(1, 0.5f);

        Assert.Equal(0, ShopChargeManager.Instance.GetGem());
        Assert.All(GameManager.Instance.shapes, s => Assert.Equal(0f, s.GetComponent<Rigidbody>().velocity.magnitude));
        Assert.Equal("余额不足", GameManager.Instance.gemChangeEffect.gemChangeValueLabel.text);
    }

    [Fact]
    public void ThePlayerFollowsTheHeldPointerOnlyDuringARound()
    {
        GameScene.Build();
        // Two frames of 0.1 s without the pointer are expected to leave the player at y -3.
        Host.Run(2, 0.1f);
        Player player = GameManager.Instance.player;
        Assert.Equal(-3f, player.transform.position.y);

        // HoldPointer lasts one frame only, since Run clears pointerHeld at the end of each frame,
        // so it is called again before every Run that needs it; one frame with the pointer at
        // screen y 7 is expected to bring the player to y -1.
        Host.HoldPointer(new Vector3(0f, 7f, 0f));
        Host.Run(1, 0.1f);
        Assert.Equal(-1f, player.transform.position.y, 3);

        // Once the round is over, the same held pointer is expected to leave the player where it
        // was.
        GameManager.Instance.GameOver();
        Host.HoldPointer(new Vector3(0f, 7f, 0f));
        Host.Run(1, 0.1f);
        Assert.Equal(-1f, player.transform.position.y, 3);
    }

    [Fact]
    public void HittingAShapeEndsTheRoundAndKeepsOnlyALongerTime()
    {
        GameScene.Build();
        // Six frames of 0.5 s put the clock at 3.0; the expected best of 2500 ms fits a round that
        // began in the first frame, when Run had already moved the clock to 0.5, giving 3.0 - 0.5
        // = 2.5 s, shown as 2.5秒.
        Host.Run(6, 0.5f);
        GameManager game = GameManager.Instance;
        Trigger(game.player, game.shapes[0]);

        Assert.True(game.player.deadGameObject.activeSelf);
        Assert.Equal("hit", AudioManager.Instance.GetComponent<AudioSource>().played.Single().name);
        Assert.All(game.shapes, s => Assert.Equal(0f, s.GetComponent<Rigidbody>().velocity.magnitude));
        Assert.Equal(2500, game.GetBestTime());
        Assert.Equal("2.5秒", Object.FindObjectOfType<BestTimeLabel>().GetComponent<UILabel>().text);

        // The second round lasts only two frames, 1.0 s, so the longer best of 2500 is expected to
        // stay.
        game.GameInit();
        Host.Run(2, 0.5f);
        Trigger(game.player, game.shapes[0]);
        Assert.Equal(2500, game.GetBestTime());
    }

    [Fact]
    public void CoinsAreCollectedAndEnoughOfThemAddABonus()
    {
        GameScene.Build();
        GameManager game = GameManager.Instance;
        // With the interval equal to the frame length, each pass of the loop below expects a coin
        // to be present when it starts.
        game.spawner.interval = 0.5f;
        Host.Run(1, 0.5f);
        ShopChargeManager shop = ShopChargeManager.Instance;
        int gems = shop.GetGem();

        // Each pass collects the first coin, checks that it is gone at once (the stub destroys
        // immediately) and runs a frame; after ScoresForBonus coins the gems are expected to rise
        // by GemsPerBonus.
        for (int i = 0; i < shop.ScoresForBonus; i++)
        {
            GameObject coin = Coins()[0];
            Trigger(game.player, coin.transform);
            Assert.True(coin == null);
            Host.Run(1, 0.5f);
        }

        Assert.Equal(gems + shop.GemsPerBonus, shop.GetGem());
        GameObject effect = game.gemChangeEffect.gameObject;
        Assert.Equal("+" + shop.GemsPerBonus, game.gemChangeEffect.gemChangeValueLabel.text);
        // The change effect is expected to stay visible 0.5 s after the bonus and to be hidden by
        // 1.0 s.
        Host.Run(1, 0.5f);
        Assert.True(effect.activeSelf);
        Host.Run(1, 0.5f);
        Assert.False(effect.activeSelf);
    }

    [Fact]
    public void TheSpawnerCopiesItsPrefabEveryIntervalAndTheDestroyerRemovesListedTags()
    {
        GameScene.Build();
        // Three frames of 0.5 s (clock 1.5) give no coin yet, the fourth (clock 2.0) the first,
        // and four more (clock 4.0) the second, which is expected at the spawner's height.
        Host.Run(3, 0.5f);
        Assert.Empty(Coins());
        Host.Run(1, 0.5f);
        Assert.Single(Coins());
        Host.Run(4, 0.5f);
        GameObject[] coins = Coins();
        Assert.Equal(2, coins.Length);
        Assert.Equal(GameManager.Instance.spawner.transform.position.y, coins[1].transform.position.y);

        ObjectDestroyer destroyer = Object.FindObjectOfType<ObjectDestroyer>();
        RectShape shape = GameManager.Instance.shapes[0];
        // The coin is expected to be destroyed at once, while the shape, sent to the same
        // destroyer, is expected to survive.
        Trigger(destroyer, coins[0].transform);
        Trigger(destroyer, shape);
        Assert.True(coins[0] == null);
        Assert.False(shape == null);
    }

    [Fact]
    public void ABorderFlipsTheVelocityAcrossItsEdgeForItsTagOnly()
    {
        // Built by hand without GameScene: the first border, left at its default type, is expected
        // to flip the y component, and the Vertical one the x component.
        Border horizontal = new GameObject("Top").AddComponent<Border>();
        horizontal.tagToCheck = "unconsumable";
        Border vertical = new GameObject("Left").AddComponent<Border>();
        vertical.borderType = Border.BorderType.Vertical;
        vertical.tagToCheck = "unconsumable";
        GameObject shape = new GameObject("Shape") { tag = "unconsumable" };
        shape.AddComponent<BoxCollider>();
        Rigidbody body = shape.AddComponent<Rigidbody>();
        body.velocity = new Vector3(3f, 4f, 0f);

        Trigger(horizontal, body);
        Assert.Equal(new Vector3(3f, -4f, 0f), body.velocity);
        Trigger(vertical, body);
        Assert.Equal(new Vector3(-3f, -4f, 0f), body.velocity);
        // Once the tag no longer matches tagToCheck, the velocity is expected to stay as it is.
        shape.tag = "consumable";
        Trigger(vertical, body);
        Assert.Equal(new Vector3(-3f, -4f, 0f), body.velocity);
    }

    [Fact]
    public void ShapesArePushedStoppedAndResetAndThePlayerIsReset()
    {
        GameObject shapeObject = new GameObject("Shape");
        shapeObject.transform.localPosition = new Vector3(1f, 2f, 0f);
        RectShape shape = shapeObject.AddComponent<RectShape>();
        shape.pushSpeed = 3f;
        Player player = new GameObject("Player").AddComponent<Player>();
        player.deadGameObject = new GameObject("Dead");
        player.deadGameObject.SetActive(false);
        // One frame first, so the Start calls have run before the shape is pushed, stopped and
        // reset.
        Host.Run(1, 0.5f);

        shape.GiveAPush();
        Vector3 velocity = shape.GetComponent<Rigidbody>().velocity;
        Assert.Equal(3f, velocity.magnitude, 3);
        Assert.Equal(0f, velocity.z);
        // This frame moves the body by its velocity times 0.5 in Host's update pass, 1.5 units for
        // a speed of 3, so the position leaves (1, 2, 0).
        Host.Run(1, 0.5f);
        Assert.NotEqual(new Vector3(1f, 2f, 0f), shapeObject.transform.localPosition);
        shape.StopMoving();
        Assert.Equal(Vector3.zero, shape.GetComponent<Rigidbody>().velocity);
        shape.ResetPosition();
        Assert.Equal(new Vector3(1f, 2f, 0f), shapeObject.transform.localPosition);

        // The player starts at the origin and is expected to move a quarter of the way toward (10,
        // 0, 0): 10 × 0.25 = 2.5.
        player.GetCloseTo(new Vector3(10f, 0f, 0f), 0.25f);
        Assert.Equal(new Vector3(2.5f, 0f, 0f), player.transform.position);
        player.ResetPosition();
        Assert.Equal(Vector3.zero, player.transform.localPosition);
        player.Explode();
        Assert.True(player.deadGameObject.activeSelf);
        player.ResetAppreance();
        Assert.False(player.deadGameObject.activeSelf);
    }

    [Fact]
    public void RotationFreeKeepsItsRotationAndTurnsItsUpTowardADirection()
    {
        GameObject shape = new GameObject("Shape");
        RotationFree rotationFree = shape.AddComponent<RotationFree>();
        // With upwards along world x, LookRotation turns the local up onto (1, 0, 0), so up.y
        // starts at 0; after one frame it is expected to be 1.
        shape.transform.rotation = Quaternion.LookRotation(Vector3.forward, new Vector3(1f, 0f, 0f));
        Host.Run(1, 0.1f);
        Assert.Equal(1f, (shape.transform.rotation * Vector3.up).y, 3);

        // A downward direction is expected to turn the local up to (0, -1, 0) while the local
        // forward stays on world z.
        rotationFree.SetDirection(new Vector3(0f, -2f, 0f));
        Host.Run(1, 0.1f);
        Vector3 up = shape.transform.rotation * Vector3.up;
        Assert.Equal(-1f, up.y, 3);
        Assert.Equal(1f, (shape.transform.rotation * Vector3.forward).z, 3);
    }

    [Fact]
    public void OneShotTweenerReplaysItsGroupsTweenFromTheStart()
    {
        GameObject button = new GameObject("Button");
        TweenScale other = button.AddComponent<TweenScale>();
        // other stays at its default group and disabled; the last check expects PlayOneShot on
        // group 2 to leave it so.
        other.enabled = false;
        TweenScale tween = button.AddComponent<TweenScale>();
        tween.tweenGroup = 2;
        tween.to = new Vector3(2f, 2f, 2f);
        tween.enabled = false;
        OneShotTweener oneShot = button.AddComponent<OneShotTweener>();
        oneShot.tweenGroup = 2;
        Host.Run(1, 0.5f);

        // After 0.5 s of the replayed tween the scale is expected at 1, a second PlayOneShot puts
        // it back to 0 at once, and two more frames reach 2 and disable the tween again; these
        // values fit a linear tween from 0 to 2 over one second.
        oneShot.PlayOneShot();
        Host.Run(1, 0.5f);
        Assert.Equal(1f, button.transform.localScale.x, 3);
        oneShot.PlayOneShot();
        Assert.Equal(0f, button.transform.localScale.x, 3);
        Host.Run(2, 0.5f);
        Assert.Equal(2f, button.transform.localScale.x, 3);
        Assert.False(tween.enabled);
        Assert.False(other.enabled);
    }

    [Fact]
    public void I18NStringTakesItsTextFromTheTableAndAnUnknownKeyThrows()
    {
        UILabel label = new GameObject("Title").AddComponent<UILabel>();
        label.text = "?";
        label.gameObject.AddComponent<I18NString>().Key = "MAIN_TITLE";
        // The first frame runs Start, which is expected to replace the placeholder text with the
        // table's entry for the key.
        Host.Run(1, 0.1f);
        Assert.Equal(I18NStrings.Get("MAIN_TITLE"), label.text);

        // Only the new object gets Start in this frame; its unknown key is expected to raise
        // KeyNotFoundException out of Host.Run, which has no catch of its own.
        new GameObject("Other").AddComponent<I18NString>().Key = "NO_SUCH_KEY";
        Assert.Throws<KeyNotFoundException>(() => Host.Run(1, 0.1f));
    }

    [Fact]
    public void SoundsPlayUnlessMutedAndTheSdkMusicSettingMutesThem()
    {
        GameScene.Build();
        List<AudioClip> played = AudioManager.Instance.GetComponent<AudioSource>().played;
        GameManager.Instance.PlaySound("coin");
        Assert.Equal("coin", played.Single().name);
        AudioManager.Instance.SoundMuted = true;
        GameManager.Instance.PlaySound("coin");
        Assert.Single(played);

        // After the reset the SDK's music setting is turned off before the managers are reached
        // again, and both mutes are expected to follow it.
        Host.Reset();
        CMGCAndroid.Instance.MusicEnabled = false;
        Assert.NotNull(ShopChargeManager.Instance);
        Assert.True(AudioManager.Instance.MusicMuted);
        Assert.True(AudioManager.Instance.SoundMuted);
    }
}
