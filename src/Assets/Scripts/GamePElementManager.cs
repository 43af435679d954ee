using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tracks every live element in four parallel lists (elements, elementsType, elementsSpeed,
/// elementsFrom) that share one index. Every add and remove must touch all four together, or
/// lookups by index go out of step.
/// </summary>
public class GamePElementManager {
	public const string TypeEmpty = "empty";
	public const string TypeUser = "user";
	/// <summary>
	/// The order of the coner types in allTypes is their rank. allPrefab, levels and
	/// compareConerWithUser all rely on that index order.
	/// </summary>
	public const string Type0 = "coner 0";
	public const string Type3 = "coner 3";
	public const string Type4 = "coner 4";
	public const string Type5 = "coner 5";
	public const string Type6 = "coner 6";
	public const string Type7 = "coner 7";
	public const string Type8 = "coner 8";
	
	public const string PartCore = "core";
	public const string PartLight = "light";
	
	private const int ResizeEnlarge = 0;
	private const int ResizeReduce = 1;
	
	public const int FromLeft = 0;
	public const int FromRight = 1;
	public const int FromUp = 2;
	public const int FromDown = 3;
	
	private const float oneLevel = 0.35f;
	private const float maxUserSpeedNormal = 3f;
	private const float maxUserSpeedInvincible = 7.5f;
	public float maxCpuSpeed = 1.775f;
	private const float maxCpuSpeedInit = 1.775f;

	private const float scaleUp = 0.1f;
	private const float scaleDown = 0.5f;
	private const float maxScaled = 5f;
	
//	parameters
	private GameObject[] allPrefab;
	/// <summary>
	/// Holds one prefab array per entry of allTypes, in the same order. Only the first prefab of
	/// each inner array is used, so every inner array must have at least one item.
	/// </summary>
	private GameObject[][] allPrefabList;
	private string[] allTypes;
	/// <summary>
	/// Holds the GameObjects, in the same order as the other three lists.
	/// </summary>
	private IList elements;
	/// <summary>
	/// Holds each element's mark, which is either one of allTypes or TypeUser for the player. The
	/// player's real coner type lives in userType.
	/// </summary>
	private IList elementsType;
	private IList elementsSpeed;
	private IList elementsFrom;
	private float maxUserSpeed = maxUserSpeedNormal;

	private string userType;
	private string userLight;
	private int level;
	private Vector2 screenSize;
	private Color[] colors;
	private IDictionary<Color, Material> colorMaterials;
	/// <summary>
	/// Guards the list changes. C# lock is reentrant, so replaceElementAtIndexWithType can hold it
	/// while calling the add methods that lock it again.
	/// </summary>
	private object lockObject;
	
	public GamePElementManager(GameObject[][] inPrefabList) {
		allPrefabList = inPrefabList;
		allPrefab = new GameObject[allPrefabList.Length];
		for (int i = 0; i < allPrefabList.Length; i++) {
			allPrefab[i] = allPrefabList[i][0];
		}
		allTypes = new string[] {Type0, Type3, Type4, Type5, Type6, Type7, Type8};
		elements = new ArrayList();
		elementsType = new ArrayList();
		elementsSpeed = new ArrayList();
		elementsFrom = new ArrayList();
		screenSize = Tools.monitorSize();
		lockObject = new object();
		
		colors = Tools.colors();
		colorMaterials = new Dictionary<Color, Material>();
		
		// resetLevel reads allTypes, so this call must come after allTypes is filled.
		resetLevel();
	}
	
	// ------------- responsing function -------------
	private Material bodyMaterial(Color incolor) {
		Color tempColor = Color.clear;
		// Color.clear means "pick a random palette color".
		if (incolor == Color.clear) {
			tempColor = colors[Tools.random(colors.Length)];
		} else {
			tempColor = incolor;
		}
		
		Material mat;
		// Materials are cached per color, so every element of the same color gets the same
		// Material object.
		if (!colorMaterials.ContainsKey(tempColor)) {
			mat = new Material(Shader.Find("Diffuse"));
			mat.color = tempColor;
			
			colorMaterials[tempColor] = mat;
		}
		mat = colorMaterials[tempColor];
		return mat;
	}
	
	private Color[] particleColor(ParticleAnimator pAnimator, Color incolor) {
		Color[] ocolor = pAnimator.colorAnimation;
		Color[] bcolor = new Color[ocolor.Length];
		// Sets every entry except the last to incolor. The last entry becomes half-transparent
		// white. colorAnimation must not be empty, or the write after the loop throws.
		for (int i = 0; i < (ocolor.Length - 1); i++) { 
			bcolor[i] = incolor;
		}
		bcolor[ocolor.Length - 1] = new Color(1f, 1f, 1f, 0.5f);
		
		return bcolor;
	}
	
	/* 
	 * the list of all game elements
	 * 
	 * param
	 * 
	 * return:
	 * GameObjects
	 */
	public IList allElements() {
		return elements;
	}
	
	public Comparasion compareConerWithUser(GameObject targetObject) {
		Comparasion compare = Comparasion.Empty;
		int indexOfElement = this.indexOfElement(targetObject);
		if (indexOfElement >= 0 && indexOfElement < elements.Count) {
			// The target must be a CPU element whose mark is in allTypes. An unknown mark gives
			// eleNum -1, and indexing allTypes with it throws.
			int userNum = Array.IndexOf(allTypes, userType);
			int eleNum = Array.IndexOf(allTypes, typeOfElementAtIndex(indexOfElement));

			// The Circle check comes first, so a Type0 element is never ranked against the user.
			// The ±1 cases must come before the general less/more tests. For example, user "coner
			// 4" (2) against "coner 5" (3) gives MoreOne, not More.
			if (allTypes[eleNum].Equals(Type0)) {
				compare = Comparasion.Circle;
			} else if (userNum == eleNum - 1) {
				compare = Comparasion.MoreOne;
			} else if (userNum == eleNum + 1) {
				compare = Comparasion.LessOne;
			} else if (userNum < eleNum) {
				compare = Comparasion.More;
			} else if (userNum > eleNum) {
				compare = Comparasion.Less;
			} else {
				compare = Comparasion.Same;
			}
		}
		return compare;
	}
	
	/* 
	 * add user with specfic type
	 * 
	 * param 
	 * inType - user type 
	 * 
	 * return:
	 * index of element - if the operation is successeful
	 * -1 - fail
	 */
	public int addUserWithType(string intype) {
		int element = -1;
		// Adds the player as a normal element with the TypeUser mark. userType keeps which coner
		// it really is.
		element = addElementWithTypeAndMarkWithType(intype, TypeUser);
		if (element != -1) {
			userType = intype;
			
//			enable light
			userLight = Type0;
			GameObject user = elementAtIndex(element);

			ParticleAnimator pAnimator = user.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
			if (pAnimator) {
				Color icolor = new Color(1f, 1f, 1f, 1f);
				// The player's particles are always white, whatever body color was rolled.
				pAnimator.colorAnimation = particleColor(pAnimator, icolor);
			}
		}
		return element;
	}
	
	/* 
	 * add cpu element type random from current level
	 * 
	 * param 
	 * 
	 * return:
	 * index of element - if the operation is successeful
	 * -1 - fail
	 */
	public int addCpuElement() {
//		parameters
		int element = -1;
		int index = -1;
		int choices = 4;
		
		// There is a 1-in-4 chance to spawn one rank above the user, capped at Type7. If there is
		// no user yet, IndexOf gives -1, so this picks index 0 (Type0).
		int choice = Tools.random(choices);
		if (choice == 0) {
			index = Array.IndexOf(allTypes, typeOfUser()) + 1;
			while (index > Array.IndexOf(allTypes, Type7)) {
				index--;
			}
		} 
		
//		wave product element
		if (index < 0) {
			// Otherwise the type is chosen at random from the first level+1 types, capped at the
			// index of Type8 (6), so Type8 is never picked here. For example, level 2 gives 3
			// choices: Type0, Type3, Type4.
			int typeCount = level < Array.IndexOf(allTypes, Type8) ? (level + 1) : Array.IndexOf(allTypes, Type8);
			int randomIndex = Tools.random(typeCount);
			
			index = randomIndex;
		}
		element = addElementWithType(allTypes[index]);
		return element;
	}
	
	private int addElementWithType(string inType) {
		return addElementWithTypeAndMarkWithType(inType, inType);
	}
	
	/* 
	 * add game element with specific type and mark (position in the element list)
	 * 
	 * param 
	 * inType - game element type
	 * inMark - position mark
	 * 
	 * return:
	 * index of element - if the operation is successeful
	 * -1 - fail
	 */
	private int addElementWithTypeAndMarkWithType(string intype, string inmark) {
		int result = -1;

		int index = Array.IndexOf(allTypes, intype);
		if (index >= 0 && index < allPrefab.Length) {
			if (allTypes[index].Equals(intype)) {
				Vector2 pos = Vector2.zero;
				Vector2 speed = Vector2.zero;
				int from = -1;
				// New elements start half of edge outside a random screen side. The coordinate
				// along that side keeps an edge/2 margin from the corners. For example, width 800
				// and edge 20 give x = random(780) + 10.
				float edge = 2 * Tools.size;
				
//				end positions
				switch (Tools.random(4)) {
				case 0:
					pos.x = Tools.random(((int)Math.Round(screenSize.x - edge))) + edge / 2f;
					pos.y = screenSize.y + edge / 2f;
					
					from = FromUp;
					break;
				case 1:
					pos.x = Tools.random(((int)Math.Round(screenSize.x - edge))) + edge /2f;
					pos.y = -edge / 2f;
					
					from = FromDown;
					break;
				case 2:
					pos.x = - edge / 2f;
					pos.y = Tools.random((int)Math.Round((screenSize.y - edge))) + edge / 2f;
					
					from = FromLeft;
					break;
				case 3:
					pos.x = screenSize.x + edge / 2f;
					pos.y = Tools.random((int)Math.Round((screenSize.y - edge))) + edge / 2f;
					
					from = FromRight;
					break;
				}
				
				// The player always starts at screen centre. Its "from" still records the side
				// that was rolled.
				if (inmark.Equals(TypeUser)) {
					pos = new Vector2(screenSize.x / 2, screenSize.y / 2);
				}
				
				//				one thread only allow one instantiate action
				lock (lockObject) {
//					running
					Quaternion rotation = new Quaternion(0f, 0f, 0f, 1f);
					
					GameObject newObject = GameObject.Instantiate(allPrefab[index], new Vector3(0f, Tools.size / 2, 0f), rotation) as GameObject;
//					initial all sub objects
					
					Material[] materials = new Material[2];
					// Slot 0 gets a random palette color and slot 1 gets white.
					materials[0] = bodyMaterial(Color.clear);
					materials[1] = bodyMaterial(new Color(1f, 1f, 1f, 1f));
					
					// The color is read before the possible swap, so the particles always take the
					// palette color.
					Color color = materials[0].color;
					
					int flag = 0;
					foreach (Transform sub in newObject.transform) {
						if (intype.Equals(Type8)) {
							if (sub.name.StartsWith(PartCore)) {
								sub.renderer.material.color = colors[0];
							} else if (sub.name.StartsWith(PartLight)) {
								sub.renderer.material.color = Color.white;
							}
						} else {
							if (flag == 0) {
								flag++;

								Material[] subMaterials = sub.renderer.materials;
								// Only the first child decides the swap. If its first material is
								// white, the slots are swapped so the white slot matches the
								// prefab. All children then share this one array.
								if (subMaterials[0].color.Equals(new Color(1f, 1f, 1f, 1f))) {
									Material material = materials[0];
									materials[0] = materials[1];
									materials[1] = material;
								}
							}
							
							if (sub.name.StartsWith(PartCore)) {
								sub.renderer.materials = materials;
							} else if (sub.name.StartsWith(PartLight)) {
								sub.renderer.materials = materials;
								// The player's lights start hidden and are lit one at a time by
								// userLightAdd. Type8 objects never reach this branch.
								if (inmark.Equals(TypeUser) && !intype.Equals(Type8)) {
									sub.renderer.enabled = false;
								}
							}
						}
					}
					
					ParticleAnimator pAnimator = newObject.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
					if (pAnimator) {
						pAnimator.colorAnimation = particleColor(pAnimator, color);
					}
//					sign objects
					if (!inmark.Equals(TypeUser)) {
						// CPU elements are triggers and the player is not.
						newObject.collider.isTrigger = true;
					}
					// ArrayList.Add returns the new index. All four lists grow together here.
					result = elements.Add(newObject);
					elementsType.Add(inmark);
					elementsSpeed.Add(speed);
					elementsFrom.Add(from);
					
					// This must run after the lists are filled, because it looks the object up by
					// index.
					setPositionOfElement(newObject, pos);
				}
			}
		}
		return result;
	}

	/* 
	 * replace element at index(position in all elements list) with specific type
	 * 
	 * param 
	 * index - the index of element
	 * intype - game element type
	 * 
	 * return:
	 * ture - if the operation is successeful
	 * false - fail
	 */
	public bool replaceElementAtIndexWithType(int index, string intype) {
		bool result = false;
		lock (lockObject) {
			if (index >= 0 && index < elements.Count) {
				// Replaces the element by adding a new one at the end of the list and then
				// removing the old one.
				string itype = typeOfElementAtIndex(index);
				
				GameObject iele = elementAtIndex(index);
	//			hide the target element
				foreach (Transform sub in iele.transform) {
					sub.renderer.enabled = false;
				}
				iele.collider.enabled = false;

//				create element
				int newIndex = -1;
				if (itype.Equals(TypeUser)) {
					// From here on, itype is the old coner type. It is used below to find the old
					// prefab's base scale.
					itype = userType;
					
					newIndex = addUserWithType(intype);
				} else {
					newIndex = addElementWithType(intype);
				}
				
				if (newIndex >= 0) {
					// The old index is still valid because the new element was appended after it.
					// Level rises by at most one per replace.
					if (typeOfElementAtIndex(index).Equals(TypeUser) && Array.IndexOf(allTypes, intype) > level - 1) {
	//					level up
						level++;
					}
					
//					real element
					GameObject item = elementAtIndex(newIndex);
					
//					add scale user item
					int typeIndex = Array.IndexOf(allTypes, itype);
					Vector3 scaleItem = iele.transform.localScale;
					Vector3 tempScaleItem = allPrefab[typeIndex].transform.localScale;
					
					Vector3 scaleUser = item.transform.localScale;
					// Keeps the growth the old element had. For example, old prefab 1, old current
					// 1.3 and new prefab 2 give 2.3 (per axis).
					scaleUser = new Vector3(scaleUser.x + (scaleItem.x - tempScaleItem.x), scaleUser.y + (scaleItem.y - tempScaleItem.y), scaleUser.z + (scaleItem.z - tempScaleItem.z));
					item.transform.localScale = scaleUser;
					
//					element infomation
					setPositionOfElementAtIndex(newIndex, positionOfElementAtIndex(index));
					// The copied speed is clamped again to the new element's limit.
					setSpeedOfElementAtIndex(newIndex, speedOfElementAtIndex(index));
					item.transform.rotation = iele.transform.rotation;
					
//					remove
					result = removeElementWithIndex(index);
				} else {
					// If the add failed, the old element is shown again.
					foreach (Transform sub in iele.transform) {
						sub.renderer.enabled = true;
					}
					iele.collider.enabled = true;
				}
			}
		}
		return result;
	}

	/* 
	 * remove specfic game element
	 * 
	 * param
	 * inelement - the specific game element object
	 * 
	 * return:
	 * true - remove successeful
	 * false - fail
	 */
	public bool removeElement(GameObject inelement) {
		bool result = false;
		int index = elements.IndexOf(inelement);
		result = removeElementWithIndex(index);
		return result;
	}
	
	/* 
	 * remove element at index(position in the list of all elements)
	 * 
	 * param
	 * index - the index of element 
	 * 
	 * return:
	 * true - remove successeful
	 * false - fail
	 */
	public bool removeElementWithIndex(int index) {
		bool result = false;
		if (index >= 0 && index < elements.Count) {
			lock (lockObject) {
				// Only the bookkeeping is dropped here and the GameObject is not destroyed. Every
				// later index shifts down by one.
				elements.RemoveAt(index);
				elementsSpeed.RemoveAt(index);
				elementsType.RemoveAt(index);
				elementsFrom.RemoveAt(index);
				
				result = true;
			}
		}
		return result;
	}
	
	// no lock - read operation - return
	/* 
	 * get element at index(position in all element list)
	 * 
	 * param
	 * index - element index 
	 * 
	 * return:
	 * the specific element(GameObject) 
	 * null - if index is invalid 
	 */
	public GameObject elementAtIndex(int index) {
		GameObject element = null;
		
		if (index >= 0 && index < elements.Count) {
			element = elements[index] as GameObject;
		}
		return element;
	}
	
	/* 
	 * get index of user
	 * 
	 * param 
	 * 
	 * return
	 * index(number) of user
	 */
	public int indexOfUser() {
		// Returns -1 when there is no player.
		return elementsType.IndexOf(TypeUser);
	}

	/* 
	 * get index of element(position in the list of all elements) with game object 
	 * 
	 * param
	 * inelement - target game object
	 * 
	 * return
	 * index(number) of specific element
	 */
	public int indexOfElement(GameObject inelement) {
		return elements.IndexOf(inelement);
	}
	
	/* 
	 * get type of element(position in the list of all elements) with game object 
	 * 
	 * param
	 * inelement - target game object
	 * 
	 * return
	 * type of specific element
	 */
	public string typeOfElement(GameObject inelement) {
		string result = TypeEmpty;
		int index = elements.IndexOf(inelement);
		result = typeOfElementAtIndex(index);
		return result;
	}
	
	/* 
	 * get type of element at index(position in all element list) 
	 * 
	 * param
	 * index - element index 
	 * 
	 * return:
	 * TypeEmpty - fail
	 */
	public string typeOfElementAtIndex(int index) {
		string type = TypeEmpty;
		
		if (index >= 0 && index < elements.Count) {
			// For the player this returns TypeUser, not its coner type.
			type = elementsType[index] as string;
		}
		return type;
	}
	
	public string typeOfUser() {
		return userType;
	}
	
	public void userSpeedUp(bool decision) {
		if (decision) {
			maxUserSpeed = maxUserSpeedInvincible;
		} else {
			maxUserSpeed = maxUserSpeedNormal;
		}
	}

	/* 
	 * get speed of element 
	 * 
	 * param
	 * inelement - element
	 * 
	 * return:
	 * Vector2.zero - fail 
	 * 
	 * WARNNING:
	 * all speed are read by element object
	 */
	public Vector2 speedOfElement(GameObject inelement) {
		Vector2 speed = Vector2.zero;
		int index = elements.IndexOf(inelement);
		speed = speedOfElementAtIndex(index);
		return speed;
	}
	
	/* 
	 * get speed of element at index(position in all element list) 
	 * 
	 * param
	 * index - element index 
	 * 
	 * return:
	 * Vector2.zero - fail 
	 * 
	 * WARNNING:
	 * all speed are read by element object
	 */
	public Vector2 speedOfElementAtIndex(int index) {
		Vector2 speed = Vector2.zero;
		
		if (index >= 0 && index < elements.Count) {
			speed = (Vector2) elementsSpeed[index];
		}
		return speed;
	}
	
	/* 
	 * set speed for specific game element
	 * 
	 * param
	 * inelement - specific element
	 * inspeed - target speed need to be set
	 * 
	 * return:
	 * none
	 */
	public void setSpeedOfElement(GameObject inelement, Vector2 inspeed) {
		int index = elements.IndexOf(inelement);
		setSpeedOfElementAtIndex(index, inspeed);
	}
	
	/* 
	 * set speed for element at index(position in all elements list)
	 * 
	 * param
	 * index - element index 
	 * inspeed - speed value 
	 * 
	 * return:
	 * none 
	 */
	public void setSpeedOfElementAtIndex(int index, Vector2 inspeed) {
		if (index >= 0 && index < elements.Count) {
			float maxSpeed;
			if (typeOfElementAtIndex(index).Equals(TypeUser)) {
				maxSpeed = maxUserSpeed;
			} else {
				maxSpeed = maxCpuSpeed;
			}
			
			// Each axis is clamped on its own, so the diagonal speed can reach √2·max. For
			// example, max 3 and input (5, -4) give (3, -3).
			if (inspeed.x > maxSpeed) {
				inspeed.x = maxSpeed;
			} else if (inspeed.x < -maxSpeed) {
				inspeed.x = -maxSpeed;
			}
			
			if (inspeed.y > maxSpeed) {
				inspeed.y = maxSpeed;
			} else if (inspeed.y < - maxSpeed) {
				inspeed.y = -maxSpeed;
			}
			elementsSpeed[index] = inspeed;
		}
	}

	/* 
	 * get position of element
	 * 
	 * param
	 * inelement - element
	 * 
	 * return:
	 * Vector2.zero - fail 
	 * 
	 * WARNNING:
	 * all position are read by element object
	 */
	public Vector2 positionOfElement(GameObject inelement) {
		Vector2 pos = Vector2.zero;
		int index = elements.IndexOf(inelement);
		pos = positionOfElementAtIndex(index);
		return pos;
	}
	
	/* 
	 * get position of element at index(position in all element list) 
	 * 
	 * param
	 * index - element index 
	 * 
	 * return:
	 * Vector2.zero - fail 
	 * 
	 * WARNNING:
	 * all position are read by element object
	 */
	public Vector2 positionOfElementAtIndex(int index) {
		Vector2 pos = Vector2.zero;
		
		if (index >= 0 && index < elements.Count) {
			Vector3 opos = (elements[index] as GameObject).transform.position;
			// Screen coordinates have their origin at the screen corner, while world x/z are
			// centred. For example, on an 800x600 screen world (0, _, 0) maps to (400, 300).
			pos.x = opos.x + screenSize.x / 2;
			pos.y = opos.z + screenSize.y / 2;
		}
		return pos;
	}
	
	/* 
	 * set position for special game element
	 * 
	 * param
	 * inelement - special element object 
	 * inpos - target position
	 * 
	 * return:
	 * none 
	 */
	public void setPositionOfElement(GameObject inelement, Vector2 inpos) {
		int index = elements.IndexOf(inelement);
		setPositionOfElementAtIndex(index, inpos);
	}
	
	/* 
	 * set position for element at index(position in all element list)
	 * 
	 * param
	 * index - element index 
	 * inpos - positio value 
	 * 
	 * return:
	 * none 
	 */
	public void setPositionOfElementAtIndex(int index, Vector2 inpos) {
		if (index >= 0 && index < elements.Count) {
			// World height is always fixed at Tools.size/2.
			Vector3 opos = new Vector3(inpos.x - screenSize.x / 2, Tools.size / 2, inpos.y - screenSize.y / 2);
			(elements[index] as GameObject).transform.position = opos;
		}
	}

	/* 
	 * get where is generated originally for a specific game element
	 * 
	 * param
	 * inelement - target game element
	 * 
	 * return:
	 * -1 - fail
	 * FromLeft - generate from left
	 * FromRight - generate from right
	 * FromUp - generate from up side
	 * FromDown - generate from down side
	 */
	public int directionFromOfElement(GameObject inelement) {
		int index = indexOfElement(inelement);
		int direction = directionFromOfElementAtIndex(index);
		return direction;
	}
	
	/* 
	 * get where is generated originally for the element at index(position in all element list)
	 * 
	 * param
	 * index - index of target game element
	 * 
	 * return:
	 * -1 - fail
	 * FromLeft - generate from left
	 * FromRight - generate from right
	 * FromUp - generate from up side
	 * FromDown - generate from down side
	 */
	public int directionFromOfElementAtIndex(int index) {
		int direction = -1;
		if (index >= 0 && index < elements.Count) {
			direction = (int) elementsFrom[index];
		}
		return direction;
	}

	/* 
	 * positive negative of element core color
	 * 
	 * param
	 * inelement - element
	 * 
	 * return:
	 * none 
	 */
	public void elementLightReverse(GameObject inelement) {
		int index = indexOfElement(inelement);
		elementLightReverseAtIndex(index);
	}
	
	/* 
	 * positive negative of element core color(element is indicated by the position in all element list)
	 * 
	 * param
	 * index - element position index in all element list
	 * 
	 * return:
	 * none 
	 */
	public void elementLightReverseAtIndex(int index) {
		if (index >= 0 && index < elements.Count) {
			GameObject iele = elementAtIndex(index);
			
			foreach(Transform sub in iele.transform) {
				// Only the first core child's two material colors are swapped.
				if (sub.name.StartsWith(PartCore)) {
					Material[] materials = sub.renderer.materials;
					Color swap = materials[0].color;
					materials[0].color = materials[1].color;
					materials[1].color = swap;
					
					break;
				}
			}
		}
	}

	/* 
	 * change size of element
	 * 
	 * param
	 * inelement - target element
	 * 
	 * return:
	 * none 
	 */
	public void enlargeElement(GameObject inelement) {
		int index = indexOfElement(inelement);
		enlargeElementAtIndex(index);
	}
	
	/* 
	 * change size of element
	 * 
	 * param
	 * index - target element index
	 * 
	 * return:
	 * none 
	 */
	public void enlargeElementAtIndex(int index) {
		changeSizeOfElementAtIndex(index, ResizeEnlarge);
	}
	
	/* 
	 * change size of element reduced
	 * 
	 * param
	 * inelement - element object
	 * 
	 * return:
	 * none 
	 */
	public void reduceElement(GameObject inelement) {
		int index = indexOfElement(inelement);
		reduceElementAtIndex(index);
	}
	
	/* 
	 * change size of element reduced
	 * 
	 * param
	 * index - target element index
	 * 
	 * return:
	 * none 
	 */
	public void reduceElementAtIndex(int index) {
		changeSizeOfElementAtIndex(index, ResizeReduce);
	}

	/* 
	 * change element size specific operation at the element index
	 * 
	 * param
	 * inIndex - target index 
	 * resizeType - large or minus
	 * 
	 * return:
	 * none 
	 */
	private void changeSizeOfElementAtIndex(int index, int resizeType) {
		if (index >= 0 && index < elements.Count) {
			GameObject ele = (elements[index] as GameObject);
			string type = typeOfElementAtIndex(index);
			if (type.Equals(TypeUser)) {
				// The player's base scale comes from its coner prefab.
				type = userType;
			}
			
			Vector3 scale = ele.transform.localScale;
			int num = Array.IndexOf(allTypes, type);
			Vector3 referScale = allPrefab[num].transform.localScale;
			if (resizeType == ResizeEnlarge) {
				// Enlarging grows x and z by 0.1 up to the prefab scale + 5. For example, 5.95
				// with a prefab of 1 gives 6.0. y is left as it is.
				scale.x = scale.x + (scale.x + scaleUp < referScale.x + maxScaled ? scaleUp : referScale.x + maxScaled - scale.x);
                scale.z = scale.z + (scale.z + scaleUp < referScale.z + maxScaled ? scaleUp : referScale.z + maxScaled - scale.z);
			} else {
				// Reducing shrinks x and z by 0.5 down to the prefab scale. For example, 1.3 with
				// a prefab of 1 gives 1.0.
				scale.x = scale.x - (scale.x - scaleDown >= referScale.x ? scaleDown : scale.x - referScale.x);
                scale.z = scale.z - (scale.z - scaleDown >= referScale.z ? scaleDown : scale.z - referScale.z);
				
			}
			
			ele.transform.localScale = scale;
		}
	}

	/* 
	 * reset element size to origin size
	 * 
	 * param
	 * inelement - target element object
	 * 
	 * return:
	 * none 
	 */
	public void resetSizeElement(GameObject inelement) {
		int index = indexOfElement(inelement);
		resetSizeElementAtIndex(index);
	}
	
	/* 
	 * reset element size to origin size
	 * 
	 * param
	 * index - target element index
	 * 
	 * return:
	 * none 
	 */
	public void resetSizeElementAtIndex(int index) {
		if (index >= 0 && index < elements.Count) {
			lock (lockObject) {
				GameObject ele = (elements[index] as GameObject);
				string type = typeOfElementAtIndex(index);
				if (type.Equals(TypeUser)) {
					type = userType;
				}
				int num = Array.IndexOf(allTypes, type);
				Vector3 referScale = allPrefab[num].transform.localScale;
				ele.transform.localScale = referScale;
			}
		}
	}

	/* 
	 * check element is in the screen
	 * 
	 * param
	 * inelement - target element object
	 * 
	 * return:
	 * ture - yaps
	 * false - no
	 */
	public bool elementInScreen(GameObject inelement) {
		bool result = false;
		int index = indexOfElement(inelement);
		if (index >= 0) {
			Vector2 pos = positionOfElementAtIndex(index);
			if (pos.x >= 0f && pos.x <= screenSize.x && pos.y >= 0f && pos.y <= screenSize.y) {
				result = true;
			}
		}
		return result;
	}
	
	/* 
	 * check element is in the justified play area
	 * 
	 * param
	 * inelement - target element object
	 * 
	 * return:
	 * ture - yaps
	 * false - no
	 */
	public bool elementInPlayArea(GameObject inelement) {
		bool result = false;
		int index = indexOfElement(inelement);
		Vector2 gameSize = Tools.gameSize();
		if (index >= 0) {
			Vector2 pos = positionOfElementAtIndex(index);
			float range = 10f;
			
			// The play area is Tools.gameSize() with a margin of 10 on each side, not the screen
			// size.
			if (pos.x >= 0f - range && pos.x <= gameSize.x + range && pos.y >= 0f - range && pos.y <= gameSize.y + range) {
				result = true;
			}
		}
		return result;
	}

	/* 
	 * user movement
	 * 
	 * param
	 * inMove - delta move value 
	 * 
	 * return:
	 * none 
	 */
	public void userMovement(Vector2 inMove) {
		// A player must exist. With none, index is -1 and the indexer throws.
		int index = elementsType.IndexOf(TypeUser);
		elementMovement(elements[index] as GameObject, inMove);
	}
	
	/* 
	 * element movement, but make sure that cpu element is away from user
	 * 
	 * param
	 * inelement - target element
	 * inMove - delta move 
	 * 
	 * return:
	 * none 
	 */
	public void cpuMovement(GameObject inelement, Vector2 inMove) {
		int fromValue = directionFromOfElement(inelement);
		// Forces the component along the spawn axis to point away from the spawn side, setting it
		// to ±scaleUp (0.1) if needed. The other axis and an unknown "from" (-1) are left as they
		// are.
		switch (fromValue) {
		case FromLeft:
			if (inMove.x <= 0) {
				inMove.x = scaleUp;
			}
			break;
		case FromRight:
			if (inMove.x >= 0) {
				inMove.x = - scaleUp;
			}
			break;
		case FromUp:
			if (inMove.y >= 0) {
				inMove.y = - scaleUp;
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

	/* 
	 * element movement, make sure that element heads to the move direction with no spin
	 * 
	 * param
	 * inelement - target element
	 * inMove - delta move 
	 * 
	 * return:
	 * none 
	 */
	private void elementMovement(GameObject inelement, Vector2 inMove) {
		// inelement must be in the list, or indexing elementsType with -1 throws.
		int index = elements.IndexOf(inelement);
		GameObject ele = inelement;
		string type = elementsType[index] as string;

		Vector2 speed = speedOfElementAtIndex(index);
		Transform sform = ele.transform;
		Vector3 rotate = sform.localRotation.eulerAngles;
		Vector3 pos = sform.position;
		
		// The move builds up speed, and the speed is clamped before being applied. The position
		// moves by the full speed each call, with no time scaling.
		setSpeedOfElementAtIndex(index, new Vector2(speed.x + inMove.x, speed.y + inMove.y));
		speed = speedOfElementAtIndex(index);
		
		// The x rotation is pinned to 270 and the rest is kept.
		rotate = new Vector3(270f, rotate.y, rotate.z);
		ele.transform.localRotation = Quaternion.Euler(rotate);
		ele.transform.position = new Vector3(pos.x + speed.x, Tools.size / 2, pos.z + speed.y);

		elements[index] = ele;
		elementsType[index] = type;
		elementsSpeed[index] = speed;
	}

	/* 
	 * get previous user light
	 * 
	 * param
	 * 
	 * return:
	 * the current color for user light(negative direction)
	 */
	public string userPreviousLight() {
		return userLight;
	}
	
	public int userLightNum() {
		int num = 0;
	    lock (lockObject) {
			int index = elementsType.IndexOf(TypeUser);
			if (index >= 0 && index < elements.Count) {
				GameObject ele = elementAtIndex(index);
				foreach (Transform sub in ele.transform) {
					// Light children with '0' in their name are not counted.
					if (sub.name.StartsWith(PartLight) && sub.name.IndexOf('0') < 0 && sub.renderer.enabled) {
						num++;
					}
				}
			}
		}
		return num;
	}
	
	
	/* 
	 * light up light
	 * 
	 * param
	 * targetLight - target object color
	 * 
	 * return:
	 * true - light up successfully
	 * false - fail
	 */
	public bool userLightAdd(string targetLight) {
		bool succ = false;
		int index = elementsType.IndexOf(TypeUser);
		if (index >= 0 && index < elements.Count) {
			GameObject ele = elementAtIndex(index);
			List<Transform> subList = new List<Transform>();
			foreach (Transform sub in ele.transform) {
				// Unlike the count and reduce methods, this also picks up light children whose
				// name contains '0'.
				if (sub.name.StartsWith(PartLight) && !sub.renderer.enabled) {
					subList.Add(sub);
				}
			}
			
			if (subList.Count > 0) {
				userLight = targetLight;
				// Returns true only when the light just enabled was the last hidden one.
				if (subList.Count == 1) {
					succ = true;
				}
				subList[0].renderer.enabled = true;
			}
		}
		return succ;
	}

	/* 
	 * light down
	 * 
	 * param
	 * 
	 * return:
	 * none
	 */
	public void userLightReduce() {
		lock (lockObject) {
			int index = elementsType.IndexOf(TypeUser);
			if (index >= 0 && index < elements.Count) {
				GameObject ele = elementAtIndex(index);
				List<Transform> subList = new List<Transform>();
				Color color = Color.white;
				// For Type8, only the colors are left alone, and the first lit light without '0'
				// is turned off.
				if (typeOfUser().Equals(Type8)) {
					foreach (Transform sub in ele.transform) {
						if (sub.name.StartsWith(PartLight) && sub.name.IndexOf('0') < 0 && sub.renderer.enabled) {
							subList.Add(sub);
						}
					}
					if (subList.Count > 0) {
					    subList[0].renderer.enabled=false;
					}
				} else {
					foreach (Transform sub in ele.transform) {
						if (sub.name.StartsWith(PartLight)) {
							if (sub.renderer.enabled) {
								subList.Add(sub);
							}
							
							// The non-white slot of the last light child gives the body color.
							if (sub.renderer.materials[0].color.Equals(Color.white)) {
								color = sub.renderer.materials[1].color;
							} else {
								color = sub.renderer.materials[0].color;
							}
						}
					}
					if (subList.Count > 0) {
						// When the last lit light goes out, every child goes back to body color
						// plus white, and userLight becomes Type0.
						if (subList.Count == 1) {
							userLight = Type0;
							foreach (Transform sub in ele.transform) {
								sub.renderer.materials[0].color = color;
								sub.renderer.materials[1].color = Color.white;
							}
						}
						subList[0].renderer.enabled=false;
					}
				}
			}
		}
	}
	
	/* 
	 * reset light
	 * 
	 * param
	 * 
	 * return:
	 * none
	 */
	public void userLightReset() {
		int index = elementsType.IndexOf(TypeUser);
		if (index >= 0 && index < elements.Count) {
			GameObject ele = elementAtIndex(index);
			Color color = Color.white;
			foreach(Transform sub in ele.transform) {
				// The body color is taken from the first child only, whichever of its two slots is
				// not white.
				if (color.Equals(Color.white)) {
					if (sub.renderer.materials[0].color.Equals(Color.white)) {
						color = sub.renderer.materials[1].color;
					} else {
						color = sub.renderer.materials[0].color;
					}
				}
				sub.renderer.materials[0].color = color;
				sub.renderer.materials[1].color = Color.white;
				
				if (sub.name.StartsWith(PartLight)) {
					sub.renderer.enabled = false;
				}
			}
			userLight = Type0;
		}
	}

	public void cpuSpeedUp() {
		// Each step adds 0.35 to the CPU speed limit.
		maxCpuSpeed += oneLevel;
	}
	
	public void resetLevel() {
		// Sets the spawn level to the index of Type4 (2). maxCpuSpeed is not reset here.
		level = Array.IndexOf(allTypes, Type4);
	}
	
	public int currentLevel() {
		// This is derived from the CPU speed, not from the level field. For example, two speed-ups
		// give 2.475, so 1 + round(0.7/0.35) = 3.
		return 1 + (int) Math.Round((maxCpuSpeed - maxCpuSpeedInit) / oneLevel);
	}
}
