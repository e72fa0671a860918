/*
 * Covers the Ibis modules. These are a music system with two players and crossfades, SFX routing
 * by pitch, config-driven volumes, a pause manager, and a localization manager with PlayerPrefs
 * persistence. Also covered are trigger, lifecycle, platform and UI helper components, a tag-held
 * enabled state, and a typed variable group. The helpers build a fixed AudioManager tree, a
 * falling crate with a pause manager, and a localization manager with three variable groups. Tests
 * then drive time with Host.Wait and Host.Step and read AudioSource state, captured log lines and
 * PlayerPrefs. The alias makes AudioManager mean Ibis.Audio.AudioManager throughout.
 */
using System.Collections.Generic;
using System.Linq;
using Ibis.Audio;
using Ibis.Events;
using Ibis.Localization;
using Ibis.Pause;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using Xunit;

namespace Game.Tests
{
    using AudioManager = Ibis.Audio.AudioManager;

    public class IbisTests : GameTest
    {
        /// <summary>Host.Reset keeps the platform and version, so the test that sets them puts them back.</summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            // The object is parented before T is added, so the component lives under parent from
            // the moment it exists.
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The arguments are length in samples, channels, frequency and streaming. seconds × 1000
        /// samples at 1000 Hz gives a clip exactly that many seconds long, so Cueva's 90000 samples
        /// are the 90 s that GetMusicLength reports.
        /// </summary>
        private static AudioClip Clip(string name, int seconds) => AudioClip.Create(name, seconds * 1000, 2, 1000, false);

        /// <summary>The AudioManager prefab: two music players and two SFX players as its children.</summary>
        private static AudioManager Audio(float music = 1f, float sfx = 1f)
        {
            // music and sfx become the config volumes that every player multiplies by a clip's
            // BaseVolume.
            AudioManager audio = null;
            Host.Build(() =>
            {
                audio = new GameObject("Audio").AddComponent<AudioManager>();
                audio.Settings = ScriptableObject.CreateInstance<AudioConfig>();
                audio.Settings.MusicVolume = music;
                audio.Settings.SFXVolume = sfx;
                audio.AudioList = ScriptableObject.CreateInstance<AudioList>();
                // Inicio has base volume 0.8 and no fade. Cueva fades in and out over one second,
                // and the later asserts treat its base volume as 1. step gets a random pitch
                // between 0.8 and 1.2. click plays at 0.5 with no random pitch.
                audio.AudioList.Music["Inicio"] = new MusicClipData { AudioClip = Clip("Inicio", 120), BaseVolume = 0.8f };
                audio.AudioList.Music["Cueva"] = new MusicClipData
                {
                    AudioClip = Clip("Cueva", 90), FadeTime = true,
                    FadeParams = new MusicClipData.FadeParameters { FadeInTime = 1f, FadeOutTime = 1f }
                };
                audio.AudioList.SFX["step"] = new SFXClipData
                {
                    AudioClip = Clip("step", 1), RandomPitch = true,
                    PitchParams = new SFXClipData.PitchParameters { MinRange = 0.8f, MaxRange = 1.2f }
                };
                audio.AudioList.SFX["click"] = new SFXClipData { AudioClip = Clip("click", 1), BaseVolume = 0.5f };
                AudioManager.Players p = audio.AudioPlayers;
                p.MusicPlayerA = Child<MusicPlayer>(audio, "MusicA");
                p.MusicPlayerB = Child<MusicPlayer>(audio, "MusicB");
                p.SFXPlayer = Child<SFXPlayer>(audio, "SFX");
                p.NoPitchSFXPlayer = Child<SFXPlayer>(audio, "SFXNoPitch");
            });
            return audio;
        }

        /// <summary>
        /// Reads the private oneShots list of the host's AudioSource, which holds one clip and
        /// volume-scale pair for each PlayOneShot call.
        /// </summary>
        private static List<(AudioClip clip, float scale)> OneShots(AudioPlayer player)
            => Host.Get<List<(AudioClip, float)>>(player.GetAudioSource, "oneShots");

