/*
 * Spins the object about its vertical axis each frame and uses its legacy particle emitter as a
 * fading explosion: while maxEmission is above 50 it is shrunk every frame, and once it drops
 * below 50 emission stops and the object is destroyed two seconds later.
 * explodeNDestroyWithAnimation hides the object and sets maxEmission high for a burst or to zero
 * for a quiet removal. Trigger and collision events are passed to a GameController or
 * MainMenuController found in the scene.
 */
using UnityEngine;

public class CollisionHit : MonoBehaviour {
	
	float rotate = 1f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// An object named "con" neither spins nor runs the emitter decay.
		if(name.Equals("con")) return ;
		
		Vector3 euler = transform.localRotation.eulerAngles;
		// x and z are reset to zero; only y advances, by rotate degrees per frame.
		euler = new Vector3(0, euler.y + rotate, 0);
		transform.localRotation = Quaternion.Euler(euler);

        // Exactly 50 matches neither branch below, so the emitter is left as it is and the object
        // is kept.
        if(gameObject.particleEmitter.maxEmission == 50)
        {
        }
        else if(gameObject.particleEmitter.maxEmission > 50) // still big
        {
            gameObject.particleEmitter.minSize /= 1.4f;
			gameObject.particleEmitter.maxSize /= 1.1f;
			// For example, an energy of 16 becomes 4, while values below 1 grow toward 1.
			gameObject.particleEmitter.maxEnergy = (float) System.Math.Sqrt(gameObject.particleEmitter.maxEnergy);
			
			var v = gameObject.particleEmitter.rndVelocity;
			v.x = v.x / 1.1f ;
			v.z = v.z / 1.1f ;
			gameObject.particleEmitter.rndVelocity = v;
			
			// For example, 7000 becomes 5000 after one frame.
			gameObject.particleEmitter.maxEmission /= 1.4f;
        }
        else if(gameObject.particleEmitter.maxEmission < 50) // small 
        {
            gameObject.particleEmitter.emit = false;
			Destroy(gameObject, 2.0f);
        }
	}
	
	public void explodeNDestroyWithAnimation(bool haveAnimation) 
	{
        collider.enabled = false;

		foreach (Transform child in transform) 
		{
			Collider c = child.collider;
			if (c) 
			{
				c.enabled = false;
			}

			Renderer r = child.renderer;
			if (r) 
			{
				r.enabled = false;
			}
		}
		
		// 7000 fades out over many frames of Update; 0 sends the next Update straight to destroy.
		if(haveAnimation)
		{
			gameObject.particleEmitter.minSize = 2.5f;
			gameObject.particleEmitter.maxSize = 3.0f;
			var v = gameObject.particleEmitter.rndVelocity;
			v.x = 150f;
			v.z = 150f;
			gameObject.particleEmitter.rndVelocity = v;
			var animator = gameObject.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
			if(animator)
			{
				var colors = animator.colorAnimation;
				colors[colors.Length-1] = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				animator.colorAnimation = colors;
			}
			gameObject.particleEmitter.maxEmission = 7000;
		}
		else
		{
			gameObject.particleEmitter.maxEmission = 0;
		}
	}
		
	void OnTriggerEnter(Collider collider)
	{
		GameController controller = FindObjectOfType(typeof(GameController)) as GameController;
		if(controller != null)
		{
			controller.triggerEnter(gameObject, collider.gameObject);
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		GameController controller = FindObjectOfType(typeof(GameController)) as GameController;
		if(controller != null)
		{
			controller.triggerExit(gameObject, collider.gameObject);
		}
		
		MainMenuController mainMenuController = FindObjectOfType(typeof(MainMenuController)) as MainMenuController;
		if(mainMenuController != null)
		{
			mainMenuController.triggerExit(gameObject, collider.gameObject);
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		GameController controller = FindObjectOfType(typeof(GameController)) as GameController;
		if(controller != null)
		{
			controller.collisionEnter(gameObject, collision.gameObject);
		}
	}
	
	/// <summary>
	/// Each physics step of contact is reported again as an enter.
	/// </summary>
	void OnCollisionStay(Collision collision)
	{
		OnCollisionEnter(collision);
	}
}
