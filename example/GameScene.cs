/*
 * Builds the scene in code and wires its components into the GameManager and into each other. Make
 * leaves every parentless object inactive and records it in roots. Children are made under those
 * inactive roots, so no behaviour wakes while its fields are still being filled. The last loop of
 * Build activates the roots in creation order. Prefabs (the coin, the shop cell and the three
 * popups) come straight from MakeInactive, so Build never activates them.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;
using IapExtension;

/// <summary>
/// The engine's part: the scene and the popup prefabs, built in code as the editor would hold them.
/// Scene objects are made inactive and activated in order once all are set, as a scene is loaded;
/// prefabs stay inactive, so that they take no part in the scene.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Parentless objects from Make, in creation order; Build clears it first so that only this
    /// build's roots are activated at the end.
    /// </summary>
    private static readonly List<GameObject> roots = new List<GameObject>();

    public static void Build()
    {
        roots.Clear();
        GameManager gameManager = Make("GameManager", null, Vector3.zero).AddComponent<GameManager>();
        AudioManager audioManager = Make("AudioManager", null, Vector3.zero).AddComponent<AudioManager>();
        audioManager.clips.Add(new AudioClip { name = "hit" });
        audioManager.clips.Add(new AudioClip { name = "coin" });

        GameObject uiRoot = Make("UI Root", null, Vector3.zero);
        uiRoot.AddComponent<UIRoot>();
        // The MainCamera tag is what lets Camera.main find this camera, which GameManager.Update
        // uses to map the pointer into the world.
        Make("Main Camera", null, new Vector3(0f, 0f, -10f)).AddComponent<Camera>().gameObject.tag = "MainCamera";

        GameObject player = Make("Player", null, new Vector3(0f, -3f, 0f));
        player.AddComponent<BoxCollider>();
        gameManager.player = player.AddComponent<Player>();
        // Dead is switched off on its own, so it stays inactive when Player is activated: only
        // children whose own active flag is set are activated with their parent.
        gameManager.player.deadGameObject = Make("Dead", player.transform, Vector3.zero);
        gameManager.player.deadGameObject.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            // x is 2i - 2, so the three shapes sit at -2, 0 and 2 on y = 3, above the player at y
            // = -3.
            GameObject shape = Make("Shape" + i, null, new Vector3(2f * i - 2f, 3f, 0f));
            // The same tag that MakeBorder gives each Border as tagToCheck.
            shape.tag = "unconsumable";
            shape.AddComponent<BoxCollider>();
            shape.AddComponent<RotationFree>();
            RectShape rectShape = shape.AddComponent<RectShape>();
            rectShape.pushSpeed = 2f;
            gameManager.shapes.Add(rectShape);
        }

        MakeBorder("Top", Border.BorderType.Horizontal, new Vector3(0f, 5f, 0f));
        MakeBorder("Bottom", Border.BorderType.Horizontal, new Vector3(0f, -5f, 0f));
        MakeBorder("Left", Border.BorderType.Vertical, new Vector3(-4f, 0f, 0f));
        MakeBorder("Right", Border.BorderType.Vertical, new Vector3(4f, 0f, 0f));

        // The coin is a prefab, not a root, so it stays inactive; ObjectSpawner activates each
        // copy it makes. Its consumable tag is the one the destroyer lists.
        GameObject coin = MakeInactive("Coin");
        coin.tag = "consumable";
        coin.AddComponent<BoxCollider>();
        gameManager.spawner = Make("Spawner", null, new Vector3(0f, 4f, 0f)).AddComponent<ObjectSpawner>();
        gameManager.spawner.prefab = coin;
        // With interval 2, the spawner makes one coin at (0, 4, 0) each time 2 seconds of frame
        // time have built up.
        gameManager.spawner.interval = 2f;

        ObjectDestroyer destroyer = Make("Destroyer", null, new Vector3(0f, -6f, 0f)).AddComponent<ObjectDestroyer>();
        destroyer.tagsToDestroy = new List<string> { "consumable" };
        destroyer.spawner = gameManager.spawner;

        Make("BestTimeLabel", uiRoot.transform, new Vector3(0f, 300f, 0f)).AddComponent<BestTimeLabel>();

        GameObject effect = Make("GemChangeEffect", uiRoot.transform, Vector3.zero);
        gameManager.gemChangeEffect = effect.AddComponent<GemChangeEffect>();
        gameManager.gemChangeEffect.gemChangeValueLabel = effect.AddComponent<UILabel>();
        // Both colours have the same RGB and differ only in alpha: 1 for the text, 0 for the
        // background.
        gameManager.gemChangeEffect.errorTextColor = new Color(1f, 0.8f, 0f, 1f);
        gameManager.gemChangeEffect.errorBgColor = new Color(1f, 0.8f, 0f, 0f);
        // Switched off after its fields are set; as a child of UI Root it stays inactive when that
        // root is activated.
        effect.SetActive(false);

        Make("AboutButton", uiRoot.transform, Vector3.zero).AddComponent<AboutButton>().aboutText = "躲开弹跳的方块，收集金币。";
        Make("ExitButton", uiRoot.transform, Vector3.zero).AddComponent<ExitButton>();
        MakePopups();

        // Made last, so its root is activated last and MainScene wakes after every other root's
        // behaviours.
        Make("MainScene", null, Vector3.zero).AddComponent<MainScene>();
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    private static void MakePopups()
    {
        // The cell is reached only through table.cellPrefab, so unlike the popups it is not
        // registered with Host.
        GameObject cell = MakeInactive("ShopChargeButton");
        cell.AddComponent<UIButton>();
        ShopChargeButton button = cell.AddComponent<ShopChargeButton>();
        button.nameLabel = Make("Name", cell.transform, Vector3.zero).AddComponent<UILabel>();
        button.priceLabel = Make("Price", cell.transform, new Vector3(200f, 0f, 0f)).AddComponent<UILabel>();
        button.deadlineLabel = Make("Deadline", cell.transform, new Vector3(0f, -30f, 0f)).AddComponent<UILabel>();

        GameObject shop = MakeInactive("IAP-ShopChargePopup");
        UITableEx table = Make("Table", shop.transform, Vector3.zero).AddComponent<UITableEx>();
        table.cellPrefab = cell;
        shop.AddComponent<ShopChargePopup>().chargeButtonTable = table;

        GameObject message = MakeInactive("IAP-MessagePopup");
        MessagePopup messagePopup = message.AddComponent<MessagePopup>();
        messagePopup.contents = Make("Contents", message.transform, Vector3.zero).AddComponent<UILabel>();
        messagePopup.closeButton = Make("Close", message.transform, new Vector3(0f, -200f, 0f)).AddComponent<UIButton>();

        GameObject exit = MakeInactive("IAP-ExitPopup");
        ExitPopup exitPopup = exit.AddComponent<ExitPopup>();
        exitPopup.LabelNo = Make("No", exit.transform, new Vector3(-100f, 0f, 0f)).AddComponent<UIButton>();
        exitPopup.LabelYes = Make("Yes", exit.transform, new Vector3(100f, 0f, 0f)).AddComponent<UIButton>();

        // Each popup is registered under the prefix plus its object name, e.g.
        // Constants.PopupPrefabPathPrefix + "IAP-ExitPopup".
        foreach (GameObject prefab in new[] { shop, message, exit })
        {
            Host.Register(Constants.PopupPrefabPathPrefix + prefab.name, prefab);
        }
    }

    private static void MakeBorder(string name, Border.BorderType borderType, Vector3 position)
    {
        GameObject edge = Make(name, null, position);
        edge.AddComponent<BoxCollider>();
        Border border = edge.AddComponent<Border>();
        border.borderType = borderType;
        border.tagToCheck = "unconsumable";
    }

    private static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        // A child can be created active: it has no behaviour to wake yet, and once attached it
        // follows its inactive parent.
        GameObject gameObject = parent == null ? MakeInactive(name) : new GameObject(name);
        if (parent == null)
        {
            roots.Add(gameObject);
        }
        else
        {
            // The parent setter keeps the world position, so the localPosition set next is what
            // places the child; (200, 0, 0) for Price is relative to the cell.
            gameObject.transform.parent = parent;
        }
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    private static GameObject MakeInactive(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }
}