        [Fact]
        public void AudioProxyPlaysMusicCrossesToTheOtherPlayerAtTheCurrentTimeAndFadesOut()
        {
            // With music at 0.5, Inicio on player A plays at 0.5 × 0.8 = 0.4.
            AudioManager audio = Audio(music: 0.5f);
            AudioProxy proxy = null;
            Host.Build(() => proxy = new GameObject("Proxy").AddComponent<AudioProxy>());
            AudioSource a = audio.AudioPlayers.MusicPlayerA.GetAudioSource, b = audio.AudioPlayers.MusicPlayerB.GetAudioSource;

            proxy.PlayMusic("Inicio");
            Assert.True(a.isPlaying);
            Assert.Equal(0.4f, a.volume, 3);
            Host.Wait(2f);
            // Cueva must take over on B at A's current time of 2 s. Inicio has no fade, so A stops
            // at once.
            proxy.PlayMusicAtCurrentTime("Cueva");
            Assert.Same(audio.AudioPlayers.MusicPlayerB, audio.AudioPlayers.ActiveMusicPlayer);
            Assert.True(b.isPlaying);
            Assert.Equal(2f, b.time, 1);
            Assert.False(a.isPlaying);
            // The length is the clip length in seconds. A key missing from the Music list, such as
            // the SFX key click, yields -1.
            Assert.Equal(90f, audio.GetMusicLength("Cueva"));
            Assert.Equal(-1f, audio.GetMusicLength("click"));

            // Cueva's one-second fade-in ends at 0.5, which is config 0.5 × base 1.
            Host.Wait(1.1f);
            Assert.Equal(0.5f, b.volume, 3);
            // FadeOutMusic silences and stops B within 0.3 s, well before Cueva's one-second
            // FadeOutTime would run out.
            proxy.FadeOutMusic();
            Host.Wait(0.3f);
            Assert.Equal(0f, b.volume);
            Assert.False(b.isPlaying);
            // The next track goes to A, the player B handed back.
            proxy.PlayMusic("Cueva");
            Assert.True(a.isPlaying);
            // click has no random pitch, so it must go to NoPitchSFXPlayer as exactly one
            // one-shot.
            proxy.PlaySFX("click");
            Assert.Equal("click", OneShots(audio.AudioPlayers.NoPitchSFXPlayer).Single().clip.name);
        }

