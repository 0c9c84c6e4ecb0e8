// Builds the game's scene in code, as the Unity scene and prefabs would hold it: the real scripts with the inspector
// values they read. Art is a blank placeholder: plain materials and empty sprites.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Objects are made by the small helpers at the bottom (Obj, Add, UI, Trigger); everything else
/// only sets public fields, the way inspector values would be filled.
/// </summary>
public static class GameScene
{
    /// <summary>The ball's distance from the tube's axis (GameController.radiousParent).</summary>
    public const float Radius = 2.5f;
    /// <summary>
    /// The z spacing of successive chunks: Level_Manager adds it to its last z on each activation,
    /// so with the manager at the origin the first three chunks sit at z 12, 24 and 36.
    /// </summary>
    public const float ChunkDistance = 12;

    /// <summary>
    /// One material is shared by every obstacle part through sharedMaterial.
    /// </summary>
    private static readonly Material partMat = new Material { name = "Obstacle" };

    /// <summary>Builds every object of the scene, before SceneLoop.Load; returns the Ui_Manager.</summary>
    public static Ui_Manager Build()
    {
        // The tag matters: Level_Manager's Awake finds the controller by
        // FindWithTag("GameController"), and does the same for "Ui_Manager".
        GameController controller = Add<GameController>("GameController", null, "GameController");
        controller.animationEase = Ease.OutQuad; controller.animationTime = 0.3f; controller.animationScale = 1.3f;
        controller.movementSpeedMin = 6; controller.movementSpeedMax = 12; controller.movementSpeedStep = 1; controller.movementSpeedSmallStep = 0.25f;
        // A drag of 10 px on the 1000 px touch panel turns the ball by 1 degree.
        controller.rotateSpeed = 6000; controller.smoothTime = 0.15f; controller.maxSteer = 10;
        // radiousParent equals Radius, the same offset the ball prefab and every ring position
        // use.
        controller.radious = 0.5f; controller.radiousParent = Radius; controller.colorChangeTime = 0.3f;

        ColorManager colors = Add<ColorManager>("ColorManager", null, "ColorManager");
        // Four colours; colorString is the name Screen prints for the ball.
        colors.customColors = new[] { Colour("Red", 1, 0, 0), Colour("Blue", 0, 0, 1), Colour("Green", 0, 1, 0), Colour("Yellow", 1, 1, 0) };

        Audio_Manager audio = Add<Audio_Manager>("Audio_Manager");
        audio.backgroundMusicVolume = 0.6f;
        // Every public AudioSource field of Audio_Manager gets its own child source named after
        // the field, including the two music sources that MusicHeard reads.
        foreach (FieldInfo f in typeof(Audio_Manager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
        {
            f.SetValue(audio, Add<AudioSource>(f.Name, audio.transform));
        }

        Particles_Manager particles = Add<Particles_Manager>("Particles_Manager", null, "Particles_Manager");
        particles.consumableParticle = Add<ParticleSystem>("CoinParticle", particles.transform);

        // The camera object carries FollowMovement and is tagged for it.
        FollowMovement follow = Add<FollowMovement>("Main Camera", null, "FollowMovement");
        follow.transform.position = new Vector3(0, 1, -6);
        // Behind the ball: hides the coins it missed.
        Trigger("DeActivator", follow.transform, 2, new Vector3(10, 10, 1)).tag = "DeActivator";

        PackagesManager packages = Add<PackagesManager>("PackagesManager");
        packages.whichStore = App_Stores.Google;
        packages.GoogleUrlRate = "market://details?id=com.samplegamestudio.game";
        packages.IOSUrlRate = "itms-apps://itunes.apple.com/app/id000000000";
        packages.AmazonUrlRate = "amzn://apps/android?p=com.samplegamestudio.game";

        // One prefab serves all three shop entries; they differ only in name, status, price and
        // sprite.
        GameObject ball = BallPrefab();
        PlayerPrefs_Players players = Add<PlayerPrefs_Players>("PlayerPrefs_Players");
        // The first entry is unlocked at price 0; the others are locked at 50 and 100 coins.
        players.Players_SetUp = new[] { Ball("Ball", "unlocked", 0, ball), Ball("Cube", "locked", 50, ball), Ball("Star", "locked", 100, ball) };

        Ui_Manager ui = Add<Ui_Manager>("Ui_Manager", null, "Ui_Manager");
        // The service managers are children of the Ui_Manager object.
        Transform services = ui.transform;
        ui.chartboost_Manager = Add<Chartboost_Manager>("Chartboost", services);
        ui.unityAds_Manager = Add<UnityAds_Manager>("UnityAds", services);
        ui.admob_Manager = Add<Admob_Manager>("AdMob", services);
        // All three ad managers report fill from the start.
        ui.chartboost_Manager.hasFill = ui.unityAds_Manager.hasFill = ui.admob_Manager.hasFill = true;
        ui.inAppManager = Add<InAppManager>("InAppManager", services);
        ui.alManager = Add<ALManager>("ALManager", services);
        ui.shareManager = Add<ShareManager>("ShareManager", services);
        ui.level_Manager = Level();
        ui.followMovement = follow;
        ui.playerPrefs_Players = players;
        ui.audio_Manager = audio;
        ui.packagesManager = packages;
        ui.colorManager = colors;
        ui.gameBaseMaterial = new Material { name = "GameBase" };
        ui.shopBaseMaterial = new Material { name = "ShopBase" };
        // Canvas fills every Gui field of the Ui_Manager, including shop_Gui with the templates,
        // before SetUpShop runs on them.
        Canvas(ui);
        ui.SetUpShop();
        return ui;
    }

    private static void Canvas(Ui_Manager ui)
    {
        // UI gives every object a RectTransform first, including the canvas root.
        Transform canvas = UI("Canvas", null).transform;

        // Made before any panel, so every panel created later is a later sibling and draws over
        // it.
        GameObject touch = UI("TouchPanel", canvas, typeof(InputManager));
        ((RectTransform)touch.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 600);
        ((RectTransform)touch.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000);
        ui.inputManager = touch.GetComponent<InputManager>();
        // touchPanel is set in the initializer, and Panel fills only null fields, so it keeps this
        // object.
        ui.main_Gui = Panel(new Main_Gui { touchPanel = touch }, canvas);

        ui.settings_Gui = Panel(new Settings_Gui(), canvas);
        ui.game_Gui = Panel(new Game_Gui { rateScore = 5 }, canvas);
        // Renamed after Panel named it after its field, so Screen and press see the new name.
        ui.game_Gui.bar.name = "ReviveBar";
        ui.pause_Gui = Panel(new Pause_Gui(), canvas);
        ui.gameOver_Gui = Panel(new GameOver_Gui(), canvas);
        // Same renaming for the game-over record image.
        ui.gameOver_Gui.highscoreImage.name = "RecordBadge";
        ui.tutorial_Gui = Panel(new Tutorial_Gui(), canvas);
        // Off from the start, so Screen does not list it until the game turns it on.
        ui.tutorial_Gui.thisPanel.SetActive(false);
        ui.animation_Gui = Panel(new Animation_Gui(), canvas);
        ui.loading_Gui = Panel(new Loading_Gui { Loading_Delay = 1 }, canvas);
        // Full-screen backgrounds: these screens take the touches, even while faded out.
        foreach (GameObject screen in new[] { ui.settings_Gui.thisPanel, ui.pause_Gui.thisPanel, ui.gameOver_Gui.thisPanel, ui.animation_Gui.thisPanel, ui.loading_Gui.thisPanel })
        {
            // Commands.TouchPanel looks for exactly this: a shown Image with a CanvasGroup and no
            // Button. The main, game and tutorial panels get no Image, so touches reach the panel
            // while they show; the shop panel is created with the same pair below.
            screen.AddComponent<Image>();
        }

        // The shop: the preview of the selected ball, and the templates SetUpShop copies into the scroll view.
        ShopMovement preview = Add<ShopMovement>("ShopPreview");
        // Placed far to the side, at x 100, away from the tube.
        preview.transform.position = new Vector3(100, 0, 0);
        preview.mesh = Obj("ShopMesh", preview.transform);
        preview.fixedMesh = Obj("ShopFixedMesh", preview.transform).transform;
        preview.shadow = Obj("ShopShadow", preview.transform).transform;
        preview.thisParticle = Add<ParticleSystem>("ShopParticle", preview.transform).transform;
        preview.movementSpeed = 5; preview.radious = 0.5f; preview.targetX = 1; preview.targetTime = 1; preview.ease = Ease.Linear;

        // shopMesh is set to the preview's mesh here, so Panel leaves it alone.
        Shop_Gui shop = new Shop_Gui { shopMesh = preview.mesh, rewardSocialMedia = 25, failBuyStart = Color.white, failBuyTarget = new Color(1, 0, 0) };
        // With both a CanvasGroup and an Image, the shop panel counts as a covering screen too.
        GameObject shopPanel = UI("Shop_Gui", canvas, typeof(CanvasGroup), typeof(Image));
        // The scroll view is 900 × 1000, centred on the shop panel.
        shop.scrollView = Rect(UI("ScrollView", shopPanel.transform), 0, 0, 900, 1000);
        // Only this first template gets content: the ball image, the Selected/Check marker and the
        // Lock with its coin and price text.
        GameObject template = UI("btn1_Row1", shop.scrollView, typeof(Button), typeof(Image));
        UI("Ball", template.transform, typeof(Image));
        UI("Check", UI("Selected", template.transform).transform);
        Transform lockTR = UI("Lock", template.transform, typeof(Image)).transform;
        UI("Coin", lockTR);
        UI("Price", lockTR, typeof(Text));
        // Template grid: columns 300 px apart at x -300, 0 and 300, and rows 300 px apart at y
        // -200 and -500; the other three templates have no children.
        shop.btn1_Row1 = Rect(template, -300, -200, 250, 250);
        shop.btn2_Row1 = Rect(UI("btn2_Row1", shop.scrollView), 0, -200, 250, 250);
        shop.btn3_Row1 = Rect(UI("btn3_Row1", shop.scrollView), 300, -200, 250, 250);
        shop.btn1_Row2 = Rect(UI("btn1_Row2", shop.scrollView), -300, -500, 250, 250);
        // This overload reuses the shop panel built above instead of making a new one.
        ui.shop_Gui = Panel(shop, shopPanel);
    }

    // A panel with a CanvasGroup; each of the Gui's empty fields gets its object, named after the field.
    private static T Panel<T>(T gui, Transform canvas) => Panel(gui, UI(typeof(T).Name, canvas, typeof(CanvasGroup)));

    /// <summary>
    /// Fills only fields that are null; value-type fields such as ints and colours box to non-null
    /// and are skipped, as is the ShopButtons list, which starts non-null.
    /// </summary>
    private static T Panel<T>(T gui, GameObject panel)
    {
        foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.GetValue(gui) == null))
        {
            Type type = f.FieldType;
            // Each Button also gets its own CanvasGroup; the Button check in TouchPanel keeps
            // these from counting as covering screens.
            object value = f.Name == "thisPanel"              ? panel
                         : type == typeof(CanvasGroup)         ? panel.GetComponent<CanvasGroup>()
                         : type == typeof(Button)              ? UI(f.Name, panel.transform, typeof(Button), typeof(Image), typeof(CanvasGroup)).GetComponent<Button>()
                         : type == typeof(Toggle)              ? UI(f.Name, panel.transform, typeof(Toggle), typeof(Image)).GetComponent<Toggle>()
                         : type == typeof(Text)                ? UI(f.Name, panel.transform, typeof(Text)).GetComponent<Text>()
                         : type == typeof(GameObject)          ? UI(f.Name, panel.transform)
                         : type == typeof(Sprite)              ? new Sprite { name = f.Name }
                         : null;
            // A panel's CanvasGroup field can only be filled because both creators of panels add a
            // CanvasGroup to the panel object.
            f.SetValue(gui, value);
        }
        return gui;
    }

