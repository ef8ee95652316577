// The core of the scene: camera, SiegeManager and the table (piles, bonus card, trash, HUD, cash-in), the sidebar,
// the main menu with its mode buttons, game over, pause, tutorials, achievements, falling cards and the background.
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace SageHost
{
    public static partial class Scene
    {
        /// <summary>
        /// These fields stay public so the other builders of Scene can parent objects to them; each
        /// is null until BuildCore has assigned it.
        /// </summary>
        public static GameObject CameraObject;
        /// <summary>
        /// SceneMenus hangs its option toggles, statistics rows, hand list and seeded screen on
        /// these transforms, so it needs BuildCore to have run first.
        /// </summary>
        public static Transform Table, Hud, SideBar, MainMenu, OptionsMenu, SeededMenu;
        public static tk2dSprite NewGameSprite;
        public static TextMeshPro NewGameText;
        /// <summary>
        /// There is one flyaway text per pile, indexed like sm.piles; BuildTable fills all nine
        /// slots.
        /// </summary>
        public static TextMeshPro[] Flyaways = new TextMeshPro[9];

        /// <summary>
        /// Each id becomes one Achievement in BuildAchievements, with the id used as both its
        /// appleID and its title.
        /// </summary>
        static readonly string[] AchievementIds =
        {
            "5000SCORE", "BOLD", "BRIGHT", "BUMMER", "CHEATER", "CLEAN", "COMMITTED", "DOUBLER", "ENVIRONMENTALIST",
            "EXCEPTIONAL", "FASHIONABLE", "FINALLY", "FLATLAND", "FOOLISH", "GENIUS", "GIFTED", "GREAT", "GREATER",
            "GREATEST", "HIGHESTROLLER", "HIGHROLLER", "IMMACULATE", "INTERESTED", "JINX", "LIGHTSPEEDY", "LUCKY", "MONEY",
            "MONEYMONEY", "MONEYMONEYMONEY", "MONEYMONEYMONEYMONNAAYY", "OBSESSED", "ORDERLY", "PINWHEEL_1", "PINWHEEL_2",
            "REALLYWASTEFUL", "RIDICULOUSLYWASTEFUL", "SPEEDY", "SPOTLESS", "UNBELIEVABLYWASTEFUL", "UP", "WASTEFUL", "X5ANY",
            "X5FOUROFAKIND", "X5STRAIGHTFLUSH"
        };

        /// <summary>
        /// The order matters: the camera must exist before BuildSideBar and BuildAchievements
        /// parent objects to it, MainMenu before BuildTutorials parents the Grit tutorial to it,
        /// and sm.achievements before the cloud handler is given it at the end.
        /// </summary>
        static partial void BuildCore()
        {
            // The camera starts at the menu's height, MenuY, and sits at z -10, in front of
            // everything built at z 0 or below it.
            CameraObject = Obj("Camera", null, 0f, MenuY, -10f);
            // Unity's Camera.main looks the main camera up by this tag.
            CameraObject.tag = "MainCamera";
            CameraObject.AddComponent<Camera>();

            GameObject sage = Obj("Sage Solitaire");
            sage.tag = "manager";
            // Manager is what SceneMenus' builders read, so it must be assigned here before they
            // run.
            SiegeManager sm = Manager = sage.AddComponent<SiegeManager>();
            sm.camera = CameraObject;
            sm.audioGroup = new AudioMixerGroup();
            // scoreColor and posVegas share one value, trashColor and negVegas another.
            sm.bonusColor = Rgb(0xFCCE38);
            sm.trashColor = Rgb(0xBE3A46);
            sm.scoreColor = Rgb(0x94B77B);
            sm.noColor = Rgb(0xAAAAAA);
            sm.posVegas = Rgb(0x94B77B);
            sm.negVegas = Rgb(0xBE3A46);
            sm.zeroVegas = Rgb(0x393939);
            sm.clearCardsCurve = Curve();
            sm.Deck = Add<CardDeck>("Deck");
            // The prefab's seven art sprites are created now; CardInfo and the collider are added
            // only later.
            sm.cardPrefab = CardPrefab("Card");

            BuildTable(sm);
            BuildSideBar(sm);
            BuildMainMenu(sm);
            BuildGameOver(sm);
            BuildPauseMenu(sm);
            BuildTutorials(sm);
            BuildAchievements(sm);
            BuildBackground(sm);

            // The ad, unlock and cloud components live on their own objects; the ad and cloud
            // handlers are given the manager back, and the cloud handler also gets the
            // achievements handler built above.
            sm.adHandler = Add<AdHandler>("Ads");
            sm.adHandler.manager = sm;
            sm.unlockManager = Add<UnlockManager>("Unlocks");
            sm.cloudDataManager = Add<iCloudHandler>("iCloud");
            sm.cloudDataManager.manager = sm;
            sm.cloudDataManager.achievementsManager = sm.achievements;
        }

        // A card: its art in seven sprites (CardInfo and the collider are added when it is dealt).
        static GameObject CardPrefab(string name)
        {
            GameObject card = StandIns.Engine.NewAsset(name);
            var art = card.AddComponent<CardArtManager>();
            // All seven sprites are children of the card's root at its origin, so they move
            // together when the card is placed.
            art.backPattern = Sprite("Back Pattern", card.transform);
            art.backBacking = Sprite("Back", card.transform);
            art.frontBacking = Sprite("Front", card.transform);
            art.bigSuit = Sprite("Suit", card.transform);
            art.miniSuit = Sprite("Mini Suit", card.transform);
            art.miniNumber = Sprite("Mini Number", card.transform);
            art.number = Sprite("Number", card.transform);
            return card;
        }

        /// <summary>
        /// Every pile is a stacking HandManager with two child sprites: a selector at its center
        /// and a bonus marker 1.17 above it, which starts hidden.
        /// </summary>
        static HandManager Pile(string name, Transform parent, float x, float y)
        {
            var pile = Add<HandManager>(name, parent, x, y);
            pile.stack = true;
            pile.selector = Sprite("Selector", pile.transform, 0f, 0f, "selector");
            pile.bonus = Sprite("Bonus Marker", pile.transform, 0f, 1.17f, "bonus");
            pile.bonus.gameObject.SetActive(false);
            return pile;
        }

        static void BuildTable(SiegeManager sm)
        {
            Table = Obj("Table").transform;
            Hud = Obj("HUD", Table).transform;
            sm.txt_mode = Text("Mode", Hud, -3.6f, 9.3f);
            sm.txt_score = Text("Score", Hud, 0f, 9.3f, "0");
            sm.txt_highscore = Text("Best", Hud, 3.6f, 9.3f, "0");
            sm.piles = new HandManager[9];
            for (int i = 0; i < 9; i++)
            {
                // The nine piles form a three-by-three grid: i % 3 - 1 gives the column and 1 - i
                // / 3 the row. For example, pile 5 has column 5 % 3 - 1 = 1, so x is 2.52, and row
                // 1 - 5 / 3 = 0, so y is 0; pile 0 sits top left at (-2.52, 3.98).
                HandManager pile = sm.piles[i] = Pile("Pile " + i, Table, (i % 3 - 1) * 2.52f, (1 - i / 3) * 3.98f);
                var bonus = pile.gameObject.AddComponent<PileBonus>();
                // The bonus depends on the row: piles 0 to 2 show +150, 3 to 5 +100 and 6 to 8
                // +50. The same text is kept in Flyaways, and it points at the score text as its
                // destination.
                bonus.flyawayText = (Flyaways[i] = Text("Row Bonus", pile.transform, 0f, 0f, i < 3 ? "+150" : i < 6 ? "+100" : "+50")).gameObject;
                bonus.scoreLocation = sm.txt_score.transform;
            }
            // The bonus card is a pile on the HUD, so it has the same selector and bonus marker as
            // the table piles.
            sm.bonusCard = Pile("BonusCard", Hud, -3.9f, 7.7f);
            sm.trashPile = Pile("Trash", Table, -3.9f, -8.6f);
            // Only the trash pile spaces its cards for revealing; TrashRevealer below is what
            // opens that view.
            sm.trashPile.doRevealCardSpacing = true;
            var peek = Add<TrashRevealer>("Trash Peek", Table, -3.9f, -8.6f);
            // The revealer sits over the trash pile but 3 units nearer the camera, so its 3 by 2
            // collider is in front of the pile and catches taps there.
            peek.transform.localPosition += new Vector3(0f, 0f, -3f);
            peek.gameObject.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
            peek.trashPile = sm.trashPile;
            sm.scoringHand = Add<HandManager>("Scoring Hand", Table);
            // The scoring hand is built disabled and has no selector or marker, unlike the piles.
            sm.scoringHand.enabled = false;
            sm.dealPoint = Obj("Deal Point", Table, 0f, -12f).transform;

            // Both trash icons open the trash tutorial, and each gets its own sprite so the
            // manager can show either one.
            sm.trashReusable = Tap("Trash Icon 2", Table, 7.5f, -6.6f, sm.gameObject, "showTutorialTrash").gameObject;
            sm.trashReusable.AddComponent<tk2dSprite>();
            sm.trash = Tap("Trash Icon 1", Table, 7.5f, -7.8f, sm.gameObject, "showTutorialTrash").gameObject;
            sm.trash.AddComponent<tk2dSprite>();

            sm.handInfoBG = Sprite("Hand Info", Hud, 0f, -6.8f);
            sm.txt_hand = Text("Hand", Hud, 0f, -6.8f);
            // Cash In is one object that carries the tap, a MovableButton, its background sprite
            // and its label.
            sm.cashInButton = Tap("Cash In", Hud, 0f, -8.6f, sm.gameObject, "cashIn").gameObject.AddComponent<MovableButton>();
            sm.cashInButton.background = sm.cashInButton.gameObject.AddComponent<tk2dSprite>();
            sm.cashInButton.text = sm.cashInButton.gameObject.AddComponent<TextMeshPro>();
            sm.cashInButton.text.text = "Cash In";

            // Each indicator calls the named tutorial method on the manager when tapped; the bonus
            // and jackpot indicators flank the top of the HUD at x -2.6 and 2.6.
            sm.i_bounus = Indicator("Bonus Info", Hud, -2.6f, 8.4f, sm, "showTutorialBonus");
            sm.i_trashes = Indicator("Trash Info", Table, 4.4f, -6f, sm, "showTutorialTrash");
            sm.i_jackpot = Indicator("Jackpot Info", Hud, 2.6f, 8.4f, sm, "showTutorialJackpot");
        }

        static TutorialIndicator Indicator(string label, Transform parent, float x, float y, SiegeManager sm, string method)
        {
            // The indicator's sprite, renderer and curve are all on the tap object itself, so
            // tapping it and animating it act on the same object.
            var indicator = Tap(label, parent, x, y, sm.gameObject, method).gameObject.AddComponent<TutorialIndicator>();
            indicator.sprite = indicator.gameObject.AddComponent<tk2dSprite>();
            indicator.renderer = indicator.gameObject.AddComponent<MeshRenderer>();
            indicator.curve = Curve();
            return indicator;
        }

        static void BuildSideBar(SiegeManager sm)
        {
            // The anchor is a child of the camera, so the sidebar moves with the camera; the bar
            // itself sits a further 4 units right of the anchor.
            Transform anchor = Obj("Right Anchor", CameraObject.transform, 5.625f, 0f, 2f).transform;
            SideBar = Obj("Side Bar", anchor, 4f).transform;
            sm.sideBar = SideBar.gameObject;
            Button menu = Tap("Menu", SideBar, 0f, 8.5f, sm.gameObject, "menuButtonPressed");
            // The manager keeps the Menu button's transform and its overlay sprite, and the
            // overlay is a child of the button.
            sm.hackyQuitTransformFix = menu.transform;
            sm.gameMainMenuButtonOverlay = Sprite("Menu Overlay", menu.transform);
            sm.newGameButton = Obj("New Game Button", SideBar, 0f, 6.5f);
            NewGameSprite = Sprite("New Game Box", sm.newGameButton.transform);
            // The tap target is a child of the New Game box, and the label text sits on that tap
            // object itself.
            NewGameText = Tap("New Game", NewGameSprite.transform, 0f, 0f, sm.gameObject, "newGame").gameObject.AddComponent<TextMeshPro>();
            NewGameText.text = "New Game";
            Tap("Hint", SideBar, 0f, 4.5f, sm.gameObject, "showHint");
        }

        static void BuildMainMenu(SiegeManager sm)
        {
            // The three menu screens share the height MenuY: options sits 12.11 to the right of
            // the main menu and seeded 12.11 to the left.
            MainMenu = Obj("Menu Screen", null, 0f, MenuY).transform;
            sm.mainMenu = MainMenu.gameObject;
            Text("Title", MainMenu, 0f, 8.5f, "SAGE SOLITAIRE");
            Tap("Single", MainMenu, 0f, 5f, sm.gameObject, "gotoSingle");
            Tap("Double", MainMenu, 0f, 3.5f, sm.gameObject, "gotoDouble");
            Tap("Fifteens", MainMenu, 0f, 2f, sm.gameObject, "gotoCribbage");
            Tap("Options", MainMenu, 0f, -8.5f, sm.gameObject, "gotoOptions");
            OptionsMenu = Obj("Options Screen", null, 12.11f, MenuY).transform;
            sm.optionsMenu = OptionsMenu.gameObject;
            Text("Title", OptionsMenu, 0f, 8.5f, "OPTIONS");
            Tap("Back", OptionsMenu, 0f, -8.5f, sm.gameObject, "returnFromOptions");
            SeededMenu = Obj("Seeded Screen", null, -12.11f, MenuY).transform;
            sm.seededMenu = SeededMenu.gameObject;
        }

        /// <summary>
        /// A line is a text with a note 0.7 below it, both TimedObjects; the manager is the target
        /// of the line's named aux function, when one is given.
        /// </summary>
        static TimedObject Line(string name, Transform parent, float y, SiegeManager sm, string auxFunction = null)
        {
            var line = Text(name, parent, 0f, y).gameObject.AddComponent<TimedObject>();
            line.auxObject = Text(name + " Note", parent, 0f, y - 0.7f).gameObject.AddComponent<TimedObject>();
            line.auxFunctionTarget = sm.gameObject;
            line.auxFunction = auxFunction;
            return line;
        }

        static void BuildGameOver(SiegeManager sm)
        {
            // Game over lives on the table at z -5, in front of the table's cards.
            Transform over = Obj("Game Over", Table, 0f, 0f, -5f).transform;
            var manager = sm.gameOverManager = over.gameObject.AddComponent<GameOverManager>();
            // The fade shade sits at z 0 inside the game-over object, and its collider catches
            // taps meant for the table.
            manager.fadeUpBG = Shade(over, 0f);
            manager.text = over.gameObject.AddComponent<TimedObjectShower>();
            TimedObject style = Line("Result", over, 5f, sm);
            TimedObject score = Line("Final", over, 3f, sm, "addClearBonusToMultiplier");
            TimedObject time = Line("Time", over, 1f, sm);
            TimedObject clears = Line("Clears", over, -1f, sm, "incrementLifetimeClears");
            Button tryAgain = Tap("Try Again", over, 0f, -4f, sm.gameObject, "tryAgain");
            // Try Again is pulled 0.5 toward the camera so its collider lies in front of the
            // shade's, which would otherwise take the tap.
            tryAgain.transform.localPosition += new Vector3(0f, 0f, -0.5f);
            sm.tryAgainButton = tryAgain.gameObject.AddComponent<TextMeshPro>();
            sm.tryAgainButton.text = "Try Again";
            // The shower holds five objects in order: result, final, time, clears and Try Again;
            // the fields below point at the first four texts.
            manager.text.objects = new[] { style, score, time, clears, tryAgain.gameObject.AddComponent<TimedObject>() };
            sm.GO_gameStyleText = style.GetComponent<TextMeshPro>();
            sm.GO_scoreText = score.GetComponent<TextMeshPro>();
            sm.GO_timeText = time.GetComponent<TextMeshPro>();
            sm.GO_totalClearText = clears.GetComponent<TextMeshPro>();
            // Every line and its note start hidden; the ?. skips Try Again's TimedObject, which
            // has no note.
            foreach (TimedObject line in manager.text.objects)
            {
                line.gameObject.SetActive(false);
                line.auxObject?.gameObject.SetActive(false);
            }
        }

        // A full-screen shade: its collider catches the taps meant for what lies behind it.
        static tk2dSprite Shade(Transform parent, float z)
        {
            // The sprite is placed first and then moved to the given z; the 12 by 21 collider
            // spans the whole shade.
            tk2dSprite shade = Sprite("Shade", parent, 0f, 0f);
            shade.transform.localPosition = new Vector3(0f, 0f, z);
            shade.gameObject.AddComponent<BoxCollider>().size = new Vector3(12f, 21f, 1f);
            return shade;
        }

        static void BuildPauseMenu(SiegeManager sm)
        {
            // The pause menu is a child of the table, with its shade at z -5 and its content at
            // -6, so the items lie in front of the shade that blocks the table.
            var pause = sm.pauseMenuManager = Add<PauseMenuManager>("Pause", Table);
            pause.manager = sm;
            pause.hideCurve = Curve();
            pause.fadeUp = Shade(pause.transform, -5f);
            pause.content = Obj("Pause Menu", pause.transform, 0f, 0f, -6f);
            // Resume calls hide on the pause object itself, while Restart, Main Menu and
            // Achievements call methods on the manager.
            pause.menuItems = new[]
            {
                Tap("Resume", pause.content.transform, 0f, 3f, pause.gameObject, "hide").gameObject,
                Tap("Restart", pause.content.transform, 0f, 1f, sm.gameObject, "tryAgain").gameObject,
                Tap("Main Menu", pause.content.transform, 0f, -1f, sm.gameObject, "moveCameraUp").gameObject,
                Tap("Achievements", pause.content.transform, 0f, -3f, sm.gameObject, "showAchievementsFromPause").gameObject
            };
            // The positions array is only sized to match the four items here, so each entry starts
            // as zero.
            pause.menuPositions = new Vector3[pause.menuItems.Length];
        }

        /// <summary>
        /// A step with no target gets a "Got It" button that calls the method on the step itself
        /// (doComplete by default); with a target it gets "Next", which calls the method on that
        /// target. The panel sits at z -8 and starts hidden.
        /// </summary>
        static TutorialStep Tutorial(string name, string text, GameObject target = null, string method = "doComplete", Transform parent = null)
        {
            var step = Add<TutorialStep>(name, parent ?? Table, 0f, 0f);
            step.panel = Obj(name + " Panel", step.transform, 0f, 0f, -8f);
            Text("Tip", step.panel.transform, 0f, 1f, text);
            Tap(target == null ? "Got It" : "Next", step.panel.transform, 0f, -2f, target ?? step.gameObject, method);
            step.panel.SetActive(false);
            return step;
        }

        static void BuildTutorials(SiegeManager sm)
        {
            sm.tutorialCards = Tutorial("Tutorial Cards", "Tap cards from at least two rows to make a poker hand, then Cash In to score it. Hand List shows the hands.");
            sm.tutorialTryIt = Tutorial("Tutorial Try It", "Now try it: make a hand from the top cards.");
            sm.tutorialBonus = Tutorial("Tutorial Bonus", "Hands with a card of the bonus suit score double.");
            sm.tutorialTrash = Tutorial("Tutorial Trash", "Select one card and tap Trash to discard it. You get a trash back for every hand you cash in (two at most).");
            sm.tutorialTrashPost = Tutorial("Tutorial Trash Post", "Trashed! Scoring a hand refills your trashes.");
            sm.tutorialPilesClear = Tutorial("Tutorial Piles Clear", "Clearing a pile scores a bonus: the higher the row, the bigger the bonus.");
            sm.tutorialCribbage = Tutorial("Tutorial Fifteens", "Fifteens: any cards that add up to 15 make a hand.");
            sm.tutorialComplete = Tutorial("Tutorial Complete", "You're ready. Good luck!");
            // Only this step hangs under the main menu, so MainMenu must already be built; all the
            // others default to the table.
            sm.tutorialGrit = Tutorial("Tutorial Grit", "True Grit unlocked: Vegas rules with a bank you can't reset.", parent: MainMenu);
            // Its Next button calls showTutorialVegasOverviewCard2 on the manager instead of
            // completing the step.
            sm.tutorialVegasOverview = Tutorial("Tutorial Vegas", "Vegas: place a bet, clear rows to raise your multiplier, and only bonus-suit hands pay.",
                sm.gameObject, "showTutorialVegasOverviewCard2");
            sm.tutorialVegasOverviewCard2 = Tutorial("Tutorial Vegas Bet", "Your bet is placed. Good luck!");
            sm.tutorialVegasHandRequirement = Tutorial("Tutorial Vegas Hands", "In Vegas a hand pays only when it holds the bonus suit.");
            sm.tutorialVegasJackpot = Tutorial("Tutorial Jackpot", "Clearing rows adds to your multiplier; the final score is multiplied by it.");
            sm.tutorialVegasOverview2 = Tutorial("Tutorial Vegas Bets", "Raise your bet for a bigger clear bonus.");
            sm.tutorialVegasZero = Tutorial("Tutorial Below Zero", "Your bank is below zero. Bet carefully!");
            sm.tutorialInsta = Tutorial("Tutorial Insta", "Instant Tournaments: everyone plays the same deal. Hands of four or more cards in a row build a streak multiplier.");
            sm.tutorial5CardBonus = Tutorial("Tutorial 5 Card Bonus", "Hands of four or more cards multiply by your streak.");
        }

        static void BuildAchievements(SiegeManager sm)
        {
            // The handler hangs under the camera, so its panel and notice move with the view.
            var handler = sm.achievements = Add<AchievementHandler>("Achievements List", CameraObject.transform);
            handler.achievements = System.Array.ConvertAll(AchievementIds, id => new Achievement { appleID = id, title = id });
            handler.list = Obj("Achievements Panel", handler.transform, 0f, 0f, 1f);
            // The shade is at z 0.5 inside the panel, which itself sits at z 1; the panel holds
            // the list text and a Close button that calls hide on the handler, and it starts
            // hidden.
            Shade(handler.list.transform, 0.5f);
            handler.listText = Text("Achievements", handler.list.transform, 0f, 2f);
            Tap("Close", handler.list.transform, 0f, -8.5f, handler.gameObject, "hide");
            handler.list.SetActive(false);
            handler.notice = Text("Notice", CameraObject.transform, 0f, -9.5f);
        }

        static void BuildBackground(SiegeManager sm)
        {
            // The pattern sprite is made without a parent and moved under the background once that
            // exists, where it becomes the template.
            var pattern = Sprite("Pattern", null);
            GameObject tile = StandIns.Engine.NewAsset("PatternSprite");
            tile.AddComponent<tk2dSprite>();
            tile.AddComponent<MeshRenderer>();
            // The tile is registered as a resource under "Prefabs/PatternSprite", so code that
            // asks for that resource gets a tile with a sprite and a renderer.
            StandIns.Engine.AddResource("Prefabs/PatternSprite", tile);

            // The background sits at y 9.5, and its three anchors mark the corners 6 to each side
            // and 12 up and down from it.
            var background = Add<BGPatternBuilder>("Background", null, 0f, 9.5f);
            sm.background = background.gameObject;
            pattern.transform.SetParent(background.transform);
            background.templateSprite = pattern;
            background.invertableShader = new Material();
            background.Anchor_UL = Obj("Upper Left", background.transform, -6f, 12f).transform;
            background.Anchor_UR = Obj("Upper Right", background.transform, 6f, 12f).transform;
            background.Anchor_LL = Obj("Lower Left", background.transform, -6f, -12f).transform;

            var falling = sm.fallingCardManager = Add<FallingCardManager>("Falling Cards");
            falling.manager = sm;
            falling.delay = 0.25f;
            GameObject fallingCard = CardPrefab("Falling Card");
            // The falling card reuses the card prefab's seven sprites and adds a FallingCard to
            // it.
            falling.fallingCardPrefab = fallingCard.AddComponent<FallingCard>();
            // The start and end points are 11 above and below the menu height, and no field refers
            // to them, only their tags.
            Obj("Fall Start", null, 0f, MenuY + 11f).tag = "FallingCardStart";
            Obj("Fall End", null, 0f, MenuY - 11f).tag = "FallingCardEnd";
            falling.leftScreenBound = Obj("Left Screen Bound", null, -5.6f, MenuY).transform;
        }
    }
}