        [Fact]
        public void MusicCrossFadeHandsOverToTheIdlePlayerWhileTheOldOneFadesOutThenStops()
        {
            // Cueva fades in on A, and a repeat request for it is refused with a log line. Inicio
            // then takes over on B while A fades out over Cueva's one second and stops. StopMusic
            // fades the active track. Returning to a track that is still fading on the idle player
            // restarts it there.
            AudioManager audio = Audio();
            MusicPlayer pa = audio.AudioPlayers.MusicPlayerA, pb = audio.AudioPlayers.MusicPlayerB;
            AudioSource a = pa.GetAudioSource, b = pb.GetAudioSource;

            audio.PlayMusic("Cueva");
            // Cueva starts from silence, sits mid-fade at 0.5 s and is full after 1.1 s.
            Assert.Equal(0f, a.volume);
            Host.Wait(0.5f);
            Assert.InRange(a.volume, 0.05f, 0.95f);
            Host.Wait(0.6f);
            Assert.Equal(1f, a.volume, 3);
            // Asking for the track that is already playing logs a message and leaves B untouched.
            audio.PlayMusic("Cueva");
            Assert.True(Logged("track already playing"));
            Assert.False(b.isPlaying);

            // Inicio has no fade-in, so B jumps straight to 0.8 at 30 s, while A keeps playing and
            // fading Cueva out until its one second is up.
            audio.PlayMusicAtTime("Inicio", 30f);
            Assert.Same(pb, audio.AudioPlayers.ActiveMusicPlayer);
            Assert.Equal(30f, b.time, 1);
            Assert.Equal(0.8f, b.volume, 3);
            Host.Wait(0.5f);
            Assert.True(a.isPlaying);
            Assert.InRange(a.volume, 0.05f, 0.95f);
            Host.Wait(0.6f);
            Assert.False(a.isPlaying);

            // The handover goes back to A. B stops at once because Inicio has no fade-out.
            audio.PlayMusic("Cueva");
            Assert.Same(pa, audio.AudioPlayers.ActiveMusicPlayer);
            Assert.True(a.isPlaying);
            Assert.False(b.isPlaying);
            Host.Wait(1.1f);
            // StopMusic fades Cueva out over its one second, so after 1.1 s A is silent.
            audio.StopMusic();
            Host.Wait(1.1f);
            Assert.Equal(0f, a.volume);

            // Back to a track still fading out on the idle player: it restarts there at the time asked.
            audio.PlayMusic("Cueva");
            Host.Wait(1.1f);
            audio.PlayMusic("Inicio");
            Host.Wait(0.5f);
            audio.PlayMusicAtTime("Cueva", 20f);
            Assert.Same(pb, audio.AudioPlayers.ActiveMusicPlayer);
            Assert.Equal(20f, b.time, 1);
            // After 1.1 s B is full and still playing, so the fade-out it was in when Cueva was
            // requested again was dropped in favour of the new fade-in.
            Host.Wait(1.1f);
            Assert.True(b.isPlaying);
            Assert.Equal(1f, b.volume, 3);
        }

        /// <summary>
        /// Rows: step uses its random 0.8–1.2 range on SFXPlayer. click, with no random pitch,
        /// plays at 1 on NoPitchSFXPlayer. An explicit pitch always goes to SFXPlayer at exactly
        /// that value: 2.5 for click, and 0.5 for step, replacing its range.
        /// </summary>
        [Theory]
        [InlineData("step", 0f, false, 0.8f, 1.2f)]
        [InlineData("click", 0f, true, 1f, 1f)]
        [InlineData("click", 2.5f, false, 2.5f, 2.5f)]
        [InlineData("step", 0.5f, false, 0.5f, 0.5f)]
        public void SfxPitchFollowsTheClipAndAnExplicitPitchWinsForOnePlay(string key, float pitch, bool noPitchPlayer, float min, float max)
        {
            AudioManager audio = Audio();
            SFXPlayer used = noPitchPlayer ? audio.AudioPlayers.NoPitchSFXPlayer : audio.AudioPlayers.SFXPlayer;
            SFXPlayer other = noPitchPlayer ? audio.AudioPlayers.SFXPlayer : audio.AudioPlayers.NoPitchSFXPlayer;
            var pitches = new HashSet<float>();
            // Ten plays per row. A random range must produce more than one distinct pitch, and a
            // fixed pitch exactly one.
            for (int i = 0; i < 10; i++)
            {
                // A pitch of 0 in the data means no explicit pitch, so the overload without one is
                // used.
                if (pitch > 0f) audio.PlaySFX(key, pitch);
                else audio.PlaySFX(key);
                Assert.InRange(used.GetAudioSource.pitch, min, max);
                pitches.Add(used.GetAudioSource.pitch);
            }
            Assert.Equal(10, OneShots(used).Count(s => s.clip.name == key));
            // The player not chosen must have received no one-shots at all.
            Assert.Empty(OneShots(other));
            Assert.Equal(min < max, pitches.Count > 1);

            // One more plain play of step must fall back into its random range, so an explicit
            // pitch lasts for one play only.
            audio.PlaySFX("step");
            Assert.InRange(audio.AudioPlayers.SFXPlayer.GetAudioSource.pitch, 0.8f, 1.2f);
        }