    // The ball prefab: the root on the tube's axis, the ball radiousParent below it. Prefabs are kept off, out of the scene.
    private static GameObject BallPrefab()
    {
        // The Player tag is set on the prefab root.
        GameObject ball = Obj("Ball", null, "Player");
        // Kept inactive so the prefab itself never runs or shows.
        ball.SetActive(false);
        PlayerMovement movement = ball.AddComponent<PlayerMovement>();
        ball.AddComponent<Rigidbody>();
        SphereCollider sphere = ball.AddComponent<SphereCollider>();
        // The root sits on the tube's axis and the collider sits Radius below it, so turning the
        // root swings the collider round the tube with the mesh.
        sphere.center = new Vector3(0, -Radius, 0);
        sphere.radius = 0.5f;
        movement.playerMat = new Material { name = "Player" };
        movement.torusMat = new Material { name = "Torus" };
        movement.mesh = Obj("Mesh", ball.transform, null, new Vector3(0, -Radius, 0));
        movement.mesh.AddComponent<MeshRenderer>().sharedMaterial = movement.playerMat;
        // The shadow sits 0.45 below the ball's centre, just under its 0.5 radius.
        movement.shadow = Obj("Shadow", ball.transform, null, new Vector3(0, -Radius - 0.45f, 0));
        movement.fixedMesh = Obj("FixedMesh", ball.transform, null, new Vector3(0, -Radius, 0)).transform;
        movement.trailParticle = Add<ParticleSystem>("Trail", ball.transform);
        movement.DeathParticles = new[] { Add<ParticleSystem>("Death", ball.transform) };
        // Both particle systems sit at the ball's position, not at the root.
        movement.trailParticle.transform.localPosition = movement.DeathParticles[0].transform.localPosition = new Vector3(0, -Radius, 0);
        return ball;
    }

