/*
 * Exposes two inspector-assigned event emitters for the player; no behaviour.
 */
using TorriVel.Framework.Audio;
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    [SerializeField] private ExtendedEventEmitter footstepEmitter;
    [SerializeField] private ExtendedEventEmitter interactEmitter;
}
