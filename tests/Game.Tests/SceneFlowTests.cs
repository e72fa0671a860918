/*
 * Tests for the game's scene flow: the title screen, scene transitions, endings, player spawning,
 * dialogue runners and presenters, text-box tags, story scenes and camera switching. Each test
 * builds its objects inside Host.Build, often registers target scenes with Host.RegisterScene, and
 * drives the run with Host.Step and Host.Wait between assertions. Private helpers at the top
 * assemble the components these systems need: an audio manager, the persistent transition root,
 * dialogue runners on a shared Yarn script, line presenters and levels with spawn points. Many
 * tests reach singletons such as SceneLoader._Instance, SceneTransitionController._Instance,
 * DialogueManager.Instance and GameManager.Instance, so the helpers that create them must run
 * before those calls.
 */
using AYellowpaper.SerializedCollections;
using Eflatun.SceneReference;
using Ibis.Audio;
using Ibis.Scenes;
using Ibis.UI;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Yarn.Unity;
using IbisAudio = Ibis.Audio.AudioManager;

namespace Game.Tests
{
    /// <summary>
    /// Test class built on GameTest, which supplies the Logged check used below.
    /// </summary>
    public class SceneFlowTests : GameTest
    {
        /// <summary>
        /// Every runner compiles this script. Node Intro has four lines, from Ana, Bo, no speaker,
        /// and Ana again, each tagged #tbox with a different value: a known key, a key with an
        /// extra colon part, an unknown key, and a plain known key. Node Other has the single line
        /// "Bo: Bye", so one RequestNextLine after it is shown ends the dialogue.
        /// </summary>
        private const string Yarn = "title: Intro\n---\nAna: Hello #tbox:angry\nBo: Hi there #tbox:calm:x\nNobody speaks here #tbox:nope\n"
            + "Ana: Last #tbox:calm\n===\ntitle: Other\n---\nBo: Bye\n===\n";

        /// <summary>
        /// Builds a reference from the bare scene name, the same name the tests pass to
        /// Host.RegisterScene, so loads and active-scene asserts match on names like "Cave".
        /// </summary>
        private static SceneReference Scene(string name) => SceneReference.FromScenePath(name);