    /// <summary>
    /// Each entry's shop sprite is an empty sprite named after the entry.
    /// </summary>
    private static PlayersSetUp Ball(string columnName, string status, int price, GameObject prefab) =>
        new PlayersSetUp { columnName = columnName, status = status, price = price, player = prefab, shopSprite = new Sprite { name = columnName }, outlineWidth = 0.05f };

    private static Level_Manager Level()
    {
        Level_Manager level = Add<Level_Manager>("Level_Manager", null, "Level_Manager");
        level.distance = ChunkDistance;
        // Three chunks are placed ahead each time Level_Manager fills the level.
        level.chunksAhead = 3;

        Obstacle plain = Chunk("Plain", Ring(3));
        GameObject pickup = Trigger("ColorChanger", plain.transform, 0, new Vector3(0.8f, 0.8f, 0.2f));
        // The colour pickup sits at angle 0, the bottom, half a chunk before the ring.
        pickup.transform.localPosition = OnRing(0, -6);
        ColorChanger changer = pickup.AddComponent<ColorChanger>();
        changer.thisMesh = pickup.AddComponent<MeshRenderer>();
        changer.thisMesh.sharedMaterial = new Material { name = "ColorChanger" };
        changer.thisParticle = Add<ParticleSystem>("Particle", pickup.transform);
        // A second coin, at the top (180°), in addition to the one Chunk adds at the bottom.
        Coin(plain.transform, 180, -3);

        Obstacle rotate = Chunk("Rotate", Ring(3));
        Effect_Rotate spin = rotate.gameObject.AddComponent<Effect_Rotate>();
        spin.canInverseSpeed = spin.increaseSpeedPerScore = true;

        // Three slabs across the tube that scroll left and wrap without a gap, then slide apart to close.
        Obstacle move = Chunk("Move", Ring(0));
        Effect_Move scroll = move.gameObject.AddComponent<Effect_Move>();
        // Ring(0) adds no parts, so the ring holds only the three slabs, at x -4, 0 and 4.
        scroll.transforms = new[] { -4f, 0, 4 }.Select(x => Part(move.transform.GetChild(0), "Slab", 0, 0, x)).ToArray();
        // The pool spans 7 - (-5) = 12, exactly three slabs 4 apart, which is why they wrap
        // without a gap.
        scroll.minSpeed = 1; scroll.maxSpeed = 2; scroll.poolFromX = -5; scroll.poolToX = 7;
        move.customAnimation = true;
        move.customAnimationTransforms = scroll.transforms;

        // Level_Manager does not queue this chunk for a colour pass, since it is passed through
        // its gap.
        Obstacle gap = Chunk("Gap", Ring(0));
        gap.dontIncludePlayerColor = true;
        Part(gap.transform.GetChild(0), "Part", 120, 120);
        // Parts centred at 120° and 240°, each 120° wide, cover 60°–300°, leaving the opening from
        // 300° through 0° to 60° round the bottom where the ball starts.
        Part(gap.transform.GetChild(0), "Part", 240, 120);

        // Six parts in three named groups, turning back and forth.
        Obstacle locks = Chunk("Lock", Ring(0));
        // i % 3 pairs opposite parts: Group0 at 0° and 180°, Group1 at 60° and 240°, Group2 at
        // 120° and 300°.
        for (int i = 0; i < 6; i++) Part(locks.transform.GetChild(0), "Group" + i % 3, i * 60, 60);
        locks.simpleRenderers = false;
        Effect_RotateLock turn = locks.gameObject.AddComponent<Effect_RotateLock>();
        // One lock group turns the whole ring, 60° at a time.
        turn.lockGroups = new[] { new Effect_RotateLock.LockGroup { transform = locks.transform.GetChild(0), degrees = 60 } };

        Obstacle wrap = Chunk("Wrap", Ring(3));
        Effect_RotateWrap rock = wrap.gameObject.AddComponent<Effect_RotateWrap>();
        // The wrap effect rocks the ring, the chunk's first child.
        rock.rotateTR = wrap.transform.GetChild(0);
        rock.degrees = 45; rock.ease = Ease.Linear;

        Obstacle still = Chunk("Still", Ring(3));
        still.dontAnimate = true;

        // This order is the cycle Level_Manager's nextChunk steps through, wrapping after Still.
        level.chunks = new[] { plain, rotate, move, gap, locks, wrap, still };
        foreach (Obstacle chunk in level.chunks)
        {
            // As in the editor: the references are filled while the chunk is on; pooled chunks start off.
            chunk.Setup();
            // Setup runs before the chunk is turned off, so it sees the chunk while it is still
            // active.
            chunk.gameObject.SetActive(false);
        }
        return level;
    }

