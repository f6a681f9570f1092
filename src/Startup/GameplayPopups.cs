/*
 * Builds every Gameplay popup in code, one for each PopupsManager.Type, and returns them in an
 * array indexed by each type's value. Build walks the enum and hands each value to BuildPopup,
 * whose switch picks a builder. Each builder starts from Root, which makes the screen-sized
 * object, its tap-outside button and the frame, and then fills the frame through shared helpers
 * such as Title, Close, GemsCounter, MoneyPanel and Hand. Fields that are not assigned directly
 * are passed to Kit.Set under the field's name. Prefabs for repeated rows are made through Prefab
 * and stored on the popup that uses them, and scene objects a popup refers to, such as the UFO,
 * must exist before Build runs.
 */
using System;
using System.Collections.Generic;
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using TankMerger.Popups;
using TankMerger.Purchases;
using TankMerger.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TankMerger.Startup
{
    // The popups of the Gameplay scene, as the scene file holds them: one popup per PopupsManager.Type, in enum order,
    // each with its serialized fields set, its prefabs built and its buttons wired to the handlers the game means.
    public static class GameplayPopups
    {
        /// <summary>
        /// Size of the reference screen. Root and the full-screen close-behind buttons use it so
        /// they cover the whole 1080 by 1920 area.
        /// </summary>
        private const float ScreenWidth = 1080;
        private const float ScreenHeight = 1920;
        /// <summary>
        /// Size of each popup's frame. The about window in Settings reuses both values so that it
        /// covers the frame exactly.
        /// </summary>
        private const float FrameWidth = 960;
        private const float FrameHeight = 1500;
        /// <summary>
        /// Height of the title row inside the frame. Gem counters and money panels sit one row
        /// above it at HeaderY + 120 = 780, and close hints sit at HeaderY - 80 = 580.
        /// </summary>
        private const float HeaderY = 660;
        /// <summary>
        /// Horizontal spot of corner buttons. Close buttons sit at +CornerX and the hall-of-fame
        /// back button at -CornerX, both at HeaderY.
        /// </summary>
        private const float CornerX = 400;

        // startActive: whether the popup objects are saved active. They are not by default: every popup's OnEnable
        // reaches GameController/EconomyManager/AdManager... and some only work after GameController.Start
        // (GetGameplayConfig), so a popup enabled with the scene would run its "opened" code at launch.
        // The PopupsManager hides them all in Start either way.
        public static Popup[] Build(Transform parent, PopupsManager manager, bool startActive = false)
        {
            // The array is sized by the number of enum members, and each index is cast back to a
            // type. So popups[i] is the popup of the type whose value is i, which holds only while
            // the values run from 0 to count-1 with no gaps.
            int count = Enum.GetValues(typeof(PopupsManager.Type)).Length;
            Popup[] popups = new Popup[count];
            for (int i = 0; i < count; i++)
            {
                // BuildPopup returns null for a type that has no case, and that leaves a null slot
                // at the type's index.
                popups[i] = BuildPopup((PopupsManager.Type)i, parent, manager);
                // The null check lets a type without a builder pass through without an exception.
                if (popups[i] != null)
                {
                    // Only the root is switched here. Children keep the active state their builder
                    // gave them, so inactive tutorial hands, alternate buttons and the about
                    // window stay off even when startActive is true.
                    popups[i].gameObject.SetActive(startActive);
                }
            }
            return popups;
        }

        /// <summary>
        /// Maps each type to its builder. The default case returns null rather than throwing, so a
        /// new enum member without a case yields no popup and no error.
        /// </summary>
        private static Popup BuildPopup(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            switch (type)
            {
                // The plain notices differ only in title and text, and all of them go through
                // Notice.
                case PopupsManager.Type.NoMoreBeltSlots: return Notice(type, parent, manager, "No more free belt slots", "Merge tanks on the belt to free a slot.");
                case PopupsManager.Type.LevelUp: return LevelUp(type, parent, manager);
                case PopupsManager.Type.Shop: return Shop(type, parent, manager);
                case PopupsManager.Type.NoMoreGridSlots: return Notice(type, parent, manager, "No more free slots", "Merge or sell tanks to make room.");
                case PopupsManager.Type.NewSushiDiscovered: return NewTankDiscovered(type, parent, manager);
                case PopupsManager.Type.GiftBoxOpened: return GiftBoxOpened(type, parent, manager);
                case PopupsManager.Type.PassiveIncome: return PassiveIncome(type, parent, manager);
                case PopupsManager.Type.FinishTutorial: return Notice(type, parent, manager, "Finish the tutorial first", "Follow the hand to finish the tutorial.");
                case PopupsManager.Type.FreeGiftReceived: return Notice(type, parent, manager, "Free gift received!", "Your gift box is on the board.");
                case PopupsManager.Type.HappyHour: return HappyHour(type, parent, manager);
                case PopupsManager.Type.FreeCoins: return FreeCoins(type, parent, manager);
                case PopupsManager.Type.ShopMoneyHard: return ShopHard(type, parent, manager);
                case PopupsManager.Type.PopupLevelUpSushiFromShop: return LevelUpTankFromShop(type, parent, manager);
                case PopupsManager.Type.PopupUfoOffer: return UfoOffer(type, parent, manager);
                case PopupsManager.Type.BagCoins: return CoinsBag(type, parent, manager);
                case PopupsManager.Type.FreeSushiReceived: return Notice(type, parent, manager, "Free tank received!", "Your free tank is on its way to the board.");
                case PopupsManager.Type.PopupMissions: return Missions(type, parent, manager);
                case PopupsManager.Type.RateGame: return RateGame(type, parent, manager);
                case PopupsManager.Type.PopupHallOfFame: return HallOfFame(type, parent, manager);
                case PopupsManager.Type.PopupQuitGame: return QuitGame(type, parent, manager);
                case PopupsManager.Type.PopupPurchaseFeedback: return PurchaseFeedback(type, parent, manager);
                case PopupsManager.Type.PopupSettings: return Settings(type, parent, manager);
                case PopupsManager.Type.PopupIntermissionsIntro: return IntermissionsIntro(type, parent, manager);
                case PopupsManager.Type.PopupIntermissionsMiddle: return IntermissionsMiddle(type, parent, manager);
                case PopupsManager.Type.PopupIntermissionsReward: return IntermissionsReward(type, parent, manager);
                case PopupsManager.Type.PopupMissionsReward: return MissionsReward(type, parent, manager);
                case PopupsManager.Type.PopupReedemCode: return RedeemCode(type, parent, manager);
                case PopupsManager.Type.PopupBossDefeated: return Notice(type, parent, manager, "Boss defeated!", "Your tanks beat the boss. On to the next one!");
                case PopupsManager.Type.PopupUpdateGame: return UpdateGame(type, parent, manager);
                case PopupsManager.Type.PopupBaseShop: return BaseShop(type, parent, manager);
                default: return null;
            }
        }

        // ---------------------------------------------------------------------------------------------------------
        // Shared pieces

        // The popup object: a screen-sized root carrying the popup class, the touch background (off until the
        // PopupsManager turns it on) and the frame (the swiping frame) that holds the content.
        private static T Root<T>(PopupsManager.Type type, Transform parent, out Transform frame) where T : Popup
        {
            // The root fills the reference screen and is named through PopupName; for example,
            // Shop gives ShopPopup.
            GameObject go = Kit.Node(PopupName(type), parent, 0, 0, ScreenWidth, ScreenHeight);
            // The popup component sits on the root, so switching the root on or off in Build
            // switches the whole popup with its frame.
            T popup = go.AddComponent<T>();
            // Made before the frame, so as the earlier sibling it is drawn under the frame and
            // only catches taps that land outside it. No handler or caption is passed.
            Button touchBackground = Kit.Tappable("TapOutside", go.transform, null, null, 0, 0, ScreenWidth, ScreenHeight);
            touchBackground.gameObject.SetActive(false);
            // Builders parent all their content to this frame through the out parameter, so moving
            // the frame moves everything built on it.
            Image swipingFrame = Kit.Picture("Frame", go.transform, Kit.Art("popup_frame", 96, 150), 0, 0, FrameWidth, FrameHeight);
            Kit.Set(popup, "swipingFrame", swipingFrame);
            Kit.Set(popup, "touchBackground", touchBackground);
            // The out parameter hands the frame's transform to the builder. Root itself puts
            // nothing else into the frame.
            frame = swipingFrame.transform;
            return popup;
        }

        // "ShopPopup", "MissionsPopup", "HallOfFamePopup"...: distinct from the HUD buttons that open them.
        private static string PopupName(PopupsManager.Type type)
        {
            // Examples: Shop gives ShopPopup, PopupMissions loses its prefix and gives
            // MissionsPopup, and FreeCoins gives FreeCoinsPopup.
            string name = type.ToString();
            // Only a leading "Popup" is cut. A name that has Popup somewhere else keeps it and
            // still gets the suffix.
            if (name.StartsWith("Popup"))
            {
                name = name.Substring("Popup".Length);
            }
            return name + "Popup";
        }

        private static TextMeshProUGUI Title(Transform frame, string text)
        {
            // Every title sits at the centre of the header row, at x 0 and y HeaderY.
            return Kit.Label("Title", frame, text, 0, HeaderY);
        }

        /// <summary>
        /// Makes a button that hides the given popup through the manager, with an optional listener
        /// that runs first. By default the button sits in the top-right corner at (CornerX,
        /// HeaderY).
        /// </summary>
        private static Button Close(string name, Transform frame, PopupsManager manager, Popup popup, UnityAction before = null, float x = CornerX, float y = HeaderY)
        {
            // The name decides the look. A name starting with "Close" gives a 100 by 100 button
            // captioned X. Any other name gives a 320 by 120 button captioned with the name in
            // capitals, so Cancel shows CANCEL and OK stays OK.
            bool corner = name.StartsWith("Close");
            Button button = Kit.Tappable(name, frame, null, corner ? "X" : name.ToUpperInvariant(), x, y, corner ? 100 : 320, corner ? 100 : 120);
            // The before listener is added first, so on a click it runs ahead of the hide.
            // Builders pass the popup's own close handler here, for example OnClickClose in
            // GiftBoxOpened.
            if (before != null)
            {
                button.onClick.AddListener(before);
            }
            // The lambda captures the popup the caller passed, so each button hides only the popup
            // it was built for.
            button.onClick.AddListener(() => manager.HidePopup(popup));
            return button;
        }

        // The hard currency counter of a popup header with its "+" that opens the hard currency shop.
        private static TextMeshProUGUI GemsCounter(Transform frame, PopupsManager manager, float x = -300, float y = HeaderY + 120)
        {
            // The icon, the count and the + button are placed relative to x. With the default x of
            // -300 the icon is at -420 and the + is at -100, all at y 780.
            Kit.Picture("GemIcon", frame, Kit.Art("icon_gem"), x - 120, y, 60, 60);
            TextMeshProUGUI text = Kit.Label("Gems", frame, "0", x, y);
            // The + shows the ShopMoneyHard popup through the manager. Nothing hides the current
            // popup first, and only the count label is returned for the caller to store.
            Kit.Tappable("GetGems", frame, () => manager.ShowPopup(PopupsManager.Type.ShopMoneyHard), "+", x + 200, y, 80, 80);
            return text;
        }

        /// <summary>
        /// Builds the money row shared by the Shop and Base shop popups. It returns the row's
        /// references in a PanelMoney object, which the caller stores on its popup.
        /// </summary>
        private static PanelMoney MoneyPanel(Transform frame, PopupsManager manager)
        {
            // A full-width strip, 120 tall, one row above the title. Its children are placed
            // relative to the strip, from x -420 to x 440.
            Transform panel = Kit.Node("MoneyPanel", frame, 0, HeaderY + 120, FrameWidth, 120).transform;
            // Built with new and filled field by field, so it holds references to the labels made
            // below and is not itself attached to the panel.
            PanelMoney money = new PanelMoney();
            Kit.Picture("CoinIcon", panel, Kit.Art("icon_coin"), -420, 0, 60, 60);
            money.textMoney = Kit.Label("Money", panel, "0", -300, 0);
            money.textMoneyPerSec = Kit.Label("MoneyPerSec", panel, "0/s", -60, 0);
            // The multiplier is a node of its own with its x1 label inside, so the badge can be
            // shown or hidden as one object.
            money.objectIncomeMultiplier = Kit.Node("IncomeMultiplier", panel, 120, 0, 120, 60);
            money.textMoneyMultiplier = Kit.Label("Multiplier", money.objectIncomeMultiplier.transform, "x1");
            Kit.Picture("GemIcon", panel, Kit.Art("icon_gem"), 220, 0, 60, 60);
            money.textHardCurrency = Kit.Label("Gems", panel, "0", 320, 0);
            // Same + button as in GemsCounter, placed at the right end of the strip.
            Kit.Tappable("GetGems", panel, () => manager.ShowPopup(PopupsManager.Type.ShopMoneyHard), "+", 440, 0, 80, 80);
            return money;
        }

        private static TutorialHand Hand(string name, Transform parent, float x = 0, float y = 0)
        {
            // Each tutorial hand is 120 by 120, with its art in a child Image that is stored in
            // the hand's image field.
            TutorialHand hand = Kit.Add<TutorialHand>(name, parent, x, y, 120, 120);
            hand.image = Kit.Picture("Image", hand.transform, Kit.Art("tutorial_hand"), 0, 0, 120, 120);
            // Built inactive. Build's SetActive on the popup root does not reach it, so it stays
            // hidden until something turns it on.
            hand.gameObject.SetActive(false);
            return hand;
        }

        // A legacy Animation holding one clip of the given length (a curve that long), as GetComponent<Animation>()[clipName] expects.
        private static void ClipAnimation(GameObject go, string clipName, float length)
        {
            Animation animation = go.AddComponent<Animation>();
            AnimationClip clip = new AnimationClip();
            clip.name = clipName;
            // Marked legacy because the Animation component only plays legacy clips.
            clip.legacy = true;
            // The curve holds localScale.x at 1 from time 0 to length. Playing the clip therefore
            // changes nothing on screen, and only its duration counts; with a length of 1 it lasts
            // one second.
            clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0f, 1f, length, 1f));
            // The clip is stored under the same name it carries. Callers pass the same string they
            // give the popup as its clip-name field, so a lookup by that name finds the clip.
            animation.AddClip(clip, clipName);
            animation.clip = clip;
            // Not played when the object is enabled, so nothing runs until something plays the
            // clip by name.
            animation.playAutomatically = false;
        }

        private static GameObject Group(string name, Transform parent, float x = 0, float y = 0, float width = FrameWidth, float height = 200)
        {
            // An empty container node that is the full frame width and 200 tall unless sized
            // otherwise. It is used to lay out a row or to show and hide a set of children
            // together.
            return Kit.Node(name, parent, x, y, width, height);
        }

        private static Text LegacyText(string name, Transform parent, string text, float x = 0, float y = 0)
        {
            // A UnityEngine.UI.Text of 600 by 60, for popup fields that are typed as Text rather
            // than as TextMesh Pro labels.
            Text label = Kit.Add<Text>(name, parent, x, y, 600, 60);
            label.text = text;
            return label;
        }

        // The game's popups with nothing of their own: a title, a line of text and a close button.
        private static Popup Notice(PopupsManager.Type type, Transform parent, PopupsManager manager, string title, string text)
        {
            Popup popup = Root<Popup>(type, parent, out Transform frame);
            Title(frame, title);
            // The text sits at y 100 and the OK button low in the frame at y -500. The name OK
            // gives a wide captioned button, not a corner X.
            Kit.Label("Text", frame, text, 0, 100);
            Close("OK", frame, manager, popup, null, 0, -500);
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Shop (PopupShop, ShopItem prefab, FreeShopGift)

        private static Popup Shop(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupShop shop = Root<PopupShop>(type, parent, out Transform frame);
            Title(frame, "Shop");
            // The money row sits at y 780, above the title.
            shop.panelMoney = MoneyPanel(frame, manager);
            // A second full-screen button, parented to the root rather than the frame, that hides
            // the shop when tapped.
            shop.buttonBackgroundClose = Kit.Tappable("CloseBehind", shop.transform, () => manager.HidePopup(shop), null, 0, 0, ScreenWidth, ScreenHeight);
            // Moved to the first sibling, so it is drawn under the tap-outside button and the
            // frame, and taps on the frame's content do not reach it.
            shop.buttonBackgroundClose.transform.SetAsFirstSibling();
            shop.buttonClose = Close("CloseShop", frame, manager, shop);
            // A 10 by 10 marker placed 60 left of and 80 below the corner close button, at (340,
            // 580). It marks a spot next to that button.
            shop.buttonCloseHintPosition = Kit.Node("CloseHint", frame, CornerX - 60, HeaderY - 80, 10, 10).transform;

            // The free gift box with its countdown.
            FreeShopGift gift = Kit.Add<FreeShopGift>("FreeGift", frame, 0, 480, FrameWidth, 180);
            // The gift row is its own FreeShopGift object at y 480, and all of its parts below are
            // its children.
            Kit.Label("GiftTitle", gift.transform, "Free gift box", -250, 40);
            // buttonGet and buttonWatchAd take the same spot at x 300, and buttonWatchAdInactive
            // sits below them at y -100.
            gift.buttonGet = Kit.Tappable("GetGift", gift.transform, gift.OnClickGetGift, "GET", 300, 0);
            gift.panelTimer = Kit.Node("Timer", gift.transform, -250, -40, 300, 60);
            gift.textTimer = Kit.Label("TimeLeft", gift.panelTimer.transform, "00:00");
            gift.buttonWatchAd = Kit.Tappable("SpeedUpGift", gift.transform, gift.OnClickWatchAd, "SPEED UP", 300, 0);
            // GET NOW calls the same OnClickWatchAd as SPEED UP. Only its caption and position
            // differ.
            gift.buttonGetNow = Kit.Tappable("GetGiftNow", gift.transform, gift.OnClickWatchAd, "GET NOW", 80, 0);
            gift.buttonWatchAdInactive = Kit.Tappable("SpeedUpUnavailable", gift.transform, null, "NO AD", 300, -100);
            // The timer is added to the gift's own object rather than to a child.
            gift.countdownTimer = gift.gameObject.AddComponent<CountdownTimer>();
            gift.countdownTimer.prefsKeyLastTime = "shop_free_gift_last_time";
            // The panel field takes the gift's object, so showing or hiding panelGiftBox switches
            // the whole gift row.
            shop.panelGiftBox = gift.gameObject;

            // The free coins for an ad, once they are unlocked.
            shop.panelFreeCoinsAd = Group("FreeCoinsPanel", frame, 0, 300, FrameWidth, 140);
            shop.textFreeCoinsValue = Kit.Label("FreeCoinsValue", shop.panelFreeCoinsAd.transform, "0", -250, 0);
            // The FREE button calls the shop's own OnClickWatchFreeCoinsAd, and the button itself
            // is not stored.
            Kit.Tappable("FreeCoins", shop.panelFreeCoinsAd.transform, shop.OnClickWatchFreeCoinsAd, "FREE", 300, 0);

            // Container for the item rows, 1000 tall at y 100.
            shop.scrollboxContent = Kit.Node("Items", frame, 0, 100, FrameWidth, 1000).transform;
            // The tutorial hand is a child of the item container, so it is positioned among the
            // rows rather than on the frame.
            shop.tutorialHand = Hand("TutorialHand", shop.scrollboxContent);
            // Each shop popup builds and holds its own item prefab. The prefab itself is never
            // placed among the rows.
            shop.shopItemPrefab = ShopItemPrefab(manager);
            return shop;
        }

        private static GameObject ShopItemPrefab(PopupsManager manager)
        {
            // One 900 by 200 shop row with a background, an icon with a lock over it, a name, a
            // NEW label and several buy buttons stacked in one place.
            GameObject prefab = Prefab("ShopItem", 900, 200);
            Transform t = prefab.transform;
            ShopItem item = prefab.AddComponent<ShopItem>();
            Kit.Picture("Background", t, Kit.Art("shop_item_background"), 0, 0, 900, 200);
            item.imageIcon = Kit.Picture("Icon", t, Kit.Art("tank_icon"), -360, 0, 160, 160);
            // The lock is drawn over the icon because it is made after it, at the same centre.
            item.imageLock = Kit.Picture("Lock", t, Kit.Art("icon_lock"), -360, 0, 80, 80);
            item.textItemName = Kit.Label("Name", t, "", -100, 40);
            // Only the NEW label's object is stored, so the item can switch it on and off.
            item.labelNew = Kit.Label("New", t, "NEW!", -360, 80).gameObject;

            item.buttonBuy = Kit.Tappable("Buy", t, item.OnBuy, "BUY", 300, 0, 240, 120);
            // Read right after the button is made and before the Price label goes under it, so the
            // label found is the button's own BUY caption.
            item.textBuy = item.buttonBuy.GetComponentInChildren<TextMeshProUGUI>();
            // The price and the currency icon sit in the lower part of the button at y -35, with
            // the icon 110 to the left of the price.
            item.textPrice = Kit.Label("Price", item.buttonBuy.transform, "0", 20, -35);
            item.imageCurrency = Kit.Picture("Coin", item.buttonBuy.transform, Kit.Art("icon_coin"), -90, -35, 40, 40);
            // An Animator with no controller is added to each buy button and given to the item
            // under the field's name.
            Kit.Set(item, "buttonBuyAnim", item.buttonBuy.gameObject.AddComponent<Animator>());

            // The gem and money buy buttons share the BUY spot and start inactive, so only
            // buttonBuy shows until the item switches them.
            item.buttonBuyHC = Kit.Tappable("BuyForHC", t, item.OnBuyForHC, "BUY", 300, 0, 240, 120);
            item.textPriceHC = Kit.Label("PriceHC", item.buttonBuyHC.transform, "0", 20, -35);
            Kit.Picture("Gem", item.buttonBuyHC.transform, Kit.Art("icon_gem"), -90, -35, 40, 40);
            Kit.Set(item, "buttonBuyForHCAnim", item.buttonBuyHC.gameObject.AddComponent<Animator>());
            item.buttonBuyHC.gameObject.SetActive(false);

            item.buttonBuyMoney = Kit.Tappable("BuyForMoney", t, item.OnBuyForMoney, "BUY", 300, 0, 240, 120);
            // The money price starts empty, while the other two prices start at 0.
            item.textPriceMoney = Kit.Label("PriceMoney", item.buttonBuyMoney.transform, "", 20, -35);
            Kit.Set(item, "buttonBuyForMoneyAnim", item.buttonBuyMoney.gameObject.AddComponent<Animator>());
            item.buttonBuyMoney.gameObject.SetActive(false);

            // The free-tank ad button and its unavailable twin share one spot to the left of the
            // buy buttons, and both start hidden.
            item.buttonAd = Kit.Tappable("FreeTank", t, item.OnClickWatchAd, "FREE", 60, -40, 180, 100);
            item.buttonAd.gameObject.SetActive(false);
            item.buttonAdInactive = Kit.Tappable("FreeTankUnavailable", t, null, "NO AD", 60, -40, 180, 100);
            item.buttonAdInactive.gameObject.SetActive(false);

            // A dark tint for the icon and a mid-grey for the buy text, handed to the item as its
            // inactive colours.
            item.iconInactiveColor = new Color(0.1f, 0.1f, 0.1f, 1f);
            item.textBuyInactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            return prefab;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Hard currency shop (PopupShopHard with its ShopItemHardCurrency items)

        private static Popup ShopHard(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupShopHard shop = Root<PopupShopHard>(type, parent, out Transform frame);
            Title(frame, "Gems");
            // The gem icon and count sit one row above the title, as in GemsCounter. There is no +
            // button because this popup is that shop.
            shop.imageHardCurrency = Kit.Picture("GemIcon", frame, Kit.Art("icon_gem"), -420, HeaderY + 120, 60, 60);
            shop.textMoney = Kit.Label("Gems", frame, "0", -300, HeaderY + 120);
            // A plain word stored on the shop rather than a label.
            shop.textHardCurrencyName = "gems";
            Close("CloseGems", frame, manager, shop);
            // The pack rows go under this 1200-tall node.
            shop.scrollboxContent = Kit.Node("Packs", frame, 0, 0, FrameWidth, 1200).transform;
            // Five rows 225 apart, from y 450 down to y -450. DoubleIncome and GeneratorUpgrade1
            // grant no gems, so their amount is 0.
            ShopItemHardCurrency[] items =
            {
                GemsItem("GemsSmall", "BuySmallGems", shop, ProductId.HardCurrencySmall, 100, 450),
                GemsItem("GemsMedium", "BuyMediumGems", shop, ProductId.HardCurrencyMedium, 550, 225),
                GemsItem("GemsBig", "BuyBigGems", shop, ProductId.HardCurrencyBig, 1200, 0),
                GemsItem("DoubleIncome", "BuyDoubleIncome", shop, ProductId.DoubleIncome, 0, -225),
                GemsItem("BoxUpgrade", "BuyBoxUpgrade", shop, ProductId.GeneratorUpgrade1, 0, -450),
            };
            // The items are also handed to the shop as one array, in this order.
            Kit.Set(shop, "buyHardCurrencyItems", items);
            return shop;
        }

        private static ShopItemHardCurrency GemsItem(string name, string buttonName, PopupShopHard shop, ProductId product, int amount, float y)
        {
            // One fixed row of the gem shop, placed directly in the shop's container at the given
            // y.
            ShopItemHardCurrency item = Kit.Add<ShopItemHardCurrency>(name, shop.scrollboxContent, 0, y, 900, 200);
            Transform t = item.transform;
            item.type = product;
            item.hardCurrencyAmount = amount;
            Kit.Picture("Background", t, Kit.Art("gems_item_background"), 0, 0, 900, 200);
            // Only DoubleIncome and GeneratorUpgrade1 get a description, and every other product
            // gets an empty one.
            string description = product == ProductId.DoubleIncome ? "Double income forever"
                : product == ProductId.GeneratorUpgrade1 ? "Better tanks from the box generator"
                : "";
            Kit.Label("Description", t, description, -150, 60);
            // The icon art name comes from the row name in lower case: GemsSmall looks up
            // gemssmall_icon, and DoubleIncome looks up doubleincome_icon.
            item.imageAdditional = Kit.Picture("Icon", t, Kit.Art(name.ToLowerInvariant() + "_icon"), -360, 0, 140, 140);
            // The amount label shows x2 for DoubleIncome and starts empty for the others.
            item.textAmount = Kit.Label("Amount", t, product == ProductId.DoubleIncome ? "x2" : "", -150, 0);
            // The button is made with an empty caption, and that caption becomes textPrice on the
            // next line, so the price is written on the button itself.
            item.buttonBuy = Kit.Tappable(buttonName, t, item.OnClickBuy, "", 300, 0, 240, 120);
            item.textPrice = item.buttonBuy.GetComponentInChildren<TextMeshProUGUI>();
            Kit.Set(item, "buttonBuyAnim", item.buttonBuy.gameObject.AddComponent<Animator>());
            // The no-ads line is made for every row and then switched off for every product except
            // the three gem packs.
            GameObject noAds = Kit.Label("NoAds", t, "+ No ads!", -150, -60).gameObject;
            Kit.Set(item, "noAdsInformation", noAds);
            if (product != ProductId.HardCurrencySmall && product != ProductId.HardCurrencyMedium && product != ProductId.HardCurrencyBig)
            {
                noAds.SetActive(false);
            }
            // Each item keeps a reference back to the shop that holds it.
            Kit.Set(item, "shop", shop);
            return item;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Level up

        private static Popup LevelUp(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupLevelUp popup = Root<PopupLevelUp>(type, parent, out Transform frame);
            Title(frame, "Level up!");
            // Two Text labels, at y 150 and y 50. Both are built active, and which one shows is
            // left to the popup.
            popup.textMoreGridSlots = LegacyText("MoreGridSlots", frame, "More tank slots!", 0, 150);
            popup.textMoreBeltSlots = LegacyText("MoreBeltSlots", frame, "More belt slots!", 0, 50);
            Close("OK", frame, manager, popup, null, 0, -500);
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // New tank discovered (PopupNewSushiDiscovered with its unlock banner prefab)

        private static Popup NewTankDiscovered(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupNewSushiDiscovered popup = Root<PopupNewSushiDiscovered>(type, parent, out Transform frame);
            Title(frame, "New tank discovered!");
            // The rays, the background, the Middle marker and the intro group all centre on y 250,
            // so they stack over one spot, with the ones made later drawn on top.
            popup.rotatingBackground = Kit.Picture("Rays", frame, Kit.Art("rays"), 0, 250, 700, 700);
            Kit.Set(popup, "newMergeItemBackground", Kit.Picture("NewTankBackground", frame, Kit.Art("new_tank_background"), 0, 250, 500, 500));
            // An empty 10 by 10 node that marks this shared centre.
            Kit.Set(popup, "popupMiddleReference", Kit.Node("Middle", frame, 0, 250, 10, 10));

            GameObject intro = Group("Intro", frame, 0, 250, FrameWidth, 400);
            // Two previous-tank icons, placed left and right at x -300 and 300.
            Image[] previous =
            {
                Kit.Picture("PreviousTankLeft", intro.transform, Kit.Art("tank_icon"), -300, 0, 200, 200),
                Kit.Picture("PreviousTankRight", intro.transform, Kit.Art("tank_icon"), 300, 0, 200, 200),
            };
            Kit.Set(popup, "introPart", intro);
            Kit.Set(popup, "previousMergeItemIcons", previous);
            // An empty node, a sibling of the intro group at the same centre, handed over as the
            // intro particle holder.
            Kit.Set(popup, "introPartParticles", Kit.Node("IntroParticles", frame, 0, 250, 400, 400));

            // The new-tank part is a separate group from the intro, so the two parts can be
            // switched independently.
            GameObject newPart = Group("NewTank", frame, 0, 100, FrameWidth, 800);
            Kit.Set(popup, "newMergeItemPart", newPart);
            popup.sushiIcon = Kit.Picture("TankIcon", newPart.transform, Kit.Art("tank_icon"), 0, 150, 300, 300);
            popup.textSushiName = Kit.Label("TankName", newPart.transform, "", 0, -50);
            // The {X} in the text is left as written, and nothing in this builder replaces it.
            popup.textDamage = Kit.Label("Damage", newPart.transform, "Damage to bosses: {X}", 0, -120);
            popup.newThingUnlockedText = Kit.Label("Unlocked", newPart.transform, "Unlocked:", 0, -200).gameObject;
            // Container at y -320 inside the new-tank part, for banners made from the prefab built
            // next.
            popup.unlocksContainer = Kit.Node("Unlocks", newPart.transform, 0, -320, 800, 200).transform;
            popup.prefabUnlockInfo = UnlockBannerPrefab();

            Close("Continue", frame, manager, popup, null, 0, -600);
            return popup;
        }

        // The unlock banner ("More tank slots!", "Shop available!"...): an ObjectWithText with its text.
        private static GameObject UnlockBannerPrefab()
        {
            // An 800 by 70 banner with a background and then an empty label, which is stored as
            // the banner's text.
            GameObject prefab = Prefab("UnlockBanner", 800, 70);
            ObjectWithText banner = prefab.AddComponent<ObjectWithText>();
            Kit.Picture("Background", prefab.transform, Kit.Art("unlock_banner"), 0, 0, 800, 70);
            banner.text = Kit.Label("Text", prefab.transform, "");
            return prefab;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Gift / mystery box opened

        private static Popup GiftBoxOpened(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupGiftSushiOpened popup = Root<PopupGiftSushiOpened>(type, parent, out Transform frame);
            // The counter made by GemsCounter is handed over by field name, and its + opens the
            // gem shop.
            Kit.Set(popup, "textHardCurrency", GemsCounter(frame, manager));
            // Two titles share the header spot. Both are stored as objects, so one can be shown in
            // place of the other.
            popup.layoutSuprise = Kit.Label("MysteryTitle", frame, "Mystery box!", 0, HeaderY).gameObject;
            popup.layoutGift = Kit.Label("GiftTitle", frame, "Gift box!", 0, HeaderY).gameObject;
            // The header text fields take arrays, which here hold a single label each.
            Kit.Set(popup, "mysteryBoxHeaderTexts", new[] { Kit.Label("YouGot", frame, "You got", 0, 520).gameObject });
            Kit.Set(popup, "sushiUpgradedHeaderTexts", new[] { Kit.Label("Upgraded", frame, "Upgraded!", 0, 520).gameObject });
            Kit.Set(popup, "sushiUpgradedAgainHeaderText", Kit.Label("UpgradeAgain", frame, "Upgrade it again?", 0, -250).gameObject);

            popup.imageBackground = Kit.Picture("Rays", frame, Kit.Art("rays"), 0, 200, 700, 700);
            popup.sushiIcon = Kit.Picture("TankIcon", frame, Kit.Art("tank_icon"), 0, 200, 300, 300);
            popup.textSushiName = Kit.Label("TankName", frame, "", 0, -50);
            GameObject particles = Kit.Node("UpgradeParticles", frame, 0, 200, 400, 400);
            // The particle holder starts inactive.
            particles.SetActive(false);
            Kit.Set(popup, "sushiUpgradeParticles", particles);

            // The upgrade buttons sit in one group so they can be hidden together. The ad button
            // and its unavailable twin share x -220, and the gem button sits at x 220.
            GameObject upgrade = Group("UpgradeButtons", frame, 0, -400, FrameWidth, 200);
            Kit.Set(popup, "upgradeButtons", upgrade);
            popup.buttonUpgrade = Kit.Tappable("WatchAd", upgrade.transform, popup.OnClickButtonUpgrade, "UPGRADE (AD)", -220, 0, 320, 120);
            popup.buttonUpgradeinactive = Kit.Tappable("AdUnavailable", upgrade.transform, null, "NO AD", -220, 0, 320, 120);
            popup.buttonUpgradeHC = Kit.Tappable("BuyForHC", upgrade.transform, popup.OnClickButtonUpgradeHardCurrency, "UPGRADE (GEMS)", 220, 0, 320, 120);

            // The name gives a corner-style X, moved down to y -600. popup.OnClickClose runs
            // before the hide.
            Close("CloseGift", frame, manager, popup, popup.OnClickClose, 0, -600);
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Welcome back (passive income)

        private static Popup PassiveIncome(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupPassiveIncome popup = Root<PopupPassiveIncome>(type, parent, out Transform frame);
            Title(frame, "Welcome back!");
            Kit.Set(popup, "textHardCurrency", GemsCounter(frame, manager));
            Kit.Label("Earned", frame, "While you were away your tanks earned", 0, 400);
            // Two amount labels: the plain one at y 300 and the doubled one below it at y 200.
            popup.textMoney = Kit.Label("Money", frame, "+0", 0, 300);
            popup.textDoubleMoney = Kit.Label("DoubleMoney", frame, "+0", 0, 200);

            // The multiplier texts are the first labels under these buttons (the game writes them there).
            popup.buttonWatchAd = Kit.Tappable("WatchAd", frame, popup.OnClickButtonUpgrade, "x2", -220, -200, 320, 120);
            popup.buttonWatchAdInactive = Kit.Tappable("AdUnavailable", frame, null, "NO AD", -220, -200, 320, 120);
            popup.buttonWatchUpgradeHC = Kit.Tappable("BuyForHC", frame, popup.OnClickButtonUpgradeHC, "x3", 220, -200, 320, 120);
            // The price goes under the gem button after its x3 caption is made, so the caption
            // stays the first label in that button.
            Kit.Set(popup, "textHardCurrencyPrice", Kit.Label("Price", popup.buttonWatchUpgradeHC.transform, "0", 0, -40));
            // Built with Tappable rather than Close. OnClickButtonClose is added first and the
            // hide on the next line, so a click runs them in that order.
            popup.buttonClose = Kit.Tappable("Collect", frame, popup.OnClickButtonClose, "COLLECT", 0, -450, 320, 120);
            popup.buttonClose.onClick.AddListener(() => manager.HidePopup(popup));
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Happy hour (income multiplier)

        private static Popup HappyHour(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupHappyHour popup = Root<PopupHappyHour>(type, parent, out Transform frame);
            // A full-screen close-behind button, as in the Shop. SetAsFirstSibling on the next
            // line puts it under the tap-outside button and the frame.
            popup.buttonBackgroundClose = Kit.Tappable("CloseBehind", popup.transform, () => manager.HidePopup(popup), null, 0, 0, ScreenWidth, ScreenHeight);
            popup.buttonBackgroundClose.transform.SetAsFirstSibling();
            // The title label's object doubles as textNoAdsHeader.
            popup.textNoAdsHeader = Title(frame, "Happy hour").gameObject;
            // A counter built by hand at the spots GemsCounter would use (-420, -300 and -100 at y
            // 780). Here the + button's object is kept on the popup.
            popup.textHardCurrency = Kit.Label("Gems", frame, "0", -300, HeaderY + 120);
            Kit.Picture("GemIcon", frame, Kit.Art("icon_gem"), -420, HeaderY + 120, 60, 60);
            popup.buttonOpenHCShop = Kit.Tappable("GetGems", frame, () => manager.ShowPopup(PopupsManager.Type.ShopMoneyHard), "+", -100, HeaderY + 120, 80, 80).gameObject;
            popup.buttonClose = Close("CloseHappyHour", frame, manager, popup).gameObject;
            // The close hand sits 60 left of and 80 below the corner X, like the shop's close
            // hint.
            popup.tutorialHandClose = Hand("CloseHand", frame, CornerX - 60, HeaderY - 80);

            Kit.Picture("Meter", frame, Kit.Art("happy_hour_meter"), 0, 350, 500, 300);
            // The progress image covers the meter at the same centre and size. It is set to Filled
            // so that only part of it needs to show.
            popup.imageAdsProgress = Kit.Picture("Progress", frame, Kit.Art("happy_hour_progress"), 0, 350, 500, 300);
            popup.imageAdsProgress.type = Image.Type.Filled;
            // Only the arrow's transform is stored, so the arrow can be turned or moved.
            popup.imageProgressArrow = Kit.Picture("Arrow", frame, Kit.Art("happy_hour_arrow"), 0, 250, 40, 200).transform;
            popup.textMultiplier = Kit.Label("Multiplier", frame, "", 0, 150);
            popup.textTimeLeft = Kit.Label("TimeLeft", frame, "", 0, 80);
            // The no-ads note sits at the bottom of the frame, at y -560.
            popup.textNoAds = Kit.Label("NoAds", frame, "Skip the ads with gems", 0, -560).gameObject;

            // Layout 0: happy hour inactive. Layout 1: active, more ads can be stacked.
            GameObject inactive = Group("InactiveLayout", frame, 0, -250, FrameWidth, 500);
            // Both layouts take the same area, so the layout the popup shows decides which buttons
            // can be tapped.
            GameObject active = Group("ActiveLayout", frame, 0, -250, FrameWidth, 500);
            popup.layouts = new[] { inactive, active };

            // Three steps of multiplier and time labels, made only in the inactive layout.
            TextMeshProUGUI[] multipliers = new TextMeshProUGUI[3];
            TextMeshProUGUI[] times = new TextMeshProUGUI[3];
            for (int i = 0; i < 3; i++)
            {
                // The steps are 300 apart: i of 0, 1 and 2 gives x -300, 0 and 300. Multipliers
                // sit at y 180 and times at y 120, each with {X} left in its text.
                multipliers[i] = Kit.Label("Step" + (i + 1) + "Multiplier", inactive.transform, "x{X}", -300 + 300 * i, 180);
                times[i] = Kit.Label("Step" + (i + 1) + "Time", inactive.transform, "{X} min", -300 + 300 * i, 120);
            }
            popup.textsMultipliers = multipliers;
            popup.textsMultipliersTime = times;

            // In each layout the ad button and its unavailable twin share x -220 and the gem
            // button sits at x 220. Every gem button calls the same OnClickActivateHC.
            popup.inactiveLayoutButtonAds = Kit.Tappable("Activate", inactive.transform, popup.OnClickActivate, "ACTIVATE (AD)", -220, -50, 320, 120);
            popup.inactiveLayoutButtonAdInactive = Kit.Tappable("ActivateUnavailable", inactive.transform, null, "NO AD", -220, -50, 320, 120);
            Button activateHC = Kit.Tappable("ActivateHC", inactive.transform, popup.OnClickActivateHC, "ACTIVATE", 220, -50, 320, 120);
            popup.activeLayoutButtonAds = Kit.Tappable("Extend", active.transform, popup.OnClickActivate, "MORE TIME (AD)", -220, -50, 320, 120);
            popup.activeLayoutButtonAdInactive = Kit.Tappable("ExtendUnavailable", active.transform, null, "NO AD", -220, -50, 320, 120);
            Button extendHC = Kit.Tappable("ExtendHC", active.transform, popup.OnClickActivateHC, "MAX OUT", 220, -50, 320, 120);
            // A third gem button outside both layouts, at the bottom of the frame. It is stored as
            // buttonHCNoAds and hidden at first.
            Button maxOutHC = Kit.Tappable("MaxOutHC", frame, popup.OnClickActivateHC, "MAX OUT", 0, -450, 320, 120);
            popup.buttonHCNoAds = maxOutHC.gameObject;
            popup.buttonHCNoAds.SetActive(false);
            // One cost label under each gem button, in the order activate, extend, max out. Each
            // is added after that button's caption.
            popup.textActivateHCCost = new[]
            {
                Kit.Label("Cost", activateHC.transform, "0", 0, -40),
                Kit.Label("Cost", extendHC.transform, "0", 0, -40),
                Kit.Label("Cost", maxOutHC.transform, "0", 0, -40),
            };
            // Hand 0 belongs to the inactive layout and hand 1 to the active one, matching the
            // layout order. Both point at the ad button's spot.
            popup.tutorialHands = new[] { Hand("ActivateHand", inactive.transform, -220, -50), Hand("ExtendHand", active.transform, -220, -50) };
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Free coins and the coins bag (both count up and play a coins animation before paying)

        private static Popup FreeCoins(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupFreeCoins popup = Root<PopupFreeCoins>(type, parent, out Transform frame);
            Title(frame, "Free coins!");
            Kit.Picture("Coins", frame, Kit.Art("coins_pile"), 0, 250, 400, 300);
            popup.textCoins = Kit.Label("Coins", frame, "+0", 0, 0);
            Kit.Set(popup, "bumpingTime", 1f);
            Kit.Set(popup, "bumpingSteps", 20f);
            // The clip-name field and the clip added on the next line carry the same string,
            // FreeCoinsCollect. A lookup by that name only finds the clip while the two match.
            Kit.Set(popup, "animationClipName", "FreeCoinsCollect");
            ClipAnimation(popup.gameObject, "FreeCoinsCollect", 1f);
            // Claim is the only button, and no HidePopup listener is added to it here.
            Kit.Tappable("Claim", frame, popup.OnClickClaim, "CLAIM", 0, -400, 320, 120);
            return popup;
        }

        private static Popup CoinsBag(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupCoinsBag popup = Root<PopupCoinsBag>(type, parent, out Transform frame);
            Title(frame, "Bag of coins!");
            Kit.Set(popup, "textHardCurrency", GemsCounter(frame, manager));
            Kit.Picture("Bag", frame, Kit.Art("coins_bag"), 0, 250, 300, 300);
            popup.textCoins = Kit.Label("Coins", frame, "+0", 0, 0);
            // The same pairing as in FreeCoins, with CoinsBagCollect as the shared name.
            Kit.Set(popup, "animationClipName", "CoinsBagCollect");
            ClipAnimation(popup.gameObject, "CoinsBagCollect", 1f);

            Button watchAd = Kit.Tappable("WatchAd", frame, popup.OnClickButtonUpgrade, "x2", -220, -200, 320, 120);
            Kit.Set(popup, "buttonWatchAd", watchAd);
            // The ad and gem buttons are handed over together with their captions, which are read
            // right after each button is made, so x2 and x3 can be rewritten later.
            Kit.Set(popup, "upgradeButtonText", watchAd.GetComponentInChildren<TextMeshProUGUI>());
            Kit.Set(popup, "buttonWatchAdInactive", Kit.Tappable("AdUnavailable", frame, null, "NO AD", -220, -200, 320, 120));
            Button upgradeHC = Kit.Tappable("BuyForHC", frame, popup.OnClickButtonUpgradeHC, "x3", 220, -200, 320, 120);
            Kit.Set(popup, "buttonUpgradeHC", upgradeHC);
            Kit.Set(popup, "upgradeUsingHCButtonText", upgradeHC.GetComponentInChildren<TextMeshProUGUI>());
            // The cost label is added after the caption has been read, so it is not taken for the
            // caption.
            Kit.Set(popup, "textHardCurrencyCost", Kit.Label("Price", upgradeHC.transform, "0", 0, -40));
            // Claim sits lowest, at y -450, and again no hide listener is added to it.
            Kit.Tappable("Claim", frame, popup.OnClickClaim, "CLAIM", 0, -450, 320, 120);
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Upgrade offer after buying a tank in the shop (and for golden boxes)

        private static Popup LevelUpTankFromShop(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupLevelUpSushiFromShop popup = Root<PopupLevelUpSushiFromShop>(type, parent, out Transform frame);
            Title(frame, "Upgrade your tank?");
            Kit.Set(popup, "textHardCurrency", GemsCounter(frame, manager));
            // The background and the rays share y 250, and the rays are shifted to x 150, over the
            // upgraded side.
            popup.imageBackground = Kit.Picture("Background", frame, Kit.Art("upgrade_background"), 0, 250, 800, 500);
            popup.rotatingRays = Kit.Picture("Rays", frame, Kit.Art("rays"), 150, 250, 500, 500).transform;

            // The current tank is a group at x -250 holding its icon and name, so it can be hidden
            // as a whole. The upgraded tank's icon and name sit loose in the frame at x 200.
            popup.regularSushi = Group("CurrentTank", frame, -250, 250, 300, 400);
            popup.sushiIcon = Kit.Picture("TankIcon", popup.regularSushi.transform, Kit.Art("tank_icon"), 0, 50, 250, 250);
            popup.textSushiName = Kit.Label("TankName", popup.regularSushi.transform, "", 0, -130);
            // Arrows between the two tanks, at x -50.
            popup.objectArrows = Kit.Picture("Arrows", frame, Kit.Art("arrows"), -50, 250, 100, 100).gameObject;
            popup.sushiIconUpgraded = Kit.Picture("UpgradedTankIcon", frame, Kit.Art("tank_icon"), 200, 300, 250, 250);
            popup.textSushiNameUpgraded = Kit.Label("UpgradedTankName", frame, "", 200, 120);
            popup.labelUpgraded = Kit.Label("Upgraded", frame, "Upgraded!", 0, -20).gameObject;

            // The ad button and its unavailable twin share x -220, and the gem button is at x 220.
            popup.buttonUpgrade = Kit.Tappable("WatchAd", frame, popup.OnClickButtonUpgrade, "UPGRADE (AD)", -220, -250, 320, 120);
            popup.buttonUpgradeInactive = Kit.Tappable("AdUnavailable", frame, null, "NO AD", -220, -250, 320, 120);
            popup.buttonUpgradeHard = Kit.Tappable("BuyForHC", frame, popup.OnClickButtonUpgradeHardCurrency, "UPGRADE (GEMS)", 220, -250, 320, 120);
            // A corner-style X moved down to y -500. OnClickClose runs before the hide.
            Close("CloseUpgrade", frame, manager, popup, popup.OnClickClose, 0, -500);
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // UFO offer

        private static Popup UfoOffer(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupUfoOffer popup = Root<PopupUfoOffer>(type, parent, out Transform frame);
            Title(frame, "UFO bonus!");
            Kit.Set(popup, "textHardCurrency", GemsCounter(frame, manager));
            // The popup gets the scene's UfoController through FindInScene, or null if the scene
            // has none.
            Kit.Set(popup, "ufo", FindInScene<UfoController>(parent));
            Kit.Set(popup, "ufoImage", Kit.Picture("UfoPicture", frame, Kit.Art("ufo"), 0, 350, 400, 250));

            // One panel per UfoManager.OfferType, in enum order (FireMode, CoinsMultiplier, GoldenBox, HappyHour).
            GameObject fireMode = Group("FireModeOffer", frame, 0, 50, FrameWidth, 300);
            Kit.Label("Title", fireMode.transform, "Fire mode", 0, 80);
            popup.textFireModeTime = Kit.Label("Time", fireMode.transform, "", 0, 0);
            GameObject income = Group("IncomeOffer", frame, 0, 50, FrameWidth, 300);
            // Two income labels, a title and a text, both with {X} left in them.
            popup.textsIncomeMultiplier = new[]
            {
                Kit.Label("Title", income.transform, "Income x{X}", 0, 80),
                Kit.Label("Text", income.transform, "Earn x{X} coins", 0, 20),
            };
            popup.textsIncomeMultiplierTime = Kit.Label("Time", income.transform, "for {X} seconds", 0, -40);
            GameObject golden = Group("GoldenBoxOffer", frame, 0, 50, FrameWidth, 300);
            Kit.Label("Title", golden.transform, "Golden boxes", 0, 80);
            popup.textGoldenBoxesAmount = Kit.Label("Amount", golden.transform, "", 0, 0);
            GameObject happyHour = Group("HappyHourOffer", frame, 0, 50, FrameWidth, 300);
            Kit.Label("Title", happyHour.transform, "Happy hour", 0, 80);
            Kit.Label("Text", happyHour.transform, "Boost your income for a while", 0, 0);
            // Built as a list in the same order as the enum. Adding an offer type means adding its
            // panel at the matching place.
            popup.offerPanels = new List<GameObject> { fireMode, income, golden, happyHour };

            Button watchAd = Kit.Tappable("WatchAd", frame, popup.OnClickWatchAd, "GET IT (AD)", -220, -250, 320, 120);
            Kit.Set(popup, "buttonWatchAd", watchAd);
            Kit.Set(popup, "buttonWatchAdInactive", Kit.Tappable("AdUnavailable", frame, null, "NO AD", -220, -250, 320, 120));
            Kit.Set(popup, "buttonUpgradeHC", Kit.Tappable("BuyForHC", frame, popup.OnClickHardCurrency, "GET IT (GEMS)", 220, -250, 320, 120));
            // Built by hand rather than with Close. The X runs OnClickClose and then the popup's
            // own Close, and adds no manager HidePopup.
            Button close = Kit.Tappable("CloseUfo", frame, popup.OnClickClose, "X", CornerX, HeaderY, 100, 100);
            close.onClick.AddListener(popup.Close);
            Kit.Set(popup, "buttonClose", close);
            // The hand points at the gem button's spot, (220, -250).
            Kit.Set(popup, "tutorialHand", Hand("TutorialHand", frame, 220, -250));
            return popup;
        }

        // A scene object built before the popups (under the same root, or anywhere in the scene).
        private static T FindInScene<T>(Transform parent) where T : Component
        {
            // Searches the whole hierarchy under the parent's top-level root, including inactive
            // objects because of the true argument.
            T found = parent.root.GetComponentInChildren<T>(true);
            if (found == null)
            {
                // Fallback across the loaded scenes. FindObjectOfType skips inactive objects, and
                // the result stays null when nothing matches.
                found = UnityEngine.Object.FindObjectOfType<T>();
            }
            return found;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Missions, their reward and the hall of fame

        private static Popup Missions(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupMissions popup = Root<PopupMissions>(type, parent, out Transform frame);
            Title(frame, "Missions");
            // Assigned directly, because textHardCurrency is a public field on this popup.
            popup.textHardCurrency = GemsCounter(frame, manager);
            Close("CloseMissions", frame, manager, popup);
            popup.imageDifficulty = Kit.Picture("Difficulty", frame, Kit.Art("mission_difficulty"), -350, 520, 120, 120);
            popup.textDescription = Kit.Label("Description", frame, "Complete all three missions to start the event!", 50, 520);

            // The row count comes from the missionVisuals array the popup already holds, so that
            // array must exist before this runs. With three slots the rows sit at y 320, 90 and
            // -140, 230 apart.
            for (int i = 0; i < popup.missionVisuals.Length; i++)
            {
                // A copy of i for the lambdas. The loop shares a single i, so capturing i directly
                // would hand its final value to every row's buttons.
                int index = i;
                // Names are numbered from 1, so row 0 gets WatchAd1, AdUnavailable1 and Skip1.
                string n = (i + 1).ToString();
                Transform row = Group("Mission" + n, frame, 0, 320 - 230 * i, FrameWidth, 210).transform;
                PopupMissions.MissionVisuals visuals = new PopupMissions.MissionVisuals();
                visuals.textMissionDesc = Kit.Label("Description", row, "", -150, 60);
                visuals.amountIcon = Kit.Picture("Icon", row, Kit.Art("mission_icon"), -400, 0, 100, 100);
                visuals.amountText = Kit.Label("Amount", row, "", -150, 0);
                Kit.Picture("ProgressBar", row, Kit.Art("progress_bar"), -150, -60, 400, 30);
                // The fill covers the bar at the same spot and is set to Filled, so only part of
                // it needs to show.
                visuals.progressBarFill = Kit.Picture("ProgressFill", row, Kit.Art("progress_fill"), -150, -60, 400, 30);
                visuals.progressBarFill.type = Image.Type.Filled;
                visuals.imageCheckmark = Kit.Picture("Done", row, Kit.Art("checkmark"), 300, 0, 100, 100).gameObject;
                visuals.watchAdButton = Kit.Tappable("WatchAd" + n, row, () => popup.OnClickProgressMissionViaAd(index), "", 170, 0, 200, 120);
                // The ad button's empty caption doubles as the reward amount text.
                visuals.textAdRewardAmount = visuals.watchAdButton.GetComponentInChildren<TextMeshProUGUI>();
                visuals.watchAdInactiveButton = Kit.Tappable("AdUnavailable" + n, row, null, "NO AD", 170, 0, 200, 120);
                // The skip button and its price sit in a group at x 380, so they can be hidden
                // together.
                visuals.skipObject = Group("Skip", row, 380, 0, 160, 120);
                Button skip = Kit.Tappable("Skip" + n, visuals.skipObject.transform, () => popup.OnClickSkipMission(index), "SKIP", 0, 0, 160, 120);
                visuals.textSkipPrice = Kit.Label("Price", skip.transform, "0", 0, -40);
                // The filled visuals replace the slot's earlier value.
                popup.missionVisuals[i] = visuals;
            }

            // The event reward row sits at y -380, with three {X} texts for gems, multiplier and
            // time.
            Transform reward = Group("Reward", frame, 0, -380, FrameWidth, 150).transform;
            Kit.Label("RewardTitle", reward, "Event reward:", -300, 40);
            popup.textRewardHCAmount = Kit.Label("RewardGems", reward, "+{X} gems", -300, -20);
            popup.textRewardCoinsMultiplierValue = Kit.Label("RewardMultiplier", reward, "Income x{X}", 50, -20);
            popup.textRewardCoinsMultiplierTime = Kit.Label("RewardTime", reward, "for {X}", 350, -20);

            // Built with no caption. The two labels added next share its centre, so the popup
            // chooses which one shows.
            popup.buttonStartEvent = Kit.Tappable("StartEvent", frame, popup.OnClickStartEvent, null, 0, -560, 400, 120);
            popup.buttonStartEventTextActive = Kit.Label("Ready", popup.buttonStartEvent.transform, "START EVENT").gameObject;
            popup.buttonStartEventTextInactive = Kit.Label("NotReady", popup.buttonStartEvent.transform, "COMPLETE ALL MISSIONS").gameObject;
            // Going to the hall of fame hides this popup first and then shows the other one.
            Kit.Tappable("ToHallOfFame", frame, () =>
            {
                manager.HidePopup(popup);
                manager.ShowPopup(PopupsManager.Type.PopupHallOfFame);
            }, "HALL OF FAME", 300, HeaderY - 120, 260, 80);
            return popup;
        }

        private static Popup MissionsReward(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupMissionsReward popup = Root<PopupMissionsReward>(type, parent, out Transform frame);
            Title(frame, "Event started!");
            Kit.Picture("Reward", frame, Kit.Art("event_reward"), 0, 300, 400, 300);
            popup.textRewardHCAmount = Kit.Label("RewardGems", frame, "+{X} gems", 0, 50);
            popup.textRewardCoinsMultiplierValue = Kit.Label("RewardMultiplier", frame, "Income x{X}", 0, -30);
            popup.textRewardCoinsMultiplierTime = Kit.Label("RewardTime", frame, "for {X}", 0, -100);
            // Set directly here, and it must match the name given to ClipAnimation on the next
            // line.
            popup.animClipName = "MissionsRewardCollect";
            ClipAnimation(popup.gameObject, "MissionsRewardCollect", 1f);
            Kit.Tappable("Claim", frame, popup.OnClickClaim, "CLAIM", 0, -400, 320, 120);
            return popup;
        }

        private static Popup HallOfFame(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupHallOfFame popup = Root<PopupHallOfFame>(type, parent, out Transform frame);
            Title(frame, "Hall of fame");
            popup.textHardCurrency = GemsCounter(frame, manager);
            // Both buttons are wired by PopupHallOfFame.Awake itself.
            Kit.Set(popup, "backButton", Kit.Tappable("BackToMissions", frame, null, "<", -CornerX, HeaderY, 100, 100));
            Kit.Set(popup, "closeButton", Kit.Tappable("CloseHallOfFame", frame, null, "X", CornerX, HeaderY, 100, 100));
            // Portraits made from the prefab go under this 1200-tall container.
            Kit.Set(popup, "contentContainer", Kit.Node("Portraits", frame, 0, 0, FrameWidth, 1200).transform);
            Kit.Set(popup, "celebrityPortraitPrefab", CelebrityPortraitPrefab());
            return popup;
        }

        private static CelebrityPortrait CelebrityPortraitPrefab()
        {
            // Unlike the other prefab helpers, this one returns the CelebrityPortrait component
            // rather than the object.
            GameObject prefab = Prefab("CelebrityPortrait", 280, 360);
            Transform t = prefab.transform;
            CelebrityPortrait portrait = prefab.AddComponent<CelebrityPortrait>();
            // The empty and inhabited frames overlap fully, and the inhabited one is drawn on top.
            Kit.Set(portrait, "emptyFrame", Kit.Picture("EmptyFrame", t, Kit.Art("portrait_empty"), 0, 0, 280, 360));
            Kit.Set(portrait, "inhabitedFrame", Kit.Picture("Frame", t, Kit.Art("portrait_frame"), 0, 0, 280, 360));
            // Body, eyes and mouth are made without art.
            Kit.Set(portrait, "body", Kit.Picture("Body", t, null, 0, 20, 200, 260));
            Kit.Set(portrait, "eyes", Kit.Picture("Eyes", t, null, 0, 60, 120, 40));
            Kit.Set(portrait, "mouth", Kit.Picture("Mouth", t, null, 0, 0, 80, 30));
            // The name starts as ???.
            Kit.Set(portrait, "celebrityName", Kit.Label("Name", t, "???", 0, -150));
            return portrait;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Rate, quit, purchase feedback, update

        private static Popup RateGame(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupRateGame popup = Root<PopupRateGame>(type, parent, out Transform frame);
            Title(frame, "Do you like Tank Merger?");
            Kit.Label("Text", frame, "Rate us in the store!", 0, 200);
            // Both buttons are wired by PopupRateGame.Awake itself.
            Kit.Set(popup, "rateGameButton", Kit.Tappable("Rate", frame, null, "RATE", 0, -100, 320, 120));
            Kit.Set(popup, "closeButton", Kit.Tappable("NotNow", frame, null, "NOT NOW", 0, -300, 320, 120));
            return popup;
        }

        private static Popup QuitGame(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupQuitGame popup = Root<PopupQuitGame>(type, parent, out Transform frame);
            Title(frame, "Quit the game?");
            // Quit at x -220 calls the popup's OnClickQuit. Cancel at x 220 goes through Close, so
            // it only hides the popup.
            Kit.Tappable("Quit", frame, popup.OnClickQuit, "QUIT", -220, -200, 320, 120);
            Close("Cancel", frame, manager, popup, null, 220, -200);
            return popup;
        }

        private static Popup PurchaseFeedback(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupPurchaseFeedback popup = Root<PopupPurchaseFeedback>(type, parent, out Transform frame);
            // The success and failure messages share one spot, and both objects are handed over so
            // that one can be shown.
            Kit.Set(popup, "purchaseSuccessful", Kit.Label("Success", frame, "Purchase successful!", 0, 200).gameObject);
            Kit.Set(popup, "purchaseFailed", Kit.Label("Failure", frame, "Purchase failed", 0, 200).gameObject);
            Close("OK", frame, manager, popup, null, 0, -300);
            return popup;
        }

        private static Popup UpdateGame(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupUpdateGame popup = Root<PopupUpdateGame>(type, parent, out Transform frame);
            Title(frame, "A new version is available");
            Kit.Label("Text", frame, "Update the game to keep playing with the newest tanks.", 0, 200);
            // Both buttons are wired by PopupUpdateGame.Awake itself.
            Kit.Set(popup, "updateGameButton", Kit.Tappable("Update", frame, null, "UPDATE", 0, -100, 320, 120));
            Kit.Set(popup, "closeButton", Kit.Tappable("Later", frame, null, "LATER", 0, -300, 320, 120));
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Settings (CasualToggle prefab, about window) and redeem code

        private static Popup Settings(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupSettings popup = Root<PopupSettings>(type, parent, out Transform frame);
            Title(frame, "Settings");
            // Close is made before the options and the about window, so the about window, added
            // later, is drawn over it.
            Close("CloseSettings", frame, manager, popup);
            // The options container is handed over as its RectTransform, taken from the node that
            // Kit.Node returns.
            Kit.Set(popup, "content", Kit.Node("Options", frame, 0, 200, FrameWidth, 800).GetComponent<RectTransform>());
            // A single toggle row prefab, held by the popup for its option rows.
            Kit.Set(popup, "toggleOptionPrefab", TogglePrefab());
            // Icon sprites handed over by name for the sound, music, ads consent and notification
            // options.
            Kit.Set(popup, "soundSprite", Kit.Art("icon_sound"));
            Kit.Set(popup, "musicSprite", Kit.Art("icon_music"));
            Kit.Set(popup, "adsConsentSprite", Kit.Art("icon_ads_consent"));
            Kit.Set(popup, "notificationsSprite", Kit.Art("icon_notifications"));
            Kit.Tappable("About", frame, popup.ClickAboutButton, "ABOUT", -220, -450, 320, 120);
            // REDEEM CODE shows the redeem popup without hiding the settings.
            Kit.Tappable("EnterCode", frame, () => manager.ShowPopup(PopupsManager.Type.PopupReedemCode), "REDEEM CODE", 220, -450, 320, 120);

            // The about window opens over the settings (ClickAboutButton) and closes itself.
            AboutWindow about = Kit.Add<AboutWindow>("AboutWindow", frame, 0, 0, FrameWidth, FrameHeight);
            // The window covers the whole frame, FrameWidth by FrameHeight, with its own
            // background, title and text.
            Kit.Picture("Background", about.transform, Kit.Art("about_background"), 0, 0, FrameWidth, FrameHeight);
            Kit.Label("Title", about.transform, "About Tank Merger", 0, HeaderY);
            Kit.Label("Text", about.transform, "Merge tanks, beat bosses, build your base.", 0, 300);
            // Tappable gives the contact and privacy buttons no click handler. The components
            // added to them carry their targets, which are set by field name.
            ContactButton contact = Kit.Tappable("Contact", about.transform, null, "CONTACT US", 0, 0, 320, 120).gameObject.AddComponent<ContactButton>();
            Kit.Set(contact, "url", "mailto:support@tankmerger.example");
            PrivacyPolicyButton privacy = Kit.Tappable("PrivacyPolicy", about.transform, null, "PRIVACY POLICY", 0, -200, 320, 120).gameObject.AddComponent<PrivacyPolicyButton>();
            Kit.Set(privacy, "url", "https://tankmerger.example/privacy-policy");
            GameObject aboutObject = about.gameObject;
            // The close lambda captures the window's object, so it only deactivates the about
            // window and leaves the settings open.
            Kit.Tappable("CloseAbout", about.transform, () => aboutObject.SetActive(false), "X", CornerX, HeaderY, 100, 100);
            // Built inactive, and Build's SetActive on the root does not reach it.
            about.gameObject.SetActive(false);
            Kit.Set(popup, "aboutWindow", about);
            return popup;
        }

        // One option row: icon, description and a switch whose handle has the "on" and "off" images as children 0 and 1.
        private static CasualToggle TogglePrefab()
        {
            // A 900 by 140 option row.
            GameObject prefab = Prefab("Option", 900, 140);
            Transform t = prefab.transform;
            CasualToggle option = prefab.AddComponent<CasualToggle>();
            // The icon picture is made without art and is not handed to the option.
            Kit.Picture("Icon", t, null, -380, 0, 100, 100);
            Kit.Set(option, "text", Kit.Label("Description", t, "", -100, 0));
            Image background = Kit.Picture("Switch", t, Kit.Art("switch_background"), 300, 0, 200, 90);
            // The Toggle sits on the switch background and uses it as its target graphic, so press
            // tinting applies to the background.
            Toggle toggle = background.gameObject.AddComponent<Toggle>();
            toggle.targetGraphic = background;
            // The handle is a 90 by 90 square inside the 200 by 90 switch.
            RectTransform handle = Kit.Node("Handle", background.transform, 0, 0, 90, 90).GetComponent<RectTransform>();
            // Because of this creation order, On is child 0 and Off is child 1 of the handle, and
            // swapping these two lines would swap the children.
            Kit.Picture("On", handle, Kit.Art("switch_on"), 0, 0, 90, 90);
            Kit.Picture("Off", handle, Kit.Art("switch_off"), 0, 0, 90, 90);
            Kit.Set(option, "toggle", toggle);
            Kit.Set(option, "handle", handle);
            // Set to false explicitly, by name.
            Kit.Set(option, "inverted", false);
            return option;
        }

        private static Popup RedeemCode(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupRedeemCode popup = Root<PopupRedeemCode>(type, parent, out Transform frame);
            Title(frame, "Redeem a code");
            // The code the player types is read from this text.
            Kit.Picture("CodeBackground", frame, Kit.Art("text_field"), 0, 150, 600, 100);
            // The code Text sits at y 150 over the field background, and the two share the same
            // spot.
            Kit.Set(popup, "redeemCodeText", LegacyText("Code", frame, "", 0, 150));
            // Both buttons are wired by PopupRedeemCode.Awake itself.
            Kit.Set(popup, "activateCodeButton", Kit.Tappable("Activate", frame, null, "ACTIVATE", 0, -100, 320, 120));
            Kit.Set(popup, "closeButton", Kit.Tappable("CloseRedeemCode", frame, null, "X", CornerX, HeaderY, 100, 100));
            // The config is fetched while the popup is built, so it has to be available when Build
            // runs.
            Kit.Set(popup, "redeemableCodes", HConfigs.GetConfig<RedeemableCodesConfig>());
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Intermissions (an ad break with a reward after it)

        private static Popup IntermissionsIntro(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupIntermissionsIntro popup = Root<PopupIntermissionsIntro>(type, parent, out Transform frame);
            Title(frame, "Ad break");
            // No buttons are made for this popup.
            Kit.Label("Text", frame, "An ad is coming up. Watch it for a reward!", 0, 100);
            return popup;
        }

        // No class of its own: shown while the ad plays, hidden by the ad's end (PopupIntermissionsIntro).
        private static Popup IntermissionsMiddle(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            Popup popup = Root<Popup>(type, parent, out Transform frame);
            Title(frame, "Ad break");
            Kit.Label("Text", frame, "Watching an ad...", 0, 100);
            return popup;
        }

        private static Popup IntermissionsReward(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupIntermissionsReward popup = Root<PopupIntermissionsReward>(type, parent, out Transform frame);
            // The popup itself is the button (PopupIntermissionsReward.Awake wires it): tap anywhere to collect.
            popup.gameObject.AddComponent<Image>();
            // The Image gives the root a graphic for UI raycasts, which the Button needs to
            // receive taps, and it covers the whole 1080 by 1920 root.
            popup.gameObject.AddComponent<Button>();
            Title(frame, "Thanks for watching!");
            // The reward picture has no art until the popup sets one.
            Kit.Set(popup, "rewardImage", Kit.Picture("Reward", frame, null, 0, 200, 300, 300));
            Kit.Set(popup, "rewardSubtitle", Kit.Label("RewardName", frame, "", 0, 0));
            Kit.Label("Collect", frame, "Tap to collect", 0, -400);
            // In the order of PopupIntermissionsReward.Reward: FireMode, GiftBox, GoldenBoxes.
            Kit.Set(popup, "rewardSprites", new[] { Kit.Art("reward_fire_mode"), Kit.Art("reward_gift_box"), Kit.Art("reward_golden_boxes") });
            // rewardNames keeps the same order and length as rewardSprites, three entries each.
            Kit.Set(popup, "rewardNames", new[] { "Fire mode", "Gift box", "Golden boxes" });
            return popup;
        }

        // ---------------------------------------------------------------------------------------------------------
        // Base shop (BaseShopCategory prefab with its BaseShopItem)

        private static Popup BaseShop(PopupsManager.Type type, Transform parent, PopupsManager manager)
        {
            PopupBaseShop shop = Root<PopupBaseShop>(type, parent, out Transform frame);
            Title(frame, "Base");
            // The same money row as in the Shop, above the title.
            shop.panelMoney = MoneyPanel(frame, manager);
            Close("CloseBaseShop", frame, manager, shop);
            shop.scrollboxContent = Kit.Node("Buildings", frame, 0, 0, FrameWidth, 1200).transform;
            // The category prefab carries one building row, so every copy of a category comes with
            // its item.
            shop.shopCategoryPrefab = BaseShopCategoryPrefab();
            return shop;
        }

        private static GameObject BaseShopCategoryPrefab()
        {
            GameObject prefab = Prefab("BaseShopCategory", 900, 260);
            Transform t = prefab.transform;
            BaseShopCategory category = prefab.AddComponent<BaseShopCategory>();
            category.textLabel = Kit.Label("Category", t, "", -250, 100);
            // The single item is a child of the category, placed 20 below its centre, and stored
            // in category.item.
            BaseShopItem item = Kit.Add<BaseShopItem>("Building", t, 0, -20, 900, 200);
            item.imageIcon = Kit.Picture("Icon", item.transform, null, -360, 0, 160, 160);
            item.textName = Kit.Label("Name", item.transform, "", -100, 30);
            // BUILD calls the item's own OnClickBuy, and the price label goes under this button.
            item.buttonBuy = Kit.Tappable("BuyBuilding", item.transform, item.OnClickBuy, "BUILD", 300, 0, 240, 120);
            item.textPrice = Kit.Label("Price", item.buttonBuy.transform, "0", 0, -35);
            category.item = item;
            return prefab;
        }

        // ---------------------------------------------------------------------------------------------------------

        // A prefab: an object kept out of the scene, with a RectTransform of the given size, that Instantiate clones.
        private static GameObject Prefab(string name, float width, float height)
        {
            GameObject prefab = Engine.NewPrefab(name);
            RectTransform rect = prefab.GetComponent<RectTransform>();
            // A RectTransform is needed for sizeDelta. Adding one to an object that only has a
            // plain Transform replaces that Transform.
            if (rect == null)
            {
                rect = prefab.AddComponent<RectTransform>();
            }
            // The width and height are set as given; ShopItem, for example, gets 900 by 200.
            rect.sizeDelta = new Vector2(width, height);
            return prefab;
        }
    }
}
