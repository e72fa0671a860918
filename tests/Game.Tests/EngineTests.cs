/*
 * Checks two engine components in the Host-driven engine: an InteractableObject subclass's layer
 * and cooldown timing, and TopDownPlayerUseHitbox's trigger-based tracking of a pickup. Host.Build
 * creates the objects, and Host.Step and Host.Wait advance frames so physics and timers run
 * between asserts.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests : GameTest
    {
        /// <summary>
        /// Counts Action and OnCooldownEnd calls so the test can see exactly when the base class
        /// ends the cooldown.
        /// </summary>
        private sealed class Door : InteractableObject
        {
            public int Uses, CooldownEnds;
            public override void Action() => Uses++;
            public override void OnCooldownEnd() => CooldownEnds++;
        }

        [Fact]
        public void InteractableCooldownClearsActivationAfterItsSeconds()
        {
            Door door = null;
            Host.Build(() =>
            {
                door = new GameObject("Door").AddComponent<Door>();
                door.cooldown = 0.5f;
            });
            // The test never assigns a layer, so this requires the InteractableObject base to put
            // its object on layer 10 itself.
            Assert.Equal(10, door.gameObject.layer);
            door.wasActivated = true;
            // With a 0.5 s cooldown, 0.4 s is still inside it, so the flag stays set; after
            // another 0.2 s (0.6 s in all) it must be cleared with exactly one OnCooldownEnd call.
            Host.Wait(0.4f);
            Assert.True(door.wasActivated);
            Assert.Equal(0, door.CooldownEnds);
            Host.Wait(0.2f);
            Assert.False(door.wasActivated);
            Assert.Equal(1, door.CooldownEnds);
        }

        [Fact]
        public void HitboxTriggerPicksThePickupOnLayer11AndForgetsItOnExit()
        {
            TopDownPlayerUseHitbox hitbox = null;
            GameObject pickup = null;
            Host.Build(() =>
            {
                var player = new GameObject("Player");
                player.AddComponent<Rigidbody2D>();
                var box = new GameObject("Hitbox");
                box.transform.SetParent(player.transform);
                box.AddComponent<BoxCollider2D>().isTrigger = true;
                hitbox = box.AddComponent<TopDownPlayerUseHitbox>();
                pickup = new GameObject("Gem") { layer = 11 };
                // Five units away the gem is outside the hitbox trigger, so the first Step finds
                // nothing; moving it to 0.5 overlaps the trigger, and moving it back must raise
                // the exit that clears it.
                pickup.transform.position = new Vector3(5f, 0f, 0f);
                pickup.AddComponent<BoxCollider2D>();
                pickup.AddComponent<Pickup>();
            });
            Host.Step();
            Assert.Null(hitbox.pickup);
            pickup.transform.position = new Vector3(0.5f, 0f, 0f);
            Host.Step();
            Assert.Same(pickup.GetComponent<Pickup>(), hitbox.pickup);
            pickup.transform.position = new Vector3(5f, 0f, 0f);
            Host.Step();
            Assert.Null(hitbox.pickup);
        }
    }
}