    /// <summary>
    /// Ring(n) returns a builder that adds n parts, each 360/n degrees wide; Ring(3) gives centres
    /// 0°, 120° and 240°, each 120° wide.
    /// </summary>
    private static Func<Transform, int> Ring(int parts) => ring =>
    {
        for (int i = 0; i < parts; i++) Part(ring, "Part", i * 360f / parts, 360f / parts);
        return parts;
    };

    // A chunk: the ring (first child), the activation trigger just past it, the deactivation trigger further on, a coin.
    private static Obstacle Chunk(string name, Func<Transform, int> ring)
    {
        // The renderer, collider and animation arrays are set to empty arrays below, not left
        // null.
        Obstacle chunk = Add<Obstacle>(name);
        chunk.meshRenderers = new MeshRenderer[0];
        chunk.groupRenderers = new Obstacle.GroupRenderers[0];
        chunk.ObstaclesCollider = new Collider[0];
        chunk.customAnimationTransforms = new Transform[0];
        chunk.outlineWidth = 0.05f;
        // The ring must be the first child: Screen, the wrap effect and the lock groups all take
        // GetChild(0).
        ring(Obj("Ring", chunk.transform).transform);
        // The triggers span the tube, 12 × 12, at z 1 and z 3 relative to the chunk.
        Trigger("ChunkActivation", chunk.transform, 1, new Vector3(12, 12, 0.2f)).AddComponent<ChunkActivation>();
        Trigger("ChunkDeActivation", chunk.transform, 3, new Vector3(12, 12, 0.2f)).AddComponent<ChunkDeActivation>();
        // This coin is the fourth child (index 3), where Screen starts listing pickups.
        Coin(chunk.transform, 0, -3);
        return chunk;
    }

