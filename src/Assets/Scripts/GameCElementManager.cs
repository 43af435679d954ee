/*
 * Keeps every spawned game element in four parallel lists (object, type mark, speed, entry side),
 * which stay aligned index by index because the single add path appends to all four and the single
 * remove path deletes from all four. Elements are cloned from the first prefab of each prefab
 * list, start just outside a random screen edge (or at the centre for the user), and get palette
 * colour materials. Later they are moved, clamped, resized, recoloured or swapped for another
 * type. Positions are exposed in screen coordinates and stored as world x/z centred on the screen.
 * A shared lock guards adds, removes, replacement and some user-light changes, and level and
 * maxCpuSpeed steer which CPU types appear and how fast they move.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// game element manager: 
/// user and cpu's character object has
/// elements list, elementType list, elementVector list.
/// </summary>
public class GameCElementManager
{
	// MARK: Properties
	public const string TypeEmpty 	= "empty";
	/// <summary>
	/// The user's entry stores this mark in elementsType instead of its shape type, so code that
	/// needs a prefab swaps it back to userType first.
	/// </summary>
	public const string TypeUser 	= "user";
	/// <summary>
	/// The order of these types in allTypes acts as a rank, and the rank index also selects the
	/// matching prefab in allPrefab.
	/// </summary>
	public const string Type0 		= "coner 0";
	public const string Type3 		= "coner 3";
	public const string Type4 		= "coner 4";
	public const string Type5 		= "coner 5";
	public const string Type6 		= "coner 6";
	public const string Type7 		= "coner 7";
	public const string Type8 		= "coner 8";

	/// <summary>
	/// Child transforms are matched by name prefix against these part names.
	/// </summary>
	public const string PartCore	= "core";
	public const string PartLight	= "light";

	/// <summary>
	/// Passed to changeSizeOfElementAtIndex to choose growing or shrinking.
	/// </summary>
	private const int ResizeEnlarge 	= 0;
	private const int ResizeReduce 		= 1;

	/// <summary>
	/// Stored per element in elementsFrom at spawn time, and cpuMovement uses it to keep the
	/// element moving away from the edge it entered by.
	/// </summary>
	public const int FromLeft			= 0;
	public const int FromRight			= 1;
	public const int FromUp				= 2;
	public const int FromDown			= 3;
	
	/// <summary>
	/// Each cpuSpeedUp adds this step to maxCpuSpeed, and currentLevel divides by it to count
	/// steps.
	/// </summary>
	private const float oneLevel 		= 0.5f;
	/// <summary>
	/// Per-axis speed caps for the user; userSpeedUp switches between the normal and invincible
	/// values.
	/// </summary>
	private const float maxUserSpeedNormal		= 3f;
	private const float maxUserSpeedInvincible	= 7.5f;
	private const float maxCpuSpeedInit 	= 1.75f;
	
	/// <summary>
	/// Used as the growth step of enlarge and as the minimum push that cpuMovement forces away from
	/// the entry edge.
	/// </summary>
	private const float scaleUp				= 0.1f;
	private const float scaleDown			= 0.5f;
	/// <summary>
	/// Enlarging stops once x or z reaches the prefab's scale plus this amount.
	/// </summary>
	private const float maxScaled			= 5f;

	// MARK: Members

	private float maxUserSpeed 	= maxUserSpeedNormal;

	/// <summary>
	/// allPrefab[i] is the first prefab of allPrefabList[i] and is paired with allTypes[i] by
	/// index.
	/// </summary>
	private GameObject[] allPrefab;
	private GameObject[][] allPrefabList;

	private string[] allTypes;
	
	/// <summary>
	/// These four lists are parallel, so index i in each describes the same element.
	/// </summary>
	private IList elements;
	private IList elementsType;
	private IList elementsSpeed;
	private IList elementsFrom;
	
	/// <summary>
	/// userType holds the user's real shape type behind the TypeUser mark; userLight holds the
	/// light type last recorded by userLightAdd, reset to Type0 elsewhere.
	/// </summary>
	private string userType;
	private string userLight;
	
	/// <summary>
	/// Starts at 1.75, grows only through cpuSpeedUp, and caps each axis of every non-user
	/// element's speed.
	/// </summary>
	public float maxCpuSpeed 	= maxCpuSpeedInit;
	/// <summary>
	/// Starts at the index of Type4 (2); it bounds the random CPU type choice and rises when the
	/// user is upgraded past it.
	/// </summary>
	private int level;

	/// <summary>
	/// Screen size drives spawn positions and the screen/world coordinate conversion.
	/// </summary>
	private Vector2 screenSize;
	
	/// <summary>
	/// colorMaterials caches one Material per colour, so equal colours reuse the same instance from
	/// bodyMaterial.
	/// </summary>
	Color[] colors;
	IDictionary<Color, Material> colorMaterials;
	
	private object lockObject;

	// MARK: Constructors
	public GameCElementManager(GameObject[][] inPrefabList)
	{
		// Each inner prefab array needs at least one entry, because entry [0] is read
		// unconditionally.
		allPrefabList = inPrefabList;
		allPrefab = new GameObject[allPrefabList.Length];

		for (int i=0; i < allPrefabList.Length; i++)
		{
			allPrefab[i] = allPrefabList[i][0];
		}

		// Resulting ranks: Type0=0, Type3=1, Type4=2, Type5=3, Type6=4, Type7=5, Type8=6.
		allTypes = new string[] 
		{ 
			Type0, Type3, Type4, Type5, Type6, Type7, Type8
		};
		
		elements 		= new ArrayList();
		elementsType	= new ArrayList();
		elementsSpeed 	= new ArrayList();
		elementsFrom 	= new ArrayList();
		
		screenSize	= Tools.monitorSize();
		
		lockObject 	= new object();
		
		colors		= Tools.colors();
		colorMaterials = new Dictionary<Color, Material>();

		// Must run after allTypes is assigned, because resetLevel looks up Type4 in it.
		resetLevel();
	}

	// MARK: Overrides

	// MARK: Interface

	private Material bodyMaterial(Color incolor)
	{
		// Color.clear means "pick a random palette colour"; any other colour is used as given.
		Color color = Color.clear;
		if (incolor == Color.clear) {
			color = colors[Tools.random(colors.Length)];
		} else {
			color = incolor;
		}

		Material mat;
		// A Material is created only the first time a colour is seen and then served from the
		// cache.
		if (!colorMaterials.ContainsKey(color)) {
			mat = new Material(Shader.Find("Diffuse"));
			mat.color = color;
			colorMaterials[color] = mat;
		}
		
		mat = colorMaterials[color];

		return mat;
	}

	/// <summary>
	/// Copies the animator's colour-animation length, fills all entries but the last with incolor,
	/// and sets the last to half-transparent white. For example, with length 5, entries 0–3 get
	/// incolor and entry 4 gets (1,1,1,0.5). The array needs at least one entry, because the last
	/// index is written unconditionally.
	/// </summary>
	private Color[] particleColor(ParticleAnimator pAnimator, Color incolor)
	{
		Color[] animationColors = pAnimator.colorAnimation;
		
		Color[] newAnimationColors = new Color[animationColors.Length];
		for (int i = 0; i < animationColors.Length -1; i++) {
			newAnimationColors[i] = incolor;
		}
		
		newAnimationColors[animationColors.Length-1] = new Color(1f, 1f, 1f, 0.5f);

		return newAnimationColors;
	}

	// MARK: Element

	public IList allElements()
	{
		return elements;
	}
	
	/// <summary>
	/// Compares the user's colour with the target's, using the first non-white child material of
	/// each. The initial Empty value is always overwritten, so only ColorSame or ColorDiff is
	/// returned.
	/// </summary>
	public Comparasion compareConerWithUser(GameObject targetObject)
	{
		Comparasion comparasionResult = Comparasion.Empty;
		
		// With no user, indexOfUser gives -1 and the user colour becomes Color.clear.
		Color userColor = colorOfElementAtIndex(indexOfUser());
		Color targetObjectColor = colorOfElement(targetObject);
		
		if (userColor == targetObjectColor)
		{
			comparasionResult = Comparasion.ColorSame;
		}
		else
		{
			comparasionResult = Comparasion.ColorDiff;
		}
		
		return comparasionResult;
	}

	/// <summary>
	/// Spawns the element with the TypeUser mark, then records its real shape and resets userLight.
	/// An unknown type yields -1 and leaves userType untouched.
	/// </summary>
	public int addUserWithType(string intype)
	{
		int index = -1;
		
		index = addElementWithTypeAndMarkWithType(intype, GameCElementManager.TypeUser);

		if (index != -1)
		{
			userType = intype;
			userLight = GameCElementManager.Type0;
			
			// The user's particles animate in white rather than the body colour set at spawn.
			ParticleAnimator pAnimator = elementAtIndex(index).GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
			if (pAnimator) {
				Color incolor = new Color(1f, 1f, 1f, 1f);
				pAnimator.colorAnimation = particleColor(pAnimator, incolor);
			}	
		}
		
		return index;
	}

	/// <summary>
	/// With a one-in-four draw, spawns one rank above the user's type; otherwise draws a random
	/// rank bounded by the level.
	/// </summary>
	public int addCpuElement()
	{
		int index = -1;


		// choice 25% equal type with user type
		int choice = -1;

		// Example: if userType is Type5 (rank 3), choice becomes 4 (Type6). If userType is Type7
		// or Type8, choice becomes 6 or 7 and is walked back down to 5 (Type7). If userType is
		// unset, IndexOf gives -1, so choice becomes 0 (Type0).
		if (Tools.random(4) == 0)
		{
			// the same eletment need one levelup. 
			// if current type is largest than last, just set last type.
			// if current type is not largest, set next largest type.

			choice = Array.IndexOf(allTypes, typeOfUser()) + 1;

			for(; choice > Array.IndexOf(allTypes, Type7);) 
			{
			    --choice;
			}
		}

		// Reached only when the one-in-four branch was skipped, because that branch always leaves
		// choice at 0 or above.
		if (choice < 0)
		{
			// the speed of cpu increase by level.
			// too slow or too fast is no good :)
			int currLevel = ((level < Array.IndexOf(allTypes, Type8)) ? level + 1 : Array.IndexOf(allTypes, Type8));
			// currLevel is level+1 capped at 6 (Type8's rank); for example, level 2 gives
			// Tools.random(3).
			int randomIndex = Tools.random(currLevel);

			choice = randomIndex;
		}

		index = addElementWithType(allTypes[choice]);

		return index;
	}

	/// <summary>
	/// An ordinary CPU element uses its shape type as its mark too.
	/// </summary>
	private int addElementWithType(string intype)
	{
		return addElementWithTypeAndMarkWithType(intype, intype);
	}

	/// <summary>
	/// Returns the new list index, or -1 when intype is not in allTypes or has no prefab at that
	/// rank.
	/// </summary>
	private int addElementWithTypeAndMarkWithType(string intype, string inmark)
	{
		int elementIndex = -1;

		int choice = Array.IndexOf(allTypes, intype);

		if (choice >= 0 
		    && choice < allPrefab.Length 
		    && allTypes[choice].Equals(intype))
		{
			Vector2 randomPos = Vector2.zero;
			Vector2 randomSpeed = Vector2.zero;
			int from = -1;

			// Spawn points sit size/2 beyond an edge, so the element's centre starts just off
			// screen, while the coordinate along the edge is a random offset shifted by size/2.
			float size = 2 * Tools.size;

			switch(Tools.random(4)) 
			{
			// Case 0 uses the top edge (y above screenSize.y) and records FromUp; the other cases
			// mirror this for the bottom, left and right edges.
			case 0:
				randomPos.x = Tools.random((int)System.Math.Round(screenSize.x - size)) + size / 2;
				randomPos.y = screenSize.y + size / 2;
				from = FromUp;
				break;
			case 1:
				randomPos.x = Tools.random((int)System.Math.Round(screenSize.x - size)) + size / 2;
				randomPos.y = 0 - size / 2;
				from = FromDown;
				break;
			case 2:
				randomPos.x = 0 - size / 2;
				randomPos.y = Tools.random((int)System.Math.Round(screenSize.y - size)) + size / 2;
				from = FromLeft;
				break;
			case 3:
				randomPos.x = screenSize.x + size / 2;
				randomPos.y = Tools.random((int)System.Math.Round(screenSize.y - size)) + size / 2;
				from = FromRight;
				break;
			}
			
			// The user always starts at the screen centre, but `from` still keeps the randomly
			// drawn side.
			if (inmark.Equals(GameCElementManager.TypeUser)) {
				randomPos = new Vector2(screenSize.x / 2, screenSize.y / 2);
			}
			
			lock (lockObject)
			{
				Quaternion rotation = new Quaternion(0, 0, 0, 1);
				// The clone is created at a fixed point and placed later by setPositionOfElement,
				// which can only find it after it has been added to the lists.
				GameObject newObject 
					= UnityEngine.Object.Instantiate(allPrefab[choice], new Vector3(0, Tools.size / 2, 0), rotation) as GameObject;
				
				Material[] materialArr = new Material[2];
				
				// Slot 0 gets a random palette colour and slot 1 gets white; pColor is read before
				// any swap, so it is always the random colour.
				materialArr[0] = bodyMaterial(Color.clear);
				materialArr[1] = bodyMaterial(new Color(1f, 1f, 1f, 1f));
				
				Color pColor = materialArr[0].color;

				int index = 0;
				foreach(Transform child in newObject.transform)
				{
					// Type8 children keep their own materials: the core is tinted with colors[0],
					// the light is set to white, and nothing is hidden even for the user.
					if (intype.Equals(GameCElementManager.Type8)) {
						
						if (child.name.StartsWith(GameCElementManager.PartCore)) {
							child.renderer.material.color = colors[0];
						} else if (child.name.StartsWith(GameCElementManager.PartLight)) {
							child.renderer.material.color = Color.white;
						}					
						
						continue;
					}

					// change body materials in order
					if (index == 0) {
						index++;
						Material[] materials = child.renderer.materials;
						if (materials[0].color.Equals(new Color(1f, 1f, 1f, 1f))) {
							Material temp = materialArr[0];
							materialArr[0] = materialArr[1];
							materialArr[1] = temp;
						}
					}

					if (child.name.StartsWith(GameCElementManager.PartCore)) {
						child.renderer.materials = materialArr;		
					} else if (child.name.StartsWith(GameCElementManager.PartLight)) {

						child.renderer.materials = materialArr;
						
						// The user's lights start hidden, and userLightAdd reveals them one at a
						// time.
						if (inmark.Equals(GameCElementManager.TypeUser) && !intype.Equals(Type8)) {
							child.renderer.enabled = false;
						}
					}
				}
				
				// add necessary aspect for new generation				
				ParticleAnimator pAnimator = newObject.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
				if (pAnimator) {
					pAnimator.colorAnimation = particleColor(pAnimator, pColor);
				}

				// CPU colliders become triggers; the user's collider keeps the prefab setting.
				if (!inmark.Equals(GameCElementManager.TypeUser)) {
					newObject.collider.isTrigger = true;
				}

				// IList.Add returns the new item's index, which is Count-1 after the append.
				elementIndex = elements.Add(newObject);
				elementsType.Add(inmark);
				// Speed always starts at zero here.
				elementsSpeed.Add(randomSpeed);
				elementsFrom.Add(from);

				setPositionOfElement(newObject, randomPos);
			}
		}
		
		return elementIndex;
	}

	/// <summary>
	/// Hides the old element and disables its collider, then spawns a replacement of intype (a user
	/// stays a user). The replacement inherits the old element's extra growth, position, speed and
	/// rotation before the old list entry is removed. The old GameObject is only dropped from the
	/// lists here, not destroyed. If the spawn fails, its renderers and collider are turned back
	/// on. Nested adds and removes re-enter the same lock, which C# allows on one thread.
	/// </summary>
	public bool replaceElementAtIndexWithType(int index, string intype)
	{
		bool result = false;

		lock (lockObject)
		{
			if (index >= 0 && index < elements.Count)
			{
				string currType = typeOfElementAtIndex(index);
				// upgrade the CPU where there is USER
				// if type of target element is user, replace current userType with intype

				GameObject targetElement = elementAtIndex(index);

				foreach(Transform child in targetElement.transform)
				{
					child.renderer.enabled = false;
				}
				
				// first, disable collider for wait destroy
				targetElement.collider.enabled = false;

				{
					int newObjectIndex = -1;

					if (currType.Equals(GameCElementManager.TypeUser)) {
						// currType must be read from userType before addUserWithType overwrites
						// userType with intype.
						currType = userType;
						// Until the removal below, two entries carry TypeUser; indexOfUser finds
						// the old one because the new one was appended after it.
						newObjectIndex = addUserWithType(intype);
					} else {
						newObjectIndex = addElementWithType(intype);
					}

					if (newObjectIndex >= 0) {

						if (typeOfElementAtIndex(index).Equals(TypeUser)) {
							// Example: at level 2, upgrading the user to Type6 (rank 4 > 1) raises
							// level to 3.
							if (Array.IndexOf(allTypes, intype) > (level - 1)) {
								level++;
							}
						}

						GameObject newElement = elementAtIndex(newObjectIndex);
						int currIndex = Array.IndexOf(allTypes, currType);

						Vector3 originalScale = targetElement.transform.localScale;
						Vector3 originalPreScaleOfCurrElement = allPrefab[currIndex].transform.localScale;

						Vector3 preScaleOfNewElement = newElement.transform.localScale;
						// Carries over the growth: new prefab scale plus (old current scale − old
						// prefab scale). For example, an old prefab x of 1 with a current x of
						// 1.3, and a new prefab x of 2, gives a new x of 2.3.
						preScaleOfNewElement = new Vector3(
							preScaleOfNewElement.x + (originalScale.x - originalPreScaleOfCurrElement.x),
							preScaleOfNewElement.y + (originalScale.y - originalPreScaleOfCurrElement.y),
							preScaleOfNewElement.z + (originalScale.z - originalPreScaleOfCurrElement.z)
						);
						newElement.transform.localScale = preScaleOfNewElement;
						
						// Position is copied through the screen-coordinate get/set pair; speed
						// goes through the setter and so is clamped to the new element's cap.
						setPositionOfElementAtIndex(newObjectIndex, positionOfElementAtIndex(index));
						setSpeedOfElementAtIndex(newObjectIndex, speedOfElementAtIndex(index));

						newElement.transform.rotation = targetElement.transform.rotation;

						// The removal must come last because every read above uses index. Removing
						// that lower index shifts the new element down by one, so newObjectIndex
						// is stale afterwards.
						result = removeElementWithIndex(index);
					} else {
						foreach(Transform child in targetElement.transform)
						{
							child.renderer.enabled = true;
						}
						
						targetElement.collider.enabled = true;
					}
				}
			}
		}

		return result;
	}
	
	/// <summary>
	/// An element not in the list gives index -1, so the call returns false.
	/// </summary>
	public bool removeElement(GameObject inelement)
	{
		bool result = false;
		
		int index = elements.IndexOf(inelement);
		result = removeElementWithIndex(index);

		return result;
	}
	
	public bool removeElementWithIndex(int index)
	{
		bool result = false;
		
		// All four lists lose the same index together, which keeps them aligned.
		if (index >= 0 && index < elements.Count)
		{
			lock (lockObject)
			{
				elements.RemoveAt(index);
				elementsSpeed.RemoveAt(index);
				elementsType.RemoveAt(index);
				elementsFrom.RemoveAt(index);
			
				result = true;
			}
		}
	
		return result;
	}

	/// <summary>
	/// Returns null for any out-of-range index.
	/// </summary>
	public GameObject elementAtIndex(int index)
	{
		GameObject result = null;
		
		if (index >= 0 && index < elements.Count)
		{
			result = elements[index] as GameObject;
		}
		
		return result;
	}

	/// <summary>
	/// Returns the first entry marked TypeUser, or -1 if there is none.
	/// </summary>
	public int indexOfUser()
	{
		return elementsType.IndexOf(GameCElementManager.TypeUser);
	}
	
	public int indexOfElement(GameObject inelement)
	{
		return elements.IndexOf(inelement);
	}

	/// <summary>
	/// An unknown element yields TypeEmpty.
	/// </summary>
	public string typeOfElement(GameObject inelement)
	{
		string type = GameCElementManager.TypeEmpty;
		
		int index = elements.IndexOf(inelement);
		type = typeOfElementAtIndex(index);
		
		return type;
	}

	public string typeOfElementAtIndex(int index)
	{
		string type = GameCElementManager.TypeEmpty;
		
		if (index >= 0 && index < elements.Count)
		{
			type = elementsType[index] as string;
		}
		
		return type;
	}

	/// <summary>
	/// Null until addUserWithType succeeds.
	/// </summary>
	public string typeOfUser()
	{
		return userType;
	}
	
	/// <summary>
	/// Changes only the cap; a stored speed is re-clamped on its next set.
	/// </summary>
	public void userSpeedUp(bool decision)
	{
		if (decision) {
			maxUserSpeed = maxUserSpeedInvincible;
		} else {
			maxUserSpeed = maxUserSpeedNormal;
		}
	}
	
	public Vector2 speedOfElement(GameObject inelement)
	{
		Vector2 result = Vector2.zero;

		int index = elements.IndexOf(inelement);
		result = speedOfElementAtIndex(index);

		return result;
	}
	
	public Vector2 speedOfElementAtIndex(int index)
	{
		Vector2 result = Vector2.zero;
		
		if (index >= 0 && index < elements.Count)
		{
			result = ((Vector2)elementsSpeed[index]);
		}
		
		return result;
	}

	public void setSpeedOfElement(GameObject inelement, Vector2 inspeed)
	{
		int index = elements.IndexOf(inelement);

		setSpeedOfElementAtIndex(index, inspeed);
	}
	
	/// <summary>
	/// Clamps each axis separately to [-max, max], so the diagonal magnitude can exceed max. For
	/// example, with the user at normal speed, (5, -4) becomes (3, -3). An out-of-range index is
	/// ignored.
	/// </summary>
	public void setSpeedOfElementAtIndex(int index, Vector2 inspeed)
	{
		if (index >= 0 && index < elements.Count)
		{
			float maxSpeed = 0f;
			
			if (typeOfElementAtIndex(index).Equals(GameCElementManager.TypeUser)) {
				maxSpeed = maxUserSpeed;
			} else {
				maxSpeed = maxCpuSpeed;
			}
			
			if (inspeed.x > maxSpeed) {
				inspeed.x = maxSpeed;
			} else if (inspeed.x < -maxSpeed) {
				inspeed.x = -(maxSpeed);
			}
			
			if (inspeed.y > maxSpeed) {
				inspeed.y = maxSpeed;
			} else if (inspeed.y < -(maxSpeed)) {
				inspeed.y = -(maxSpeed);
			}

			elementsSpeed[index] = inspeed;
		}
	}

	public Vector2 positionOfElement(GameObject inelement)
	{
		Vector2 result = Vector2.zero;
		
		int index = elements.IndexOf(inelement);
		result = positionOfElementAtIndex(index);
		
		return result;
	}
	
	/// <summary>
	/// Converts world to screen by adding half the screen size to world x and z; world y is
	/// dropped. For example, on an 800×600 screen, world x -400, z 0 becomes (0, 300).
	/// </summary>
	public Vector2 positionOfElementAtIndex(int index)
	{
		Vector2 result = Vector2.zero;
		
		if (index >= 0 && index < elements.Count)
		{
			Vector3 pos = ((GameObject)(elements[index])).transform.position;
			
			result.x = pos.x + screenSize.x / 2;
			result.y = pos.z + screenSize.y / 2;
		}
		
		return result;
	}

	public void setPositionOfElement(GameObject inelement, Vector2 inpos)
	{
		int index = elements.IndexOf(inelement);
		setPositionOfElementAtIndex(index, inpos);
	}
	
	/// <summary>
	/// The inverse of positionOfElementAtIndex, with world height fixed at Tools.size/2.
	/// </summary>
	public void setPositionOfElementAtIndex(int index, Vector2 inpos)
	{
		if (index >= 0 && index < elements.Count)
		{
			Vector3 pos = new Vector3(inpos.x - screenSize.x / 2, 
			                          Tools.size / 2, inpos.y - screenSize.y / 2);
			
			((GameObject)(elements[index])).transform.position = pos;
		}
	}
	
	public int directionFromOfElement(GameObject inelement)
	{
		int index = indexOfElement(inelement);

		int result = directionFromOfElementAtIndex(index);
		
		return result;
	}
	
	/// <summary>
	/// Returns -1 for an element not in the list.
	/// </summary>
	public int directionFromOfElementAtIndex(int index)
	{
		int result = -1;

		if (index >= 0 && index < elements.Count)
		{
			result = (int)elementsFrom[index];
		}
		
		return result;
	}

	public void elementLightReverse(GameObject inelement)
	{
		int index = indexOfElement(inelement);
		
		elementLightReverseAtIndex(index);
	}

	/// <summary>
	/// Swaps the colours of the first two materials on the first core child only.
	/// </summary>
	public void elementLightReverseAtIndex(int index)
	{
		if (index >= 0 && index < elements.Count)
		{
			GameObject targetElement = elementAtIndex(index);
			
			foreach(Transform child in targetElement.transform)
			{
				if (child.name.StartsWith(GameCElementManager.PartCore)) {
					Material[] materials = child.renderer.materials;
					Color tempColor = materials[0].color;

					materials[0].color = materials[1].color;
					materials[1].color = tempColor;
					
					break;
				}
			}
		}
	}
	
	public void enlargeElement(GameObject inelement)
	{
		int index = indexOfElement(inelement);
		
		enlargeElementAtIndex(index);
	}
	
	public void enlargeElementAtIndex(int index)
	{
		changeSizeOfElementAtIndex(index, ResizeEnlarge);
	}
	
	public void reduceElement(GameObject inelement)
	{
		int index = indexOfElement(inelement);

		reduceElementAtIndex(index);
	}
	
	public void reduceElementAtIndex(int index)
	{
		changeSizeOfElementAtIndex(index, ResizeReduce);
	}
	
	/// <summary>
	/// Changes only x and z. Enlarging adds 0.1 up to the prefab scale plus 5; reducing subtracts
	/// 0.5 down to the prefab scale. For example, with a prefab x of 1, reducing from 1.2 subtracts
	/// 0.2 to land on 1.0, and enlarging from 5.95 adds 0.05 to land on 6.
	/// </summary>
	private void changeSizeOfElementAtIndex(int index, int resizeType)
	{
		if (index >= 0 && index < elements.Count)
		{
			GameObject targetElement = elements[index] as GameObject;

			string type = typeOfElementAtIndex(index);
			if (type.Equals(GameCElementManager.TypeUser)) {
				type = userType;
			}
			
			Vector3 vScale = targetElement.transform.localScale;
			int preScaleIndex = Array.IndexOf(allTypes, type);
			Vector3 preScale = allPrefab[preScaleIndex].transform.localScale;
			
			if (resizeType == GameCElementManager.ResizeEnlarge) {

				vScale.x = vScale.x + ((vScale.x + scaleUp < preScale.x + maxScaled) ? (scaleUp) : (preScale.x + maxScaled - vScale.x));
				vScale.z = vScale.z + ((vScale.z + scaleUp < preScale.z + maxScaled) ? (scaleUp) : (preScale.z + maxScaled - vScale.z));
			} else {
				vScale.x = vScale.x - ((vScale.x - scaleDown >= preScale.x) ? (scaleDown) : (vScale.x - preScale.x));
				vScale.z = vScale.z - ((vScale.z - scaleDown >= preScale.z) ? (scaleDown) : (vScale.z - preScale.z));
			}

			targetElement.transform.localScale = vScale;
		}
	}
	
	public void resetSizeElement(GameObject inelement)
	{
		int index = indexOfElement(inelement);
		resetSizeElementAtIndex(index);
	}
	
	/// <summary>
	/// Unlike resizing, this also restores y, because the whole prefab scale is copied.
	/// </summary>
	public void resetSizeElementAtIndex(int index)
	{
		if (index >= 0 && index < elements.Count)
		{
			lock (lockObject)
			{
				GameObject targetElement = elements[index] as GameObject;
				
				string type = typeOfElementAtIndex(index);
				if (type.Equals(GameCElementManager.TypeUser)) {
					type = userType;
				}
				
				int preScaleIndex = Array.IndexOf(allTypes, type);
				Vector3 preScale = allPrefab[preScaleIndex].transform.localScale;
				
				targetElement.transform.localScale = preScale;
			}
		}
	}

	/// <summary>
	/// Returns the first child material colour that is not white, or Color.clear if every child is
	/// white.
	/// </summary>
	public Color colorOfElement(GameObject inelement)
	{
		Color result = Color.clear;
		
		foreach(Transform child in inelement.transform)
		{	
			if (child.renderer.material.color != Color.white)
			{
				result = child.renderer.material.color;
				break;
			}
		}
		
		return result;
	}

	public Color colorOfElementAtIndex(int index)
	{
		Color result = Color.clear;
		
		if (index >= 0 && index < elements.Count)
		{
			result = colorOfElement(elements[index] as GameObject);
		}
		
		return result;
	}
	
	/// <summary>
	/// Screen bounds are inclusive, from 0 to screenSize on each axis.
	/// </summary>
	public bool elementInScreen(GameObject inelement)
	{
		bool result = false;
		
		int index = indexOfElement(inelement);
		
		if (index >= 0)
		{
			Vector2 pos = positionOfElementAtIndex(index);
			
			if ((pos.x >= 0) && 
			    (pos.x <= screenSize.x) && 
			    (pos.y >= 0) && 
			    (pos.y <= screenSize.y))
			{
				result = true;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Checks against Tools.gameSize rather than screenSize, with a 10-unit margin on each side.
	/// </summary>
	public bool elementInPlayArea(GameObject inelement)
	{
		bool result = false;
		
		int index = indexOfElement(inelement);
		Vector2 gSize = Tools.gameSize();
		
		if (index >= 0)
		{
			Vector2 pos = positionOfElementAtIndex(index);
			float maxRange = 10f;
			
			if ((pos.x >= -maxRange) && 
			    (pos.x <= gSize.x + maxRange) && 
			    (pos.y >= -maxRange) && 
			    (pos.y <= gSize.y + maxRange))
			{
				result = true;
			}
		}
		
		return result;
	}

	/// <summary>
	/// A user element must exist, because the index is used without a range check.
	/// </summary>
	public void userMovement(Vector2 inMove)
	{
		int index = elementsType.IndexOf(GameCElementManager.TypeUser);
		
		elementMovement(elements[index] as GameObject, inMove);
	}

	/// <summary>
	/// Forces only the axis that points away from the entry edge. For example, FromLeft with
	/// inMove.x = -0.3 becomes 0.1. A side of -1 (unknown element) matches no case and passes
	/// through unchanged.
	/// </summary>
	public void cpuMovement(GameObject inelement, Vector2 inMove)
	{
		int from 	= directionFromOfElement(inelement);

		switch (from)
		{
		case FromLeft:
			if (inMove.x <= 0) {
				inMove.x = scaleUp;
			}
			break;
		case FromRight:
			if (inMove.x >= 0) {
				inMove.x = -scaleUp;
			}
			break;
		case FromUp:
			if (inMove.y >= 0) {
				inMove.y = -scaleUp;
			}
			break;
		case FromDown:
			if (inMove.y <= 0) {
				inMove.y = scaleUp;
			}
			break;
		}
		
		elementMovement(inelement, inMove);
	}
	
	/// <summary>
	/// Adds inMove to the stored speed, clamps it, reads the clamped value back, pins the
	/// rotation's x angle to 270, and shifts the world position by the speed. Speed x moves world x
	/// and speed y moves world z.
	/// </summary>
	private void elementMovement(GameObject inelement, Vector2 inMove)
	{
		int index 			= elements.IndexOf(inelement);

		GameObject element 	= inelement;
		string type 		= elementsType[index] as string;
		Vector2 speed		= speedOfElementAtIndex(index);

		Transform transform = element.transform;
		Vector3 rotation 	= transform.localRotation.eulerAngles;
		Vector3 position 	= transform.position;

		setSpeedOfElementAtIndex(index, new Vector2(speed.x + inMove.x, speed.y + inMove.y));
		speed = speedOfElementAtIndex(index);

		rotation = new Vector3(270f, rotation.y, rotation.z);
		element.transform.localRotation = Quaternion.Euler(rotation);
		element.transform.position = new Vector3(position.x + speed.x, 
			Tools.size / 2, position.z + speed.y);

		elements[index] = element;
		elementsType[index] = type;
		elementsSpeed[index] = speed;
	}
	
	/// <summary>
	/// Holds the light type last recorded by userLightAdd, or Type0 after a reduce-to-last or a
	/// reset.
	/// </summary>
	public string userPreviousLight()
	{
		return userLight;
	}

	/// <summary>
	/// Counts enabled light children whose names contain no '0'.
	/// </summary>
	public int userLightNum()
	{
		int result = 0;
		
		lock (lockObject)
		{
			int userIndex = elementsType.IndexOf(GameCElementManager.TypeUser);
			
			if (userIndex >= 0 && userIndex < elements.Count)
			{
				GameObject userElement = elementAtIndex(userIndex);
				
				foreach(Transform child in userElement.transform)
				{
					if (child.name.StartsWith(GameCElementManager.PartLight) 
					    && child.name.IndexOf('0') < 0
					    && child.renderer.enabled)
					{
						result++;
					}
				}
			}
		}
		
		return result;
	}


	/// <summary>
	/// Reveals the first hidden light child and records targetLight. Returns true only when that
	/// child was the last hidden one; with no user or no hidden light, it returns false and changes
	/// nothing.
	/// </summary>
	public bool userLightAdd(string targetLight)
	{
		bool result = false;
		
		int userIndex = elementsType.IndexOf(GameCElementManager.TypeUser);
		
		if (userIndex >= 0 && userIndex < elements.Count)
		{
			GameObject userElement = elementAtIndex(userIndex);
			List<Transform> childList = new List<Transform>();
			
			
			foreach(Transform child in userElement.transform)
			{
				if (child.name.StartsWith(GameCElementManager.PartLight)
				    && !child.renderer.enabled)
				{
					childList.Add(child);
				}
			}
			
			if (childList.Count > 0) {
				
				userLight = targetLight;
				if (childList.Count == 1)
				{
					result = true;
				}
				
				childList[0].renderer.enabled = true;
			}
		}
		
		return result;
	}

	/// <summary>
	/// For Type8, hides the first enabled light whose name has no '0'. For other types, hides the
	/// first enabled light. When that light is the last one shown, every child is first recoloured
	/// to the body colour plus white and userLight returns to Type0.
	/// </summary>
	public void userLightReduce()
	{
		lock (lockObject)
		{
			int userIndex = elementsType.IndexOf(GameCElementManager.TypeUser);
			
			if (userIndex >= 0 && userIndex < elements.Count)
			{
				GameObject userElement = elementAtIndex(userIndex);
				List<Transform> childList = new List<Transform>();
				Color color = Color.white;
				
				if (typeOfUser().Equals(GameCElementManager.Type8)) {
					foreach(Transform child in userElement.transform)
					{
						if (child.name.StartsWith(GameCElementManager.PartLight)
						    && child.name.IndexOf('0') < 0
						    && child.renderer.enabled)
						{
							childList.Add(child);
						}
					}

					if (childList.Count > 0) {
						childList[0].renderer.enabled = false;
					}	
				} else {
					foreach(Transform child in userElement.transform)
					{
						if (child.name.StartsWith(GameCElementManager.PartLight))
						{
							if (child.renderer.enabled) {
								childList.Add(child);
							}
							
							// color ends up as the non-white material colour of the last light
							// child visited.
							if (child.renderer.materials[0].color.Equals(Color.white)) {
								color = child.renderer.materials[1].color;
							} else {
								color = child.renderer.materials[0].color;
							}					
						}
					}
					
					if (childList.Count > 0)
					{
						if (childList.Count == 1) {
							
							userLight = GameCElementManager.Type0;
							
							foreach(Transform child in userElement.transform)
							{
								child.renderer.materials[0].color = color;
								child.renderer.materials[1].color = Color.white;
							}					
						}
						
						childList[0].renderer.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the first non-white material colour found among the children, gives every child that
	/// colour plus white, hides all lights and resets userLight. Does nothing when there is no
	/// user.
	/// </summary>
	public void userLightReset()
	{
		int userIndex = elementsType.IndexOf(GameCElementManager.TypeUser);
		
		if (userIndex >= 0 && userIndex < elements.Count)
		{
			GameObject userElement = elementAtIndex(userIndex);
			Color color = Color.white;

			foreach(Transform child in userElement.transform)
			{
				if (color.Equals(Color.white)) {
					if (child.renderer.materials[0].color.Equals(Color.white)) {
						color = child.renderer.materials[1].color;
					} else {
						color = child.renderer.materials[0].color;
					}					
				}
				
				child.renderer.materials[0].color = color;
				child.renderer.materials[1].color = Color.white;

				if (child.name.StartsWith(GameCElementManager.PartLight))
				{
					child.renderer.enabled = false;
				}
			}
			
			userLight = GameCElementManager.Type0;
		}
	}
	
	/// <summary>
	/// Not undone by resetLevel, which resets only level.
	/// </summary>
	public void cpuSpeedUp()
	{
		maxCpuSpeed += oneLevel;
	}

	public void resetLevel()
	{
		level = Array.IndexOf(allTypes, Type4); 
	}

	public int currentLevel()
	{
		// Example: a maxCpuSpeed of 2.75 gives (2.75 − 1.75) / 0.5 = 2, so the level is 3.
		return 1 + (int)System.Math.Round((maxCpuSpeed - maxCpuSpeedInit) / oneLevel);
	}
}
