/*
 * Builds the mask game's scenes in code for a top-down 2D game. Register fills the static fields
 * with shared assets: player and spawn data, the inventory, a Yarn project read from dialogue.yarn
 * beside the executable, and one pickup asset per item. It also names the layers and registers a
 * builder for each scene, so it must run before any builder. Every builder calls Managers first
 * for that scene's dialogue stack and then adds a main camera. Cave wires the DialogueRunner's
 * events to player input, story scenes and the camera switch, so that dialogue drives what the
 * level shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AYellowpaper.SerializedCollections;
using Ibis.Audio;
using Ibis.Events;
using Ibis.Scenes;
using Ibis.UI;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Yarn.Unity;
using UI = UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The mask game's scenes as its scene files would hold them: Title, Intro, the Cave level and the
    /// two endings. Title keeps the audio and scene-transition systems across loads; every scene has
    /// its own inventory and dialogue managers, as those are per-scene singletons in the game's code.
    /// </summary>
    internal static class MaskScenes
    {
        internal const string FirstScene = "Title";
        /// <summary>
        /// Layer 10 is named directly in Register and has no constant.
        /// </summary>
        private const int ObstacleLayer = 8, PickupLayer = 11;

        /// <summary>
        /// These fields are set once in Register and read by every scene builder, so all scenes
        /// share the same asset instances.
        /// </summary>
        private static PlayerData playerData;
        private static PlayerSpawnData spawnData;
        private static Inventory inventory;
        private static YarnProject yarn;
        private static StoryScene storyScenePrefab;
        /// <summary>
        /// Items are keyed by the names listed in Register. Looking up any other name throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, PickupData> items = new();
        private static readonly SerializedDictionary<string, Sprite> maskSprites = new();

        internal static void Register()
        {
            playerData = Asset<PlayerData>("PlayerData");
            spawnData = Asset<PlayerSpawnData>("SpawnData");
            inventory = Asset<Inventory>("Inventory");
            // File.ReadAllText throws if dialogue.yarn is missing, which stops Register before any
            // scene is registered.
            yarn = Asset<YarnProject>("Dialogue", ("source", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dialogue.yarn"))));
            foreach (string name in new[] { "Ranejo1", "Ranejo2", "Meowl1", "Meowl2", "WaterMask", "JumpMask", "DarkMask" })
            {
                // A name that parses as a MaskType counts as a mask. Otherwise TryParse returns
                // false and leaves type at the enum's default.
                bool mask = Enum.TryParse(name, out MaskType type);
                // items.Count grows with each entry, so ids follow the array order: Ranejo1 is 1
                // and DarkMask is 7.
                items[name] = Asset<PickupData>(name, ("ItemId", items.Count + 1), ("ItemName", name), ("ItemIcon", Kit.Sprite(name)), ("IsMask", mask), ("MaskType", type));
                // The masks get a second sprite of their own, separate from the item icon, in a
                // dictionary that the bad ending and the player's mask both read.
                if (mask) maskSprites[name] = Kit.Sprite(name);
            }
            // The prefab's StoryScene is what Cave instantiates once for each story scene.
            storyScenePrefab = Host.Prefab("StoryScene", go => go.AddComponent<StoryScene>()).GetComponent<StoryScene>();
            Host.NameLayer(ObstacleLayer, "Obstacle");
            Host.NameLayer(10, "Interactable");
            Host.NameLayer(PickupLayer, "Pickup");
            Host.RegisterScene("Title", Title);
            Host.RegisterScene("Intro", Intro);
            Host.RegisterScene("Cave", Cave);
            // Both endings share one builder. The arguments pick the dialogue node, the music key
            // (one of those registered in Title) and whether the mask canvas is shown.
            Host.RegisterScene("GoodEnding", () => Ending("GoodEnding", "FinalBueno", false));
            Host.RegisterScene("BadEnding", () => Ending("BadEnding", "FinalMalo", true));
        }

        private static void Title()
        {
            Managers();
            MainCamera();
            Transform ui = Canvas("TitleCanvas");
            Text(ui, "TitleText", "Title");
            var title = Kit.Add<TitleController>(Kit.Obj("TitleController"), ("IntroScene", Kit.Scene("Intro")), ("PlayerData", playerData));
            UiButton(ui, "PlayButton", "Play", title.StartGame);
            UiButton(ui, "QuitButton", "Quit", title.QuitGame);

            // Persistent systems: Ibis audio, and the scene transition (capture image, load, hide).
            GameObject audio = Kit.Obj("AudioManager");
            // Each track is a 120 s silent clip that fades in and out over 1 s. Cave plays "Cueva"
            // and the endings pass "FinalBueno" or "FinalMalo".
            var music = new SerializedDictionary<string, MusicClipData>();
            foreach (string key in new[] { "Inicio", "Cueva", "FinalBueno", "FinalMalo" })
                music[key] = new MusicClipData { AudioClip = Kit.Clip(key, 120), FadeTime = true, FadeParams = new MusicClipData.FadeParameters { FadeInTime = 1, FadeOutTime = 1 } };
            // The Portal sound gets a random pitch between 0.9 and 1.1; Cave plays it from the
            // teleporter trigger.
            var sfx = new SerializedDictionary<string, SFXClipData>
            {
                ["Portal"] = new SFXClipData { AudioClip = Kit.Clip("Portal", 1), RandomPitch = true, PitchParams = new SFXClipData.PitchParameters { MinRange = 0.9f, MaxRange = 1.1f } },
            };
            // Each audio player sits on its own child of AudioManager with its own AudioSource.
            // The source is added before the player component, and only music players loop.
            T Player<T>(string name, bool loop) where T : AudioPlayer
            {
                GameObject go = Kit.Obj(name, audio.transform);
                go.AddComponent<AudioSource>().loop = loop;
                return go.AddComponent<T>();
            }
            var players = new Ibis.Audio.AudioManager.Players
            {
                MusicPlayerA = Player<MusicPlayer>("MusicPlayerA", true),
                MusicPlayerB = Player<MusicPlayer>("MusicPlayerB", true),
                SFXPlayer = Player<SFXPlayer>("SFXPlayer", false),
                NoPitchSFXPlayer = Player<SFXPlayer>("NoPitchSFXPlayer", false),
            };
            // The music volume in the config starts at 0.8.
            Kit.Add<Ibis.Audio.AudioManager>(audio, ("AudioPlayers", players), ("AudioList", Asset<AudioList>("AudioList", ("Music", music), ("SFX", sfx))),
                ("Settings", Asset<AudioConfig>("AudioConfig", ("MusicVolume", 0.8f))));

            GameObject systems = Kit.Obj("SceneSystems");
            Kit.Add<SceneTransitionController>(systems);
            Kit.Add<SceneLoader>(systems);
            var renderCam = Kit.Obj("RenderCam", systems.transform).AddComponent<Camera>();
            var image = Kit.Obj("ScreenCapture", Canvas("ScreenCanvas", systems.transform)).AddComponent<TweenPanel>();
            // The render camera and the captured-image panel are built on children of SceneSystems
            // and handed to ScreenRenderer. After a scene loads, the image is hidden after a 0.25
            // s delay.
            Kit.Add<ScreenRenderer>(systems, ("RenderCam", renderCam), ("RenderedImage", image), ("HideImageOnSceneLoaded", true), ("HideImageDelay", 0.25f));
        }

        private static void Intro()
        {
            DialogueRunner runner = Managers();
            MainCamera();
            var intro = Kit.Add<IntroController>(Kit.Obj("IntroController"), ("TargetScene", Kit.Scene("Cave")), ("DialogueNode", "Intro"));
            // When the runner finishes a node, IntroController is told which node ended.
            runner.onNodeComplete.AddListener(intro.OnNodeCompleted);
        }

        private static void Ending(string node, string music, bool bad)
        {
            Managers();
            MainCamera();
            if (bad)
            {
                Transform ui = Canvas("EndingCanvas");
                // The bad ending gets the same mask-sprite dictionary that Register filled.
                Kit.Add<BadEndingMask>(ui.gameObject, ("PlayerData", playerData), ("MaskImage", Image(ui, "MaskImage")), ("Masks", maskSprites));
            }
            Kit.Add<EndingController>(Kit.Obj("EndingController"), ("DialogueNode", node), ("MusicTrack", music));
        }

        /// <summary>
        /// The level. The player starts at (0,0) inside the CaveStart dialogue zone; Ranejo charms lie
        /// east at (3,0) and (6,0), the crafting table north of them at (5.5,3), the rocks (obstacle
        /// layer) at y=8 and the exit to the good ending at y=11. West: sign, NPCs, water mask and pool,
        /// door, button and moving block, Meowl feathers, teleporter.
        /// </summary>
        private static void Cave()
        {
            DialogueRunner runner = Managers();
            // The brain lets the Cinemachine cameras built later in Cave drive this camera.
            MainCamera().gameObject.AddComponent<CinemachineBrain>();

            GameObject player = Kit.Obj("Player", tag: "Player");
            player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            GameObject body = Kit.Obj("Sprite", player.transform);
            body.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Player");
            body.AddComponent<Animator>();
            GameObject pivot = Kit.Obj("HitboxPivot", player.transform);
            // Box turns the offset (0, 0.75) into world space through the pivot. The pivot sits at
            // the player's origin, so the hitbox trigger starts 0.75 above the player.
            var hitbox = Box("Hitbox", new Vector3(0, 0.75f), new Vector2(0.8f, 0.8f), true, pivot.transform).AddComponent<TopDownPlayerUseHitbox>();
            GameObject maskObject = Kit.Obj("Mask", player.transform);
            // The player's mask table starts with a "None" entry mapped to no sprite, followed by
            // every mask sprite.
            var masks = new SerializedDictionary<string, Sprite> { ["None"] = null };
            foreach (var pair in maskSprites) masks[pair.Key] = pair.Value;
            var playerMask = Kit.Add<PlayerMask>(maskObject, ("Mask", maskObject.AddComponent<SpriteRenderer>()), ("Masks", masks));
            var light = Kit.Obj("Light", player.transform).AddComponent<Light2D>();
            // The player's light starts switched off.
            light.enabled = false;
            // The obstacle mask is 1 << 8 = 256, so only the Obstacle layer counts as an obstacle.
            var topDown = Kit.Add<TopDownPlayer>(player, ("MoveSpeed", 4f), ("obstacleLayer", 1 << ObstacleLayer), ("PlayerData", playerData),
                ("spriteRenderer", body.GetComponent<SpriteRenderer>()), ("Hitbox", hitbox), ("HitboxPivot", pivot.transform), ("Light", light), ("PlayerMask", playerMask));
            var input = Kit.Add<TopDownPlayerInput>(player);
            // Player input is off for as long as a dialogue runs and comes back when it completes.
            runner.onDialogueStart.AddListener(() => input.SetInputEnabled(false));
            runner.onDialogueComplete.AddListener(() => input.SetInputEnabled(true));

            Transform hud = Canvas("HUD");
            GameObject meter = Kit.Obj("EssenceMeter", hud);
            // Each meter entry builds its sprites from a key, for example WaterMaskIcon and
            // WaterMaskBar.
            EssenceMeter.EssenceMeterData Meter(string key, Color color) => new() { Mask = Kit.Sprite(key + "Icon"), FillBar = Kit.Sprite(key + "Bar"), Color = color };
            Kit.Add<EssenceMeter>(meter, ("Mask", Image(meter.transform, "EssenceIcon")), ("FillBar", Image(meter.transform, "EssenceBar")), ("DefaultData", Meter("NoMask", Color.white)),
                ("EssenceData", Dict(("WaterMask", Meter("WaterMask", Color.cyan)), ("JumpMask", Meter("JumpMask", Color.green)), ("DarkMask", Meter("DarkMask", Color.magenta)))));

            // "Entrance" is both the spawn-point key here and the TargetSpawnPoint the exit below
            // passes on.
            var entrance = Kit.Obj("SpawnPoint/Entrance").AddComponent<PlayerSpawnPosition>();
            var spawn = Kit.Add<PlayerSpawnController>(Kit.Obj("SpawnController"), ("SpawnData", spawnData), ("DefaultSpawnPosition", entrance), ("SpawnPoints", Dict(("Entrance", entrance))));
            GameObject groupObject = Kit.Obj("TargetGroup");
            var group = groupObject.AddComponent<CinemachineTargetGroup>();
            // The player is the target group's first target, so the camera framing starts on the
            // player alone.
            group.Targets.Add(new CinemachineTargetGroup.Target { Object = player.transform });
            var groupController = Kit.Add<TargetGroupController>(groupObject, ("TargetGroup", group));
            var game = Kit.Add<GameManager>(Kit.Obj("GameManager"), ("GoodEndingScene", Kit.Scene("GoodEnding")), ("BadEndingScene", Kit.Scene("BadEnding")),
                ("Player", topDown), ("SpawnController", spawn), ("TargetGroupController", groupController));
            // The essence value passed to the event is ignored; running out always leads to the
            // bad ending.
            topDown.OnEssenceDepleted.AddListener(_ => game.BadEnding());
            Kit.Obj("CaveLight").AddComponent<CaveLightManager>();
            Kit.Obj("MaskManager").AddComponent<MaskManager>();
            GameObject musicObject = Kit.Obj("Music");
            var audio = musicObject.AddComponent<AudioProxy>();
            // With UseStart set, the cave music starts from this object's Start, using the key
            // registered in Title.
            Kit.Add<MonoEvent>(musicObject, ("UseStart", true)).OnStart.AddListener(() => audio.PlayMusic("Cueva"));

            // Each pick-up is a 0.6 trigger box on PickupLayer, tied to its item asset by name.
            foreach (var (item, x, y) in new[] { ("Ranejo1", 3f, 0f), ("Ranejo2", 6f, 0f), ("WaterMask", -4f, -2f), ("Meowl1", 0f, -7f), ("Meowl2", 3f, -7f) })
                Kit.Add<Pickup>(Box(item, new Vector3(x, y), new Vector2(0.6f, 0.6f), true, layer: PickupLayer), ("pickupData", items[item]));
            // The JumpMask needs both Ranejo charms and the DarkMask both Meowl feathers. The
            // success node names match the story scenes created below, so a successful craft
            // brings its scene up.
            var table = Kit.Add<CraftingTable>(Box("CraftingTable", new Vector3(5.5f, 3), new Vector2(2, 0.8f)), ("JumpMask", items["JumpMask"]), ("DarkMask", items["DarkMask"]),
                ("JumpMaskIngredients", new List<PickupData> { items["Ranejo1"], items["Ranejo2"] }), ("DarkMaskIngredients", new List<PickupData> { items["Meowl1"], items["Meowl2"] }),
                ("JumpMaskSuccessDialogue", "JumpMaskCrafted"), ("JumpMaskFailureDialogue", "JumpMaskMissing"),
                ("DarkMaskSuccessDialogue", "DarkMaskCrafted"), ("DarkMaskFailureDialogue", "DarkMaskMissing"));
            // TablePoint sits at the table's origin and is the point the CaveStart dialogue
            // frames.
            var tablePoint = Kit.Obj("TablePoint", table.transform).AddComponent<CameraTargetPoint>();
            Kit.Add<DialogueInteractable>(Box("Sign", new Vector3(-2, 0), Vector2.one * 0.8f), ("DialogueNode", "Sign"));
            // Each NPC idles at (x, y) and hides 3 units north of it. Its dialogue nodes are its
            // name plus Masked or Unmasked, so SpiritMasked matches a story scene below.
            NPC Npc(string name, float x, float y, MaskType mask) => Kit.Add<NPC>(Box(name, new Vector3(x, y), Vector2.one * 0.8f),
                ("IdlePosition", Kit.Obj(name + "/Idle", position: new Vector3(x, y)).transform), ("HidingPosition", Kit.Obj(name + "/Hide", position: new Vector3(x, y + 3)).transform),
                ("ExpectedMask", mask), ("MaskedDialogueNode", name + "Masked"), ("UnmaskedDialogueNode", name + "Unmasked"));
            NPC elder = Npc("Elder", -3, 3, MaskType.JumpMask), spirit = Npc("Spirit", -6, 3, MaskType.DarkMask);
            var npcs = Kit.Add<NPCGroup>(Kit.Obj("NPCs"), ("NPCList", new List<NPC> { elder, spirit }));
            Kit.Add<Water>(Box("Pool", new Vector3(-8, -2), new Vector2(2, 2), true), ("cooldown", 1f));
            Kit.Add<Door>(Box("Door", new Vector3(-2, -4), new Vector2(0.8f, 2)), ("neededObjects", new List<PickupData> { items["JumpMask"] }),
                ("SuccessDialogueNode", "DoorOpen"), ("FailureDialogueNode", "DoorLocked"));
            var block = Box("MovingBlock", new Vector3(-7, -6), Vector2.one).AddComponent<MovingBlock>();
            // Button here is the game's own type, since UnityEngine.UI is only reachable through
            // the UI alias. It sits at (-5, -4) and drives the block at (-7, -6).
            Kit.Add<Button>(Box("Button", new Vector3(-5, -4), Vector2.one * 0.6f), ("interactableObject", block));
            GameObject pad = Box("Teleporter", new Vector3(-9, 2), Vector2.one, true);
            // The exit is 5 units north of the pad, at (-9, 7).
            Kit.Add<Teleporter>(pad, ("exit", Kit.Obj("TeleporterExit", position: new Vector3(-9, 7))));
            Kit.Add<Trigger2DEvent>(pad, ("UseGlobalTag", true), ("GlobalTag", "Player")).OnTriggerEnterEvent.AddListener(() => audio.PlaySFX("Portal"));
            // The rocks are a solid box 8 wide, centred at x 5.5, so they span x 1.5 to 9.5 at y
            // 8.
            Box("Rocks", new Vector3(5.5f, 8), new Vector2(8, 0.5f), layer: ObstacleLayer);

            // Entering the start zone runs CaveStart once, framing the crafting table.
            GameObject zone = Box("CaveStartZone", Vector3.zero, new Vector2(3, 3), true);
            var trigger = Kit.Add<DialogueTrigger>(zone, ("DialogueNode", "CaveStart"), ("DialogueRunner", runner), ("TargetPoint", tablePoint));
            var onEnter = Kit.Add<Trigger2DAction>(zone, ("Tag", "Player")).OnTriggerEnterEvent;
            // Listeners run in the order added: the dialogue starts first, then the zone switches
            // itself off, so CaveStart runs only once.
            onEnter.AddListener(trigger.StartDialogue);
            onEnter.AddListener(() => zone.SetActive(false));
            // When the dialogue completes, the trigger's point is removed from the target group.
            runner.onDialogueComplete.AddListener(trigger.RemoveFromTargetGroup);

            // Story scenes switch on by node name (the Elder comes to the table; the spirits hide from the
            // dark mask until greeted wearing it); the camera switch frames the rocks on approach.
            GameObject cameras = Kit.Obj("Cameras");
            CinemachineCamera Cam(string name, Transform parent, Vector3 position)
            {
                var cam = Kit.Obj(name, parent, position).AddComponent<CinemachineCamera>();
                // Every camera made here gets the same priority of 10, and CameraSwitch decides
                // which one is live.
                cam.Priority = 10;
                return cam;
            }
            Cam("Player", cameras.transform, new Vector3(0, 0, -10));
            Cam("Rocks", cameras.transform, new Vector3(5.5f, 7, -10));
            var cameraSwitch = Kit.Add<CameraSwitch>(cameras, ("SwitchDefaultOnStart", true), ("DefaultKey", "Cameras/Player"));
            // FindTargets runs after both cameras exist under Cameras. The keys passed to Switch
            // join the parent's name and a camera's name, for example Cameras/Rocks.
            cameraSwitch.FindTargets();
            // The view trigger is 2.5 high centred at y 6.25, covering y 5 to 7.5, just below the
            // rocks at y 8.
            var view = Kit.Add<Trigger2DAction>(Box("RocksView", new Vector3(5.5f, 6.25f), new Vector2(8, 2.5f), true), ("Tag", "Player"));
            view.OnTriggerEnterEvent.AddListener(() => cameraSwitch.Switch("Cameras/Rocks"));
            view.OnTriggerExitEvent.AddListener(() => cameraSwitch.Switch("Cameras/Player"));

            GameObject story = Kit.Obj("Story");
            StoryScene Scene(string name)
            {
                // Each story scene is a copy of the prefab under Story, renamed to the dialogue
                // node that should show it.
                StoryScene scene = UnityEngine.Object.Instantiate(storyScenePrefab, story.transform);
                scene.name = name;
                return scene;
            }
            StoryScene crafted = Scene("JumpMaskCrafted"), dark = Scene("DarkMaskCrafted"), greeted = Scene("SpiritMasked");
            // The move target sits at world (3.5, 3), 2 units west of the table, and takes the
            // Elder there from its idle spot at (-3, 3).
            var elderToTable = Kit.Add<MoveTarget>(Kit.Obj("ElderToTable", crafted.transform, new Vector3(3.5f, 3)), ("Target", elder.transform));
            // Kit.Add finds the StoryScene already on the prefab copy and sets its fields rather
            // than adding a second one. The table camera is at (4.5, 3, -10).
            Kit.Add<StoryScene>(crafted.gameObject, ("UseCamera", true), ("Camera", Cam("TableCam", crafted.transform, new Vector3(4.5f, 3, -10))),
                ("MoveTargets", new List<MoveTarget> { elderToTable }));
            // The dark-mask scene hides every NPC, and the scene for greeting the spirit wearing
            // the mask returns them.
            dark.OnShow.AddListener(npcs.HideAll);
            greeted.OnShow.AddListener(npcs.ReturnAll);
            var storySwitch = Kit.Add<StorySceneSwitch>(story, ("StoryScenePrefab", storyScenePrefab));
            // FindTargets runs only after all three story scenes exist under Story.
            storySwitch.FindTargets();
            runner.onNodeStart.AddListener(storySwitch.Switch);
            runner.onDialogueComplete.AddListener(storySwitch.SwitchAllOff);
            // When any dialogue completes, every story scene is switched off and the camera goes
            // back to the player.
            runner.onDialogueComplete.AddListener(() => cameraSwitch.Switch("Cameras/Player"));

            GameObject exit = Box("ExitToFestival", new Vector3(5.5f, 11), new Vector2(8, 1), true);
            // Reaching the band at y 11 loads the good ending at the Entrance spawn point and
            // fades the music out.
            var change = Kit.Add<SceneChangeController>(exit, ("TargetScene", Kit.Scene("GoodEnding")), ("TargetSpawnPoint", "Entrance"), ("FadeMusicOnLoad", true));
            Kit.Add<Trigger2DAction>(exit, ("Tag", "Player")).OnTriggerEnterEvent.AddListener(change.GoToScene);
        }

        /// <summary>
        /// This scene's inventory and dialogue managers: a main runner over the yarn project, a
        /// MultiLinePresenter routing speakers to a narrator box or a named speech box, and a
        /// TextBoxSelector skinning the speech box from "tbox:" tags.
        /// </summary>
        private static DialogueRunner Managers()
        {
            // Each scene gets its own InventoryManager, but they all share the one Inventory
            // asset.
            Kit.Add<InventoryManager>(Kit.Obj("InventoryManager"), ("inventory", inventory));
            GameObject root = Kit.Obj("DialogueManager");
            Transform canvas = Canvas("DialogueCanvas", root.transform);
            // Inside Managers this local Box hides the static Box method. Only the named box gets
            // a name text; the narrator's is left null.
            LinePresenter Box(string name, bool named)
            {
                GameObject go = Kit.Obj(name, canvas);
                return Kit.Add<LinePresenter>(go, ("canvasGroup", go.AddComponent<CanvasGroup>()), ("showCharacterNameInLineView", named),
                    ("characterNameText", named ? Text(go.transform, name + "Name", "") : null), ("lineText", Text(go.transform, name + "Line", "")));
            }
            LinePresenter narrator = Box("NarratorBox", false), speech = Box("SpeechBox", true);
            GameObject runnerObject = Kit.Obj("MainRunner", root.transform);
            // The Elder and the Spirit share the speech box, and the Narrator gets its own box.
            var lines = Kit.Add<MultiLinePresenter>(runnerObject, ("Presenters", Dict(("Narrator", narrator), ("Elder", speech), ("Spirit", speech))));
            TextBoxSelector.TextBoxData Skin(string name) => new() { Background = Kit.Sprite(name + "Box"), Indicator = Kit.Sprite(name + "Arrow") };
            // The tag keys are lowercase ("elder", "spirit"). The background and indicator images
            // it reskins are children of the speech box.
            var boxes = Kit.Add<TextBoxSelector>(runnerObject, ("TextBoxes", Dict(("elder", Skin("Elder")), ("spirit", Skin("Spirit")))),
                ("TargetBackground", Image(speech.transform, "Background")), ("TargetButton", Image(speech.transform, "Indicator")));
            var runner = Kit.Add<DialogueRunner>(runnerObject, ("yarnProject", yarn), ("dialoguePresenters", new List<DialoguePresenterBase> { lines, boxes }));
            // Only the main runner is registered, under the key "Main".
            Kit.Add<DialogueManager>(root, ("MainRunner", runner), ("Runners", Dict(("Main", runner))));
            return runner;
        }

        private static Camera MainCamera()
        {
            // The camera stands 10 units back on z and is orthographic for the 2D view.
            var camera = Kit.Obj("Main Camera", position: new Vector3(0, 0, -10), tag: "MainCamera").AddComponent<Camera>();
            camera.orthographic = true;
            return camera;
        }

        private static GameObject Box(string name, Vector3 position, Vector2 size, bool trigger = false, Transform parent = null, int layer = 0)
        {
            // Kit.Obj takes a world position, so a parent-relative offset is first converted
            // through the parent's TransformPoint.
            GameObject go = Kit.Obj(name, parent, parent ? parent.TransformPoint(position) : position, layer);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = trigger;
            // Each box is drawn with a blank placeholder sprite named after the object.
            go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
            return go;
        }

        private static Transform Canvas(string name, Transform parent = null)
        {
            GameObject go = Kit.Obj(name, parent);
            go.AddComponent<UnityEngine.Canvas>();
            // The transform is read after the Canvas is added, because adding a Canvas swaps in a
            // RectTransform.
            return go.transform;
        }

        private static TMP_Text Text(Transform parent, string name, string text)
        {
            var label = Kit.Obj(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        private static UI.Image Image(Transform parent, string name) => Kit.Obj(name, parent).AddComponent<UI.Image>();

        private static void UiButton(Transform parent, string name, string label, UnityEngine.Events.UnityAction onClick)
        {
            GameObject go = Kit.Obj(name, parent);
            go.AddComponent<UI.Image>();
            go.AddComponent<UI.Button>().onClick.AddListener(onClick);
            Text(go.transform, name + "Label", label);
        }

        /// <summary>
        /// The asset is made in memory, named, and its fields are set by name the same way Kit.Add
        /// sets a component's fields.
        /// </summary>
        private static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            foreach (var (field, value) in fields) Host.Set(asset, field, value);
            return asset;
        }

        private static SerializedDictionary<string, V> Dict<V>(params (string key, V value)[] pairs)
        {
            var dictionary = new SerializedDictionary<string, V>();
            // The indexer overwrites, so if a key repeats, the last pair given wins.
            foreach (var (key, value) in pairs) dictionary[key] = value;
            return dictionary;
        }
    }
}