        /// <summary>
        /// Every call makes a new 1x1 sprite, so Assert.Same can tell apart sprites that look the
        /// same.
        /// </summary>
        private static Sprite Pic() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        /// <summary>
        /// Creates a new GameObject holding a single component of type T; when a parent is given,
        /// the object goes under the parent's transform.
        /// </summary>
        private static T Make<T>(string name, GameObject parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Builds an audio manager whose music list holds one clip per track name. Each clip is
        /// 44100 * 60 samples at 44100 Hz, so it lasts 60 seconds, which leaves room for
        /// playback-time checks a few seconds in.
        /// </summary>
        private static IbisAudio Audio(params string[] tracks)
        {
            var manager = Make<IbisAudio>("Audio");
            manager.Settings = ScriptableObject.CreateInstance<AudioConfig>();
            manager.AudioList = ScriptableObject.CreateInstance<AudioList>();
            foreach (string key in tracks)
            {
                manager.AudioList.Music[key] = new MusicClipData { AudioClip = AudioClip.Create(key, 44100 * 60, 2, 44100, false) };
            }
            // The manager gets two music players, A and B; the tests read whichever is
            // ActiveMusicPlayer, or A directly for the fade-out check.
            var players = new IbisAudio.Players
            {
                MusicPlayerA = Make<MusicPlayer>("A", manager.gameObject),
                MusicPlayerB = Make<MusicPlayer>("B", manager.gameObject),
            };
            // The player pair is handed to Host.Set under the name AudioPlayers, not through a
            // public setter.
            Host.Set(manager, "AudioPlayers", players);
            return manager;
        }

        /// <summary>The persistent root: loader, transition controller, screen renderer with its image, main camera.</summary>
        private static CanvasGroup Transition(float hideDelay = 0.2f)
        {
            // All transition parts share one root object: the loader, the transition controller,
            // the screen renderer with its render camera and image, and a camera tagged
            // MainCamera.
            var root = new GameObject("Transitions");
            root.AddComponent<SceneLoader>();
            root.AddComponent<SceneTransitionController>();
            var screen = root.AddComponent<ScreenRenderer>();
            screen.RenderCam = Make<Camera>("RenderCam", root);
            screen.RenderedImage = Make<TweenPanel>("Image", root);
            // The image hides on its own after a load, but only once hideDelay seconds have
            // passed. The transition test uses 0.5 s to catch the image still shown right after
            // the load.
            screen.HideImageOnSceneLoaded = true;
            screen.HideImageDelay = hideDelay;
            Make<Camera>("Main Camera", root).tag = "MainCamera";
            // Returns the image's CanvasGroup so callers can read its alpha to follow the cover's
            // fade in and out.
            return screen.RenderedImage.GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Every runner gets its own YarnProject built from the same script, so nodes Intro and
        /// Other exist on every runner. The presenters are added in the order given.
        /// </summary>
        private static DialogueRunner Runner(params DialoguePresenterBase[] presenters)
        {
            var project = ScriptableObject.CreateInstance<YarnProject>();
            Host.Set(project, "source", Yarn);
            var runner = Make<DialogueRunner>("Runner");
            Host.Set(runner, "yarnProject", project);
            runner.DialoguePresenters.AddRange(presenters);
            return runner;
        }

        /// <summary>
        /// The manager's MainRunner is the runner that DialogueManager.StartDialogue and
        /// DialogueInteractable use unless a runner key is given.
        /// </summary>
        private static DialogueManager Dialogue(DialogueRunner main)
        {
            var manager = Make<DialogueManager>("Dialogue");
            Host.Set(manager, "MainRunner", main);
            return manager;
        }

        /// <summary>
        /// A line presenter with its own CanvasGroup for visibility and a child TMP_Text. The tests
        /// read the text to see which line was shown last.
        /// </summary>
        private static LinePresenter Line(string name)
        {
            var presenter = Make<LinePresenter>(name);
            presenter.canvasGroup = presenter.gameObject.AddComponent<CanvasGroup>();
            presenter.lineText = Make<TMP_Text>("Text", presenter.gameObject);
            return presenter;
        }

        /// <summary>A level: GameManager with a player and a spawn controller (default point at x = -1).</summary>
        private static GameManager Level(PlayerSpawnData data, params (string key, float x)[] points)
        {
            // The player body needs a SpriteRenderer and PlayerData on it before the GameManager
            // starts.
            var player = new GameObject("Player");
            var body = player.AddComponent<TopDownPlayer>();
            Host.Set(body, "spriteRenderer", player.AddComponent<SpriteRenderer>());
            body.PlayerData = ScriptableObject.CreateInstance<PlayerData>();
            var spawn = Make<PlayerSpawnController>("Spawn");
            Host.Set(spawn, "SpawnData", data);
            // The fallback point sits at x = -1, away from every keyed point, so a test can tell
            // from the player's position which point was used.
            var fallback = Make<PlayerSpawnPosition>("Default", spawn.gameObject);
            fallback.transform.position = new Vector3(-1f, 0f, 0f);
            Host.Set(spawn, "DefaultSpawnPosition", fallback);
            // Keyed points go into the controller's SpawnPoints dictionary, each at (x, 0, 0), so
            // Level(data, ("Door", 7f)) places Door at (7, 0, 0).
            foreach (var (key, x) in points)
            {
                var point = Make<PlayerSpawnPosition>(key, spawn.gameObject);
                point.transform.position = new Vector3(x, 0f, 0f);
                Host.Get<SerializedDictionary<string, PlayerSpawnPosition>>(spawn, "SpawnPoints")[key] = point;
            }
            var manager = Make<GameManager>("GameManager");
            Host.Set(manager, "Player", body);
            Host.Set(manager, "SpawnController", spawn);
            return manager;
        }

        [Fact]
        public void TitlePlaysInicioAndStartGameResetsTheRunAndLoadsTheIntro()
        {
            // Run state starts away from the reset values: one pickup, the jump mask and essence
            // 5. The assertions after StartGame can then see the reset.
            var inventory = ScriptableObject.CreateInstance<Inventory>();
            inventory.addPickupToInventory(ScriptableObject.CreateInstance<PickupData>());
            var data = ScriptableObject.CreateInstance<PlayerData>();
            data.ActiveMask = MaskType.JumpMask;
            data.Essence = 5f;
            Host.RegisterScene("Intro", () => new GameObject("IntroRoot"));
            TitleController title = null;
            IbisAudio audio = null;
            Host.Build(() =>
            {
                audio = Audio("Inicio");
                Transition();
                Make<InventoryManager>("Inventory").inventory = inventory;
                title = Make<TitleController>("Title");
                title.IntroScene = Scene("Intro");
                title.PlayerData = data;
            });
            Host.Step();
            // After the first step the title has started the "Inicio" track on the active music
            // player.
            Assert.Equal("Inicio", audio.AudioPlayers.ActiveMusicPlayer.CurrentTrack.name);
            Assert.True(audio.AudioPlayers.ActiveMusicPlayer.IsPlaying);

            title.StartGame();
            Assert.Empty(inventory.currentObjects);
            Assert.Equal(MaskType.None, data.ActiveMask);
            // StartGame puts essence back to 50, whatever it was before (5 here).
            Assert.Equal(50f, data.Essence);
            Host.Wait(0.5f);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("IntroRoot"));
            // Unity's bool conversion is false for a destroyed object, so this checks that the
            // title went away with the old scene.
            Assert.False(title);
        }

        [Fact]
        public void TitleQuitGameEndsTheProgram()
        {
            TitleController title = null;
            Host.Build(() => title = Make<TitleController>("Title"));
            title.QuitGame();
            // QuitGame ends the program, which the host records in QuitRequested.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void TransitionFadesMusicShowsImageBeforeLoadingAndHidesItAfterItsDelay()
        {
            Host.RegisterScene("Cave", () => new GameObject("CaveRoot"));
            IbisAudio audio = null;
            CanvasGroup image = null;
            Host.Build(() =>
            {
                audio = Audio("Inicio");
                // The hide delay of 0.5 s is longer than the 0.2 s wait below, so the image is
                // still fully shown just after the load.
                image = Transition(0.5f);
            });
            Host.Step();
            audio.PlayMusic("Inicio");
            string loaded = null;
            SceneLoader._Instance.OnSceneLoaded.AddListener(s => loaded = s);
            // The cover image starts hidden.
            Assert.Equal(0f, image.alpha);

            SceneTransitionController._Instance.LoadScene(Scene("Cave"), true);
            // The fade-in takes several steps; the loop stops as soon as alpha reaches 1 and gives
            // up after 30 steps, so the assert below fails rather than hanging.
            for (int i = 0; i < 30 && image.alpha < 1f; i++) Host.Step();
            Assert.Equal(1f, image.alpha);
            // No load has happened while the cover faded in, so the scene only changes behind a
            // fully shown image.
            Assert.Null(loaded);

            Host.Wait(0.2f);
            Assert.Equal("Cave", loaded);
            Assert.Equal(1f, image.alpha);
            // Once the load has happened, the render camera is turned off and the image stays up
            // until its delay runs out.
            Assert.False(ScreenRenderer._Instance.RenderCam.gameObject.activeSelf);
            Host.Wait(1.2f);
            Assert.Equal(0f, image.alpha);
            // By the end, the music on player A has faded to zero volume, as the load was asked
            // for with its second argument set to true.
            Assert.Equal(0f, audio.AudioPlayers.MusicPlayerA.GetAudioSource.volume);
        }

        [Fact]
        public void IntroLoadsItsSceneOnlyWhenItsOwnNodeCompletes()
        {
            Host.RegisterScene("Cave", () => new GameObject("CaveRoot"));
            DialogueRunner runner = null;
            IntroController intro = null;
            Host.Build(() =>
            {
                Transition();
                runner = Runner(Line("Box"));
                Dialogue(runner);
                intro = Make<IntroController>("Intro");
                intro.DialogueNode = "Intro";
                intro.TargetScene = Scene("Cave");
                // The intro listens to every node completion, so OnNodeCompleted receives other
                // nodes' names too.
                runner.onNodeComplete.AddListener(intro.OnNodeCompleted);
            });
            Host.Step();
            Assert.True(runner.IsDialogueRunning);
            // Completion of a different node ("Other") must not trigger the load; the wait shows
            // that CaveRoot never appears.
            intro.OnNodeCompleted("Other");
            Host.Wait(0.5f);
            Assert.Null(GameObject.Find("CaveRoot"));

            // The first line is already shown, so three requests step through the other Intro
            // lines and the fourth ends the node, which fires onNodeComplete with "Intro".
            for (int i = 0; i < 4; i++) runner.RequestNextLine();
            Assert.False(runner.IsDialogueRunning);
            Host.Wait(0.5f);
            Assert.Equal("Cave", SceneManager.GetActiveScene().name);
        }

        [Theory]
        [InlineData(true, "GoodEnd")]
        [InlineData(false, "BadEnd")]
        public void GameManagerEndingsLoadTheirScene(bool good, string expected)
        {
            // The ending scenes need no content; only the active scene name is checked.
            Host.RegisterScene("GoodEnd", () => { });
            Host.RegisterScene("BadEnd", () => { });
            GameManager manager = null;
            Host.Build(() =>
            {
                Transition();
                manager = Make<GameManager>("GameManager");
                manager.GoodEndingScene = Scene("GoodEnd");
                manager.BadEndingScene = Scene("BadEnd");
            });
            Host.Step();
            if (good) manager.GoodEnding();
            else manager.BadEnding();
            Host.Wait(0.5f);
            Assert.Equal(expected, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void BadEndingRunsItsDialogueMusicAtTheCurrentTimeAndTheWornMask()
        {
            var data = ScriptableObject.CreateInstance<PlayerData>();
            data.ActiveMask = MaskType.JumpMask;
            Sprite jump = Pic();
            DialogueRunner runner = null;
            LinePresenter box = null;
            Image image = null;
            // The bad-ending scene brings its own runner, ending controller and mask display. The
            // controller is set to play node Other with track "Sad", and the mask display maps
            // mask names to sprites.
            Host.RegisterScene("BadEnd", () =>
            {
                runner = Runner(box = Line("Box"));
                Dialogue(runner);
                var ending = Make<EndingController>("Ending");
                ending.DialogueNode = "Other";
                ending.MusicTrack = "Sad";
                var mask = Make<BadEndingMask>("Mask");
                mask.PlayerData = data;
                mask.MaskImage = image = Make<Image>("Image");
                // Both masks are keyed by the MaskType name. JumpMask is the one being worn, so
                // its sprite must be the one shown.
                mask.Masks["WaterMask"] = Pic();
                mask.Masks["JumpMask"] = jump;
            });
            IbisAudio audio = null;
            GameManager manager = null;
            Host.Build(() =>
            {
                audio = Audio("Cave", "Sad");
                Transition();
                manager = Make<GameManager>("GameManager");
                manager.BadEndingScene = Scene("BadEnd");
            });
            Host.Step();
            audio.PlayMusic("Cave");
            // The start time is taken in real time because the track position is compared with the
            // real time elapsed since the "Cave" track began.
            float started = Time.realtimeSinceStartup;
            Host.Wait(2f);
            manager.BadEnding();
            Host.Wait(0.5f);

            Assert.True(runner.IsDialogueRunning);
            Assert.Equal("Bo: Bye", box.lineText.text);
            MusicPlayer music = audio.AudioPlayers.ActiveMusicPlayer;
            Assert.Equal("Sad", music.CurrentTrack.name);
            // The "Sad" track picks up from the playback position the previous track had reached,
            // not from zero. About 2.5 s have passed since "Cave" began, so the audio time must be
            // that value within 0.05 s.
            Assert.InRange(music.GetAudioSource.time, Time.realtimeSinceStartup - started - 0.05f, Time.realtimeSinceStartup - started + 0.05f);
            Assert.Same(jump, image.sprite);
        }

        [Fact]
        public void SceneChangeStoresTheSpawnKeyAndTheNextLevelPlacesThePlayerThere()
        {
            var data = ScriptableObject.CreateInstance<PlayerSpawnData>();
            // Both levels share the same PlayerSpawnData asset, so the key written in this scene
            // is still there when Cave's level starts. Cave's Door point sits at x = 7 and Well at
            // x = 3.
            Host.RegisterScene("Cave", () => Level(data, ("Door", 7f), ("Well", 3f)));
            SceneChangeController change = null;
            Host.Build(() =>
            {
                Transition();
                Level(data);
                change = Make<SceneChangeController>("Exit");
                change.TargetScene = Scene("Cave");
                change.TargetSpawnPoint = "Door";
            });
            Host.Step();
            change.GoToScene();
            // The key is stored at once in GoToScene, before any load.
            Assert.Equal("Door", data.SpawnPositionKey);
            Host.Wait(0.5f);
            // After the load, GameManager.Instance is Cave's manager, and its player stands on
            // Door at (7, 0, 0), not on Well or the fallback.
            Assert.Equal(new Vector3(7f, 0f, 0f), GameManager.Instance.Player.transform.position);
        }

        [Theory]
        [InlineData("Nowhere")]
        [InlineData("")]
        [InlineData(null)]
        public void SpawnWithAnUnknownOrEmptyKeyUsesTheDefaultPoint(string key)
        {
            var data = ScriptableObject.CreateInstance<PlayerSpawnData>();
            // For the null case the asset is never written to; "" and "Nowhere" are stored but
            // match no point. All three must fall back to (-1, 0, 0).
            if (key != null) data.SetTargetSpawnPosition(key);
            GameManager manager = null;
            Host.Build(() => manager = Level(data, ("Door", 7f)));
            Host.Step();
            Assert.Equal(new Vector3(-1f, 0f, 0f), manager.Player.transform.position);
        }

        [Fact]
        public void DialogueInteractableStartsTheMainRunnerAndABusyRunnerIgnoresNewRequests()
        {
            DialogueRunner runner = null;
            LinePresenter box = null;
            DialogueInteractable sign = null;
            Host.Build(() =>
            {
                runner = Runner(box = Line("Box"));
                Dialogue(runner);
                sign = Make<DialogueInteractable>("Sign");
                sign.DialogueNode = "Other";
            });
            Host.Step();
            sign.Action();
            Assert.True(runner.IsDialogueRunning);
            // The sign's node Other runs on the main runner, and its single line is shown at once.
            Assert.Equal("Bo: Bye", box.lineText.text);
            DialogueManager.Instance.StartDialogue("Intro");
            Host.Step();
            // A second start while the runner is busy changes nothing and logs no "already
            // running" message.
            Assert.Equal("Bo: Bye", box.lineText.text);
            Assert.False(Logged("already running"));
            // Other has just one line, so one request ends the dialogue.
            runner.RequestNextLine();
            Assert.False(runner.IsDialogueRunning);
        }

        [Fact]
        public void DialogueTriggerRunsAKeyedRunnerAndFramesItsPointUntilStopped()
        {
            DialogueRunner npc = null;
            DialogueTrigger trigger = null;
            CinemachineTargetGroup group = null;
            int stopped = 0;
            Host.Build(() =>
            {
                var manager = Dialogue(Runner(Line("Main")));
                npc = Runner(Line("NpcBox"));
                // The NPC runner is reachable only through the key "npc" in the manager's Runners
                // dictionary, not as MainRunner.
                manager.Runners["npc"] = npc;
                group = Make<CinemachineTargetGroup>("Group");
                var groups = Make<TargetGroupController>("Groups");
                Host.Set(groups, "TargetGroup", group);
                var game = Make<GameManager>("GameManager");
                Host.Set(game, "TargetGroupController", groups);
                trigger = Make<DialogueTrigger>("Trigger");
                // With UseRunnerDirectly off, the trigger looks up its runner by DialogueRunnerKey
                // through the manager.
                trigger.UseRunnerDirectly = false;
                trigger.DialogueRunnerKey = "npc";
                trigger.DialogueNode = "Other";
                trigger.TargetPoint = Make<CameraTargetPoint>("Point", trigger.gameObject);
                trigger.OnDialogueStopped.AddListener(() => stopped++);
            });
            Host.Step();
            trigger.StartDialogue();
            // Starting twice must not add the target point to the group twice and must not log
            // "already running".
            trigger.StartDialogue();
            Assert.True(npc.IsDialogueRunning);
            Assert.False(DialogueManager.Instance.MainRunner.IsDialogueRunning);
            Assert.Single(group.Targets);
            Assert.Same(trigger.TargetPoint.transform, group.Targets[0].Object);
            Assert.False(Logged("already running"));

            trigger.StopDialogue();
            Assert.False(npc.IsDialogueRunning);
            // Stopping fires OnDialogueStopped once and removes the point from the target group.
            Assert.Equal(1, stopped);
            Assert.Empty(group.Targets);
            // An unknown runner key starts nothing, either on the keyed runner or on the main
            // runner.
            DialogueManager.Instance.StartDialogue("Other", "missing");
            Assert.False(npc.IsDialogueRunning || DialogueManager.Instance.MainRunner.IsDialogueRunning);
        }

        [Fact]
        public void MultiLinePresenterRoutesEachLineToItsSpeakersPresenter()
        {
            DialogueRunner runner = null;
            LinePresenter ana = null, bo = null;
            Host.Build(() =>
            {
                var multi = Make<MultiLinePresenter>("Multi");
                var presenters = Host.Get<SerializedDictionary<string, LinePresenter>>(multi, "Presenters");
                presenters["Ana"] = ana = Line("Ana");
                presenters["Bo"] = bo = Line("Bo");
                runner = Runner(multi);
                // Both boxes start visible here. The first step below checks that the multi
                // presenter hides them at start.
                ana.canvasGroup.alpha = bo.canvasGroup.alpha = 1f;
            });
            Host.Step();
            Assert.Equal(0f, ana.canvasGroup.alpha);
            Assert.Equal(0f, bo.canvasGroup.alpha);
            runner.StartDialogue("Intro");
            // Each line goes only to the presenter whose dictionary key matches the speaker, and
            // only that presenter's box becomes visible.
            Assert.Equal("Ana: Hello", ana.lineText.text);
            Assert.Equal(1f, ana.canvasGroup.alpha);
            Assert.Equal(0f, bo.canvasGroup.alpha);
            runner.RequestNextLine();
            Assert.Equal("Bo: Hi there", bo.lineText.text);
            // Moving to Bo's line hides Ana's box again.
            Assert.Equal(0f, ana.canvasGroup.alpha);
            runner.RequestNextLine();
            // The third request passes over the speakerless line and then shows Ana's last line.
            // The dialogue is still running because that line has not been dismissed yet.
            Assert.Equal("Ana: Last", ana.lineText.text);
            Assert.True(runner.IsDialogueRunning);
        }

        [Fact]
        public void TextBoxSelectorSwapsSpritesOnlyForAKnownTboxTag()
        {
            DialogueRunner runner = null;
            Image background = null, button = null;
            // The two entries fill different slots, so a swap to calm can be seen both as the
            // indicator set and as the background cleared.
            var angry = new TextBoxSelector.TextBoxData { Background = Pic() };
            var calm = new TextBoxSelector.TextBoxData { Indicator = Pic() };
            Host.Build(() =>
            {
                var selector = Make<TextBoxSelector>("Boxes");
                Host.Set(selector, "TargetBackground", background = Make<Image>("Background"));
                Host.Set(selector, "TargetButton", button = Make<Image>("Button"));
                var boxes = Host.Get<SerializedDictionary<string, TextBoxSelector.TextBoxData>>(selector, "TextBoxes");
                boxes["angry"] = angry;
                boxes["calm"] = calm;
                // This entry matches the full tag value "calm:x". The asserts below expect that
                // line to change neither sprite even so.
                boxes["calm:x"] = new TextBoxSelector.TextBoxData();
                // The selector is listed before the line presenter, so it sees each line's tags as
                // that line is shown.
                runner = Runner(selector, Line("Box"));
            });
            Host.Step();
            runner.StartDialogue("Intro");
            Assert.Same(angry.Background, background.sprite);
            runner.RequestNextLine();
            runner.RequestNextLine();
            // After the lines tagged calm:x and nope, the angry background is still in place and
            // the button is still empty.
            Assert.Same(angry.Background, background.sprite);
            Assert.Null(button.sprite);
            runner.RequestNextLine();
            Assert.Same(calm.Indicator, button.sprite);
            // The calm tag sets every slot from its entry. The background becomes null because
            // calm has no Background, not because the old sprite was kept.
            Assert.Null(background.sprite);
        }

        [Fact]
        public void StorySceneShowMovesItsTargetsAndMakesItsCameraLive()
        {
            StorySceneSwitch stories = null;
            Transform actor = null;
            CinemachineBrain brain = null;
            CinemachineCamera forestCam = null, lakeCam = null;
            int shown = 0, hidden = 0;
            Host.Build(() =>
            {
                brain = Make<CinemachineBrain>("Main Camera");
                actor = new GameObject("Actor").transform;
                stories = Make<StorySceneSwitch>("Stories");
                var forest = Make<StoryScene>("Forest", stories.gameObject);
                forest.UseCamera = true;
                forest.Camera = forestCam = Make<CinemachineCamera>("ForestCam", forest.gameObject);
                forestCam.transform.position = new Vector3(0f, 5f, -10f);
                var mark = Make<MoveTarget>("Mark", forest.gameObject);
                mark.transform.position = new Vector3(3f, 2f, 0f);
                mark.Target = actor;
                forest.MoveTargets.Add(mark);
                forest.OnShow.AddListener(() => shown++);
                forest.OnHide.AddListener(() => hidden++);
                var lake = Make<StoryScene>("Lake", stories.gameObject);
                lake.UseCamera = true;
                lake.Camera = lakeCam = Make<CinemachineCamera>("LakeCam", lake.gameObject);
                stories.FindTargets();
                stories.SwitchDefaultOnStart = true;
                stories.DefaultKey = "Lake";
            });
            // The OnHide count is already 1 right after the build, before any step, so forest was
            // hidden during setup.
            Assert.Equal(1, hidden);
            Host.Step();
            Assert.Equal("Lake", stories.CurrentKey);
            // With SwitchDefaultOnStart on, the first step switches to DefaultKey "Lake" and makes
            // its camera live.
            Assert.Same(lakeCam, brain.ActiveVirtualCamera);

            stories.Switch("Forest");
            // The move is not done during Switch; the actor only reaches the mark's position (3,
            // 2, 0) on the next step.
            Assert.Equal(Vector3.zero, actor.position);
            Host.Step();
            Assert.Equal(new Vector3(3f, 2f, 0f), actor.position);
            Assert.Equal(1, shown);
            Assert.Same(forestCam, brain.ActiveVirtualCamera);
            // The brain takes the live camera's position at once, with no blend left to wait for.
            Assert.Equal(forestCam.transform.position, brain.transform.position);
        }

        [Fact]
        public void StorySceneKeysUseNameOrYarnIdKeepTheFirstAndIgnoreUnknownKeys()
        {
            StorySceneSwitch stories = null;
            StoryScene lake = null;
            Host.Build(() =>
            {
                stories = Make<StorySceneSwitch>("Stories");
                Make<StoryScene>("Forest", stories.gameObject);
                lake = Make<StoryScene>("Lake", stories.gameObject);
                lake.UseYarnLineId = true;
                lake.YarnLineId = "line:lake";
                var copy = Make<StoryScene>("Copy", stories.gameObject);
                copy.UseYarnLineId = true;
                copy.YarnLineId = "line:lake";
                // The copy repeats lake's Yarn line id and is inactive. The keys below show that
                // only the first scene keeps a key that is in use twice.
                copy.gameObject.SetActive(false);
                stories.FindTargets();
                stories.StoryScenePrefab = Host.Prefab("Cave", go => go.AddComponent<StoryScene>()).GetComponent<StoryScene>();
            });
            // Scenes with UseYarnLineId are keyed by the id, the others by their object name, so
            // the keys are "Forest" and "line:lake".
            Assert.Equal(new[] { "Forest", "line:lake" }, stories.Targets.Keys);
            Assert.Same(lake, stories.Targets["line:lake"].StoryScene);
            stories.Switch("line:lake");
            // "Lake" is not a key, because that scene is keyed by its id, so the switch is ignored
            // and CurrentKey stays "line:lake".
            stories.Switch("Lake");
            Assert.Equal("line:lake", stories.CurrentKey);

            // AddStoryScene creates a new scene from StoryScenePrefab under the switch and adds it
            // under its name "Cave".
            stories.AddStoryScene();
            StoryScene cave = stories.Targets["Cave"].StoryScene;
            Assert.Equal("Cave", cave.name);
            Assert.Same(stories.transform, cave.transform.parent);
        }

        [Fact]
        public void CameraSwitchKeysByParentAndMakesTheSwitchedCameraLive()
        {
            CameraSwitch cameras = null;
            CinemachineBrain brain = null;
            CinemachineCamera wide = null, close = null;
            Host.Build(() =>
            {
                brain = Make<CinemachineBrain>("Main Camera");
                cameras = Make<CameraSwitch>("Room");
                wide = Make<CinemachineCamera>("Wide", cameras.gameObject);
                close = Make<CinemachineCamera>("Close", cameras.gameObject);
                cameras.FindTargets();
                // FindTargets runs twice on purpose; the key list below shows the second run adds
                // no duplicates.
                cameras.FindTargets();
            });
            // Camera keys are the parent's name and the camera's name joined by a slash.
            Assert.Equal(new[] { "Room/Wide", "Room/Close" }, cameras.Targets.Keys);
            // Finding targets alone makes no camera live.
            Assert.Null(brain.ActiveVirtualCamera);
            cameras.Switch("Room/Close");
            Assert.True(close.gameObject.activeSelf);
            Assert.Same(close, brain.ActiveVirtualCamera);
            cameras.Switch("Room/Wide");
            Assert.Same(wide, brain.ActiveVirtualCamera);
            // Passing false for the flag turns the named camera's object off instead of making it
            // live.
            cameras.Switch("Room/Close", false);
            Assert.False(close.gameObject.activeSelf);
        }
    }
}
