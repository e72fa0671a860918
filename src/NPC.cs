/*
 * NPC that answers with one of two dialogue nodes, depending on whether the player's current mask
 * matches ExpectedMask. It can also tween between an idle spot and a hiding spot.
 */
using System;
using PrimeTween;
using UnityEngine;

public class NPC : InteractableObject
{
    public Transform IdlePosition;

    public Transform HidingPosition;

    public MaskType ExpectedMask;

    public string MaskedDialogueNode;

    public string UnmaskedDialogueNode;

    public void Hide()
    {
        // Without a HidingPosition, Hide does nothing.
        if (HidingPosition != null)
        {
            PrimeTween.Tween.Position(transform, HidingPosition.position, 1, Ease.Default, 1);
        }
    }

    public void ReturnToIdle()
    {
        if (IdlePosition != null)
        {
            PrimeTween.Tween.Position(transform, IdlePosition.position, 1, Ease.Default, 1);
        }
    }

    public override void Action()
    {
        // Compares the player's mask index with the enum's integer value, so the enum order must
        // line up with the player's mask indexing.
        if (GameManager.Instance.Player.CurrentMaskIndex == (int)ExpectedMask)
        {
            DialogueManager.Instance.StartDialogue(MaskedDialogueNode);
        }
        else
        {
            DialogueManager.Instance.StartDialogue(UnmaskedDialogueNode);
        }
    }
}