        [Fact]
        public void AudioConfigVolumeChangesReachEveryPlayerTimesItsClipVolume()
        {
            // click plays at sfx 0.25 × base 0.5 = 0.125. The music volume event must stay silent
            // while nothing has changed.
            AudioManager audio = Audio(music: 0.5f, sfx: 0.25f);
            float? heard = null;
            audio.OnMusicVolumeChanged += v => heard = v;
            audio.PlayMusic("Inicio");
            audio.PlaySFX("click");
            Host.Step();
            Assert.Null(heard);
            Assert.Equal(0.125f, audio.AudioPlayers.NoPitchSFXPlayer.GetAudioSource.volume, 3);

            // Editing the config asset's fields is picked up within one step, without any call on
            // the manager.
            audio.Settings.MusicVolume = 1f;
            audio.Settings.SFXVolume = 0.5f;
            Host.Step();
            Assert.Equal(1f, heard);
            // A plays Inicio at 1 × 0.8. Idle B shows the plain music volume of 1. NoPitch plays
            // click at 0.5 × 0.5 = 0.25, and the idle SFXPlayer shows the plain 0.5.
            Assert.Equal(0.8f, audio.AudioPlayers.MusicPlayerA.GetAudioSource.volume, 3);
            Assert.Equal(1f, audio.AudioPlayers.MusicPlayerB.GetAudioSource.volume, 3);
            Assert.Equal(0.25f, audio.AudioPlayers.NoPitchSFXPlayer.GetAudioSource.volume, 3);
            Assert.Equal(0.5f, audio.AudioPlayers.SFXPlayer.GetAudioSource.volume, 3);
        }

        /// <summary>
        /// The crate sits 10 units up with gravity, carries PausableTest, and shares the build with
        /// a PauseManager.
        /// </summary>
        private static Rigidbody Crate(out PauseManager pause)
        {
            Rigidbody body = null;
            PauseManager manager = null;
            Host.Build(() =>
            {
                var crate = new GameObject("Crate");
                crate.transform.position = new Vector3(0f, 10f, 0f);
                body = crate.AddComponent<Rigidbody>();
                crate.AddComponent<PausableTest>();
                manager = new GameObject("Pause").AddComponent<PauseManager>();
            });
            pause = manager;
            return body;
        }

        [Fact]
        public void PauseManagerFreezesAndReleasesThePausableBody()
        {
            Rigidbody body = Crate(out PauseManager pause);
            // Ten steps of free fall take the crate below its start height.
            Host.Step(10);
            float y = body.transform.position.y;
            Assert.True(y < 10f);
            pause.Pause();
            Host.Step(10);
            Assert.True(PauseManager.Paused);
            // While paused, the crate's height must not change at all over ten steps.
            Assert.Equal(y, body.transform.position.y);
            pause.Unpause();
            Host.Step(10);
            // After Unpause the crate falls again from where it stopped.
            Assert.True(body.transform.position.y < y);
        }

        [Fact]
        public void DisabledPausableIsNoLongerPausedAndASecondManagerRemovesItself()
        {
            Rigidbody body = Crate(out PauseManager pause);
            GameObject second = null;
            Host.Build(() => second = new GameObject("Pause2").AddComponent<PauseManager>().gameObject);
            Host.Step();
            // A destroyed GameObject converts to false, so this shows the second PauseManager
            // removed its own object within one step.
            Assert.False(second);
            Assert.Same(pause, PauseManager._Instance);
            // With its PausableTest disabled, the body must not be made kinematic by Pause.
            body.GetComponent<PausableTest>().enabled = false;
            pause.Pause();
            Assert.False(body.isKinematic);
            pause.Unpause();
        }

