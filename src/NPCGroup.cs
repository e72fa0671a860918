/*
 * Hides every listed NPC, or returns each one to its idle spot, in one call; a null entry in the
 * list throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCGroup : MonoBehaviour
{
    public List<NPC> NPCList = new();

    public void HideAll()
    {
        foreach (var npc in NPCList)
        {
            npc.Hide();
        }
    }

    public void ReturnAll()
    {
        foreach (var npc in NPCList)
        {
            npc.ReturnToIdle();           
        }
    }
}