    // A ring part centred at angle degrees round the axis, spanning arc degrees; or, with arc 0, a slab across the tube at x.
    private static Transform Part(Transform ring, string name, float angle, float arc, float x = 0)
    {
        // The part starts on the ring at its angle and at z 0 relative to the ring.
        GameObject part = Obj(name, ring, "Obstacle", OnRing(angle, 0));
        part.transform.localRotation = Quaternion.Euler(0, 0, angle);
        part.AddComponent<MeshRenderer>().sharedMaterial = partMat;
        BoxCollider box = part.AddComponent<BoxCollider>();
        box.isTrigger = true;
        float half = arc * Mathf.Deg2Rad / 2;
        // For arc 120: half is 60°, so the width is 2 × 2.5 × sin 60° ≈ 4.33 (the chord) and the
        // height is 2 × 2.5 × (1 − cos 60°) + 1 = 3.5; a slab is a flat 4 × 8 box.
        box.size = arc > 0 ? new Vector3(2 * Radius * MathF.Sin(half), 2 * Radius * (1 - MathF.Cos(half)) + 1, 0.4f) : new Vector3(4, 8, 0.4f);
        // A slab's position overrides the ring position, putting it on the axis at its x.
        if (arc == 0) part.transform.localPosition = new Vector3(x, 0, 0);
        return part.transform;
    }

