/*
 * Builds the first-person game's scenes in code, one static builder per scene. Kit creates the
 * objects and sets their serialized fields by name, and the small helpers at the bottom add UI,
 * audio emitters, feedback players and pick-ups. Register must run first: it names the two custom
 * layers and hands each builder to Host under its scene name. Two layer numbers tie the Gameplay
 * wiring together. The main camera culls LensLayer, the interaction mask takes both layers, and
 * the lens lists LensLayer as the layers it reveals, so the key placed on LensLayer is not drawn
 * by the main camera.
 */
using System.Collections.Generic;
using FMODUnity;
using MoreMountains.Feedbacks;
using TMPro;
using TorriVel.Framework;
using TorriVel.Framework.Audio;
using TorriVel.Framework.Feedbacks;
using TorriVel.Management;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The first-person game's scenes (names as in Resources/GlobalConfig.json). Core holds the
    /// managers, the loading screen and the pause menu and is never unloaded; a LifeCycleUnityEvents
    /// on it calls LoadSceneManager.LoadDefaultScene on Start, which loads MainMenu additively. Play
    /// loads Gameplay, the pause menu's quit button loads MainMenu again.
    /// </summary>
    internal static class FirstPersonScenes
    {
        internal const string FirstScene = "Core";
        /// <summary>
        /// Each layer number is used twice, once to name the layer and once as a bit in a mask: 6
        /// becomes 1 &lt;&lt; 6 = 64 and 7 becomes 1 &lt;&lt; 7 = 128.
        /// </summary>
        private const int InteractableLayer = 6, LensLayer = 7;

        internal static void Register()
        {
            Host.NameLayer(InteractableLayer, "Interactable");
            Host.NameLayer(LensLayer, "LensOnly");
            Host.RegisterScene("Core", Core);
            Host.RegisterScene("MainMenu", MainMenu);
            Host.RegisterScene("Gameplay", Gameplay);
        }

        private static void Core()
        {
            var defaultScene = new SaintsField.SceneReference();
            // The scene reference is filled by field name, so the name has to match a scene
            // registered below.
            Host.Set(defaultScene, "sceneName", "MainMenu");
            var loader = Kit.Add<LoadSceneManager>(Kit.Obj("LoadSceneManager"), ("defaultScene", defaultScene));
            // The listener goes on the loader's own object, so the default scene loads from that
            // object's Start.
            Kit.Add<LifeCycleUnityEvents>(loader.gameObject).OnStart.AddListener(loader.LoadDefaultScene);
            Kit.Add<TorriVel.Management.GameManager>(Kit.Obj("GameManager"));
            Kit.Add<TimeScaleManager>(Kit.Obj("TimeScaleManager"));
            Kit.Add<CursorManager>(Kit.Obj("CursorManager"));
            Kit.Add<AudioManager>(Kit.Obj("AudioManager"));
            Kit.Add<SettingsManager>(Kit.Obj("SettingsManager"));
            Kit.Add<EventSystem>(Kit.Obj("EventSystem"));

            GameObject load = Ui("LoadingCanvas");
            Transform l = load.transform;
            // C# evaluates the arguments left to right before the outer Add runs. The Canvas, the
            // CanvasGroup and the child widgets therefore all exist before LoadCanvasController is
            // added and its fields are set.
            Kit.Add<LoadCanvasController>(load, ("loadingCanvas", Kit.Add<Canvas>(load)), ("canvasGroup", Kit.Add<CanvasGroup>(load)),
                ("progressBar", Kit.Add<Slider>(Ui("ProgressBar", l))), ("progressText", Text("ProgressText", l, "")),
                ("sceneNameText", Text("SceneName", l, "")), ("statusText", Text("Status", l, "")),
                ("spinnerObject", Kit.Add<Image>(Ui("Spinner", l)).gameObject));

            GameObject ui = Ui("GameUI");
            Kit.Add<Canvas>(ui);
            // Both panels are children of the GameUI canvas, so they draw on it and sit next to
            // each other in its hierarchy.
            GameObject pause = Ui("PausePanel", ui.transform), options = Ui("OptionsPanel", ui.transform);
            Kit.Add<CanvasGroup>(pause);
            Kit.Add<CanvasGroup>(options);
            // The prefix keeps these sliders apart from the main menu's: here they are named
            // OptionsMasterVolume, OptionsMusicVolume and OptionsSFXVolume.
            Settings(options, "Options");
            Kit.Add<GameUI>(ui, ("pauseCanvas", pause), ("optionsCanvas", options),
                ("resumeButton", Button("Resume", pause.transform)), ("optionsButton", Button("Options", pause.transform)),
                ("quitButton", Button("QuitToMenu", pause.transform)), ("quitAppButton", Button("QuitGame", pause.transform)),
                ("backButton", Button("Back", options.transform)));
        }

        private static void MainMenu()
        {
            GameObject canvas = Ui("MenuCanvas");
            Kit.Add<Canvas>(canvas);
            Kit.Add<CanvasGroup>(canvas);
            Transform c = canvas.transform;
            Kit.Add<MenuManager>(canvas, ("playButton", Button("Play", c)), ("exitButton", Button("Exit", c)),
                ("dravivoButton", Button("Dravivo", c)), ("zallalinButton", Button("Zallalin", c)),
                ("meldaraButton", Button("Meldara", c)), ("obnorixButton", Button("Obnorix", c)));
            Settings(Ui("Settings", c), "");
            // With no parent this emitter sits at the scene root, and playOnStart makes it start
            // by itself when the object starts.
            Emitter("MenuMusic", null, "event:/Music/Menu", true);
        }

        private static void Gameplay()
        {
            // The player stands on the ground (y = 0) looking down +z; the camera is its pitch child.
            GameObject player = Kit.Obj("Player", position: new Vector3(0f, 1f, 0f), tag: "Player");
            // With the controller's default 2 m height and centred capsule, a root at y = 1 puts
            // the capsule's base on the ground at y = 0.
            Kit.Add<CharacterController>(player);
            // Kit.Obj sets a world position after parenting. The camera therefore sits at world y
            // 1.6, which is 0.6 m above the player root at y 1.
            GameObject view = Kit.Obj("Main Camera", player.transform, new Vector3(0f, 1.6f, 0f), tag: "MainCamera");
            Camera cam = Kit.Add<Camera>(view);
            // ~(1 << 7) clears only bit 128, so the main camera draws every layer except
            // LensLayer.
            cam.cullingMask = ~(1 << LensLayer);
            Kit.Add<CinemachineBrain>(view);
            Transform hand = Kit.Obj("Hand", view.transform).transform;
            // This sets localPosition directly, unlike Kit.Obj, which takes a world position. The
            // hand stays 0.3 m right, 0.3 m down and 0.6 m ahead of the camera as it turns.
            hand.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
            ExtendedEventEmitter steps = Emitter("Footsteps", player.transform, "event:/Player/Footstep");
            ExtendedEventEmitter pick = Emitter("PickItem", player.transform, "event:/Player/PickItem");

            // The same footsteps emitter is also passed to PlayerAudio below, so both components
            // drive one FMOD emitter.
            var movement = Kit.Add<PlayerMovement>(player, ("footstepsAudioEmitter", steps));
            var look = Kit.Add<PlayerCamera>(player, ("playerTransform", player.transform), ("pitchTransform", view.transform), ("toggleCursorKey", KeyCode.Tab));
            // Equipping plays a one-shot and starts a named "LensHum" instance. It sets the global
            // LensActive parameter to 1, tweens the Ambience bus down to 0.4 over 0.5 s, and
            // finally plays an emitter.
            MMF_Player equip = Feedbacks("LenseEquipFeedback", player.transform,
                new MMF_FMODPlayOneShot { EventReference = EventReference.Find("event:/Lens/Equip") },
                new MMF_FMODNamedInstance { InstanceName = "LensHum", EventReference = EventReference.Find("event:/Lens/Hum") },
                LensParameter(1f),
                new MMF_FMODBusVolume { TargetBus = MMF_FMODBusVolume.AudioBus.Ambience, TargetVolume = 0.4f, UseTween = true, TweenDuration = 0.5f },
                new MMF_FMODEventEmitter { Action = MMF_FMODEventEmitter.EmitterActions.Play });
            // The shimmer emitter is a child of the equip feedback player and does not play on
            // start.
            Emitter("Shimmer", equip.transform, "event:/Lens/Shimmer");
            // Unequipping undoes equip step by step: it stops the instance by the same "LensHum"
            // name, sets LensActive back to 0 and tweens Ambience back to 1. It has no emitter
            // step.
            MMF_Player unequip = Feedbacks("LenseUnequipFeedback", player.transform,
                new MMF_FMODPlayOneShot { EventReference = EventReference.Find("event:/Lens/Unequip") },
                new MMF_FMODNamedInstance { InstanceName = "LensHum", Action = MMF_FMODNamedInstance.NamedInstanceAction.Stop },
                LensParameter(0f),
                new MMF_FMODBusVolume { TargetBus = MMF_FMODBusVolume.AudioBus.Ambience, TargetVolume = 1f, UseTween = true, TweenDuration = 0.5f });
            // The mask is 64 | 128 = 192, so the interaction ray can hit both ordinary pick-ups
            // and the lens-only key.
            var interaction = Kit.Add<PlayerInteraction>(player, ("interactionLayerMask", (1 << InteractableLayer) | (1 << LensLayer)),
                ("cam", cam), ("playerCamera", look), ("playerMovement", movement), ("hand", hand),
                ("lenseEquipFeedback", equip), ("lenseUnequipFeedback", unequip), ("audioPickItem", pick));
            Kit.Add<PlayerAudio>(player, ("footstepEmitter", steps), ("interactEmitter", pick));
            Kit.Add<PlayerManager>(player, ("playerCamera", look), ("playerMovement", movement));

            GameObject hud = Ui("HUD");
            Kit.Add<Canvas>(hud);
            Kit.Add<DescriptionManager>(hud, ("descriptionTMP", Text("Description", hud.transform, "")), ("playerInteraction", interaction));
            Emitter("Ambience", null, "event:/Ambience/Cave", true);

            // The lens lies out of reach ahead (5.5 m; the ray reaches 5). Its alignment point looks
            // to its left, so held straight it is not looked through until turned in the hand.
            GameObject lens = Pickup("Lens", "Lense", new Vector3(0f, 1.6f, 5.5f), InteractableLayer, null,
                "Lente: mantén [Mouse1] y gírala con el ratón hasta mirar a través de ella; muestra lo oculto");
            Transform point = Kit.Obj("LensePoint", lens.transform).transform;
            // A yaw of -90° turns the point's forward from +z to -x, so in the lens's own space it
            // faces left.
            point.localRotation = Quaternion.Euler(0f, -90f, 0f);
            Kit.Add<LenseItem>(lens, ("lensePoint", point), ("revealedLayers", 1 << LensLayer));
            // The pedestal is at world (0, 0.7, 5.5). Its unscaled child model, a unit cube scaled
            // to 1.4 m tall, spans y 0 to 1.4 under the lens at y 1.6.
            GameObject pedestal = Kit.Obj("Pedestal", position: new Vector3(0f, 0.7f, 5.5f));
            GameObject model = Kit.Obj("PedestalModel", pedestal.transform);
            model.transform.localScale = new Vector3(0.5f, 1.4f, 0.5f);
            Kit.Add<MeshFilter>(model).sharedMesh = Cube();
            Kit.Add<MeshRenderer>(model);
            // Shader.Find looks the outline shader up by name at build time.
            Kit.Add<OutlineOnImportedModel>(pedestal).outlineMaterial = new Material(Shader.Find("Custom/InvertedHullOutlineURP")) { name = "Outline" };

            // To the right of the spot where the walk ends, in a row: the key only the lens shows,
            // then the zones it and the next pick-ups open.
            var blocks = Kit.Add<BlockManager>(Kit.Obj("Blocks"));
            GameObject zone1 = Kit.Obj("Zone1"), zone2 = Kit.Obj("Zone2"), zone3 = Kit.Obj("Zone3");
            // The zones are set as one list, in the order zone1, zone2, zone3.
            Host.Set(blocks, "zones", new List<GameObject> { zone1, zone2, zone3 });
            // The key goes on LensLayer, so the main camera's culling mask leaves it out. The
            // three pick-ups in this row are spaced 1 m apart along x at z = 2.
            GameObject key = Pickup("Key", "Key", new Vector3(2.5f, 1.6f, 2f), LensLayer, null, "Llave: abre la zona siguiente. [E] la suelta");
            Kit.Add<LenseVisibilityController>(key);
            // Pickup gave the key its BoxCollider; that collider is turned off here.
            key.GetComponent<BoxCollider>().enabled = false;
            Kit.Add<KeyItem>(key).blockManager = blocks;
            // The note is parented under zone1 at its world position, so it only becomes active
            // once zone1 is.
            GameObject note = Pickup("Note", "Item", new Vector3(3.5f, 1.6f, 2f), InteractableLayer, zone1.transform, "Nota: la llave final está detrás");
            // Taking the note calls BlockManager.ShowNextZone.
            Kit.Add<Item>(note).OnInteraction.AddListener(blocks.ShowNextZone);
            GameObject finalKey = Pickup("FinalKey", "Key", new Vector3(4.5f, 1.6f, 2f), InteractableLayer, zone2.transform, "Llave final");
            Kit.Add<KeyItem>(finalKey).blockManager = blocks;
            Kit.Add<FinalKey>(finalKey);
            // The door is at world (6, 1, 2) under zone3.
            Kit.Obj("ExitDoor", zone3.transform, new Vector3(6f, 1f, 2f));
            // The zones are switched off only after their children are built, which leaves the
            // note, the final key and the door inactive with them.
            foreach (GameObject zone in new[] { zone1, zone2, zone3 }) zone.SetActive(false);
        }

        /// <summary>A UI object: RectTransform first, so later references to its transform stay valid.</summary>
        private static GameObject Ui(string name, Transform parent = null)
        {
            // Layer 5 is Unity's built-in UI layer.
            GameObject go = Kit.Obj(name, parent, layer: 5);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static TextMeshProUGUI Text(string name, Transform parent, string text)
        {
            var label = Kit.Add<TextMeshProUGUI>(Ui(name, parent));
            label.text = text;
            return label;
        }

        private static UnityEngine.UI.Button Button(string name, Transform parent)
        {
            GameObject go = Ui(name, parent);
            Kit.Add<Image>(go);
            // The label child shows the button's own object name, for example "Resume".
            Text("Label", go.transform, name);
            Kit.Add<SoundButton>(go, ("onClickSfx", EventReference.Find("event:/UI/Click")), ("onHoverSfx", EventReference.Find("event:/UI/Hover")));
            Kit.Add<AnimationButton>(go);
            // The Button is not added in this method; it is fetched from the object after the
            // other components have been added.
            return go.GetComponent<UnityEngine.UI.Button>();
        }

        private static void Settings(GameObject panel, string prefix)
        {
            // The local function captures prefix and panel, so each slider is named prefix + name
            // under that panel.
            Slider Volume(string name) => Kit.Add<Slider>(Ui(prefix + name, panel.transform));
            Kit.Add<SettingsUI>(panel, ("masterVolumeSlider", Volume("MasterVolume")), ("musicVolumeSlider", Volume("MusicVolume")),
                ("sfxVolumeSlider", Volume("SFXVolume")));
        }

        /// <summary>
        /// When playOnStart is false the emitter gets EmitterGameEvent.None and only plays when
        /// code calls it.
        /// </summary>
        private static ExtendedEventEmitter Emitter(string name, Transform parent, string path, bool playOnStart = false)
            => Kit.Add<ExtendedEventEmitter>(Kit.Obj(name, parent), ("EventReference", EventReference.Find(path)),
                ("PlayEvent", playOnStart ? EmitterGameEvent.ObjectStart : EmitterGameEvent.None));

        private static MMF_Player Feedbacks(string name, Transform parent, params MMF_Feedback[] feedbacks)
        {
            var player = Kit.Add<MMF_Player>(Kit.Obj(name, parent));
            // The feedbacks are appended in argument order, which is the order the equip and
            // unequip steps are listed above.
            player.FeedbacksList.AddRange(feedbacks);
            return player;
        }

        /// <summary>
        /// LensParameter targets a global parameter, so LensActive is set for every event that
        /// reads it, not for a single instance.
        /// </summary>
        private static MMF_FMODParameter LensParameter(float value)
            => new MMF_FMODParameter { TargetType = MMF_FMODParameter.ParameterTargetType.GlobalParameter, ParameterName = "LensActive", ParameterValue = value };

        /// <summary>A pick-up resting in place: a 0.5 m box on its layer, a kinematic body until dropped, its description.</summary>
        private static GameObject Pickup(string name, string tag, Vector3 position, int layer, Transform parent, string description)
        {
            GameObject go = Kit.Obj(name, parent, position, layer, tag);
            // The box collider is 0.5 m on each side, centred on the object.
            Kit.Add<BoxCollider>(go).size = Vector3.one * 0.5f;
            Kit.Add<Rigidbody>(go).isKinematic = true;
            Kit.Add<ItemDescription>(go, ("description", description));
            return go;
        }

        /// <summary>Placeholder art: a unit cube.</summary>
        private static Mesh Cube()
        {
            var mesh = new Mesh { name = "Cube" };
            var corners = new Vector3[8];
            // Bits 0, 1 and 2 of i pick x, y and z, each at -0.5 or +0.5. For example, i = 5
            // (binary 101) gives (0.5, -0.5, 0.5).
            for (int i = 0; i < 8; i++) corners[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
            mesh.vertices = corners;
            // There are 36 indices, which make 12 triangles, two for each face, all built on the 8
            // shared corners.
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            return mesh;
        }
    }
}
