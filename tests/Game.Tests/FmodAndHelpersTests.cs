/*
 * Exercises the FMOD audio layer, the FMOD feedbacks for MMF_Player and several general helpers:
 * the event bus, lifecycle events, button animation and the outline hull. Each test builds objects
 * inside Host.Build, advances frames or time with Host.Step and Host.Wait, and then reads state
 * back from RuntimeManager, AudioManager.Instance, the emitters or the scene. The private helpers
 * at the top create emitters, read bus volumes and event paths, and play a single feedback on a
 * throwaway player. Because the class derives from GameTest, every test starts from a reset host
 * and fails if the engine logged an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using MoreMountains.Feedbacks;
using TorriVel.Framework;
using TorriVel.Framework.Audio;
using TorriVel.Framework.Feedbacks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FmodAndHelpersTests : GameTest
    {
        /// <summary>
        /// Minimal payload for the EventBus checks. Value lets the assertion tell which Raise
        /// reached the binding.
        /// </summary>
        private struct Ping : IEvent
        {
            public int Value;
        }

        /// <summary>
        /// Every event path in these tests resolves through this one lookup, so the GUIDs compared
        /// later in registration keys come from the same EventReference values.
        /// </summary>
        private static EventReference Ev(string path) => EventReference.Find(path);

        /// <summary>
        /// Adds an ExtendedEventEmitter to the given object and points it at the event. Only
        /// playOnStart changes the trigger.
        /// </summary>
        private static ExtendedEventEmitter Emitter(GameObject go, string path, bool playOnStart)
        {
            var emitter = go.AddComponent<ExtendedEventEmitter>();
            emitter.EventReference = Ev(path);
            // With false the trigger is left as it is. Tests that pass false start the emitter
            // themselves or through a feedback.
            if (playOnStart) emitter.PlayEvent = EmitterGameEvent.ObjectStart;
            return emitter;
        }

        private static float BusVolume(string path)
        {
            // The FMOD result code is discarded, so this reports only the volume value the bus
            // hands back.
            RuntimeManager.GetBus(path).getVolume(out float volume);
            return volume;
        }

        /// <summary>
        /// Goes from the instance to its description and then to the path string, so a test can
        /// tell which event a named slot currently holds.
        /// </summary>
        private static string PathOf(EventInstance instance)
        {
            instance.getDescription(out EventDescription description);
            description.getPath(out string path);
            return path;
        }

        /// <summary>A feedback player on its own object, played at once with the given intensity.</summary>
        private static MMF_Player Play(MMF_Feedback feedback, float intensity = 1f)
        {
            // Each call creates a new player object, so feedbacks never share player state. The
            // intensity passes straight to PlayFeedbacks, and the bus-volume theory scales its
            // target by it.
            var player = new GameObject("Feedback").AddComponent<MMF_Player>();
            player.FeedbacksList.Add(feedback);
            player.PlayFeedbacks(Vector3.zero, intensity);
            return player;
        }

        // J24
        [Fact]
        public void SlidersSetBusVolumesButtonsPlaySoundsAndPlayerEmitterRegistersAndPauses()
        {
            // The settings object starts with musicVolume 0.5, and the UI sliders must carry it
            // onto the FMOD bus. A slider change writes to both the bus and SettingsManager. The
            // button's hover and click play their events, and the player's footstep emitter
            // registers with AudioManager, freezes on pause and ends on stop.
            Slider music = null, sfx = null;
            GameObject button = null;
            ExtendedEventEmitter footsteps = null;
            Host.Build(() =>
            {
                new GameObject("AudioManager").AddComponent<AudioManager>();
                // Host.Set writes the private field before Start runs, so the settings begin at
                // 0.5 instead of their default.
                Host.Set(new GameObject("Settings").AddComponent<SettingsManager>(), "musicVolume", 0.5f);
                var ui = new GameObject("SettingsUI").AddComponent<SettingsUI>();
                Host.Set(ui, "masterVolumeSlider", new GameObject("Master").AddComponent<Slider>());
                Host.Set(ui, "musicVolumeSlider", music = new GameObject("Music").AddComponent<Slider>());
                Host.Set(ui, "sfxVolumeSlider", sfx = new GameObject("SFX").AddComponent<Slider>());
                button = new GameObject("PlayButton");
                var sound = button.AddComponent<SoundButton>();
                Host.Set(sound, "onClickSfx", Ev("event:/UI/Click"));
                Host.Set(sound, "onHoverSfx", Ev("event:/UI/Hover"));
                var player = new GameObject("Player");
                footsteps = Emitter(player, "event:/Player/Footsteps", true);
                Host.Set(player.AddComponent<PlayerAudio>(), "footstepEmitter", footsteps);
            });
            // One step runs Start on everything built above. That is when the sliders load their
            // values and the footstep emitter, set to ObjectStart, begins playing.
            Host.Step();
            Assert.Equal(0.5f, music.value);
            // The music slider drives bus:/BGM, so a change to that mapping shows up here.
            Assert.Equal(0.5f, BusVolume("bus:/BGM"));
            // Assigning Slider.value raises onValueChanged at once, so the bus and the settings
            // are read with no step in between.
            sfx.value = 0.25f;
            Assert.Equal(0.25f, BusVolume("bus:/SFX"));
            Assert.Equal(0.25f, SettingsManager.Instance.SFXVolume);

            Host.PointerEnter(button);
            Host.Click(button);
            // StartedEvents lists events in start order: footsteps from the Start step, then
            // hover, then click.
            Assert.Equal(new[] { "event:/Player/Footsteps", "event:/UI/Hover", "event:/UI/Click" }, RuntimeManager.StartedEvents);
            // RegistrationKey is the key AudioManager stores the emitter under. Same requires the
            // exact component instance.
            Assert.Same(footsteps, AudioManager.Instance.GetEmitter(footsteps.RegistrationKey));

            // While paused, the footstep timeline position must not move during half a second of
            // host time.
            AudioManager.Instance.PauseAllAudio(true);
            int position = footsteps.GetTimelinePosition();
            Host.Wait(0.5f);
            Assert.Equal(position, footsteps.GetTimelinePosition());
            // The emitter must report not playing immediately after StopAllAudio, with no step in
            // between.
            AudioManager.Instance.StopAllAudio(false);
            Assert.False(footsteps.IsPlaying());
        }

        // J25
        [Fact]
        public void PlayerPlaysTheFiveFmodFeedbacksAndStopUndoesThePlays()
        {
            // One player holds five FMOD feedbacks, and a single PlayFeedbacks call must fire all
            // of them. StopFeedbacks is then expected to stop the named instance and the emitter.
            // The one-shot, the global parameter and the bus are not checked after the stop.
            MMF_Player player = null;
            ExtendedEventEmitter ambience = null;
            Host.Build(() =>
            {
                new GameObject("AudioManager").AddComponent<AudioManager>();
                var go = new GameObject("Feedbacks");
                // With playOnStart false, ambience can only start through the MMF_FMODEventEmitter
                // feedback added below.
                ambience = Emitter(go, "event:/Music/Alt", false);
                player = go.AddComponent<MMF_Player>();
                player.FeedbacksList.Add(new MMF_FMODPlayOneShot { EventReference = Ev("event:/UI/Click") });
                player.FeedbacksList.Add(new MMF_FMODNamedInstance
                {
                    InstanceName = "BGM",
                    EventReference = Ev("event:/Music/Theme"),
                    Parameters = new[] { new FMODParameterValue { Name = "Intensity", Value = 0.4f } }
                });
                // No target is assigned here, so the ambience asserts depend on the feedback
                // finding the emitter on the player's own GameObject.
                player.FeedbacksList.Add(new MMF_FMODEventEmitter());
                player.FeedbacksList.Add(new MMF_FMODParameter
                {
                    TargetType = MMF_FMODParameter.ParameterTargetType.GlobalParameter,
                    ParameterName = "Danger",
                    ParameterValue = 0.7f
                });
                // Tweens bus:/BGM from 1 down to 0.2 over half a second.
                player.FeedbacksList.Add(new MMF_FMODBusVolume
                {
                    TargetBus = MMF_FMODBusVolume.AudioBus.Music,
                    TargetVolume = 0.2f,
                    UseTween = true,
                    TweenDuration = 0.5f
                });
            });
            Host.Step();
            player.PlayFeedbacks();
            Assert.Contains("event:/UI/Click", RuntimeManager.StartedEvents);
            EventInstance bgm = AudioManager.Instance.GetNamedInstance("BGM");
            Assert.True(AudioManager.Instance.IsPlaying(bgm));
            bgm.getParameterByName("Intensity", out float intensity);
            Assert.Equal(0.4f, intensity);
            Assert.True(ambience.IsPlaying());
            Assert.Equal(0.7f, AudioManager.Instance.GetGlobalParameter("Danger"));
            // Halfway through the tween. A linear tween would give 0.6 here. The 0.25 to 0.95
            // range accepts any easing that has clearly started and not finished.
            Host.Wait(0.25f);
            Assert.InRange(BusVolume("bus:/BGM"), 0.25f, 0.95f);
            // After 0.55 s in total the 0.5 s tween has ended, so the bus must sit at 0.2 to four
            // decimal places.
            Host.Wait(0.3f);
            Assert.Equal(0.2f, BusVolume("bus:/BGM"), 4);

            player.StopFeedbacks();
            Assert.False(AudioManager.Instance.IsPlaying(bgm));
            Assert.False(ambience.IsPlaying());
        }

        [Fact]
        public void NamedInstanceIsRestartedUnderItsNameUntilReleased()
        {
            // Every feedback here uses the name BGM, so they all address one AudioManager slot. A
            // second PlayOrCreate restarts the existing instance and ignores its new path. Stop
            // keeps the handle valid, Release frees it, and the next PlayOrCreate creates a new
            // instance from its own path.
            Host.Build(() => new GameObject("AudioManager").AddComponent<AudioManager>());
            MMF_FMODNamedInstance Named(string path, MMF_FMODNamedInstance.NamedInstanceAction action)
                => new MMF_FMODNamedInstance { InstanceName = "BGM", EventReference = Ev(path), Action = action };
            const MMF_FMODNamedInstance.NamedInstanceAction PlayOrCreate = MMF_FMODNamedInstance.NamedInstanceAction.PlayOrCreate;

            Play(Named("event:/Music/Theme", PlayOrCreate));
            EventInstance first = AudioManager.Instance.GetNamedInstance("BGM");
            Host.Wait(0.5f);
            // The slot already holds Theme, so the Alt path in this feedback must be ignored.
            Play(Named("event:/Music/Alt", PlayOrCreate));
            Assert.Equal(first, AudioManager.Instance.GetNamedInstance("BGM"));
            Assert.Equal("event:/Music/Theme", PathOf(first));
            first.getTimelinePosition(out int position);
            // Position 0 after half a second of play shows that the existing instance was
            // restarted, not left running and not replaced.
            Assert.Equal(0, position);

            // Stop and Release take a null path because they act on the instance name alone.
            Play(Named(null, MMF_FMODNamedInstance.NamedInstanceAction.Stop));
            Assert.False(AudioManager.Instance.IsPlaying(first));
            // Stopping leaves the handle valid. Only Release invalidates it.
            Assert.True(first.isValid());
            Play(Named(null, MMF_FMODNamedInstance.NamedInstanceAction.Release));
            Assert.False(first.isValid());
            // After release, the name lookup yields an invalid handle, which frees the name for a
            // new event.
            Assert.False(AudioManager.Instance.GetNamedInstance("BGM").isValid());

            Play(Named("event:/Music/Alt", PlayOrCreate));
            EventInstance second = AudioManager.Instance.GetNamedInstance("BGM");
            Assert.Equal("event:/Music/Alt", PathOf(second));
            Assert.True(AudioManager.Instance.IsPlaying(second));
        }

        [Fact]
        public void EmitterRegistersUnderItsIdAndEventOnceItHasAnInstanceAndLeavesOnDestroy()
        {
            // An emitter gets a registration key only once it has an instance. Playing a different
            // event gives it a different key. Emitters flagged excludeFromGlobalStop survive
            // StopAllEmitters, and a destroyed emitter leaves the registry.
            ExtendedEventEmitter emitter = null, kept = null;
            Host.Build(() =>
            {
                new GameObject("AudioManager").AddComponent<AudioManager>();
                emitter = Emitter(new GameObject("Radio"), "event:/Music/Theme", false);
                kept = Emitter(new GameObject("Kept"), "event:/Music/Alt", true);
                Host.Set(kept, "excludeFromGlobalStop", true);
            });
            Host.Step();
            // The emitter does not play on start, so even after Start it has no instance and no
            // key.
            Assert.Null(emitter.RegistrationKey);

            emitter.Play();
            // The key is "ExtEmitter_", the instance ID, "_" and the event GUID. An emitter with
            // ID 42 playing Theme would be keyed ExtEmitter_42_ followed by Theme's GUID.
            string key = $"ExtEmitter_{emitter.GetInstanceID()}_{Ev("event:/Music/Theme").Guid}";
            Assert.Equal(key, emitter.RegistrationKey);
            Assert.Same(emitter, AudioManager.Instance.GetEmitter(key));
            // Playing Alt yields a new key that resolves to the same emitter. Whether the old key
            // is still registered is not checked.
            emitter.Play(Ev("event:/Music/Alt"));
            string altKey = emitter.RegistrationKey;
            Assert.NotEqual(key, altKey);
            Assert.Same(emitter, AudioManager.Instance.GetEmitter(altKey));

            // The kept emitter has excludeFromGlobalStop set, so only the unflagged emitter stops.
            AudioManager.Instance.StopAllEmitters(false);
            Assert.False(emitter.IsPlaying());
            Assert.True(kept.IsPlaying());
            // Destroy takes effect at the end of the frame, so a step must pass before the
            // registry is checked under the emitter's latest key.
            UnityEngine.Object.Destroy(emitter.gameObject);
            Host.Step();
            Assert.Null(AudioManager.Instance.GetEmitter(altKey));
        }

        /// <summary>
        /// The bus ends at target × intensity clamped to [0, 1]. Master gives 0.8 × 2 = 1.6,
        /// clamped to 1. Music on bus:/BGM gives 0.5 × -1, clamped to 0. SFX gives 0.6 × 0.5 = 0.3.
        /// Ambience maps to bus:/BGA, and Custom uses CustomBusPath.
        /// </summary>
        [Theory]
        [InlineData(MMF_FMODBusVolume.AudioBus.Master, "bus:/", 0.8f, 2f, 1f)]
        [InlineData(MMF_FMODBusVolume.AudioBus.Music, "bus:/BGM", 0.5f, -1f, 0f)]
        [InlineData(MMF_FMODBusVolume.AudioBus.SFX, "bus:/SFX", 0.6f, 0.5f, 0.3f)]
        [InlineData(MMF_FMODBusVolume.AudioBus.Ambience, "bus:/BGA", 0.8f, 2f, 1f)]
        [InlineData(MMF_FMODBusVolume.AudioBus.Custom, "bus:/SFX", 0.8f, 2f, 1f)]
        public void BusVolumeFeedbackScalesByIntensityAndIsClampedOnItsBus(MMF_FMODBusVolume.AudioBus bus, string path, float target, float intensity, float expected)
        {
            Host.Build(() => new GameObject("AudioManager").AddComponent<AudioManager>());
            // CustomBusPath is set in every row. Only the Custom row is expected to use it; the
            // other rows must leave bus:/SFX alone.
            Play(new MMF_FMODBusVolume { TargetBus = bus, CustomBusPath = "bus:/SFX", TargetVolume = target }, intensity);
            Assert.Equal(expected, BusVolume(path), 4);
            // Every other bus must stay at 1. This shows the feedback touched only its own bus.
            foreach (string other in new[] { "bus:/", "bus:/BGM", "bus:/SFX", "bus:/BGA" }.Where(p => p != path))
            {
                Assert.Equal(1f, BusVolume(other));
            }
        }

        /// <summary>
        /// Lookup order: an assigned emitter wins, then one on the owner, then one on a child. With
        /// FindInOwner off and nothing assigned, no emitter is hit. A Stop feedback marks its hit
        /// by stopping the emitter; a parameter feedback marks it by setting Intensity to 0.6.
        /// </summary>
        [Theory]
        [InlineData(false, "explicit", "Explicit")]
        [InlineData(false, "owner", "Owner")]
        [InlineData(false, "child", "Child")]
        [InlineData(false, "off", null)]
        [InlineData(true, "explicit", "Explicit")]
        [InlineData(true, "owner", "Owner")]
        [InlineData(true, "child", "Child")]
        [InlineData(true, "off", null)]
        public void FeedbackTargetsTheAssignedEmitterThenTheOwnersThenAChilds(bool emitterFeedback, string setup, string expected)
        {
            var emitters = new List<ExtendedEventEmitter>();
            MMF_Player player = null;
            Host.Build(() =>
            {
                var owner = new GameObject("Owner");
                // In the child setup the owner gets no emitter, so the lookup has to fall through
                // to the child.
                if (setup != "child") emitters.Add(Emitter(owner, "event:/Music/Theme", true));
                var child = new GameObject("Child");
                child.transform.SetParent(owner.transform);
                emitters.Add(Emitter(child, "event:/Music/Theme", true));
                emitters.Add(Emitter(new GameObject("Explicit"), "event:/Music/Theme", true));
                // The Explicit emitter is added last, so Last picks it.
                ExtendedEventEmitter assigned = setup == "explicit" ? emitters.Last() : null;
                player = owner.AddComponent<MMF_Player>();
                // FindInOwner stays true in the explicit rows too, so the assigned emitter must
                // win over the owner's.
                player.FeedbacksList.Add(emitterFeedback
                    ? new MMF_FMODEventEmitter { Action = MMF_FMODEventEmitter.EmitterActions.Stop, TargetEmitter = assigned, FindInOwner = setup != "off" }
                    : new MMF_FMODParameter { ParameterName = "Intensity", ParameterValue = 0.6f, TargetExtendedEmitter = assigned, FindInOwner = setup != "off" });
            });
            Host.Step();
            player.PlayFeedbacks();
            // Every emitter starts on Start, so a stopped emitter marks the Stop feedback's hit.
            // For the parameter feedback the exact value 0.6 marks it, with no other source of
            // that value.
            string[] hit = emitters.Where(e => emitterFeedback ? !e.IsPlaying() : e.GetParameter("Intensity") == 0.6f).Select(e => e.name).ToArray();
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, hit);
        }

        // J26
        [Fact]
        public void AnimationButtonGrowsAndShakesOnHoverShrinksOnClickAndPlaysItsStartupColor()
        {
            // Startup colour animation, hover grow-and-shake and click shrink on one button, then
            // a rotating dial and a panel that tints a child image.
            GameObject go = null;
            Image image = null;
            Host.Build(() =>
            {
                go = new GameObject("Button");
                image = go.AddComponent<Image>();
                var anim = go.AddComponent<AnimationButton>();
                Host.Set(anim, "enableHoverNoise", true);
                Host.Set(anim, "enableStartupAnimations", true);
                Host.Set(anim, "startupColorAnimation", true);
                Host.Set(anim, "startupColorStayAtTarget", true);
            });
            // Five frames in, the startup colour is neither the Image's white nor the yellow it
            // ends on, so it is mid-animation.
            Host.Step(5);
            Assert.NotEqual(Color.white, image.color);
            Assert.NotEqual(Color.yellow, image.color);
            Host.PointerEnter(go);
            Host.Step(5);
            // The hover noise must tilt the rotation within five frames of the pointer entering.
            Assert.True(Quaternion.Angle(go.transform.localRotation, Quaternion.identity) > 0.1f);
            // Sixty frames after the hover: the colour holds at yellow because
            // startupColorStayAtTarget is set, the shake has settled to identity, and the scale
            // has grown to about 1.1.
            Host.Step(55);
            Assert.Equal(Color.yellow, image.color);
            Assert.Equal(0f, Quaternion.Angle(go.transform.localRotation, Quaternion.identity), 3);
            Assert.InRange(go.transform.localScale.x, 1.09f, 1.1f);
            // The click must bring the scale back to about 1 within sixty frames.
            Host.Click(go);
            Host.Step(60);
            Assert.InRange(go.transform.localScale.x, 1f, 1.01f);

            // A dial turned to -10 degrees on hover, waiting for each turn to end, shaking on click
            // without shrinking; a panel without its own Image that colours its child.
            GameObject dial = null, panel = null;
            Image child = null;
            Host.Build(() =>
            {
                dial = new GameObject("Dial");
                var turn = dial.AddComponent<AnimationButton>();
                Host.Set(turn, "rotationAnimation", true);
                Host.Set(turn, "targetRotation", new Vector3(0f, 0f, -10f));
                Host.Set(turn, "waitEndAnimation", true);
                // With unScaleOnClick off and click noise on, a click shakes the dial without
                // shrinking it.
                Host.Set(turn, "unScaleOnClick", false);
                Host.Set(turn, "enableClickNoise", true);
                panel = new GameObject("Panel");
                child = new GameObject("Icon").AddComponent<Image>();
                child.transform.SetParent(panel.transform, false);
                var tint = panel.AddComponent<AnimationButton>();
                Host.Set(tint, "colorAnimation", true);
                // The panel has no Image of its own, so the colour change must land on its Icon
                // child.
                Host.Set(tint, "affectChildrenImages", true);
            });
            Host.PointerEnter(dial);
            Host.PointerEnter(panel);
            // 120 frames let the dial reach -10 degrees within half a degree and let the icon
            // reach yellow.
            Host.Step(120);
            Assert.True(Quaternion.Angle(dial.transform.localRotation, Quaternion.Euler(0f, 0f, -10f)) < 0.5f);
            Assert.True(child.color == Color.yellow);
            Host.Click(dial);
            Host.Step(5);
            // Five frames after the click, the click noise has moved the dial more than half a
            // degree off -10.
            Assert.True(Quaternion.Angle(dial.transform.localRotation, Quaternion.Euler(0f, 0f, -10f)) > 0.5f);
            Host.PointerExit(dial);
            Host.PointerExit(panel);
            // After the pointer leaves, the rotation returns to identity and the icon returns to
            // white.
            Host.Step(120);
            Assert.True(Quaternion.Angle(dial.transform.localRotation, Quaternion.identity) < 0.5f);
            Assert.True(child.color == Color.white);
        }

        // J27
        [Fact]
        public void ImportedModelGetsOneHullChildWithNormalsAveragedOverSharedPositions()
        {
            // The outline component must add exactly one _OutlineHull child under the mesh.
            // Normals on that hull are averaged across vertices that share a position. A second
            // AutoSetup reuses the hull and its mesh, and turning the colour override off swaps
            // the material copy back to the shared material.
            GameObject model = null;
            OutlineOnImportedModel outline = null;
            var material = new Material(Shader.Find("Custom/InvertedHullOutlineURP")) { name = "Outline" };
            Host.Build(() =>
            {
                outline = new GameObject("Statue").AddComponent<OutlineOnImportedModel>();
                outline.outlineMaterial = material;
                outline.overrideColorEnabled = true;
                outline.overrideColor = Color.red;
                model = new GameObject("Body");
                model.transform.SetParent(outline.transform);
                var mesh = new Mesh { name = "Body" };
                // Vertices 0 and 3 lie only 0.00002 apart, and vertices 1 and 5 share
                // Vector3.right, so each pair is treated as one position. Vertex 2 stands alone.
                mesh.vertices = new[]
                {
                    Vector3.zero, Vector3.right, Vector3.up,
                    new Vector3(0f, 0f, 0.00002f), Vector3.forward, Vector3.right
                };
                mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
                // The first triangle faces back and the second faces up, so each merged pair
                // averages one normal from each.
                mesh.normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.up, Vector3.up, Vector3.up };
                model.AddComponent<MeshFilter>().sharedMesh = mesh;
                model.AddComponent<MeshRenderer>();
            });
            // No step is needed here: the hull must already exist once Build returns.
            Transform hull = model.transform.Find("_OutlineHull");
            Mesh hullMesh = hull.GetComponent<MeshFilter>().sharedMesh;
            Vector3[] normals = hullMesh.normals;
            // normalize(back + up) = (0, 0.7071, -0.7071), the direction expected at both merged
            // pairs.
            Vector3 corner = (Vector3.back + Vector3.up).normalized;
            Assert.Equal(0f, Vector3.Distance(corner, normals[0]), 4);
            Assert.Equal(0f, Vector3.Distance(corner, normals[3]), 4);
            Assert.Equal(0f, Vector3.Distance(corner, normals[1]), 4);
            // Vertex 2 has no partner, so it keeps its own back normal exactly.
            Assert.Equal(Vector3.back, normals[2]);
            // With the override on, the renderer gets a separate material copy carrying the red
            // _OutlineColor.
            Material copy = hull.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.NotSame(material, copy);
            Assert.Equal(Color.red, copy.GetColor("_OutlineColor"));

            outline.overrideColorEnabled = false;
            // Running setup again must not add a second hull or a second
            // InvertedHullOutlineLowPoly. It keeps the same mesh and, with the override off,
            // assigns the shared material itself.
            outline.AutoSetup();
            Assert.Single(model.GetComponentsInChildren<MeshFilter>(), f => f.name == "_OutlineHull");
            Assert.Single(model.GetComponents<InvertedHullOutlineLowPoly>());
            Assert.Same(hullMesh, hull.GetComponent<MeshFilter>().sharedMesh);
            Assert.Same(material, hull.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.False(material.HasProperty("_OutlineColor"));
        }

        // J28
        [Fact]
        public void EventBusLifeCycleEventsAndCoroutineRunnerWork()
        {
            // One binding carries a typed handler and a no-argument handler, and a single Raise
            // must reach both, typed first.
            var seen = new List<string>();
            var binding = new EventBinding<Ping>(p => seen.Add("ping" + p.Value));
            binding.Add(() => seen.Add("any"));
            EventBus<Ping>.Register(binding);
            // The binding is registered twice, yet seen holds one "ping3" and one "any", so a
            // repeat registration does not double delivery.
            EventBus<Ping>.Register(binding);
            EventBus<Ping>.Raise(new Ping { Value = 3 });
            // One Deregister is enough: the Value 4 raise reaches nothing.
            EventBus<Ping>.Deregister(binding);
            EventBus<Ping>.Raise(new Ping { Value = 4 });
            Assert.Equal(new[] { "ping3", "any" }, seen);

            seen.Clear();
            LifeCycleUnityEvents life = null;
            Host.Build(() =>
            {
                life = new GameObject("Life").AddComponent<LifeCycleUnityEvents>();
                life.gameObject.AddComponent<SelectionBaseObject>();
                life.OnAwake.AddListener(() => seen.Add("awake"));
                life.OnEnableEvent.AddListener(() => seen.Add("enable"));
                life.OnStart.AddListener(() => seen.Add("start"));
                life.OnDisableEvent.AddListener(() => seen.Add("disable"));
                life.OnDestroyEvent.AddListener(() => seen.Add("destroy"));
            });
            Host.Step();
            // Deactivating fires disable at once. Destroy is deferred until the next step, so
            // destroy is logged after disable.
            life.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(life.gameObject);
            Host.Step();
            // Awake and enable come from Build, and start from the first step.
            Assert.Equal(new[] { "awake", "enable", "start", "disable", "destroy" }, seen);

            int ticks = 0;
            IEnumerator Tick()
            {
                while (true)
                {
                    ticks++;
                    yield return null;
                }
            }
            // The runner's coroutine must survive a scene load. Two steps after the load must add
            // exactly two ticks, and Instance must still return the same runner.
            CorrutineRunner runner = CorrutineRunner.Instance;
            runner.StartCoroutine(Tick());
            // Registers a scene named Next with the host so LoadScene can switch to it.
            Host.RegisterScene("Next", () => new GameObject("Thing"));
            SceneManager.LoadScene("Next");
            Host.Step(3);
            int before = ticks;
            Host.Step(2);
            Assert.Equal(before + 2, ticks);
            Assert.Same(runner, CorrutineRunner.Instance);
        }

        /// <summary>
        /// With include tags present, only included tags fire, and an included tag fires even when
        /// it is also excluded, as in the Player/Player row. With no include tags, any tag fires
        /// unless it is excluded. With both lists empty, everything fires.
        /// </summary>
        [Theory]
        [InlineData("", "", "Enemy", true)]
        [InlineData("Player", "Player", "Player", true)]
        [InlineData("Player", "", "Enemy", false)]
        [InlineData("", "Enemy", "Enemy", false)]
        [InlineData("", "Enemy", "Player", true)]
        public void LifeCycleTriggerEventsFollowIncludeThenExcludeTags(string include, string exclude, string tag, bool fires)
        {
            int enters = 0, exits = 0;
            GameObject visitor = null;
            Host.Build(() =>
            {
                var life = new GameObject("Zone").AddComponent<LifeCycleUnityEvents>();
                life.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                // RemoveEmptyEntries turns an empty row value into an empty array rather than one
                // blank tag, so a blank row means no filter.
                Host.Set(life, "includeTags", include.Split(',', StringSplitOptions.RemoveEmptyEntries));
                Host.Set(life, "excludeTags", exclude.Split(',', StringSplitOptions.RemoveEmptyEntries));
                life.OnTriggerEnterEvent.AddListener(() => enters++);
                life.OnTriggerExitEvent.AddListener(() => exits++);
                visitor = new GameObject("Visitor") { tag = tag };
                visitor.AddComponent<BoxCollider>();
                // The zone has no Rigidbody, so the visitor carries a kinematic one to let Unity
                // report trigger contacts between the two colliders.
                visitor.AddComponent<Rigidbody>().isKinematic = true;
            });
            // Both unit boxes start at the origin and overlap. Three steps give physics time to
            // report the enter.
            Host.Step(3);
            Assert.Equal(fires ? 1 : 0, enters);
            // Ten units away the boxes no longer overlap. The exit must follow the same tag rule
            // as the enter.
            visitor.transform.position = new Vector3(10f, 0f, 0f);
            Host.Step(3);
            Assert.Equal(fires ? 1 : 0, exits);
        }
    }
}