    private static void Coin(Transform chunk, float angle, float z)
    {
        GameObject coin = Trigger("Coin", chunk, 0, new Vector3(0.6f, 0.6f, 0.2f));
        // Screen prints objects with this tag as "coin".
        coin.tag = "Consumable";
        coin.transform.localPosition = OnRing(angle, z);
        coin.AddComponent<Consumable>();
        Obj("Model", coin.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Coin" };
        Obj("ParticlePoint", coin.transform);
    }

    private static GameObject Trigger(string name, Transform parent, float z, Vector3 size)
    {
        // A trigger sits on its parent's axis at that local z.
        GameObject go = Obj(name, parent, null, new Vector3(0, 0, z));
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return go;
    }

    /// <summary>
    /// Swings (0, -2.5, 0) round the z axis: angle 0 gives the bottom, (0, -2.5), and 90 gives
    /// (2.5, 0), which Commands.Angle reads back as 90.
    /// </summary>
    private static Vector3 OnRing(float angle, float z) => Quaternion.Euler(0, 0, angle) * new Vector3(0, -Radius, 0) + new Vector3(0, 0, z);

    /// <summary>
    /// The gradient colour is the same colour at half alpha.
    /// </summary>
    private static CustomColor Colour(string name, float r, float g, float b) =>
        new CustomColor { colorString = name, colorValue = new Color(r, g, b), colorValue_Gradient = new Color(r, g, b, 0.5f) };

    /// <summary>
    /// The tag is set before parenting, and SetParent with false keeps local values, so position is
    /// always relative to the parent, or the world when the parent is null.
    /// </summary>
    private static GameObject Obj(string name, Transform parent, string tag = null, Vector3 position = default)
    {
        GameObject go = new GameObject(name);
        if (tag != null) go.tag = tag;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    private static T Add<T>(string name, Transform parent = null, string tag = null) where T : Component =>
        Obj(name, parent, tag).AddComponent<T>();

    private static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // The RectTransform is listed first, so the object is created with it rather than with a
        // plain Transform.
        GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent, false);
        return go;
    }

    private static RectTransform Rect(GameObject go, float x, float y, float width, float height)
    {
        // Positions the rect by its centre relative to its parent, then sizes it along both axes.
        RectTransform rect = (RectTransform)go.transform;
        rect.localPosition = new Vector3(x, y, 0);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        return rect;
    }
}