        private static LocalizationManager Localized(bool save = true)
        {
            // loadAndSaveLocale decides whether the chosen locale goes to and from PlayerPrefs.
            // Each group holds one variable: item is UI/quit, button is UI/play, and wolf is
            // Characters/wolf.
            LocalizationManager manager = null;
            Host.Build(() =>
            {
                manager = new GameObject("Localization").AddComponent<LocalizationManager>();
                Host.Set(manager, "loadAndSaveLocale", save);
                manager.gameVariables = ScriptableObject.CreateInstance<VariablesGroupAsset>();
                manager.UIVariables = ScriptableObject.CreateInstance<VariablesGroupAsset>();
                manager.characterVariables = ScriptableObject.CreateInstance<VariablesGroupAsset>();
                manager.gameVariables["item"] = new LocalizedString("UI", "quit");
                manager.UIVariables["button"] = new LocalizedString("UI", "play");
                manager.characterVariables["wolf"] = new LocalizedString("Characters", "wolf");
            });
            return manager;
        }

        [Fact]
        public void LocaleSelectedByCodeOrIndexRelocalizesVariablesAndRaisesTheEvent()
        {
            LocalizationManager manager = Localized();
            var changes = new List<string>();
            manager.onLocaleChanged.AddListener((code, index) => changes.Add(code + index));
            // Before any selection the strings resolve in the first locale, English.
            Assert.Equal("Play", manager.GetLocalizedVariable(VariableType.UI, "button"));

            manager.SelectLocale("es");
            // A locale change applies only after a step, so every read follows a Step.
            Host.Step();
            Assert.Equal("Jugar", manager.GetLocalizedVariable(VariableType.UI, "button"));
            Assert.Equal("Lobo", manager.GetLocalizedName("wolf"));
            manager.SelectLocale(2);
            Host.Step();
            manager.SelectLocale("de");
            Host.Step();
            // es is index 1 and fr is index 2. de is not an available locale, so selecting it
            // raises no event and leaves fr selected.
            Assert.Equal(new[] { "es1", "fr2" }, changes);
            Assert.Equal("fr", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal("Loup", manager.GetLocalizedName("wolf"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ChosenLocaleIsSavedAndRestoredOnTheNextRunOnlyWhenSavingIsOn(bool save)
        {
            LocalizationManager manager = Localized(save);
            manager.SelectLocale("fr");
            Host.Step();
            // With saving off nothing is written, so the reads fall back to their defaults of ""
            // and -1.
            Assert.Equal(save ? "fr" : "", PlayerPrefs.GetString("currentLocale"));
            Assert.Equal(save ? 2 : -1, PlayerPrefs.GetInt("currentLocaleIndex", -1));

            Object.Destroy(manager.gameObject);
            Host.Step();
            // The selection is forced back to index 0 (en) so that any restore by the new manager
            // is visible.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[0];
            manager = Localized(save);
            Host.Step();
            // With saving on, the new manager restores fr from PlayerPrefs. Otherwise it keeps en.
            Assert.Equal(save ? "fr" : "en", manager.currentLocale);
            Assert.Equal(save ? "fr" : "en", LocalizationSettings.SelectedLocale.Identifier.Code);
        }

        /// <summary>
        /// One variable name for each group, matching the names Localized puts in each.
        /// </summary>
        private static readonly Dictionary<VariableType, string> Names = new Dictionary<VariableType, string>
        {
            [VariableType.Game] = "item", [VariableType.UI] = "button", [VariableType.Char] = "wolf"
        };

        [Theory]
        [InlineData(VariableType.Game)]
        [InlineData(VariableType.UI)]
        [InlineData(VariableType.Char)]
        public void TableEntriesAndVariablesReachOnlyTheGroupOfTheirType(VariableType type)
        {
            LocalizationManager manager = Localized();
            string name = Names[type];
            // Snapshot of all three variables, so the check after the loop can show the other
            // groups did not change.
            var before = Names.ToDictionary(p => p.Key, p => manager.GetLocalizedVariable(p.Key, p.Value));

            // The struct overload replaces the variable's entry outright, here with
            // Characters/owl.
            manager.SetTableEntry(new LocalizationStringRef { type = type, variableName = name, localizedString = new LocalizedString("Characters", "owl") });
            Assert.Equal("Owl", manager.GetLocalizedVariable(type, name));
            manager.SetVariable(type, name, new LocalizedString("UI", "play"));
            Assert.Equal("Play", manager.GetLocalizedVariable(type, name));
            // The string overload is expected to resolve "quit" to Quit, as UI/quit does for the
            // item variable.
            manager.SetTableEntry(type, name, "quit");
            Assert.Equal("Quit", manager.GetLocalizedVariable(type, name));
            foreach (var other in Names.Where(p => p.Key != type))
                Assert.Equal(before[other.Key], manager.GetLocalizedVariable(other.Key, other.Value));
        }

        /// <summary>
        /// Connects a UnityEvent to a Logger line, so each firing shows up in the host log as plain
        /// text.
        /// </summary>
        private static void LogOn(UnityEngine.Events.UnityEvent e, Logger logger, string text) => e.AddListener(() => logger.Log(text));

        private static string[] TakeLog()
        {
            // Only LogType.Log lines are taken, and the log is then cleared, so each call sees
            // just the lines since the last one.
            string[] lines = Host.Log.Where(l => l.type == LogType.Log).Select(l => l.message).ToArray();
            Host.ClearLog();
            return lines;
        }

        [Fact]
        public void TriggerComponentsFireOnPhysicsOverlapByTag()
        {
            // A 2D trigger zone at the origin holds a tag-filtered Trigger2DEvent for Player and
            // an unfiltered Trigger2DAction. A Player and an untagged crate start 5 units to
            // either side. A separate 3D room at z 50 fires enter for Player and exit for
            // Untagged, and a Player-tagged walker starts beside it.
            GameObject player = null, crate = null, walker = null;
            Host.Build(() =>
            {
                var zone = new GameObject("Zone");
                zone.AddComponent<BoxCollider2D>().isTrigger = true;
                var logger = zone.AddComponent<Logger>();
                var tagged = zone.AddComponent<Trigger2DEvent>();
                tagged.UseGlobalTag = true;
                tagged.GlobalTag = "Player";
                LogOn(tagged.OnTriggerEnterEvent, logger, "event in");
                LogOn(tagged.OnTriggerExitEvent, logger, "event out");
                var any = zone.AddComponent<Trigger2DAction>();
                any.CheckTag = false;
                LogOn(any.OnTriggerEnterEvent, logger, "action in");
                LogOn(any.OnTriggerExitEvent, logger, "action out");

                player = new GameObject("Player") { tag = "Player" };
                player.AddComponent<Rigidbody2D>();
                player.AddComponent<BoxCollider2D>();
                player.transform.position = new Vector3(5f, 0f, 0f);
                crate = new GameObject("Crate");
                crate.AddComponent<Rigidbody2D>();
                crate.AddComponent<BoxCollider2D>();
                crate.transform.position = new Vector3(-5f, 0f, 0f);

                var room = new GameObject("Room");
                room.transform.position = new Vector3(0f, 0f, 50f);
                room.AddComponent<BoxCollider>().isTrigger = true;
                var room3D = room.AddComponent<TriggerEvent>();
                room3D.OnTriggerEnterTag = "Player";
                room3D.OnTriggerExitTag = "Untagged";
                LogOn(room3D.OnTriggerEnterEvent, logger, "3D in");
                LogOn(room3D.OnTriggerExitEvent, logger, "3D out");
                walker = new GameObject("Walker") { tag = "Player" };
                walker.AddComponent<Rigidbody>().useGravity = false;
                walker.AddComponent<BoxCollider>();
                walker.transform.position = new Vector3(5f, 0f, 50f);
            });
            Host.Step();
            // Nothing overlaps yet, so no line is logged.
            Assert.Empty(TakeLog());
            crate.transform.position = Vector3.zero;
            Host.Step();
            // The untagged crate reaches only the unfiltered action.
            Assert.Equal(new[] { "action in" }, TakeLog());
            crate.transform.position = new Vector3(-5f, 0f, 0f);
            player.transform.position = Vector3.zero;
            Host.Step();
            // In one step the crate's exit comes first, then the player's enter: the tagged event
            // and then the action.
            Assert.Equal(new[] { "action out", "event in", "action in" }, TakeLog());
            player.transform.position = new Vector3(5f, 0f, 0f);
            walker.transform.position = new Vector3(0f, 0f, 50f);
            Host.Step();
            // The player's exits log the event before the action, and the walker entering the room
            // matches its Player enter tag.
            Assert.Equal(new[] { "event out", "action out", "3D in" }, TakeLog());
            walker.transform.position = new Vector3(5f, 0f, 50f);
            // The room's exit tag is Untagged and the walker is tagged Player, so leaving logs
            // nothing.
            Host.Step();
            Assert.Empty(TakeLog());
        }

        [Fact]
        public void LifecyclePlatformKeyAndUiComponentsActOnTheirTriggers()
        {
            // The run is set to Android with version 1.4.2 before the build, so platform checks
            // and the version label see these values.
            Host.SetPlatform(RuntimePlatform.Android);
            Host.SetVersion("1.4.2");
            GameObject desktopOnly = null, mobileOnly = null, touchPad = null, mouseHint = null, hint = null, events = null;
            TMP_Text label = null;
            UIAnchoredOrigin panel = null;
            Host.Build(() =>
            {
                desktopOnly = new GameObject("DesktopOnly");
                desktopOnly.AddComponent<DisableByPlatform>().EnabledPlatforms = new List<RuntimePlatform> { RuntimePlatform.WindowsPlayer };
                mobileOnly = new GameObject("MobileOnly");
                mobileOnly.AddComponent<DisableByPlatform>().EnabledPlatforms = new List<RuntimePlatform> { RuntimePlatform.Android };
                touchPad = new GameObject("TouchPad");
                mouseHint = new GameObject("MouseHint");
                var platforms = new GameObject("Platforms").AddComponent<EnableOnPlatforms>();
                platforms.Targets = new List<GameObject> { touchPad, mouseHint };
                platforms.Platforms = new List<RuntimePlatform> { RuntimePlatform.WindowsPlayer };
                var version = new GameObject("Version").AddComponent<VersionLabel>();
                version.Suffix = "v";
                label = version.GetComponent<TMP_Text>();
                panel = new GameObject("Panel").AddComponent<UIAnchoredOrigin>();
                hint = new GameObject("Hint");
                hint.AddComponent<StartDisabled>();

                events = new GameObject("Events");
                var logger = events.AddComponent<Logger>();
                var mono = events.AddComponent<MonoEvent>();
                mono.UseAwake = mono.UseStart = true;
                LogOn(mono.OnAwake, logger, "awake");
                LogOn(mono.OnStart, logger, "start");
                LogOn(mono.OnDisabled, logger, "disabled");
                var key = events.AddComponent<KeyEvent>();
                key.KeyCode = KeyCode.Escape;
                LogOn(key.Event, logger, "escape");
            });
            // DisableByPlatform deactivates objects whose list lacks Android, and
            // EnableOnPlatforms lists only Windows, so both of its targets end up inactive.
            Assert.False(desktopOnly.activeSelf);
            Assert.True(mobileOnly.activeSelf);
            Assert.False(touchPad.activeSelf || mouseHint.activeSelf);
            // The label reads Suffix followed by the version: "v" + "1.4.2".
            Assert.Equal("v1.4.2", label.text);
            Assert.True(hint.activeSelf);
            // Only awake is logged during Build. start comes with the first step.
            Assert.Equal(new[] { "awake" }, TakeLog());

            // Holding Escape for three steps logs one escape, and the tap adds a second, so the
            // event fires once per press.
            Host.PressKey(KeyCode.Escape);
            Host.Step(3);
            Host.ReleaseKey(KeyCode.Escape);
            Host.TapKey(KeyCode.Escape);
            Assert.False(hint.activeSelf);
            events.SetActive(false);
            // No "disabled" line is expected, although its listener is hooked, because only
            // UseAwake and UseStart were switched on.
            Assert.Equal(new[] { "start", "escape", "escape" }, TakeLog());

            panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(10f, 20f);
            // SetOrigin records the current anchored position, (10, 20), and ResetToOrigin later
            // restores it.
            panel.SetOrigin();
            panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            panel.ResetToOrigin();
            Assert.Equal(new Vector2(10f, 20f), panel.GetComponent<RectTransform>().anchoredPosition);

            var names = new NameDictionary<MonoBehaviour>();
            // Each MonoBehaviour on the object is keyed by its type name, such as KeyEvent and
            // Logger.
            names.PopulateFrom(events);
            Assert.True(names.TryGetValue("KeyEvent", out MonoBehaviour found) && names.HasKey("Logger"));
            Assert.IsType<KeyEvent>(found);
        }

        [Fact]
        public void EnabledStateIsEnabledOnlyWhenNoTagHoldsItDisabled()
        {
            EnabledState state = null;
            Host.Build(() =>
            {
                state = new GameObject("Door").AddComponent<EnabledState>();
                // The state starts disabled. Start must raise none of the three events.
                state.EnabledOnStart = false;
            });
            var heard = new List<string>();
            var events = Host.Get<EnabledState.StateEvents>(state, "Events");
            // Each entry records the state passed to the event next to IsEnabled at that moment.
            events.OnStateRefreshed.AddListener(s => heard.Add($"{s} was {state.IsEnabled}"));
            events.OnEnabled.AddListener(() => heard.Add("on"));
            events.OnDisabled.AddListener(() => heard.Add("off"));
            Host.Step();
            Assert.False(state.IsEnabled);
            Assert.Empty(heard);

            state.Disable("dialogue");
            state.Enable(false, "dialogue");
            state.Disable("pause");
            state.Enable("dialogue");
            // Releasing dialogue is not enough, because pause still holds the state disabled.
            Assert.False(state.IsEnabled);
            state.Enable(true, "pause");
            state.Enable("pause");
            Assert.True(state.IsEnabled);
            // The last refresh reads "True was False", so OnStateRefreshed is raised with the new
            // state before IsEnabled reports it.
            Assert.Equal(new[] { "False was False", "off", "False was False", "off", "False was False", "off", "True was False", "on" }, heard);
        }

        [Theory]
        [InlineData("speed", 3.5f, true, 3.5f)]
        [InlineData("speed", "fast", false, 2f)]
        [InlineData("name", true, false, "Ibis")]
        [InlineData("met", false, true, false)]
        [InlineData("count", 3, true, null)]
        [InlineData("name", null, true, null)]
        [InlineData("speed", null, false, 2f)]
        public void VariableGroupKeepsEachVariablesTypeAndSortsThemByType(string key, object value, bool accepted, object stored)
        {
            var group = ScriptableObject.CreateInstance<VariableGroup>();
            Assert.True(group.TrySetString("name", "Ibis"));
            Assert.True(group.TrySetFloat("speed", 2f));
            Assert.True(group.TrySetBool("met", true));

            Assert.Equal(accepted, group.TrySetVariable(key, value));
            var (floats, strings, bools) = group.GetTypedDictionaries();
            // A string key holding null yields null through the strings branch, just like a
            // missing key. The count check below separates the two cases.
            object found = floats.TryGetValue(key, out float f) ? f : strings.TryGetValue(key, out string s) ? s : bools.TryGetValue(key, out bool b) ? b : null;
            Assert.Equal(stored, found);
            // Every row must leave exactly three entries across the typed maps: the key count
            // never grows and no key is dropped.
            Assert.Equal(3, floats.Count + strings.Count + bools.Count);
        }
    }
}
