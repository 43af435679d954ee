using UnityEngine;

/// <summary>
/// Abstract: attach a concrete subclass, which must implement all three handlers.
/// </summary>
public abstract class GameController : MonoBehaviour
{
	// MARK: Properties
	
	// MARK: Members
	
	// MARK: Constructors
	
	// MARK: Overrides
	
	// MARK: Interface
	
	public abstract void triggerEnter(GameObject objectHit, GameObject objectBeHit);
	
	public abstract void triggerExit(GameObject objectHit, GameObject objectBeHit);
	
	public abstract void collisionEnter(GameObject objectHit, GameObject objectBeHit);
}
