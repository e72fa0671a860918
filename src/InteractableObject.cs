/*
 * Base for usable objects. Subclasses implement Action and set wasActivated. With a nonzero
 * cooldown, Update clears wasActivated after that many seconds and calls OnCooldownEnd; with a
 * zero cooldown it stays set.
 */
using UnityEngine;

public abstract class InteractableObject : MonoBehaviour
{
    public bool wasActivated = false;
	public float cooldown;
	private float counter;

	private void Awake()
    {
        this.gameObject.layer = 10;
        counter = cooldown;
	}
    private void Update()
    {
        if (wasActivated == true)
		{
			if (cooldown != 0){
				counter -= Time.deltaTime;
				if (counter <= 0)
				{
					wasActivated = false;
					counter = cooldown;
					OnCooldownEnd();
				}
			}
		}
    }

	public abstract void Action();
	
	public virtual void OnCooldownEnd() { }
}
