using System.Reflection;
using HUF.Utils.Configs.API;
using TankMerger.Configs;
using TankMerger.Enemies;
using TankMerger.Purchases;
using TankMerger.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace TankMerger.Startup
{
    // The Gameplay scene: managers first (the ones after them reach them in Awake), then the table, the HUD, the tutorial, the
    // base view, the popups (hidden in Start before anything shows one), the GameController (its Start reads what their Start
    // set up) and the placeholder ad on top.
    public static class GameplayScene
    {
        /// <summary>
        /// Number of tank tiers that BuildEconomy makes image sets for, one per tier, named tank1
        /// to tank20.
        /// </summary>
        public const int TIERS = 20;

        /// <summary>
        /// Creates every node and component of the scene in a fixed order. Later steps take objects
        /// returned by earlier ones, and BuildBase looks up the Popups node by name, so reordering
        /// these calls can leave references unset or break that lookup.
        /// </summary>
        public static void Build()
        {
            // Root of the scene, created with no parent; every other node built here sits
            // somewhere under it.
            Transform canvas = Kit.Node("Gameplay", null, 540, 960, 1080, 1920).transform;

            // All non-visual manager components live on this one node or on its children, so they
            // are attached before any of the views that follow.
            Transform managers = Kit.Node("Managers", canvas).transform;
            managers.gameObject.AddComponent<TweenManager>();
            BuildEconomy(managers);
            BuildAudio(managers);
            ParticlesManager particles = BuildParticles(managers);
            managers.gameObject.AddComponent<IncomeManager>();
            GameObject happyHour = Kit.Node("HappyHour", managers);
            // Each CountdownTimer in this scene gets a different key string: this one,
            // party_time_timer in BuildMissions, and the two UFO timers in BuildUfo.
            Kit.Set(happyHour.AddComponent<CountdownTimer>(), "prefsKeyLastTime", "happy_hour_timer");
            happyHour.AddComponent<HappyHourManager>();
            // The coin bag prefab is built on the spot and passed to CoinsBagManager by member
            // name.
            Kit.Set(managers.gameObject.AddComponent<CoinsBagManager>(), "coinsBagPrefab", CoinsBagPrefab());
            // Converts each product's price from cents to a decimal amount before
            // MoneyPurchaseManager is attached; for example, PriceCents 199 divided by 100m gives
            // 1.99. The m suffix makes this a decimal division, so the cents are kept exactly and
            // no integer truncation happens. AddComponent on an active object runs Awake at once,
            // so the prices are already set when that component's Awake runs.
            foreach (ProductInfo product in HConfigs.GetConfig<ProductsConfig>().products)
            {
                StandInBilling.SetPrice(product.ShopId, product.PriceCents / 100m, "USD");
            }
            managers.gameObject.AddComponent<MoneyPurchaseManager>();
            managers.gameObject.AddComponent<LongTermBonusMonitor>();
            // Kept in a local because the placeholder ad it shows is only built at the very end of
            // Build.
            AdManager adManager = managers.gameObject.AddComponent<AdManager>();

            GameController game = Kit.Add<GameController>("Game", canvas);
            // The gameplay config object is handed to GameController by member name, not by direct
            // assignment.
            Kit.Set(game, "config", HConfigs.GetConfig<SuperSushiMergeGameplayConfig>());
            OfflineTimer offlineTimer = game.gameObject.AddComponent<OfflineTimer>();
            // A fresh event object is assigned first, so AddListener has an instance to attach
            // GameController's handler to.
            offlineTimer.onOfflineTimeLogged = new OfflineTimer.OfflineTimeLoggedEvent();
            offlineTimer.onOfflineTimeLogged.AddListener(game.OnOfflineTimeLogged);
            game.canvasTransform = canvas.GetComponent<RectTransform>();
            // The flash image covers the whole 1080 by 1920 canvas; its color is then set to white
            // with zero alpha, so it starts fully transparent.
            game.imageScreenFlash = Kit.Picture("ScreenFlash", canvas, null, 0, 0, 1080, 1920);
            game.imageScreenFlash.color = new Color(1, 1, 1, 0);
            game.debugMenu = Kit.Node("DebugMenu", canvas);
            // The debug menu exists from the start but stays hidden.
            game.debugMenu.SetActive(false);

            Transform backgrounds = Kit.Node("Backgrounds", canvas).transform;
            game.backgroundsContainer = backgrounds;
            // The backgrounds node is created before the table and HUD, so it is an earlier
            // sibling and draws under them.
            BuildBackground(backgrounds);

            // The node for dragged items is created here, but it is moved to the end of the
            // sibling list later in Build.
            Transform dynamicContainer = Kit.Node("Dragged", canvas).transform;
            // The returned table is kept because BuildBoss needs it for the boss manager.
            GameTableController table = BuildTable(canvas, game, dynamicContainer);
            BuildEnemies(canvas);

            // The HUD is a plain object, not a component; BuildHud fills its fields.
            HUD hud = new HUD();
            game.hud = hud;
            Transform hudRoot = Kit.Node("HUD", canvas).transform;
            BuildHud(hudRoot, hud);
            // The generator button is returned so BuildUfo can pass it to UfoManager as its tap
            // counter.
            ButtonSushi generator = BuildGenerator(hudRoot);
            BuildMissions(hudRoot);
            BuildBoss(canvas, hudRoot, table);
            BuildUfo(hudRoot, managers, generator);
            // Moves the Dragged node after everything built so far (background, table, enemies,
            // HUD, generator, missions, boss, UFO), so an item held in it draws above all of them.
            // The tutorial, popups, base view and Game node are added or moved after this, so they
            // still draw above it.
            dynamicContainer.SetAsLastSibling();
            BuildTutorial(canvas);

            // Popups must exist under the canvas before BuildBase runs, because BuildBase finds
            // this node by the name Popups to place the base view.
            Transform popupsRoot = Kit.Node("Popups", canvas, 0, 0, 1080, 1920).transform;
            PopupsManager popupsManager = popupsRoot.gameObject.AddComponent<PopupsManager>();
            // Menu buttons are wired before the popups themselves are built. Their click handlers
            // use the popupsManager instance, which already exists at this point.
            BuildMenuButtons(hudRoot, popupsManager);
            BuildBase(canvas, hudRoot);
            // The popup list is assigned only after BuildMenuButtons has added the outside-click
            // button and the banner to the popups root, so those come before the popups in sibling
            // order.
            popupsManager.popups = GameplayPopups.Build(popupsRoot, popupsManager);
            game.transform.SetAsLastSibling();

            // The placeholder ad is added last under the canvas, over the whole 1080 by 1920 area,
            // so it draws above everything else, including the popups and the Game node.
            PlaceholderAd ad = Kit.Add<PlaceholderAd>("Ad", canvas, 0, 0, 1080, 1920);
            Kit.Label("Text", ad.transform, "Advertisement");
            // The close button sits at offset 450, 850 inside the ad, and its GameObject, not the
            // Button, is stored on the ad.
            ad.closeButton = Kit.Tappable("CloseAd", ad.transform, ad.Close, "X", 450, 850).gameObject;
            // The ad starts hidden; AdManager gets it through its placeholderAd field.
            ad.gameObject.SetActive(false);
            adManager.placeholderAd = ad;
        }

        /// <summary>
        /// Returns the ItemCoinBag component rather than the GameObject, because that is what
        /// CoinsBagManager is given. The bag is 180 by 180 and shows the coins_bag art.
        /// </summary>
        private static ItemCoinBag CoinsBagPrefab()
        {
            GameObject bag = Engine.NewPrefab("CoinsBag");
            bag.AddComponent<RectTransform>().sizeDelta = new Vector2(180, 180);
            bag.AddComponent<Image>().sprite = Kit.Art("coins_bag");
            return bag.AddComponent<ItemCoinBag>();
        }

        /// <summary>
        /// Builds the tank image table in memory with ScriptableObject.CreateInstance instead of
        /// looking up a config, then hands it to a new EconomyManager.
        /// </summary>
        private static void BuildEconomy(Transform managers)
        {
            TanksImagesConfig images = ScriptableObject.CreateInstance<TanksImagesConfig>();
            // One entry per tier. Index i uses art number i + 1, so for i = 0 the body, cannon and
            // shadow sprites are tank1, tank1_cannon and tank1_shadow, and for i = 19 they are
            // tank20 and so on.
            images.imageSets = new TanksImagesConfig.ImageSet[TIERS];
            for (int i = 0; i < TIERS; i++)
            {
                TanksImagesConfig.ImageSet set = new TanksImagesConfig.ImageSet();
                // The body is an array holding a single frame, because this image set has room for
                // several body frames.
                set.imageBodyFrames = new[] { Kit.Art("tank" + (i + 1)) };
                set.imageCanon = Kit.Art("tank" + (i + 1) + "_cannon");
                set.imageShadow = Kit.Art("tank" + (i + 1) + "_shadow");
                images.imageSets[i] = set;
            }
            Kit.Set(managers.gameObject.AddComponent<EconomyManager>(), "imagesConfig", images);
        }

        /// <summary>
        /// Uses reflection to give AudioManager one AudioSource per field of that type, so adding
        /// another AudioSource field to AudioManager gets it a source here without changing this
        /// builder.
        /// </summary>
        private static void BuildAudio(Transform managers)
        {
            Transform root = Kit.Node("Audio", managers).transform;
            AudioManager audio = root.gameObject.AddComponent<AudioManager>();
            // Instance fields of any visibility declared on AudioManager are found. Private fields
            // declared in a base class are not returned by Type.GetFields, so such fields would
            // stay empty.
            foreach (FieldInfo field in typeof(AudioManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(AudioSource))
                {
                    // Each source gets its own GameObject named after the field. It is then
                    // reparented under the Audio node with worldPositionStays false, so it keeps
                    // its local values rather than its world position.
                    field.SetValue(audio, new GameObject(field.Name).AddComponent<AudioSource>());
                    ((AudioSource)field.GetValue(audio)).transform.SetParent(root, false);
                }
            }
            // A new default AudioSettings object is handed over by member name after all the
            // sources exist.
            Kit.Set(audio, "audioSettings", new Audio.AudioSettings());
        }

        /// <summary>
        /// Creates the ParticlesManager and one ObjectPool per effect kind under an Effects node.
        /// The manager is returned to Build, which keeps it in a local.
        /// </summary>
        private static ParticlesManager BuildParticles(Transform managers)
        {
            Transform root = Kit.Node("Effects", managers).transform;
            ParticlesManager particles = root.gameObject.AddComponent<ParticlesManager>();
            // The four particle pools share one prefab shape from ParticlePrefab: a RectTransform
            // and an empty ParticleSystem, with only the name different.
            particles.flashParticlesPool = Pool("Flashes", root, ParticlePrefab("Flash"));
            particles.bossExplosionParticlesPool = Pool("BossExplosions", root, ParticlePrefab("BossExplosion"));
            particles.enemyExplosionParticlesPool = Pool("EnemyExplosions", root, ParticlePrefab("EnemyExplosion"));
            particles.smokeParticlesPool = Pool("Smokes", root, ParticlePrefab("Smoke"));
            // Plain floating texts and texts with a gem each get their own pool and prefab, though
            // both prefabs are built the same way.
            particles.floatingTextsPool = Pool("FloatingTexts", root, FloatingTextPrefab("FloatingText"));
            particles.floatingTextsPoolWithGem = Pool("FloatingGems", root, FloatingTextPrefab("FloatingGem"));
            // The bouncy coin prefab gets an Image with no sprite assigned.
            GameObject coin = Engine.NewPrefab("Coin");
            coin.AddComponent<RectTransform>();
            coin.AddComponent<Image>();
            coin.AddComponent<BouncyCoin>();
            particles.bouncyCoinsPool = Pool("Coins", root, coin);
            return particles;
        }

        /// <summary>
        /// Makes a bare particle prefab with a RectTransform and a default ParticleSystem.
        /// </summary>
        private static GameObject ParticlePrefab(string name)
        {
            GameObject prefab = Engine.NewPrefab(name);
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<ParticleSystem>();
            return prefab;
        }

        /// <summary>
        /// Makes a floating text prefab whose FloatingText component points at a child label named
        /// Amount.
        /// </summary>
        private static GameObject FloatingTextPrefab(string name)
        {
            GameObject prefab = Engine.NewPrefab(name);
            prefab.AddComponent<RectTransform>();
            FloatingText floating = prefab.AddComponent<FloatingText>();
            floating.text = Kit.Label("Amount", prefab.transform);
            return prefab;
        }

        /// <summary>
        /// Adds an ObjectPool on a new child named name under parent and hands it the prefab by
        /// member name. Every pool in this scene is made through here.
        /// </summary>
        public static ObjectPool Pool(string name, Transform parent, GameObject prefab)
        {
            ObjectPool pool = Kit.Add<ObjectPool>(name, parent);
            Kit.Set(pool, "prefab", prefab);
            return pool;
        }

        /// <summary>
        /// Sets up the scrolling background's spawn points and pools, and a separate
        /// BackgroundShadows child for plane shadows.
        /// </summary>
        private static void BuildBackground(Transform backgrounds)
        {
            ScrollingBackground scrolling = backgrounds.gameObject.AddComponent<ScrollingBackground>();
            // Each call makes three points in a column at x = -600, starting at the given y and
            // stepping down by 200; for example, the terrain points sit at y = 900, 700 and 500.
            scrolling.terrainSpawnPositions = Points("TerrainSpawn", backgrounds, 3, -600, 900);
            scrolling.groundSpawnPositions = Points("GroundSpawn", backgrounds, 3, -600, 700);
            scrolling.propsSpawnPositions = Points("PropSpawn", backgrounds, 3, -600, 500);
            scrolling.propsOnRoadSpawnPositions = Points("RoadPropSpawn", backgrounds, 3, -600, 300);
            GameObject prop = Engine.NewPrefab("Prop");
            prop.AddComponent<RectTransform>();
            prop.AddComponent<Image>();
            prop.AddComponent<BackgroundProp>();
            // Terrain and props use two separate pools built from the same Prop prefab.
            scrolling.terrainPool = Pool("Terrain", backgrounds, prop);
            scrolling.propsPool = Pool("Props", backgrounds, prop);

            BackgroundShadows shadows = Kit.Add<BackgroundShadows>("PlaneShadows", backgrounds);
            // The shadow start points are placed on the right, at x = 600, as children of the
            // shadows node rather than of the backgrounds node.
            shadows.planesShadowsStartPositions = Points("ShadowStart", shadows.transform, 3, 600, 900);
            GameObject plane = Engine.NewPrefab("PlaneShadow");
            plane.AddComponent<RectTransform>();
            plane.AddComponent<Image>();
            shadows.planesShadowsPool = Pool("Planes", shadows.transform, plane);
        }

        /// <summary>
        /// Returns count new child nodes named name1, name2 and so on. Each point sits at x and 200
        /// units lower than the previous one: with count 3, x -600 and y 900 the points are at
        /// (-600, 900), (-600, 700) and (-600, 500). A count of zero returns an empty array.
        /// </summary>
        private static Transform[] Points(string name, Transform parent, int count, float x, float y)
        {
            Transform[] points = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = Kit.Node(name + (i + 1), parent, x, y - 200 * i).transform;
            }
            return points;
        }

        /// <summary>
        /// Builds the merge table, its slot prefab and its SlotsManager board, and gives
        /// GameController the tank and box prefabs. It returns the table for the boss setup.
        /// </summary>
        private static GameTableController BuildTable(Transform canvas, GameController game, Transform dynamicContainer)
        {
            GameTableController table = Kit.Add<GameTableController>("Table", canvas, 0, -100, 1080, 1200);
            // The default and boss-fight table positions are separate marker nodes under the
            // canvas, at y = -100 and y = -300, not children of the table.
            Kit.Set(table, "positionDefault", Kit.Node("TablePosition", canvas, 0, -100).transform);
            Kit.Set(table, "positionBossFight", Kit.Node("TableBossPosition", canvas, 0, -300).transform);

            GameObject slot = Engine.NewPrefab("Slot");
            slot.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
            slot.AddComponent<Image>().sprite = Kit.Art("slot");
            Slot slotScript = slot.AddComponent<Slot>();
            // Light green tint used for a highlighted slot.
            slotScript.highlightedColor = new Color(0.6f, 1f, 0.6f);
            // Items placed in a slot go under this Items child, below the mark and arrow pictures
            // added after it.
            slotScript.itemContainer = Kit.Node("Items", slot.transform).transform;
            slotScript.markObject = Kit.Picture("Mark", slot.transform, Kit.Art("slot_mark")).gameObject;
            // The mark picture is created hidden.
            slotScript.markObject.SetActive(false);
            slotScript.imageArrow = Kit.Picture("Arrow", slot.transform, Kit.Art("arrow")).gameObject;
            slotScript.partySprite = Kit.Art("slot_party");

            SlotsManager slots = Kit.Add<SlotsManager>("Board", table.transform, 0, 0, 1080, 1000);
            // The board's children are laid out by a NicerGridLayoutGroup on the same node.
            slots.gameObject.AddComponent<NicerGridLayoutGroup>();
            slots.slotPrefab = slot;
            // Sixteen scale values: indices 0 to 9 are 1, then each step down by 0.05, reaching
            // 0.7 at index 15.
            slots.scalePerSlotsEnabled = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 0.95f, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f };
            // The board is given the Dragged node that Build later moves to the end of the sibling
            // list.
            slots.dynamicContainer = dynamicContainer;

            // GameController's sushiPrefab and sushiBoxPrefab fields receive the tank and box
            // prefabs built below.
            game.sushiPrefab = TankPrefab();
            game.sushiBoxPrefab = BoxPrefab();
            return table;
        }

        /// <summary>
        /// Builds the tank prefab: an Animator, a MergeItem, and a 180 by 180 Complex child holding
        /// the shadow, body and turret images in that drawing order.
        /// </summary>
        private static GameObject TankPrefab()
        {
            GameObject tank = Engine.NewPrefab("Tank");
            tank.AddComponent<RectTransform>().sizeDelta = new Vector2(180, 180);
            tank.AddComponent<Animator>();
            MergeItem item = tank.AddComponent<MergeItem>();
            // The layered images go under Complex, and the single icon and the drag image sit
            // beside it, directly under the tank.
            GameObject complex = Kit.Node("Complex", tank.transform, 0, 0, 180, 180);
            Kit.Set(item, "complexObject", complex);
            item.imageShadow = Kit.Picture("Shadow", complex.transform);
            item.imageBody = Kit.Picture("Body", complex.transform);
            item.imageBody.gameObject.AddComponent<CanvasAnim>();
            item.imageTurret = Kit.Picture("Turret", complex.transform);
            Image icon = Kit.Picture("Icon", tank.transform);
            // The simple icon starts disabled; the layered Complex images are what the prefab
            // shows at first.
            icon.enabled = false;
            Kit.Set(item, "simpleIcon", icon);
            item.imageDraggable = Kit.Picture("Dragged", tank.transform);
            // The freeze effect is a ParticleSystem child with an ice picture under it.
            item.particlesFreeze = Kit.Add<ParticleSystem>("Freeze", tank.transform);
            Kit.Picture("Ice", item.particlesFreeze.transform, Kit.Art("ice"));
            return tank;
        }

        /// <summary>
        /// Builds the box prefab with one sprite per ItemBox.Type value.
        /// </summary>
        private static ItemBox BoxPrefab()
        {
            GameObject box = Engine.NewPrefab("Box");
            box.AddComponent<RectTransform>().sizeDelta = new Vector2(180, 180);
            box.AddComponent<Animator>();
            ItemBox itemBox = box.AddComponent<ItemBox>();
            itemBox.imageBox = box.AddComponent<Image>();
            // The sprite array has one slot per enum value.
            itemBox.typesSprites = new Sprite[System.Enum.GetValues(typeof(ItemBox.Type)).Length];
            for (int i = 0; i < itemBox.typesSprites.Length; i++)
            {
                // The loop casts each index back to ItemBox.Type, so the table lines up with the
                // enum only while its values run 0, 1, 2 and so on. The sprite name is the
                // lowercased value name followed by _box.
                itemBox.typesSprites[i] = Kit.Art(((ItemBox.Type)i).ToString().ToLower() + "_box");
            }
            return itemBox;
        }

        /// <summary>
        /// Builds the enemy area at y = 650 with its marker positions, particle containers, HP bar
        /// and defeat counter. It then builds three enemy prefabs and stores them in the
        /// EnemyPrefabsConfig.
        /// </summary>
        private static void BuildEnemies(Transform canvas)
        {
            Transform root = Kit.Node("Enemies", canvas, 0, 650, 1080, 400).transform;
            EnemiesManager enemies = root.gameObject.AddComponent<EnemiesManager>();
            Kit.Set(enemies, "enemiesParent", Kit.Node("EnemySpot", root).transform);
            Kit.Set(enemies, "explosionsPositionsParent", Kit.Node("ExplosionPositions", root).transform);
            // Reads back the ExplosionPositions node just assigned, so both explosion points (x =
            // -50 and x = 50) become its children.
            Kit.Node("Explosion1", Kit.Get(enemies, "explosionsPositionsParent") as Transform, -50, 0);
            Kit.Node("Explosion2", Kit.Get(enemies, "explosionsPositionsParent") as Transform, 50, 0);
            Transform explosions = Kit.Node("EnemyExplosionEffects", root).transform;
            Kit.Add<ParticleSystem>("Explosion", explosions);
            Kit.Set(enemies, "explosionParticlesContainer", explosions);
            Transform spawnEffects = Kit.Node("EnemySpawnEffects", root).transform;
            Kit.Add<ParticleSystem>("Spawn", spawnEffects);
            Kit.Set(enemies, "spawnEnemyParticlesContainer", spawnEffects);
            // Enemies start and retreat at the same spot, 700 units to the right; the fight spot
            // is the center, and defeated enemies go 300 up.
            Kit.Set(enemies, "initialPosition", Kit.Node("EnemyStart", root, 700, 0).transform);
            Kit.Set(enemies, "inFightPosition", Kit.Node("EnemyFight", root, 0, 0).transform);
            Kit.Set(enemies, "retreatPosition", Kit.Node("EnemyRetreat", root, 700, 0).transform);
            Kit.Set(enemies, "destroyPosition", Kit.Node("EnemyDestroyed", root, 0, 300).transform);
            Kit.Set(enemies, "spawnCoinsPosition", Kit.Node("EnemyCoins", root, 0, -100).transform);
            // Intro, kill and retreat animations each last 0.5.
            Kit.Set(enemies, "introAnimationTime", 0.5f);
            Kit.Set(enemies, "killAnimationTime", 0.5f);
            Kit.Set(enemies, "retreatAnimationTime", 0.5f);

            HpBarController hpBar = Kit.Add<HpBarController>("EnemyHP", root, 0, 150, 400, 40);
            Kit.Set(hpBar, "imageHp", Kit.Picture("Fill", hpBar.transform, null, 0, 0, 400, 40));
            Kit.Set(hpBar, "textHp", Kit.Label("Text", hpBar.transform));
            // The HP bar is built hidden before it is handed to EnemiesManager.
            hpBar.gameObject.SetActive(false);
            Kit.Set(enemies, "hpBar", hpBar);
            EnemiesDefeatedIndicator indicator = Kit.Add<EnemiesDefeatedIndicator>("EnemiesDefeated", root, 400, 150);
            Kit.Set(indicator, "textfield", Kit.Label("Count", indicator.transform));
            Kit.Set(enemies, "enemiesDefeatedIndicator", indicator);

            EnemyPrefabsConfig prefabs = HConfigs.GetConfig<EnemyPrefabsConfig>();
            // Replaces the prefab array on the config object GetConfig returns with three enemies,
            // Enemy1 to Enemy3, using art enemy1 to enemy3.
            prefabs.prefabs = new Enemy[3];
            for (int i = 0; i < prefabs.prefabs.Length; i++)
            {
                GameObject enemy = Engine.NewPrefab("Enemy" + (i + 1));
                enemy.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 300);
                enemy.AddComponent<Image>().sprite = Kit.Art("enemy" + (i + 1));
                prefabs.prefabs[i] = enemy.AddComponent<Enemy>();
            }
        }

        /// <summary>
        /// Fills the HUD object's money, gem, shop and trash bin references, mostly by member name.
        /// </summary>
        private static void BuildHud(Transform root, HUD hud)
        {
            Transform money = Kit.Node("MoneyPanel", root, -300, 880).transform;
            Kit.Set(hud, "imageMoney", Kit.Picture("Coin", money, Kit.Art("coin")));
            Kit.Set(hud, "textMoney", Kit.Label("Money", money));
            // The per-second label sits 50 below the money label in the same panel.
            Kit.Set(hud, "textMoneyPerSecond", Kit.Label("MoneyPerSecond", money, "", 0, -50));
            GameObject badge = Kit.Picture("MultiplierBadge", money, Kit.Art("multiplier"), 200, 0).gameObject;
            Kit.Set(hud, "imageMoneyMultiplierBadge", badge);
            Kit.Set(hud, "textMoneyMultiplier", Kit.Label("Multiplier", badge.transform));
            Kit.Set(hud, "moneyMultiplierEffect", Kit.Node("MultiplierEffect", money));

            GameObject hard = Kit.Node("HardCurrencyPanel", root, 300, 880);
            Kit.Set(hud, "hardCurrencyHUD", hard);
            Kit.Set(hud, "imageMoneyHard", Kit.Picture("Gem", hard.transform, Kit.Art("gem")));
            Kit.Set(hud, "textMoneyHard", Kit.Label("HardCurrency", hard.transform));
            // The handler looks up PopupsManager.GetInstance() when tapped instead of capturing an
            // instance, because the PopupsManager component is only created after BuildHud
            // returns.
            Kit.Set(hud, "buttonOpenShopHard", Kit.Tappable("HardCurrencyShop", hard.transform, () => PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.ShopMoneyHard), "+", 150, 0));

            Button shop = Kit.Tappable("Shop", root, () => PopupsManager.GetInstance().ShowPopup(PopupsManager.Type.Shop), "SHOP", 400, -800);
            hud.buttonShop = shop.gameObject;
            hud.buttonShopCenter = shop.transform;
            GameObject shopNewLabel = Kit.Label("New", shop.transform, "NEW", 80, 60).gameObject;
            // The NEW label on the shop button starts hidden.
            shopNewLabel.SetActive(false);
            Kit.Set(hud, "buttonShopNewLabel", shopNewLabel);

            // The trash bin is a 200 by 200 picture at the lower left. Its own RectTransform
            // serves as the drop area.
            TrashBin trash = Kit.Picture("TrashBin", root, Kit.Art("trash"), -400, -800, 200, 200).gameObject.AddComponent<TrashBin>();
            trash.dropArea = trash.GetComponent<RectTransform>();
            trash.objectHighlight = Kit.Picture("TrashHighlight", trash.transform, Kit.Art("trash_open")).gameObject;
            trash.objectHighlight.SetActive(false);
            // Both the highlight and the bin itself start hidden.
            trash.gameObject.SetActive(false);
            hud.trashBin = trash;
        }

        /// <summary>
        /// Builds a full-screen tap area and then the 250 by 250 Generate button. Because the
        /// button is created after the tap area, it draws above it and gets taps over its own area.
        /// </summary>
        private static ButtonSushi BuildGenerator(Transform root)
        {
            TapAnywhereController tapAnywhere = Kit.Add<TapAnywhereController>("TapAnywhere", root, 0, 0, 1080, 1920);
            Button button = Kit.Tappable("Generate", root, null, null, 0, -800, 250, 250);
            ButtonSushi generator = button.gameObject.AddComponent<ButtonSushi>();
            // The button's click is wired to the generator's AddClick in code, since the button
            // was created with no action.
            button.onClick.AddListener(generator.AddClick);
            generator.textMessage = Kit.Label("Message", button.transform, "", 0, 80);
            // The click counter is its own child node, 80 below the button center, holding the
            // taps label and its picture.
            generator.clickCounterObject = Kit.Node("Counter", button.transform, 0, -80);
            generator.textClicksCounter = Kit.Label("Taps", generator.clickCounterObject.transform);
            generator.imageClickCounter = Kit.Picture("CounterImage", generator.clickCounterObject.transform);
            generator.imageProgress = Kit.Picture("Progress", button.transform, Kit.Art("box_fill"));
            generator.centerPosition = button.transform;
            // The generator receives the button's Image, two generate sprites and six box-fill
            // sprites, all by member name.
            Kit.Set(generator, "generateButtonImage", button.GetComponent<Image>());
            Kit.Set(generator, "generateButtonImages", Kit.Arts("generate", 2));
            Kit.Set(generator, "boxFillImages", Kit.Arts("box_fill", 6));
            Kit.Set(generator, "fireModeParticles", Kit.Add<ParticleSystem>("FireMode", button.transform).gameObject);
            return generator;
        }

        /// <summary>
        /// Builds the missions panel: customer image sets from the missions config, one icon per
        /// task type, the missions button with its indicators, the party-time timer and the
        /// customer view.
        /// </summary>
        private static void BuildMissions(Transform root)
        {
            Transform panel = Kit.Node("MissionsPanel", root, -400, 600).transform;
            MissionsManager missions = panel.gameObject.AddComponent<MissionsManager>();
            missions.customersImagesConfig = ScriptableObject.CreateInstance<CustomerImagesConfig>();
            SuperSushiMergeMissionsConfig config = HConfigs.GetConfig<SuperSushiMergeMissionsConfig>();
            // One image set per customer in the config. Each sprite name is the customer's
            // imageSetName plus _body, _eyes or _mouth.
            missions.customersImagesConfig.imagesMappings = new MissionsManager.CustomerImageSet[config.customers.Length];
            for (int i = 0; i < config.customers.Length; i++)
            {
                MissionsManager.CustomerImageSet set = new MissionsManager.CustomerImageSet();
                set.name = config.customers[i].imageSetName;
                set.spriteBody = Kit.Art(set.name + "_body");
                set.spriteEyes = Kit.Art(set.name + "_eyes");
                set.spriteMouth = Kit.Art(set.name + "_mouth");
                missions.customersImagesConfig.imagesMappings[i] = set;
            }
            // Enum.GetValues gives the actual values, so this loop does not depend on them
            // starting at 0. Each icon sprite is named task_ plus the value's name.
            System.Array tasks = System.Enum.GetValues(typeof(MissionsManager.Task));
            missions.taskIcons = new MissionsManager.TaskIcon[tasks.Length];
            for (int i = 0; i < tasks.Length; i++)
            {
                missions.taskIcons[i] = new MissionsManager.TaskIcon();
                missions.taskIcons[i].task = (MissionsManager.Task)tasks.GetValue(i);
                missions.taskIcons[i].sprite = Kit.Art("task_" + tasks.GetValue(i));
            }
            Button button = Kit.Tappable("Missions", panel, missions.ShowMissions, "MISSIONS");
            missions.buttonShowMissions = button.gameObject;
            missions.buttonShowMissionsCenter = button.transform;
            missions.iconNewMissions = Kit.Label("NewMissions", button.transform, "!", 80, 60).gameObject;
            // Three check pictures are made on the missions button.
            missions.iconsMissionsCompleted = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                missions.iconsMissionsCompleted[i] = Kit.Picture("MissionsDone" + (i + 1), button.transform, Kit.Art("check")).gameObject;
            }
            // An Animation component is added, and only the clip name is set here.
            missions.animationMissionsCompleted = button.gameObject.AddComponent<Animation>();
            missions.animationMissionsCompletedClipName = "missions_completed";
            missions.imageMissionsDifficulty = Kit.Picture("Difficulty", button.transform);
            missions.spritesMissionsDifficulty = Kit.Arts("difficulty", 3);
            // The party-time timer sits 120 below the panel with its own CountdownTimer and label.
            missions.partyTimeTimerObject = Kit.Node("PartyTime", panel, 0, -120);
            Kit.Set(missions.partyTimeTimerObject.AddComponent<CountdownTimer>(), "prefsKeyLastTime", "party_time_timer");
            missions.partyTimeTimerText = Kit.Label("PartyTimeLeft", missions.partyTimeTimerObject.transform);
            missions.clientGameObject = Kit.Node("Customer", panel, 150, 0);
            missions.clientGameObject.AddComponent<MissionVendorController>();
            missions.imageClientBody = Kit.Picture("CustomerBody", missions.clientGameObject.transform);
            missions.imageClientBody.gameObject.AddComponent<Animator>();
            missions.imageClientEyes = Kit.Picture("CustomerEyes", missions.clientGameObject.transform);
            missions.imageClientMouth = Kit.Picture("CustomerMouth", missions.clientGameObject.transform);
        }

        /// <summary>
        /// Builds three boss controllers, the boss particle effects, the insult bubble and the boss
        /// UI under the HUD, and links them to the table and configs.
        /// </summary>
        private static void BuildBoss(Transform canvas, Transform hudRoot, GameTableController table)
        {
            Transform root = Kit.Node("Boss", canvas, 0, 600, 1080, 500).transform;
            BossManager boss = root.gameObject.AddComponent<BossManager>();
            boss.config = HConfigs.GetConfig<BossConfig>();
            boss.vocabularyConfig = HConfigs.GetConfig<VocabularyConfig>();
            boss.gameTable = table;
            // Each of the three bosses shares the Boss node and is built hidden. Its active marker
            // is at the node origin; it retreats 600 up and is defeated 600 down.
            boss.bossObjects = new BossController[3];
            for (int i = 0; i < boss.bossObjects.Length; i++)
            {
                BossController controller = Kit.Add<BossController>("Boss" + (i + 1), root, 0, 0, 500, 400);
                controller.mainSprite = controller.gameObject.AddComponent<Image>();
                controller.mainSprite.sprite = Kit.Art("boss" + (i + 1));
                // Each boss gets a new Material, so a change to one boss's material does not
                // affect the others.
                controller.mainSprite.material = new Material(Shader.Find("UI/Flash"));
                controller.positionActive = Kit.Node("BossActive" + (i + 1), root).transform;
                controller.positionHiddenRetreating = Kit.Node("BossRetreated" + (i + 1), root, 0, 600).transform;
                controller.positionHiddenDefeated = Kit.Node("BossDefeated" + (i + 1), root, 0, -600).transform;
                // Explosion points for boss 1 are BossExplosion1_1 to BossExplosion1_3 at y = 100,
                // -100 and -300, under the controller.
                controller.explosionsPositions = Points("BossExplosion" + (i + 1) + "_", controller.transform, 3, 0, 100);
                controller.mainCannonPosition = Kit.Node("Cannon", controller.transform, 0, -150).transform;
                controller.gameObject.SetActive(false);
                boss.bossObjects[i] = controller;
            }
            boss.explosionParticlesContainer = Kit.Node("BossExplosionEffects", root).transform;
            Kit.Add<ParticleSystem>("Explosion", boss.explosionParticlesContainer);
            boss.particlesFreezeAttackCharge = Kit.Add<ParticleSystem>("FreezeCharge", root);
            boss.particlesFreezeAttackShoot = Kit.Add<ParticleSystem>("FreezeShot", root);
            boss.particlesFreezeAttackHitGameField = Kit.Add<ParticleSystem>("FreezeHit", root);
            boss.insultBubble = Kit.Node("Insult", root, 200, 200);
            boss.insultText = Kit.Label("InsultText", boss.insultBubble.transform);
            // The insult bubble starts hidden.
            boss.insultBubble.SetActive(false);

            // The boss UI goes under the HUD root, not the Boss node, and its buttons call the
            // BossManager's start and stop methods.
            BossUIController ui = Kit.Add<BossUIController>("BossUI", hudRoot, 0, 700);
            boss.bossUI = ui;
            ui.panelDoobers = Kit.Node("Doobers", ui.transform);
            ui.panelBossProgress = Kit.Node("BossProgress", ui.transform);
            ui.imageBossReached = Kit.Label("BossReached", ui.panelBossProgress.transform, "BOSS REACHED").gameObject;
            ui.buttonStartBossFight = Kit.Tappable("FightBoss", ui.panelBossProgress.transform, boss.StartBossFightByButton, "FIGHT", 0, -80).gameObject;
            ui.spriteRibActive = Kit.Art("rib_on");
            ui.spriteRibInactive = Kit.Art("rib_off");
            ui.spriteCheckpointActive = Kit.Art("checkpoint_on");
            ui.spriteCheckpointInactive = Kit.Art("checkpoint_off");
            // Two progress bars, from boss 1 to 2 and from 2 to 3, each with three rib images from
            // Ribs.
            ui.progress1to2 = Ribs("Progress1to2", ui.panelBossProgress.transform);
            ui.progress2to3 = Ribs("Progress2to3", ui.panelBossProgress.transform);
            ui.bossCheckpoints = new BossUIController.BossCheckpoint[3];
            for (int i = 0; i < 3; i++)
            {
                ui.bossCheckpoints[i] = new BossUIController.BossCheckpoint();
                // The three checkpoint frames are spaced 200 apart at x = -200, 0 and 200, each
                // with its own number label.
                ui.bossCheckpoints[i].imageFrame = Kit.Picture("Checkpoint" + (i + 1), ui.panelBossProgress.transform, null, -200 + 200 * i, 60);
                ui.bossCheckpoints[i].textNumber = Kit.Label("Number", ui.bossCheckpoints[i].imageFrame.transform);
            }
            ui.textPreviousBossIdx = Kit.Label("PreviousBoss", ui.panelBossProgress.transform);
            ui.textCurrentBossIdx = Kit.Label("CurrentBoss", ui.panelBossProgress.transform);
            ui.panelBossFight = Kit.Node("BossFight", ui.transform);
            ui.buttonLeaveBossFight = Kit.Tappable("LeaveBoss", ui.panelBossFight.transform, boss.StopBossFightByButton, "LEAVE", 400, 0).gameObject;
            ui.textBossName = Kit.Label("BossName", ui.panelBossFight.transform);
            ui.imageBossHP = Kit.Picture("BossHPBar", ui.panelBossFight.transform);
            ui.imageBossHPFlash = Kit.Picture("BossHPFlash", ui.panelBossFight.transform);
            ui.textBossHP = Kit.Label("BossHP", ui.panelBossFight.transform);
            ui.imageBossTime = Kit.Picture("BossTimeBar", ui.panelBossFight.transform);
            ui.textBossTime = Kit.Label("BossTime", ui.panelBossFight.transform);
        }

        /// <summary>
        /// Returns a progress bar holding three new images named name_1 to name_3 under parent.
        /// </summary>
        private static BossUIController.BossProgressBar Ribs(string name, Transform parent)
        {
            BossUIController.BossProgressBar bar = new BossUIController.BossProgressBar();
            bar.ribs = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                bar.ribs[i] = Kit.Picture(name + "_" + (i + 1), parent);
            }
            return bar;
        }

        /// <summary>
        /// Attaches UfoManager to the managers node with two CountdownTimers, two HUD timer
        /// displays and a UFO controller that starts hidden.
        /// </summary>
        private static void BuildUfo(Transform hudRoot, Transform managers, ButtonSushi generator)
        {
            UfoManager ufoManager = managers.gameObject.AddComponent<UfoManager>();
            // The generator built earlier serves as the UFO's tap counter.
            ufoManager.tapsCounter = generator;
            GameObject incomeTimer = Kit.Node("UfoIncomeTimer", managers);
            ufoManager.incomeMultiplierTimer = incomeTimer.AddComponent<CountdownTimer>();
            // Unlike the other timers, these keys are assigned to the field directly, not through
            // Kit.Set.
            ufoManager.incomeMultiplierTimer.prefsKeyLastTime = "ufo_income_multiplier_timer";
            GameObject fireTimer = Kit.Node("UfoFireModeTimer", managers);
            ufoManager.fireModeTimer = fireTimer.AddComponent<CountdownTimer>();
            ufoManager.fireModeTimer.prefsKeyLastTime = "ufo_fire_mode_timer";
            ufoManager.timerObjectUfo = Timer("UfoBonus", hudRoot, 300, 750);
            ufoManager.timerObjectHappyHour = Timer("HappyHourBonus", hudRoot, 300, 650);

            // Start and end markers sit at the same off-screen spot, x = -700. The turn markers
            // are at x = -400 and 400, and the tutorial spot is at the center of the sky band.
            Transform sky = Kit.Node("Sky", hudRoot, 0, 500, 1080, 300).transform;
            UfoController ufo = Kit.Add<UfoController>("Ufo", sky, -700, 0, 200, 120);
            ufoManager.ufo = ufo;
            Kit.Set(ufo, "startPosition", Kit.Node("UfoStart", sky, -700, 0).transform);
            Kit.Set(ufo, "endPosition", Kit.Node("UfoEnd", sky, -700, 0).transform);
            Kit.Set(ufo, "leftSideTurnPosition", Kit.Node("UfoTurnLeft", sky, -400, 0).transform);
            Kit.Set(ufo, "rightSideTurnPosition", Kit.Node("UfoTurnRight", sky, 400, 0).transform);
            Kit.Set(ufo, "ufoTutorialPosition", Kit.Node("UfoTutorial", sky, 0, 0).transform);
            Kit.Set(ufo, "ufoImage", ufo.gameObject.AddComponent<Image>());
            // One UFO sprite per UfoManager.OfferType value.
            Kit.Set(ufo, "ufoImages", Kit.Arts("ufo", System.Enum.GetValues(typeof(UfoManager.OfferType)).Length));
            // The tap handler is wired to a Button added in code.
            ufo.gameObject.AddComponent<Button>().onClick.AddListener(ufo.OnClicked);
            ufo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds one HUD timer display: a node at the given position with an icon and a time-left
        /// label.
        /// </summary>
        private static UfoManager.TimerObject Timer(string name, Transform parent, float x, float y)
        {
            UfoManager.TimerObject timer = new UfoManager.TimerObject();
            timer.gameObject = Kit.Node(name, parent, x, y);
            timer.ufoImage = Kit.Picture("Icon", timer.gameObject.transform);
            timer.textTimeLeft = Kit.Label("TimeLeft", timer.gameObject.transform);
            return timer;
        }

        /// <summary>
        /// Builds the tutorial hands, a pool of freeze hands, seven hidden tips, and registers
        /// Hints.
        /// </summary>
        private static void BuildTutorial(Transform canvas)
        {
            Transform root = Kit.Node("Tutorial", canvas).transform;
            TutorialManager tutorial = root.gameObject.AddComponent<TutorialManager>();
            tutorial.tutorialHand = Hand("Hand", root);
            tutorial.bobuSanTutorialHand = Hand("BobuSanHand", root);
            tutorial.boboSan = Kit.Node("BoboSan", root).transform;
            // The pooled freeze hand links its image to its own Image component, as Hand does, but
            // it stays a prefab for the pool instead of a hidden scene object.
            GameObject hand = Engine.NewPrefab("FreezeHand");
            hand.AddComponent<RectTransform>();
            hand.AddComponent<TutorialHand>().image = hand.AddComponent<Image>();
            tutorial.tutorialHandsPool = Pool("Hands", root, hand);
            tutorial.openBoxTip = Tip("OpenBoxTip", root, "Tap the box to open it!");
            tutorial.mergeSushisTip = Tip("MergeTip", root, "Drag a tank onto the same tank to merge them!");
            tutorial.tapToGenerateTip = Tip("GenerateTip", root, "Tap the generator to get a new box!");
            tutorial.ufoTip = Tip("UfoTip", root, "Tap the UFO for a bonus!");
            tutorial.mergeSameTiersTip = Tip("MergeSameTiersTip", root, "Merge tanks of the same level to get a better one!");
            tutorial.openShopTip = Tip("ShopTip", root, "Open the shop to buy tanks!");
            tutorial.missionsTip = Tip("MissionsTip", root, "Check your missions!");
            // Registers Hints with PlayerLoop.ShowHeader.
            PlayerLoop.ShowHeader.Add(Hints);
        }

        // Every tutorial hand on screen (the tutorial's, the shop's, a frozen tank's), one line each.
        private static string Hints()
        {
            // Object.FindObjectsOfType only returns active objects, so hidden hands are skipped;
            // of those, only hands whose image is set and enabled count. When none do, null is
            // returned instead of an empty string.
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            foreach (TutorialHand hand in Object.FindObjectsOfType<TutorialHand>())
            {
                if (hand.image != null && hand.image.enabled)
                {
                    lines.Add(Hint(hand));
                }
            }
            return lines.Count == 0 ? null : string.Join("\n", lines);
        }

        // The tutorial hand as a line of text: what it points at, or the drag it shows.
        private static string Hint(TutorialHand hand)
        {
            // Goes through TweenManager's tweens list, read by member name. The first position
            // tween on this hand whose start and end differ counts as a drag, described from its
            // start to its end.
            foreach (Tween tween in (System.Collections.Generic.List<Tween>)Kit.Get(TweenManager.GetInstance(), "tweens"))
            {
                if (tween.target == hand.transform && tween.type == Tween.Type.Position && tween.from != tween.to)
                {
                    return "Hint: drag " + Nearest(tween.from) + " onto " + Nearest(tween.to);
                }
            }
            // With no such tween, the hand counts as a tap on whatever lies nearest its current
            // position.
            return "Hint: tap " + Nearest(hand.transform.position);
        }

        /// <summary>
        /// Returns the handle of the active object nearest to position that has a Slotable, Button
        /// or TrashBin, or "nothing" if there is none. Distances are between world positions.
        /// </summary>
        private static string Nearest(Vector3 position)
        {
            GameObject nearest = null;
            float distance = float.MaxValue;
            foreach (Transform candidate in Object.FindObjectsOfType<Transform>())
            {
                // Only objects with a Slotable, Button or TrashBin component count. Any other
                // object is skipped, however close it is.
                bool tappable = candidate.GetComponent<Slotable>() != null || candidate.GetComponent<Button>() != null || candidate.GetComponent<TrashBin>() != null;
                // The comparison is strict, so when two candidates are equally close, the one
                // found first is kept.
                if (tappable && Vector3.Distance(candidate.position, position) < distance)
                {
                    distance = Vector3.Distance(candidate.position, position);
                    nearest = candidate.gameObject;
                }
            }
            return nearest == null ? "nothing" : PlayerLoop.HandleOf(nearest);
        }

        /// <summary>
        /// Makes a hidden tutorial hand showing the hand sprite, with its image field linked to its
        /// own Image.
        /// </summary>
        private static TutorialHand Hand(string name, Transform parent)
        {
            TutorialHand hand = Kit.Add<TutorialHand>(name, parent);
            hand.image = hand.gameObject.AddComponent<Image>();
            hand.image.sprite = Kit.Art("hand");
            hand.gameObject.SetActive(false);
            return hand;
        }

        /// <summary>
        /// Makes a hidden tip: a picture 300 above the parent center with the given text as a child
        /// label.
        /// </summary>
        private static GameObject Tip(string name, Transform parent, string text)
        {
            GameObject tip = Kit.Picture(name, parent, Kit.Art("tip"), 0, 300).gameObject;
            Kit.Label("Text", tip.transform, text);
            tip.SetActive(false);
            return tip;
        }

        /// <summary>
        /// Adds the four menu buttons, stacked 120 apart from y = 0 down to -360. It also adds the
        /// full-screen outside-popup button, the hidden banner placeholder and the swipe controller
        /// to the popups root.
        /// </summary>
        private static void BuildMenuButtons(Transform hudRoot, PopupsManager popups)
        {
            Transform menu = Kit.Node("Menu", hudRoot, 450, 600).transform;
            Kit.Tappable("Settings", menu, () => popups.ShowPopup(PopupsManager.Type.PopupSettings), "SETTINGS");
            Kit.Tappable("HallOfFame", menu, () => popups.ShowPopup(PopupsManager.Type.PopupHallOfFame), "HALL OF FAME", 0, -120);
            Kit.Tappable("RedeemCode", menu, () => popups.ShowPopup(PopupsManager.Type.PopupReedemCode), "CODE", 0, -240);
            Kit.Tappable("HappyHour", menu, () => popups.ShowPopup(PopupsManager.Type.HappyHour), "HAPPY HOUR", 0, -360);
            // Added before GameplayPopups.Build fills the root, so it is the first child and the
            // popups draw over it. A tap that misses every popup lands on it and calls
            // OutsidePopupsClicked.
            Button underPopups = Kit.Tappable("OutsidePopup", popups.transform, popups.OutsidePopupsClicked, null, 0, 0, 1080, 1920);
            Kit.Set(popups, "underPopupsButton", underPopups.gameObject);
            GameObject banner = Kit.Label("Banner", popups.transform, "Banner ad", 0, -900).gameObject;
            banner.SetActive(false);
            Kit.Set(popups, "bannerPlaceholder", banner);
            Kit.Set(popups, "popupsSwipesController", popups.gameObject.AddComponent<PopupsSwipesController>());
        }

        /// <summary>
        /// Builds BaseManager with its config and six images for each building type, a BASE button
        /// in the HUD, and a hidden full-screen base view.
        /// </summary>
        private static void BuildBase(Transform canvas, Transform hudRoot)
        {
            Transform holder = Kit.Node("BaseManager", canvas).transform;
            BaseManager baseManager = holder.gameObject.AddComponent<BaseManager>();
            baseManager.config = HConfigs.GetConfig<BaseConfig>();
            baseManager.imagesConfig = ScriptableObject.CreateInstance<BaseImagesConfig>();
            baseManager.imagesConfig.baseImages = Kit.Arts("base", 6);
            baseManager.imagesConfig.factoryImages = Kit.Arts("factory", 6);
            baseManager.imagesConfig.labImages = Kit.Arts("lab", 6);
            baseManager.imagesConfig.barracksImages = Kit.Arts("barracks", 6);
            baseManager.imagesConfig.radioStationImages = Kit.Arts("radio_station", 6);
            baseManager.imagesConfig.supportStationImages = Kit.Arts("support_station", 6);
            baseManager.buttonShowBase = Kit.Tappable("ShowBase", hudRoot, baseManager.ShowBaseView, "BASE", -450, 400).gameObject;

            GameObject view = Kit.Node("BaseView", canvas, 0, 0, 1080, 1920);
            baseManager.baseViewRoot = view;
            baseManager.baseMap = Kit.Node("BaseMap", view.transform).transform;
            // One building image per entry in BaseManager.BUILDING_NAMES, named after it with
            // spaces removed. They are laid out three per row: index i goes to x = -300 + 300 * (i
            // % 3) and y = 300 - 400 * (i / 3), so index 0 sits at (-300, 300) and index 4 at (0,
            // -100).
            baseManager.buildingsImages = new BaseManager.BuildingImage[BaseManager.BUILDING_NAMES.Length];
            for (int i = 0; i < baseManager.buildingsImages.Length; i++)
            {
                BaseManager.BuildingImage building = new BaseManager.BuildingImage();
                building.image = Kit.Picture(BaseManager.BUILDING_NAMES[i].Replace(" ", ""), baseManager.baseMap, null, -300 + 300 * (i % 3), 300 - 400 * (i / 3));
                building.center = building.image.transform;
                baseManager.buildingsImages[i] = building;
            }
            // The UPGRADES button near the bottom of the view calls OnClickOpenShop, and BACK at
            // the top left calls HideBaseView.
            baseManager.buttonOpenBaseShop = Kit.Tappable("BaseShop", view.transform, baseManager.OnClickOpenShop, "UPGRADES", 0, -700).gameObject;
            Kit.Tappable("CloseBase", view.transform, baseManager.HideBaseView, "BACK", -400, 850);
            // Over the game and under the popups: the base shop opens on it.
            view.transform.SetSiblingIndex(canvas.Find("Popups").GetSiblingIndex());
            // The view is hidden only after it has been placed in sibling order.
            view.SetActive(false);
        }
    }
}
