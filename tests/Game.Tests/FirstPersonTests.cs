/*
 * Drives the first-person game end to end through Host, the fake engine that builds scenes,
 * presses keys, moves the mouse and steps frames. BootCore registers placeholder scenes and loads
 * a Core scene whose LoadSceneManager has its delays zeroed; Go loads through
 * LoadSceneManager.Instance and waits for the load to finish. BuildPlayer wires the player's
 * components by setting their private fields with Host.Set and stores them in instance fields that
 * the tests read afterwards. Scenes must be registered before they are loaded. Tests then assert
 * on game state, loaded scenes, cursor, time scale, UI text and raised events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using SaintsField;
using TMPro;
using TorriVel.Framework;
using TorriVel.Framework.Audio;
using TorriVel.Management;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using UIButton = UnityEngine.UI.Button;
using GM = TorriVel.Management.GameManager;
using State = PlayerMovement.MovementState;

namespace Game.Tests
{
    /// <summary>The first-person game: menu, loading, state and pause, movement and look, interaction.</summary>
    public class FirstPersonTests : GameTest
    {
        /// <summary>
        /// FMOD event path; the tests count how often RuntimeManager started it to measure
        /// footsteps.
        /// </summary>
        private const string Step = "event:/Player/Step";
        /// <summary>
        /// Filled by BuildPlayer inside Host.Build. The pause test sets look itself, and tests
        /// without a player leave the rest null.
        /// </summary>
        private Transform body, hand;
        private Camera cam;
        private PlayerMovement movement;
        private PlayerCamera look;
        private PlayerInteraction interaction;
        private TextMeshProUGUI text;

        private static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local position at zero under its parent instead
            // of preserving its world position.
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        private static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        /// <summary>The persistent Core scene with a loader without delays, plus what the test puts there.</summary>
        private static LoadSceneManager BootCore(Action<LoadSceneManager> more = null)
        {
            LoadSceneManager loader = null;
            // Each placeholder scene holds only a GameObject named after it. Tests that register
            // MainMenu or Gameplay again after calling BootCore rely on the later registration
            // being the one that loads.
            foreach (string name in new[] { "MainMenu", "Gameplay", "Credits" }) Host.RegisterScene(name, () => new GameObject(name));
            Host.RegisterScene("Core", () =>
            {
                loader = Make<LoadSceneManager>("Loader");
                // With both delays at zero, the 0.3 s that Go waits is enough for a load to
                // finish.
                Host.Set(loader, "loadDelay", 0f);
                Host.Set(loader, "minimumLoadTime", 0f);
                // Runs while Core is being built, so what the test adds lives in Core, which the
                // load tests show stays loaded across scene changes.
                more?.Invoke(loader);
            });
            // loader is assigned only by Core's builder, so callers that use the return value
            // right away depend on this load building Core before it returns.
            SceneManager.LoadScene("Core");
            return loader;
        }

        private static void Go(string scene)
        {
            LoadSceneManager.Instance.LoadScene(scene);
            Host.Wait(0.3f);
        }

        /// <summary>The player as the Gameplay scene joins it: body, camera with look, hand, interaction, description text.</summary>
        private void BuildPlayer(float height, Action<GameObject> more = null)
        {
            Host.Build(() =>
            {
                var player = new GameObject("Player");
                body = player.transform;
                // A height of 1 leaves the player on the ground; the footstep test passes 50 so
                // the player is falling.
                body.position = new Vector3(0f, height, 0f);
                movement = player.AddComponent<PlayerMovement>();
                cam = Make<Camera>("Camera", body);
                cam.tag = "MainCamera";
                // The camera draws everything except layer 9, so objects on it stay hidden until
                // an equipped lens adds that bit back.
                cam.cullingMask = ~(1 << 9);
                // At height 1 this puts the eye at y = 1.6, the height the tests give their items,
                // so an item at z = 2 lies straight ahead.
                cam.transform.localPosition = new Vector3(0f, 0.6f, 0f);
                look = cam.gameObject.AddComponent<PlayerCamera>();
                Host.Set(look, "playerTransform", body);
                Host.Set(look, "pitchTransform", cam.transform);
                hand = new GameObject("Hand").transform;
                hand.SetParent(cam.transform, false);
                hand.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
                interaction = player.AddComponent<PlayerInteraction>();
                Host.Set(interaction, "cam", cam);
                Host.Set(interaction, "playerCamera", look);
                Host.Set(interaction, "playerMovement", movement);
                Host.Set(interaction, "hand", hand);
                player.AddComponent<PlayerManager>();
                text = Make<TextMeshProUGUI>("Description");
                var description = text.gameObject.AddComponent<DescriptionManager>();
                Host.Set(description, "descriptionTMP", text);
                Host.Set(description, "playerInteraction", interaction);
                more?.Invoke(player);
            });
        }

        private static GameObject Pickable(string name, string tag, Vector3 at, string description = null, int layer = 0)
        {
            var go = new GameObject(name) { tag = tag, layer = layer };
            go.transform.position = at;
            // The kinematic body holds the item in place until it is picked up; the key test sees
            // it turn non-kinematic when dropped.
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            if (description != null) Host.Set(go.AddComponent<ItemDescription>(), "description", description);
            return go;
        }

        /// <summary>A lens revealing layer 9, looked through only once turned a quarter from how it lies.</summary>
        private static LenseItem Lens(string name, Vector3 at)
        {
            // The description equals the name, so the text reads "Red" when that lens is held.
            var lens = Pickable(name, "Lense", at, name).AddComponent<LenseItem>();
            var point = new GameObject("LensePoint").transform;
            point.SetParent(lens.transform, false);
            // The point is turned 90° about Y from the lens, which is why a freshly held lens does
            // not count as facing the view until TurnHeldItem turns it.
            point.localRotation = Quaternion.Euler(0f, 90f, 0f);
            Host.Set(lens, "lensePoint", point);
            // Revealing bit 9 matches the bit BuildPlayer removed from the camera's culling mask.
            Host.Set(lens, "revealedLayers", 1 << 9);
            return lens;
        }

        /// <summary>Holds the inspect key and turns the held item a quarter to the left with the mouse.</summary>
        private static void TurnHeldItem()
        {
            Host.PressKey(KeyCode.Mouse1);
            Host.Step();
            // Mouse1 stays held while the mouse moves, so the movement turns the held item rather
            // than the camera; the 20 steps give the inspection frames to apply it.
            Host.MoveMouse(-18f, 0f);
            Host.Step(20);
            Host.ReleaseKey(KeyCode.Mouse1);
        }

        [Fact]
        public void MainMenuOpensTheFourLinksPlayLoadsGameplayAndExitQuits()
        {
            var buttons = new Dictionary<string, UIButton>();
            BootCore();
            Host.RegisterScene("MainMenu", () =>
            {
                var menu = Make<MenuManager>("Menu");
                // Stores every button under the name of the MenuManager field it fills, so later
                // clicks can reach each one by that name.
                foreach (string field in new[] { "playButton", "exitButton", "dravivoButton", "zallalinButton", "meldaraButton", "obnorixButton" })
                    Host.Set(menu, field, buttons[field] = Make<UIButton>(field, menu.transform));
            });
            Go("MainMenu");
            // Each of the four link buttons must open a URL, and all four URLs must differ.
            foreach (string link in new[] { "dravivoButton", "zallalinButton", "meldaraButton", "obnorixButton" }) Host.Click(buttons[link].gameObject);
            Assert.Equal(4, Host.OpenedUrls.Distinct().Count());
            Host.Click(buttons["playButton"].gameObject);
            // Play has to load Gameplay as the active scene and unload MainMenu, leaving only Core
            // beside it.
            Host.Wait(0.3f);
            Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
            Assert.False(Loaded("MainMenu"));
            Go("MainMenu");
            Host.Click(buttons["exitButton"].gameObject);
            // Exit has to ask the application to quit; Host records the request instead of ending
            // the run.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void LoadingScreenShowsProgressForTheMinimumTimeThenFadesOut()
        {
            Canvas canvas = null;
            CanvasGroup group = null;
            Slider bar = null;
            TextMeshProUGUI percent = null, title = null, status = null;
            GameObject spinner = null;
            LoadSceneManager loader = BootCore(_ =>
            {
                var screen = Make<LoadCanvasController>("LoadingCanvas");
                canvas = screen.gameObject.AddComponent<Canvas>();
                group = screen.gameObject.AddComponent<CanvasGroup>();
                Host.Set(screen, "progressBar", bar = Make<Slider>("Bar", screen.transform));
                Host.Set(screen, "progressText", percent = Make<TextMeshProUGUI>("Percent", screen.transform));
                Host.Set(screen, "sceneNameText", title = Make<TextMeshProUGUI>("Title", screen.transform));
                Host.Set(screen, "statusText", status = Make<TextMeshProUGUI>("Status", screen.transform));
                Host.Set(screen, "spinnerObject", spinner = new GameObject("Spinner"));
            });
            Go("MainMenu");
            // With the delays still at zero, the load is over and the canvas is already hidden
            // after a second.
            Host.Wait(1f);
            Assert.False(canvas.enabled);
            Host.Set(loader, "loadDelay", 0.5f);
            // Now the load waits 0.5 s before starting and keeps the screen up for at least 1.5 s.
            Host.Set(loader, "minimumLoadTime", 1.5f);
            loader.LoadScene("Gameplay");
            // At 0.75 s Gameplay is already loaded while the screen is still up, showing the scene
            // name, the loading text and a spinner turned away from 0°.
            Host.Wait(0.75f);
            Assert.True(canvas.enabled);
            Assert.Equal(1f, group.alpha);
            Assert.Equal("Gameplay", title.text);
            Assert.Equal("Cargando...", status.text);
            Assert.True(spinner.activeSelf);
            Assert.InRange(spinner.transform.eulerAngles.z, 1f, 359f);
            Assert.True(Loaded("Gameplay") && Loaded("Core") && !Loaded("MainMenu"));
            // At 1.6 s in all, just past the 1.5 s minimum, the status must read complete and the
            // spinner be hidden.
            Host.Wait(0.85f);
            Assert.Equal("¡Completado!", status.text);
            Assert.False(spinner.activeSelf);
            // Three seconds later the fade is done: alpha 0, canvas off, progress text at 100%.
            Host.Wait(3f);
            Assert.False(canvas.enabled);
            Assert.Equal(0f, group.alpha);
            Assert.Equal("100%", percent.text);
            // Missing was never registered, so the load fails; the screen stays up with the error
            // text, and IsLoading goes back to false.
            loader.LoadScene("Missing");
            Host.Wait(3f);
            Assert.True(canvas.enabled);
            Assert.Equal("Error al cargar: AsyncOperation is null", status.text);
            Assert.False(loader.IsLoading);
        }

        [Fact]
        public void EscapePausesGameplayAndThePauseMenuButtonsWork()
        {
            GM gm = null;
            GameObject pause = null, options = null;
            var buttons = new Dictionary<string, UIButton>();
            BootCore(_ =>
            {
                gm = Make<GM>("GameManager");
                Make<TimeScaleManager>("TimeScale");
                Make<CursorManager>("Cursor");
                var ui = Make<GameUI>("UI");
                Host.Set(ui, "pauseCanvas", pause = new GameObject("Pause"));
                Host.Set(ui, "optionsCanvas", options = new GameObject("Options"));
                // The back button sits under the options canvas and the other three under the
                // pause canvas, so each click can be checked against which canvas is active.
                foreach (string field in new[] { "optionsButton", "resumeButton", "quitButton", "backButton" })
                    Host.Set(ui, field, buttons[field] = Make<UIButton>(field, (field == "backButton" ? options : pause).transform));
            });
            Host.RegisterScene("Gameplay", () =>
            {
                look = Make<PlayerCamera>("Player");
                Host.Set(look, "playerTransform", look.transform);
                Host.Set(look, "pitchTransform", Make<Camera>("Camera", look.transform).transform);
                // Tab is the look's cursor toggle here, keeping Escape for pausing; the movement
                // test leaves the default, and there Escape unlocks the cursor.
                Host.Set(look, "toggleCursorKey", KeyCode.Tab);
            });
            Go("Gameplay");
            Assert.Equal(GameState.Gameplay, gm.gameState);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(pause.activeSelf);
            // Escape pauses: state Paused, time scale 0, pause canvas shown, cursor visible.
            Host.TapKey(KeyCode.Escape);
            Assert.Equal(GameState.Paused, gm.gameState);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(pause.activeSelf && Cursor.visible);
            Host.Click(buttons["optionsButton"].gameObject);
            Assert.True(options.activeSelf && !pause.activeSelf);
            Host.Click(buttons["backButton"].gameObject);
            Assert.True(pause.activeSelf && !options.activeSelf);
            Host.Click(buttons["resumeButton"].gameObject);
            Assert.Equal(GameState.Gameplay, gm.gameState);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(pause.activeSelf || Cursor.visible);
            Host.TapKey(KeyCode.Escape);
            // Two taps pause and then resume, so the state ends back at Gameplay.
            Host.TapKey(KeyCode.Escape);
            Assert.Equal(GameState.Gameplay, gm.gameState);
            // A yaw between 10° and 90° after the mouse move shows look input working again after
            // resuming.
            Host.MoveMouse(45f, 0f);
            Host.Wait(1f);
            Assert.InRange(look.CurrentYaw, 10f, 90f);
            Host.TapKey(KeyCode.Escape);
            // Quitting from the pause menu has to load MainMenu, unload Gameplay, reset the time
            // scale to 1 and show the cursor.
            Host.Click(buttons["quitButton"].gameObject);
            Host.Wait(0.3f);
            Assert.Equal(GameState.MainMenu, gm.gameState);
            Assert.True(Loaded("MainMenu") && !Loaded("Gameplay"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void PlayerWalksSprintsAndLooksWithTheMouseWithinThePitchLimit()
        {
            BuildPlayer(1f);
            // Turns smoothing off so the yaw and pitch values below are reached within the waits.
            Host.Set(look, "enableInputSmoothing", false);
            Host.Step();
            // PlayerManager has to register itself and pick up the camera and movement on the same
            // object.
            Assert.Same(look, PlayerManager.Instance.PlayerCamera);
            Assert.Same(movement, PlayerManager.Instance.PlayerMovement);
            Assert.True(look.IsCursorLocked && !Cursor.visible);
            Host.SetAxis("Vertical", 1f);
            Host.Wait(1f);
            // One second of forward input moves 5 units along z, a walking pace of about 5 per
            // second.
            Assert.Equal(5f, body.position.z, 0.1f);
            Host.PressKey(KeyCode.LeftShift);
            Host.Wait(1f);
            // One more second with shift held adds 7.5 units, to 12.5 in all, so sprinting is 1.5
            // times walking.
            Assert.Equal(12.5f, body.position.z, 0.1f);
            Host.ReleaseKey(KeyCode.LeftShift);
            Host.SetAxis("Vertical", null);
            Host.MoveMouse(45f, 0f);
            Host.Step();
            // After one frame only part of the turn has been applied; after 2 s a single 45 mouse
            // move ends at a 90° yaw.
            Assert.InRange(look.CurrentYaw, 1f, 80f);
            Host.Wait(2f);
            Assert.Equal(90f, look.CurrentYaw, 0.5f);
            Host.SetAxis("Vertical", 1f);
            Host.Wait(0.5f);
            // Facing 90°, forward is +x: 0.5 s at 5 per second gives 2.5.
            Assert.Equal(2.5f, body.position.x, 0.1f);
            Host.MoveMouse(0f, 100f);
            Host.Wait(2f);
            // A large upward mouse move is clamped at the −80° pitch limit.
            Assert.Equal(-80f, look.CurrentPitch, 0.5f);
            Host.TapKey(KeyCode.Escape);
            Assert.False(look.IsCursorLocked);
            Host.MoveMouse(45f, 0f);
            Host.Wait(1f);
            // Once Escape unlocks the cursor, mouse moves no longer turn the view, so the yaw
            // stays at 90°.
            Assert.Equal(90f, look.CurrentYaw, 0.5f);
        }

        [Fact]
        public void PickingUpAKeyUnlocksTheNextZoneCarriesItAndDropsItAhead()
        {
            GameObject key = null, zone = null;
            BuildPlayer(1f, _ =>
            {
                zone = new GameObject("Zone");
                zone.SetActive(false);
                var blocks = Make<BlockManager>("Blocks");
                Host.Set(blocks, "zones", new List<GameObject> { zone });
                // Two units straight ahead of the 1.6 eye height, so the look ray hits it on the
                // first frame.
                key = Pickable("Key", "Key", new Vector3(0f, 1.6f, 2f), "Old key");
                key.AddComponent<KeyItem>().blockManager = blocks;
            });
            Host.Step();
            Assert.Equal("Presiona [E] para interactuar", text.text);
            // Taking the key has to activate the zone through BlockManager, make it the carried
            // item, show its description and turn off its collider.
            Host.TapKey(KeyCode.E);
            Assert.True(zone.activeSelf);
            Assert.Same(key.transform, interaction.CurrentItem);
            Assert.Equal("Old key", text.text);
            Assert.False(key.GetComponent<Collider>().enabled);
            Host.Wait(1f);
            // Within a second the carried key has to move onto the hand.
            Assert.True(Vector3.Distance(hand.position, key.transform.position) < 0.01f);
            Host.PressKey(KeyCode.Mouse1);
            Host.Step();
            Host.MoveMouse(10f, 0f);
            Host.Step();
            Host.ReleaseKey(KeyCode.Mouse1);
            // Holding Mouse1 while the mouse moves enters inspection and turns the camera off.
            Assert.False(look.IsCameraEnabled);
            Host.Wait(1f);
            Assert.True(look.IsCameraEnabled);
            Assert.Equal(0f, look.CurrentYaw, 0.01f);
            // The mouse move went to the hand instead of the view: the yaw stays 0 and the hand
            // turns by 45–55°, with the key following it.
            Assert.InRange(Quaternion.Angle(hand.localRotation, Quaternion.identity), 45f, 55f);
            Assert.True(Quaternion.Angle(key.transform.rotation, hand.rotation) < 1f);
            Host.PressKey(KeyCode.Mouse1);
            Host.Step();
            // Pressing E while still inspecting drops the key.
            Host.TapKey(KeyCode.E);
            Host.ReleaseKey(KeyCode.Mouse1);
            Assert.False(interaction.IsCarryingItem);
            Assert.Null(text.text);
            // The key lands one unit ahead of the eye at (0, 1.6, 0), moving forward at 2 per
            // second with its collider and physics back on.
            Assert.True(Vector3.Distance(new Vector3(0f, 1.6f, 1f), key.transform.position) < 0.001f);
            Assert.True(key.GetComponent<Collider>().enabled);
            Assert.False(key.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(2f, key.GetComponent<Rigidbody>().linearVelocity.z, 0.001f);
            Assert.True(Quaternion.Angle(hand.localRotation, Quaternion.identity) < 0.01f);
            Host.Wait(2f);
            Assert.True(look.IsCameraEnabled);
            Assert.Equal(Vector3.zero, key.GetComponent<Rigidbody>().linearVelocity);
            // Once at rest, the key has to lie at least 1 unit from the camera and within
            // rayDistance, so it can be taken again.
            Assert.InRange(Vector3.Distance(cam.transform.position, key.transform.position), 1f, Host.Get<float>(interaction, "rayDistance"));
        }

        [Theory]
        [InlineData("Gameplay", GameState.Gameplay)]
        [InlineData("Credits", GameState.Cutscene)]
        [InlineData("MainMenu", GameState.MainMenu)]
        public void StateComesFromTheSceneNameAndPausingOverridesItOutsideTheMenu(string scene, GameState state)
        {
            GM gm = null;
            BootCore(_ =>
            {
                gm = Make<GM>("GameManager");
                Make<TimeScaleManager>("TimeScale");
                Make<CursorManager>("Cursor");
            });
            Go(scene);
            // In the menu, Escape must neither pause nor change the time scale, though it still
            // shows the cursor.
            bool menu = state == GameState.MainMenu;
            Assert.Equal(state, gm.gameState);
            Assert.Equal(menu, Cursor.visible);
            Host.TapKey(KeyCode.Escape);
            Assert.Equal(menu ? state : GameState.Paused, gm.gameState);
            Assert.Equal(menu ? 1f : 0f, Time.timeScale);
            Assert.True(Cursor.visible);
            Host.TapKey(KeyCode.Escape);
            Assert.Equal(state, gm.gameState);
            Assert.Equal(menu, Cursor.visible);
            // With the GameManager destroyed, loading another scene must raise no
            // GameStateChangedEvent. Go waits frames, so Unity's end-of-frame Destroy has taken
            // effect before the load.
            int changes = 0;
            var changed = new EventBinding<GameStateChangedEvent>(_ => changes++);
            EventBus<GameStateChangedEvent>.Register(changed);
            UnityEngine.Object.Destroy(gm);
            Go(menu ? "Gameplay" : "MainMenu");
            EventBus<GameStateChangedEvent>.Deregister(changed);
            Assert.Equal(0, changes);
        }

        [Theory]
        [InlineData(0.03f, 0f)]
        [InlineData(-0.05f, 0f)]
        [InlineData(0.06f, 0.06f)]
        public void SetTimeScaleFreezesWithinTheThresholdAndASuccessfulLoadResetsIt(float requested, float expected)
        {
            TimeScaleManager scale = null;
            Host.Build(() => scale = Make<TimeScaleManager>("TimeScale"));
            // A requested scale at or below the freeze threshold becomes 0 (0.03 and −0.05 do),
            // while 0.06 is kept, so the threshold lies between 0.05 and 0.06.
            scale.SetTimeScale(requested);
            Assert.Equal(expected, Time.timeScale);
            Assert.Equal(expected == 0f, scale.IsGamePaused);
            // Raised with false the event leaves the scale alone; raised with true it resets the
            // scale to 1.
            EventBus<SceneLoadCompletedEvent>.Raise(new SceneLoadCompletedEvent("Gameplay", false));
            Assert.Equal(expected, Time.timeScale);
            EventBus<SceneLoadCompletedEvent>.Raise(new SceneLoadCompletedEvent("Gameplay", true));
            Assert.Equal(1f, Time.timeScale);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EachLoadKeepsCoreAndUnloadsOnlyThePreviousScene(bool async)
        {
            var progress = new List<float>();
            var binding = new EventBinding<SceneLoadProgressEvent>(e => progress.Add(e.normalizedProgress));
            EventBus<SceneLoadProgressEvent>.Register(binding);
            Host.Set(BootCore(), "useAsyncLoading", async);
            Go("MainMenu");
            Assert.True(Loaded("Core") && Loaded("MainMenu"));
            Go("Gameplay");
            EventBus<SceneLoadProgressEvent>.Deregister(binding);
            Assert.True(Loaded("Core") && !Loaded("MainMenu"));
            Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
            // Only Core and the newest scene stay loaded: two scenes in all.
            Assert.Equal(2, SceneManager.sceneCount);
            Assert.Equal(1f, progress.Last());
            // A synchronous load reports exactly two progress values and an async load more than
            // two; either way the last is 1.
            Assert.True(async ? progress.Count > 2 : progress.Count == 2);
            Scene first = SceneManager.GetActiveScene();
            Go("Gameplay");
            // Loading Gameplay again yields a new Scene rather than keeping the old one, still
            // alongside Core only.
            Assert.NotEqual(first, SceneManager.GetActiveScene());
            Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
            Assert.Equal(2, SceneManager.sceneCount);
        }

        [Fact]
        public void HeldActivationStopsAtNinetyPercentUntilAllowed()
        {
            LoadSceneManager loader = BootCore(l => Host.Set(l, "controlSceneActivation", true));
            loader.LoadScene("Gameplay");
            Host.Wait(1f);
            Assert.False(Loaded("Gameplay"));
            Assert.True(loader.IsLoading);
            // When activation is held, Unity stops an async load at 0.9 and keeps the scene
            // unloaded until AllowSceneActivation is called.
            Assert.Equal(0.9f, loader.LoadProgress, 0.001f);
            loader.AllowSceneActivation();
            Host.Wait(0.2f);
            Assert.True(Loaded("Gameplay"));
            Assert.False(loader.IsLoading);
        }

        [Theory]
        [InlineData("MainMenu")]
        [InlineData("")]
        public void AnEmptySceneNameFallsBackToTheDefaultScene(string fallback)
        {
            var reference = new SceneReference();
            Host.Set(reference, "sceneName", fallback);
            BootCore(l => Host.Set(l, "defaultScene", reference));
            // An empty name falls back to defaultScene; if that name is empty too, nothing loads
            // and the error is logged.
            Go("");
            Assert.Equal(fallback != "", Loaded("MainMenu"));
            Assert.Equal(fallback == "", Logged("Default scene is not set"));
        }

        [Theory]
        [InlineData(1f, false, State.Walking, 3)]
        [InlineData(1f, true, State.Running, 4)]
        [InlineData(50f, false, State.Falling, 0)]
        public void MovementStateSetsTheFootstepPaceAndPauseBlocksMoving(float height, bool sprint, State state, int steps)
        {
            BuildPlayer(height, player =>
            {
                Make<GM>("GameManager");
                var feet = player.AddComponent<ExtendedEventEmitter>();
                feet.EventReference = EventReference.Find(Step);
                Host.Set(feet, "registerInAudioManager", false);
                Host.Set(movement, "footstepsAudioEmitter", feet);
            });
            Host.SetAxis("Vertical", 1f);
            if (sprint) Host.PressKey(KeyCode.LeftShift);
            // In 1.1 s a grounded walker starts 3 step sounds, a sprinter 4, and a player falling
            // from 50 none.
            Host.Wait(1.1f);
            Assert.Equal(state, movement.CurrentMovementState);
            Assert.Equal(steps, RuntimeManager.StartedEvents.Count(e => e == Step));
            // A disabled movement component starts no steps; enabling it again for another 1.1 s
            // doubles the count.
            movement.enabled = false;
            Host.Wait(1f);
            Assert.Equal(steps, RuntimeManager.StartedEvents.Count(e => e == Step));
            movement.enabled = true;
            Host.Wait(1.1f);
            Assert.Equal(2 * steps, RuntimeManager.StartedEvents.Count(e => e == Step));
            // The GameManager is in the player's scene, so Escape pauses: a grounded player turns
            // Idle, while a falling one keeps Falling, and no more steps start.
            Host.TapKey(KeyCode.Escape);
            Host.Wait(1f);
            Assert.Equal(height > 1f ? state : State.Idle, movement.CurrentMovementState);
            Assert.Equal(2 * steps, RuntimeManager.StartedEvents.Count(e => e == Step));
        }

        [Theory]
        [InlineData("Item", 9)]
        [InlineData("Untagged", 0)]
        public void ObjectsHiddenFromTheCameraOrUntaggedAreNeitherPromptedNorTaken(string tag, int layer)
        {
            // Layer 9 is culled by the camera, and an untagged object is visible but untagged;
            // neither may get a prompt or be taken.
            BuildPlayer(1f, _ => Pickable("Thing", tag, new Vector3(0f, 1.6f, 2f), "Thing", layer).AddComponent<Item>());
            Host.Step();
            Host.TapKey(KeyCode.E);
            Assert.False(interaction.IsCarryingItem);
            Assert.Null(text.text);
        }

        [Fact]
        public void TakingAnItemRunsItsInteractionEachTimeAndCollectsTheFinalKey()
        {
            int used = 0;
            FinalKey final = null;
            BuildPlayer(1f, _ =>
            {
                GameObject crown = Pickable("Crown", "Item", new Vector3(0f, 1.6f, 2f));
                crown.AddComponent<Item>().OnInteraction.AddListener(() => used++);
                final = crown.AddComponent<FinalKey>();
            });
            Host.Step();
            Host.TapKey(KeyCode.E);
            // The second tap drops the crown ahead, and the Step lets the look ray find it before
            // the third tap takes it again, so OnInteraction fires twice.
            Host.TapKey(KeyCode.E);
            Host.Step();
            Host.TapKey(KeyCode.E);
            Assert.True(interaction.IsCarryingItem);
            Assert.Equal(2, used);
            Assert.True(final.IsCollected);
        }

        [Fact]
        public void ALensEquipsWhenTurnedToTheViewRefusesASecondAndUnequipsWithG()
        {
            LenseItem red = null, blue = null;
            Collider bridge = null;
            BuildPlayer(1f, _ =>
            {
                red = Lens("Red", new Vector3(0f, 1.6f, 2f));
                // Red lies straight ahead and blue to the right, where the view faces only after
                // SetRotation(90, 0).
                blue = Lens("Blue", new Vector3(2f, 1.6f, 0f));
                var hidden = new GameObject("Bridge") { layer = 9 };
                hidden.transform.position = new Vector3(0f, 0f, -10f);
                hidden.AddComponent<LenseVisibilityController>();
                bridge = hidden.AddComponent<BoxCollider>();
                // The bridge sits on the hidden layer with its collider off;
                // LenseVisibilityController has to turn it on when the lens reveals layer 9.
                bridge.enabled = false;
            });
            Host.Step();
            int blocked = 0;
            interaction.OnLenseEquipBlocked += () => blocked++;
            Host.TapKey(KeyCode.E);
            Host.Wait(0.5f);
            // A lens that has only just been taken does not face the view, so it stays unequipped.
            Assert.False(interaction.IsLenseEquipped);
            TurnHeldItem();
            Host.TapKey(KeyCode.G);
            Host.Wait(1.2f);
            Assert.True(interaction.IsLenseEquipped);
            Assert.Equal(0, blocked);
            // After the quarter turn, G equips the lens: it moves under the camera, layer 9 joins
            // the culling mask, and the bridge's collider turns on.
            Assert.Same(cam.transform, red.transform.parent);
            Assert.NotEqual(0, cam.cullingMask & (1 << 9));
            Assert.True(bridge.enabled);
            look.SetRotation(90f, 0f);
            Host.Step();
            Host.TapKey(KeyCode.E);
            TurnHeldItem();
            Host.TapKey(KeyCode.G);
            Host.Wait(1.2f);
            // With red still equipped, G does not equip blue, which stays the carried item without
            // a parent.
            Assert.Same(blue.transform, interaction.CurrentItem);
            Assert.Null(blue.transform.parent);
            Assert.Same(cam.transform, red.transform.parent);
            Host.TapKey(KeyCode.E);
            // E drops blue, then G unequips red: layer 9 leaves the mask and the bridge turns off
            // at once, and 1.2 s later red is back in hand with its description.
            Host.TapKey(KeyCode.G);
            Assert.Equal(0, cam.cullingMask & (1 << 9));
            Assert.False(bridge.enabled);
            Host.Wait(1.2f);
            Assert.False(interaction.IsLenseEquipped);
            Assert.Same(red.transform, interaction.CurrentItem);
            Assert.Equal("Red", text.text);
        }
    }
}
