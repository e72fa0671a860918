/*
 * Checks the top-down player against small Unity scenes, one built fresh for each test. Scene
 * assembles the player, inventory, game manager and a dialogue runner, and lets each test add its
 * own objects inside the same build. Put places those objects with a 1×1 box, and Child parents
 * the player's parts. Tests then drive the player only through Send, which sends named input
 * actions, and through waits. They judge the outcome by positions, animator parameters, inventory
 * contents and the ordered list of dialogue nodes started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AYellowpaper.SerializedCollections;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using Yarn.Unity;

namespace Game.Tests
{
    /// <summary>The mask game's player: moving, interacting, masks and essence, and what it interacts with.</summary>
    public class MaskPlayTests : GameTest
    {
        /// <summary>
        /// Each name becomes one single-line Yarn node in Scene's project source, so every node a
        /// table, door or NPC asks for exists. The runner can then start them and record them.
        /// </summary>
        private static readonly string[] NodeNames = { "JumpOk", "JumpNo", "DarkOk", "DarkNo", "DoorOk", "DoorNo", "Masked", "Unmasked" };
        private TopDownPlayer player;
        private GameObject body;
        private Inventory inventory;
        /// <summary>
        /// Filled by the main runner's onNodeStart in start order, so tests assert both which
        /// dialogue ran and in what sequence.
        /// </summary>
        private readonly List<string> nodes = new List<string>();

        /// <summary>
        /// IsMask is true only when a mask type other than None is given, so plain ingredients and
        /// keys never count as masks.
        /// </summary>
        private static PickupData Item(string name, MaskType mask = MaskType.None)
        {
            var item = ScriptableObject.CreateInstance<PickupData>();
            item.ItemName = name;
            item.IsMask = mask != MaskType.None;
            item.MaskType = mask;
            return item;
        }

        /// <summary>
        /// The item name is the enum name, so the crafting tests can read "JumpMask" and "DarkMask"
        /// back out of the inventory.
        /// </summary>
        private static PickupData Mask(MaskType mask) => Item(mask.ToString(), mask);

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            // Passing false keeps the child's local transform at identity under the parent, so
            // later localPosition values are relative to the body or pivot.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>An object with a 1×1 box collider (solid unless asked), as scenes place them.</summary>
        private static T Put<T>(string name, float x, float y, int layer = 0, bool trigger = false) where T : Component
        {
            // Layer 8 matches the player's obstacleLayer mask of 1 << 8. Layer 9 (the bush) falls
            // outside that mask.
            var go = new GameObject(name) { layer = layer };
            go.transform.position = new Vector3(x, y, 0f);
            go.AddComponent<BoxCollider2D>().isTrigger = trigger;
            // When T is BoxCollider2D, the collider just added is returned instead of a second one
            // being added.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// The player as the scene joins it (body, input, sprite with animator, hitbox on a pivot one unit
        /// ahead, mask sprite, light), with the inventory, game and dialogue managers; the main runner's
        /// started nodes are recorded. The hitbox faces up until the first move.
        /// </summary>
        private void Scene(Action more, params PickupData[] owned)
        {
            // A new inventory per test, filled with the owned items before the build, so the
            // player and crafting table see them from the first frame.
            inventory = ScriptableObject.CreateInstance<Inventory>();
            inventory.currentObjects.AddRange(owned);
            var project = ScriptableObject.CreateInstance<YarnProject>();
            // Joins one "title / --- / line / ===" block per name, giving a project whose nodes
            // are named exactly as in NodeNames.
            Host.Set(project, "source", string.Concat(NodeNames.Select(n => $"title: {n}\n---\nNPC: {n}\n===\n")));
            Host.Build(() =>
            {
                new GameObject("Inventory").AddComponent<InventoryManager>().inventory = inventory;
                body = new GameObject("Player") { tag = "Player" };
                body.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                player = body.AddComponent<TopDownPlayer>();
                body.AddComponent<TopDownPlayerInput>();
                player.PlayerData = ScriptableObject.CreateInstance<PlayerData>();
                player.Light = body.AddComponent<Light2D>();
                // A bit mask selecting layer 8 only. The jump tests rely on it to tell rocks
                // (layer 8) from a bush (layer 9).
                player.obstacleLayer = 1 << 8;
                GameObject sprite = Child(body, "Sprite");
                // Host.Set writes a member not reachable through the public API, here the player's
                // sprite renderer on the Sprite child.
                Host.Set(player, "spriteRenderer", sprite.AddComponent<SpriteRenderer>());
                sprite.AddComponent<Animator>();
                player.HitboxPivot = Child(body, "Pivot").transform;
                GameObject box = Child(player.HitboxPivot.gameObject, "Hitbox");
                // Puts the use hitbox one unit above the pivot. Rotating the pivot swings it to
                // the side the player faces, so objects at y 1.5 with a 1×1 box overlap it at the
                // start.
                box.transform.localPosition = new Vector3(0f, 1f, 0f);
                box.AddComponent<BoxCollider2D>().isTrigger = true;
                player.Hitbox = box.AddComponent<TopDownPlayerUseHitbox>();
                GameObject mask = Child(body, "Mask");
                player.PlayerMask = mask.AddComponent<PlayerMask>();
                player.PlayerMask.Mask = mask.AddComponent<SpriteRenderer>();
                Host.Set(new GameObject("GameManager").AddComponent<GameManager>(), "Player", player);
                var runner = new GameObject("Dialogue").AddComponent<DialogueRunner>();
                runner.YarnProject = project;
                // Every node the main runner starts is appended to nodes.
                runner.onNodeStart.AddListener(nodes.Add);
                Host.Set(runner.gameObject.AddComponent<DialogueManager>(), "MainRunner", runner);
                // Runs the test's extra setup inside the same build, so its objects exist
                // alongside the player before the first frames run.
                more?.Invoke();
            });
            // Two frames let the player's setup and trigger contacts settle. The interactable and
            // teleporter assertions made straight after Scene depend on this.
            Host.Step(2);
        }

        /// <summary>
        /// The Animator sits on the Sprite child, not the body, hence the child search.
        /// </summary>
        private Animator Anim => body.GetComponentInChildren<Animator>();
        /// <summary>
        /// Reads the mask by index, which stays set even when UsingMask turns false after essence
        /// runs out.
        /// </summary>
        private MaskType Worn => player.MaskList[player.CurrentMaskIndex];
        private void Send(string action, object value = null) => Host.SendAction(body, action, value);

        private CraftingTable Table()
        {
            CraftingTable table = Put<CraftingTable>("Table", 0f, 1.5f);
            table.JumpMask = Mask(MaskType.JumpMask);
            table.DarkMask = Mask(MaskType.DarkMask);
            // The jump ingredients are taken from the inventory itself, so they are the very items
            // the player holds. The dark ingredients are new instances, which the crafting test
            // later adds to the inventory.
            table.JumpMaskIngredients = inventory.currentObjects.Where(i => i.ItemName.StartsWith("Ranejo")).ToList();
            table.DarkMaskIngredients = new List<PickupData> { Item("Meowl1"), Item("Meowl2") };
            (table.JumpMaskSuccessDialogue, table.JumpMaskFailureDialogue) = ("JumpOk", "JumpNo");
            (table.DarkMaskSuccessDialogue, table.DarkMaskFailureDialogue) = ("DarkOk", "DarkNo");
            return table;
        }

        // J5
        [Fact]
        public void MoveMessageDrivesBodyFacingAnimatorHitboxAndMaskOrderWhileInputIsEnabled()
        {
            // Moving right at (1, 0) for one second must reach x 5. The pivot must turn to 270°,
            // the mask must sit 0.1 to the side at sorting order 5, and facing up must drop it
            // behind at −5.
            Scene(null);
            var sprite = Host.Get<SpriteRenderer>(player, "spriteRenderer");
            Send("Move", new Vector2(1f, 0f));
            Host.Wait(1f);
            Assert.Equal(5f, body.transform.position.x, 1);
            Assert.True(sprite.flipX);
            Assert.Equal(1f, Anim.GetFloat("MoveX"));
            Assert.Equal(270f, player.HitboxPivot.eulerAngles.z, 2);
            Assert.Equal(0.1f, player.PlayerMask.transform.localPosition.x, 3);
            Assert.Equal(5, player.PlayerMask.Mask.sortingOrder);
            Send("Move", new Vector2(0f, 1f));
            Assert.Equal(-5, player.PlayerMask.Mask.sortingOrder);
            Assert.Equal(0f, player.HitboxPivot.eulerAngles.z, 2);
            // With input off, the left move is ignored: flipX stays true and x stays 5. The upward
            // move sent before keeps carrying the body to y 5 over the next second.
            body.GetComponent<TopDownPlayerInput>().SetInputEnabled(false);
            Send("Move", new Vector2(-1f, 0f));
            Host.Wait(1f);
            Assert.True(sprite.flipX);
            Assert.Equal(5f, body.transform.position.y, 1);
            Assert.Equal(5f, body.transform.position.x, 1);
        }

        // J6
        [Fact]
        public void InteractRunsTheInteractableInTheHitboxAndTakesThePickupOutOfTheScene()
        {
            MovingBlock block = null;
            Pickup gem = null;
            PickupData data = Item("Gem");
            Scene(() =>
            {
                // Both the block (x 0.6) and the gem (x −0.6, layer 11) overlap the hitbox. The
                // test expects the block to be the chosen interactable, and the interaction still
                // picks up the gem.
                block = Put<MovingBlock>("Block", 0.6f, 1.5f);
                gem = Put<Pickup>("Gem", -0.6f, 1.5f, 11);
                gem.pickupData = data;
            });
            Assert.Same(block, player.Hitbox.interactableObject);
            Send("Interact");
            Host.Wait(3.1f);
            Assert.Equal(2.6f, block.transform.position.x, 3);
            Assert.Contains(data, inventory.currentObjects);
            // Uses Unity's overloaded == so a destroyed gem compares equal to null.
            Assert.True(gem == null);
        }

        // J7
        [Fact]
        public void MasksShowTheirSpriteAndMeterDrainEssenceWidenTheCaveLightAndSave()
        {
            PickupData water = Mask(MaskType.WaterMask), dark = Mask(MaskType.DarkMask);
            Sprite waterSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            EssenceMeter meter = null;
            Scene(() =>
            {
                // Turned off here so the assertion after Scene shows the light being switched back
                // on during setup.
                player.Light.enabled = false;
                player.PlayerMask.Masks["WaterMask"] = waterSprite;
                meter = new GameObject("Meter").AddComponent<EssenceMeter>();
                meter.Mask = meter.gameObject.AddComponent<Image>();
                meter.FillBar = Child(meter.gameObject, "Fill").AddComponent<Image>();
                meter.DefaultData.Color = Color.gray;
                var data = Host.Get<SerializedDictionary<string, EssenceMeter.EssenceMeterData>>(meter, "EssenceData");
                data["WaterMask"] = new EssenceMeter.EssenceMeterData { Color = Color.blue };
                data["DarkMask"] = new EssenceMeter.EssenceMeterData { Color = Color.black };
                new GameObject("Cave").AddComponent<CaveLightManager>();
            }, water, dark);
            // With no mask worn, the light starts at outer radius 2 and the meter shows the
            // default gray.
            Assert.True(player.Light.enabled);
            Assert.Equal(2f, player.Light.pointLightOuterRadius, 2);
            Assert.Equal(Color.gray, meter.FillBar.color);

            Send("NextMask");
            Assert.Equal(MaskType.WaterMask, player.PlayerData.ActiveMask);
            Assert.Same(waterSprite, player.PlayerMask.Mask.sprite);
            Assert.Equal(Color.blue, meter.Mask.color);
            Host.Wait(1f);
            // After one second in the water mask, essence must read 49 and the bar must read 0.98.
            // Both are taken at the same moment, so the drain and the fill are checked together.
            Assert.Equal(49f, player.PlayerData.Essence, 1);
            Assert.Equal(0.98f, meter.FillBar.fillAmount, 2);

            Send("NextMask");
            // Two seconds in the dark mask must widen the light past 7.9. SavePlayerData must then
            // store the owned dark item itself as CurrentMask.
            Host.Wait(2f);
            Assert.Equal(MaskType.DarkMask, Worn);
            Assert.Equal(Color.black, meter.FillBar.color);
            Assert.True(player.Light.pointLightOuterRadius > 7.9f);
            player.SavePlayerData();
            Assert.Same(dark, player.PlayerData.CurrentMask);

            // Removing masks must stop the drain (essence unchanged after a second), restore gray
            // and a radius under 2.1, and save a null CurrentMask.
            Send("RemoveMasks");
            float essence = player.PlayerData.Essence;
            Host.Wait(1f);
            Assert.Equal(essence, player.PlayerData.Essence);
            Assert.Equal(Color.gray, meter.FillBar.color);
            Assert.True(player.Light.pointLightOuterRadius < 2.1f);
            player.SavePlayerData();
            Assert.Null(player.PlayerData.CurrentMask);
            player.TurnOffLight();
            Assert.False(player.Light.enabled);
        }

        [Theory]
        [InlineData("WaterMask DarkMask", "NextMask", "WaterMask DarkMask None WaterMask")]
        [InlineData("WaterMask DarkMask", "PreviousMask", "DarkMask WaterMask None DarkMask")]
        [InlineData("", "NextMask", "None None")]
        public void MaskCyclingVisitsOnlyOwnedMasksAndWraps(string owned, string action, string expected)
        {
            // Splits the owned names, dropping empty entries so "" gives no masks. Each remaining
            // name becomes a mask item.
            Scene(null, owned.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => Mask(Enum.Parse<MaskType>(n))).ToArray());
            var seen = new List<MaskType>();
            // One action per expected entry. For example, owning water and dark with NextMask
            // gives water, dark, then None, then wraps to water. UsingMask must be true exactly
            // when the worn mask is not None.
            foreach (string _ in expected.Split(' '))
            {
                Send(action);
                seen.Add(Worn);
                Assert.Equal(Worn != MaskType.None, player.UsingMask);
            }
            Assert.Equal(expected, string.Join(" ", seen));
        }

        [Fact]
        public void EssenceRunningOutStopsTheDrainAndRaisesTheEventOnceWithTheMaskStillOn()
        {
            var depleted = new List<MaskType>();
            Scene(() =>
            {
                player.OnEssenceDepleted.AddListener(depleted.Add);
                // Only 0.5 essence, so the dark mask runs dry within the first one-second wait.
                player.PlayerData.Essence = 0.5f;
            }, Mask(MaskType.DarkMask));
            Send("NextMask");
            Host.Wait(1f);
            Assert.Equal(new[] { MaskType.DarkMask }, depleted);
            float left = player.PlayerData.Essence;
            // Essence may overshoot below zero by at most 0.05 before the drain stops. It must
            // then hold still and the event must not fire again.
            Assert.InRange(left, -0.05f, 0f);
            Host.Wait(1f);
            Assert.Single(depleted);
            Assert.Equal(left, player.PlayerData.Essence);
            Assert.False(player.UsingMask);
            Assert.Equal(MaskType.DarkMask, Worn);
        }

        // J8
        [Fact]
        public void JumpMaskJumpsOverTheObstacleAheadThenWaitsForItsCooldown()
        {
            Scene(() =>
            {
                Put<BoxCollider2D>("Rock", 0.8f, 0f, 8);
                Put<BoxCollider2D>("Rock2", 2.8f, 0f, 8);
            }, Mask(MaskType.JumpMask));
            var rb = body.GetComponent<Rigidbody2D>();
            Send("NextMask");
            // Moving right and then stopping leaves the player facing the rock at x 0.8 without
            // walking into it.
            Send("Move", new Vector2(1f, 0f));
            Send("Move", Vector2.zero);
            Send("MaskAction");
            Host.Wait(0.27f);
            // About 0.27 s into the jump, physics is off and the body is near the top of its arc,
            // with y between 0.9 and 1.
            Assert.False(rb.simulated);
            Assert.InRange(body.transform.position.y, 0.9f, 1f);
            Host.Wait(0.3f);
            // By about 0.57 s the body lands exactly two units ahead at (2, 0) with physics back
            // on.
            Assert.Equal(new Vector3(2f, 0f, 0f), body.transform.position);
            Assert.True(rb.simulated);
            Assert.True(Anim.GetBool("Jump"));

            Send("Move", Vector2.zero);
            Send("MaskAction");
            // A jump sent right after landing must not happen within 0.8 s, because of the
            // cooldown. The next one, past the second rock at x 2.8, lands at x 4.
            Host.Wait(0.8f);
            Assert.Equal(2f, body.transform.position.x);
            Send("MaskAction");
            Host.Wait(0.6f);
            Assert.Equal(4f, body.transform.position.x);
        }

        [Fact]
        public void RocksStopTheWalkShortOfThemAndTheJumpMaskCarriesThePlayerOver()
        {
            bool left = false;
            Scene(() =>
            {
                // At y 2 the rock spans 1.5 to 2.5. The player's 0.5 box stops its centre near
                // 1.25, before the exit trigger at 4.5 is reached.
                Put<BoxCollider2D>("Rocks", 0f, 2f, 8);
                var exit = Put<Trigger2DAction>("Exit", 0f, 4.5f, trigger: true);
                exit.Tag = "Player";
                exit.OnTriggerEnterEvent.AddListener(() => left = true);
            }, Mask(MaskType.JumpMask));
            // At 4 units a second, 1.5 s would cover 6 units without the rock, so the stop comes
            // from the collision.
            player.MoveSpeed = 4f;
            Send("Move", new Vector2(0f, 1f));
            Host.Wait(1.5f);
            Send("Move", Vector2.zero);
            Assert.InRange(body.transform.position.y, 1.1f, 1.25f);
            Assert.False(left);
            Send("NextMask");
            Send("MaskAction");
            Host.Wait(0.6f);
            // The jump carries the player about two units, from about 1.2 to about 3.2, past the
            // rock.
            Assert.InRange(body.transform.position.y, 3.1f, 3.25f);
        }

        [Fact]
        public void JumpNeedsAnObstacleOnTheObstacleLayer()
        {
            // Layer 9 is outside obstacleLayer, so the jump must not fire and the player stays at
            // the origin.
            Scene(() => Put<BoxCollider2D>("Bush", 0.8f, 0f, 9), Mask(MaskType.JumpMask));
            Send("NextMask");
            Send("Move", new Vector2(1f, 0f));
            Send("Move", Vector2.zero);
            Send("MaskAction");
            Host.Wait(0.6f);
            Assert.Equal(Vector3.zero, body.transform.position);
        }

        // J9
        [Fact]
        public void WaterMaskEntersAndLeavesWaterAndMasksCannotChangeInIt()
        {
            Scene(() =>
            {
                Water water = Put<Water>("Lake", 0f, 3f);
                // A 4×4 box centred at y 3 covers y 1 to 5. Its 0.5 cooldown is shorter than each
                // 0.6 wait.
                water.GetComponent<BoxCollider2D>().size = new Vector2(4f, 4f);
                water.cooldown = 0.5f;
            }, Mask(MaskType.WaterMask), Mask(MaskType.DarkMask));
            Send("NextMask");
            Send("Interact");
            Host.Wait(0.6f);
            Assert.True(player.IsInWater);
            Assert.True(Anim.GetBool("Swimming"));
            // Entering the water ends at (0, 2). Leaving it later ends two units further, at (0,
            // 4).
            Assert.Equal(new Vector3(0f, 2f, 0f), body.transform.position);
            // Both mask changes are sent while swimming, and the water mask must still be worn
            // afterwards.
            Send("NextMask");
            Send("PreviousMask");
            Assert.Equal(MaskType.WaterMask, Worn);
            Send("Interact");
            Host.Wait(0.6f);
            Assert.False(player.IsInWater);
            Assert.False(Anim.GetBool("Swimming"));
            Assert.Equal(new Vector3(0f, 4f, 0f), body.transform.position);
        }

        // J10
        [Fact]
        public void CraftingTableMakesTheJumpMaskThenTheDarkMaskFromTheirIngredients()
        {
            // The first interaction uses both Ranejo items and adds JumpMask, keeping Feather
            // first. The second has no Meowl items, so it starts DarkNo and leaves two items.
            Scene(() => Table(), Item("Ranejo1"), Item("Ranejo2"), Item("Feather"));
            Send("Interact");
            Assert.Equal(new[] { "Feather", "JumpMask" }, inventory.currentObjects.Select(i => i.ItemName));
            Send("Interact");
            Assert.Equal(2, inventory.currentObjects.Count);
            var table = (CraftingTable)player.Hitbox.interactableObject;
            inventory.currentObjects.AddRange(table.DarkMaskIngredients);
            Send("Interact");
            // Four interactions start only three nodes. Once both masks exist, the last
            // interaction adds nothing and starts no node.
            Send("Interact");
            Assert.Equal(new[] { "Feather", "JumpMask", "DarkMask" }, inventory.currentObjects.Select(i => i.ItemName));
            Assert.Equal(new[] { "JumpOk", "DarkNo", "DarkOk" }, nodes);
        }

        [Fact]
        public void CraftingTableWantsTheJumpMaskBeforeTheDarkMask()
        {
            // Holding only the dark ingredients must start JumpNo and leave the inventory
            // untouched.
            Scene(() => Table(), Item("Meowl1"), Item("Meowl2"));
            Send("Interact");
            Assert.Equal(new[] { "JumpNo" }, nodes);
            Assert.Equal(new[] { "Meowl1", "Meowl2" }, inventory.currentObjects.Select(i => i.ItemName));
        }

        // J11
        [Theory]
        [InlineData(false, "DoorNo", 1.5f)]
        [InlineData(true, "DoorOk", -0.5f)]
        public void DoorOpensOnlyWithItsRequiredItems(bool carryKey, string node, float y)
        {
            PickupData key = Item("Key");
            Door door = null;
            Scene(() =>
            {
                door = Put<Door>("Door", 0f, 1.5f);
                door.neededObjects.Add(key);
                (door.SuccessDialogueNode, door.FailureDialogueNode) = ("DoorOk", "DoorNo");
            }, carryKey ? new[] { Item("Stone"), key } : new[] { Item("Key") });
            Send("Interact");
            Host.Wait(2.1f);
            Assert.Equal(new[] { node }, nodes);
            // A successful open moves the door from y 1.5 down two units to −0.5. A failure leaves
            // it in place.
            Assert.Equal(y, door.transform.position.y, 3);
            // The player turns to face down, then interacts twice more. The door must stay where
            // the first interaction left it.
            Send("Move", new Vector2(0f, -1f));
            Send("Move", Vector2.zero);
            Host.Step();
            Send("Interact");
            Host.Step(5);
            Send("Interact");
            Host.Wait(2.1f);
            Assert.Equal(y, door.transform.position.y, 3);
        }

        [Fact]
        public void ButtonForwardsOnceUntilItsCooldownEndsAndTheBlockMovesThereAndBack()
        {
            MovingBlock block = null;
            Scene(() =>
            {
                block = Put<MovingBlock>("Block", 5f, 0f);
                Button button = Put<Button>("Button", 0f, 1.5f);
                button.interactableObject = block;
                button.cooldown = 1f;
            });
            // Two presses in a row forward only once, because of the one-second cooldown, so the
            // block moves from 5 to 7 and no further.
            Send("Interact");
            Send("Interact");
            Host.Wait(3.1f);
            Assert.Equal(7f, block.transform.position.x, 3);
            Send("Interact");
            Host.Wait(3.1f);
            Assert.Equal(5f, block.transform.position.x, 3);
            // Pressing again after the 1.5 s wait, which is past the cooldown, forwards twice:
            // there and back, ending at 5.
            Send("Interact");
            Host.Wait(1.5f);
            Send("Interact");
            Host.Wait(3.1f);
            Assert.Equal(5f, block.transform.position.x, 3);
        }

        [Fact]
        public void TeleporterSlidesThePlayerInsideItOntoItselfThenToTheExit()
        {
            Teleporter teleporter = null;
            Scene(() =>
            {
                // The trigger box at y 0.5 overlaps the player at the origin. Scene's two frames
                // register the contact, so teleporter.player is already set.
                teleporter = Put<Teleporter>("Teleporter", 0f, 0.5f, trigger: true);
                teleporter.exit = new GameObject("Exit");
                teleporter.exit.transform.position = new Vector3(10f, 10f, 0f);
            });
            Assert.Same(player, teleporter.player);
            Send("Interact");
            Host.Wait(0.5f);
            // Halfway through, the player is sliding toward the teleporter's centre at y 0.5.
            // About 1.1 s in, it stands at the exit.
            Assert.InRange(body.transform.position.y, 0.01f, 0.49f);
            Host.Wait(0.6f);
            Assert.Equal(new Vector3(10f, 10f, 0f), body.transform.position);
            // After the move to the exit, two frames must clear the teleporter's player.
            Host.Step(2);
            Assert.Null(teleporter.player);
        }

        // J12
        [Theory]
        [InlineData(true, "Masked")]
        [InlineData(false, "Unmasked")]
        public void NpcSpeaksByTheWornMask(bool wearDark, string node)
        {
            Scene(() =>
            {
                NPC npc = Put<NPC>("Owl", 0f, 1.5f);
                npc.ExpectedMask = MaskType.DarkMask;
                (npc.MaskedDialogueNode, npc.UnmaskedDialogueNode) = ("Masked", "Unmasked");
            }, Mask(MaskType.WaterMask), Mask(MaskType.DarkMask));
            // From no mask, PreviousMask wraps to the dark mask and NextMask gives the water mask.
            // Only the dark mask matches ExpectedMask and starts "Masked".
            Send(wearDark ? "PreviousMask" : "NextMask");
            Send("Interact");
            Assert.Equal(new[] { node }, nodes);
        }

        [Fact]
        public void NpcGroupHidesAtOnceOverOneSecondAndReturnsToIdle()
        {
            NPCGroup group = null;
            Scene(() =>
            {
                group = new GameObject("Group").AddComponent<NPCGroup>();
                // Only the owl has idle and hiding points. The cat has none and must not move.
                NPC owl = Put<NPC>("Owl", 3f, 0f), cat = Put<NPC>("Cat", -3f, 0f);
                owl.IdlePosition = new GameObject("Idle").transform;
                owl.IdlePosition.position = new Vector3(3f, 0f, 0f);
                owl.HidingPosition = new GameObject("Hide").transform;
                owl.HidingPosition.position = new Vector3(3f, 4f, 0f);
                group.NPCList.AddRange(new[] { owl, cat });
            });
            Transform owlAt = group.NPCList[0].transform, catAt = group.NPCList[1].transform;
            group.HideAll();
            Host.Wait(0.5f);
            // Half a second into the hide, the owl is partway up. Just past one second it stands
            // at its hiding point, and ReturnAll brings it back over about the same time.
            Assert.InRange(owlAt.position.y, 0.5f, 3.9f);
            Host.Wait(0.55f);
            Assert.Equal(new Vector3(3f, 4f, 0f), owlAt.position);
            Assert.Equal(new Vector3(-3f, 0f, 0f), catAt.position);
            group.ReturnAll();
            Host.Wait(1.05f);
            Assert.Equal(new Vector3(3f, 0f, 0f), owlAt.position);
        }
    }
}
