/*
 * Keeps every on-screen piece of a game (one player shape plus computer-spawned shapes) in four
 * parallel lists that share one index: the GameObject, its type mark, its 2D speed and the side it
 * entered from. Add methods build an object from a prefab, give it colours and particle colours,
 * then append to all four lists. Remove methods delete the same index from all four lists. Every
 * position is handled in 2D game coordinates with (0,0) at a screen corner and mapped onto world
 * x/z. Replacing an element swaps in a new prefab but carries over position, speed, rotation and
 * growth. Player light methods switch the `light` children on and off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 游戏的元素(母板和模板)管理器
/// 元素管理方法
/// </summary>
public class GameEElementManager
{
	/// <summary>
	/// 空类型和用户元素类型
	/// </summary>
	public const string TypeEmpty = "empty";
	public const string TypeUser = "user";

	/// <summary>
	/// 具体的protofabs下具体元素的参数名
	/// type只有7中除开user和empty
	/// </summary>
	public const string Type0 = "coner 0";
	public const string Type3 = "coner 3";
	public const string Type4 = "coner 4";
	public const string Type5 = "coner 5";
	public const string Type6 = "coner 6";
	public const string Type7 = "coner 7";
	public const string Type8 = "coner 8";

	/// <summary>
	/// 元素的2个部分
	/// </summary>
	public const string PartCore = "core";
	public const string PartLight = "light";

	/// <summary>
	/// Selector values passed to changeSizeOfElementAtIndex.
	/// </summary>
	private const int ResizeEnlarge = 0;
	private const int ResizeReduce = 1;

	/// <summary>
	/// 元素移动来源的方向定义
	/// </summary>
	public const int FromLeft = 0;
	/// <summary>
	/// These values are stored per element in elementsFrom; -1 there means no side was chosen.
	/// </summary>
	public const int FromRight = 1;
	public const int FromUp = 2;
	public const int FromDown = 3;

	/// <summary>
	/// Per-axis speed cap for the player, switched by userSpeedUp; it only takes effect on later
	/// setSpeed calls.
	/// </summary>
	private float maxUserSpeed = maxUserSpeedNormal;
	public float maxCpuSpeed = maxCpuSpeedInit;

	/// <summary>
	/// Step added to maxCpuSpeed by cpuSpeedUp, and the divisor currentLevel uses to turn that
	/// speed back into a level number.
	/// </summary>
	private const float oneLevel = 0.5f;
	private const float maxUserSpeedNormal = 3f;
	private const float maxUserSpeedInvincible = 7.5f;
	private const float maxCpuSpeedInit = 1.75f;
	
	/// <summary>
	/// Enlarge adds 0.1 per call and reduce removes 0.5 per call, on x and z; growth stops at the
	/// prefab scale plus 5.
	/// </summary>
	private const float scaleUp = 0.1f;
	private const float scaleDown = 0.5f;
	private const float maxScaled = 5f;

	/// <summary>
	/// 存放所有的母板数组，对应上面
	/// </summary>
	private GameObject[] allPrefab;
	/// <summary>
	/// One array of prefabs per type, ordered like allTypes; only the first prefab of each is used.
	/// </summary>
	private GameObject[][] allPrefabList;
	private string[] allTypes;

	/// <summary>
	/// These four lists must stay the same length and aligned by index, so every add appends to all
	/// of them and every removal removes the same index from all of them.
	/// </summary>
	private IList elements;
	private IList elementsType;
	private IList elementsSpeed;
	/// <summary>
	/// 元素移动的来源
	/// </summary>
	private IList elementsFrom;
	/// <summary>
	/// The real shape of the player, because the player's mark in elementsType is only TypeUser.
	/// </summary>
	private string userType;
	private string userLight;
	/// <summary>
	/// Index into allTypes that bounds which shapes addCpuElement may spawn at random; it starts at
	/// the index of Type4, which is 2.
	/// </summary>
	private int level;
	/// <summary>
	/// Size of the playable screen in game units; half of it is the offset between game coordinates
	/// and world x/z.
	/// </summary>
	private Vector2 screenSize;

	private Color[] colors;
	/// <summary>
	/// Cache of one Diffuse material per colour, so elements of the same colour reuse one Material
	/// object.
	/// </summary>
	private IDictionary<Color, Material> colorMaterials;
	/// <summary>
	/// Guards list changes. C# locks are re-entrant, so replaceElementAtIndexWithType can call the
	/// add methods while it already holds this lock.
	/// </summary>
	private object lockObject;

	/// <summary>
	/// 构造函数，必须传入所有的模板数组,和代表所有类型用户数据的数组
	/// </summary>
	/// <param name="inPrefabList">Prefabs.</param>
	public GameEElementManager(GameObject[][] inPrefabList)
	{
		allPrefabList = inPrefabList;
		allPrefab = new GameObject[allPrefabList.Length];
		for (int i = 0; i < allPrefabList.Length; i++) {
			// allPrefab[i] must match allTypes[i]. The caller has to pass the prefab lists in the
			// order Type0, Type3 … Type8.
			allPrefab[i] = allPrefabList[i][0];
		}
		// The position in this array is the shape's rank: Type0 is 0 and Type8 is 6. Comparisons,
		// spawning and level checks all use these indices.
		allTypes = new string[7]{Type0, Type3, Type4, Type5, Type6, Type7, Type8};
		elements = new ArrayList();
		elementsType = new ArrayList();
		elementsSpeed = new ArrayList();
		elementsFrom = new ArrayList();
		//获取屏幕可操作区域的尺寸
		screenSize = Tools.monitorSize();
		lockObject = new System.Object();

		//下面定义织物所有的颜色和材质
		colors = Tools.colors();
		colorMaterials = new Dictionary<Color, Material>();
		// Must run after allTypes is filled, because resetLevel looks Type4 up in it.
		resetLevel();
	}

	/// <summary>
	/// 随机产生一个公用的材质
	/// 预留一个传入颜色的方法，拟随机方法, 如果传入透明颜色, 则表示没有要求颜色
	/// </summary>
	/// <returns>The material.</returns>
	private Material bodyMaterial(Color incolor)
	{
		// Color.clear works as a "no colour asked" marker, so a random colour from Tools.colors()
		// is picked.
		Color targetColor = Color.clear;
		if (incolor == Color.clear) {
			targetColor = colors[Tools.random(colors.Length)];
		} else {
			targetColor = incolor;
		}

		Material result;
		// Builds a material only the first time a colour is seen. Later calls with the same colour
		// return the cached instance.
		if (!colorMaterials.ContainsKey(targetColor)) {
			result = new Material(Shader.Find("Diffuse"));
			result.color = targetColor;
			colorMaterials[targetColor] = result;
		}
		
		result = colorMaterials[targetColor];
		return result;
	}
	
	/// <summary>
	/// 产生一个指定颜色和Animator的Particle color数组
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="pAnimator">P animator.</param>
	/// <param name="incolor">Incolor.</param>
	private Color[] particleColor(ParticleAnimator pAnimator, Color incolor)
	{
		Color[] currentColors = pAnimator.colorAnimation;
		Color[] result = new Color[currentColors.Length];
		// Fills every slot except the last with the given colour. The last slot becomes
		// half-transparent white, so the array needs at least one entry.
		for (int i = 0; i < currentColors.Length-1; i++) {
			result[i] = incolor;
		}
		result[currentColors.Length-1] = new Color(1f, 1f, 1f, 0.5f);
		
		return result;	
	}

	/// <summary>
	/// 返回所有已经加入的元素
	/// </summary>
	/// <returns>The elements.</returns>
	public IList allElements()
	{
		return elements;
	}

	/// <summary>
	/// 传入当前一个游戏元素，和用户比较
	/// </summary>
	/// <param name="targetObject">Target object.</param>
	public Comparasion compareConerWithUser(GameObject targetObject)
	{
		// Empty is returned when the object is not in the list.
		Comparasion result = Comparasion.Empty;
		int targetObjectIndex = indexOfElement(targetObject);
		if (targetObjectIndex >= 0 && targetObjectIndex < elements.Count) {
			// Expects a computer element, because its stored mark must be one of allTypes for
			// targetIndex to be valid. Example with the player at Type4 (index 2): Type5 (3) gives
			// MoreOne, Type6 (4) gives More, Type3 (1) gives LessOne, Type4 gives Same.
			int userIndex = Array.IndexOf(allTypes, userType);
			int targetIndex = Array.IndexOf(allTypes, typeOfElementAtIndex(targetObjectIndex));

			// A Type0 target is Circle whatever the player's shape is; the rank tests run only for
			// other types.
			if (allTypes[targetIndex].Equals(Type0)) {
				result = Comparasion.Circle;
			} else if (userIndex == (targetIndex-1)) {
				result = Comparasion.MoreOne;
			} else if (userIndex == (targetIndex+1)) {
				result = Comparasion.LessOne;
			} else if (userIndex < targetIndex) {
				result = Comparasion.More;
			} else if (userIndex > targetIndex) {
				result = Comparasion.Less;
			} else {
				result = Comparasion.Same;
			}
		}

		return result;
	}
	
	/// <summary>
	/// 添加游戏的用户锥形，且设置其他的
	/// </summary>
	/// <returns>The user with type.</returns>
	/// <param name="intype">Intype.</param>
	public int addUserWithType(string intype)
	{
		// 设置一个错误码，-1表示没成功执行相加操作
		int indexResult = -1;
		// The element is marked TypeUser instead of its shape. The shape is kept in userType so
		// that other methods can still find its prefab.
		indexResult = addElementWithTypeAndMarkWithType(intype, TypeUser);
		// 执行添加成功的话，就不要真心修改其他东西
		if (indexResult != -1) {
			// A new player starts with its recorded light reset to Type0.
			userType = intype;
			userLight = Type0;

			// 修改默认的粒子效果
			ParticleAnimator animator = elementAtIndex(indexResult).GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
			// The player's particles are tinted white. This overrides the random body colour that
			// the add step gave them.
			if (animator) {
				Color colorBegin = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				animator.colorAnimation = particleColor(animator, colorBegin);
			}
		}
		return indexResult;
	}

	/// <summary>
	/// 添加一个CPU使用地元素，依照既定规则。执行这个规则，生成元素类型，依照规则随机生成
	/// </summary>
	public int addCpuElement()
	{
		int indexResult = -1;
		//获取锥形元素类型随机生成可添加元素, 计算思路如下
		//1. 用户当前元素
		int addIndex = -1;
		//2. 产生随机元素是用户元素的概率
		//    概率是1-4的随机数，当为4时，算随机数生成用户原数是可能值
		int userProbability = Tools.random(4);
		// One branch of four random outcomes spawns the shape one rank above the player, capped at
		// Type7. Example: player Type4 (2) gives index 3, Type5. Player Type8 (6) gives 7, which
		// the empty loop lowers to 5, Type7. An unknown player type gives -1+1 = 0, Type0.
		if (userProbability == 0) {
			//3. 计算最终结果
			addIndex = Array.IndexOf(allTypes, typeOfUser()) + 1;
			//4. 这个规则的计算形式为，用户元素，比7大在增加元素，继续回退直到添加元素满足条件
			for (; addIndex > Array.IndexOf(allTypes, Type7);  addIndex--)  {
			}
		}
		//另一个情况，随机生成当前用户元素，和下一个等级用户元素
		if (addIndex < 0) {
			// The first branch always leaves addIndex at 0 or more, so this runs only when it was
			// skipped. The bound is level+1, capped at the index of Type8. With the starting level
			// 2, Tools.random gets 3.
			int nextAllowElementIndex = (level < Array.IndexOf(allTypes, Type8)) ? level+1 : Array.IndexOf(allTypes, Type8);
			addIndex = Tools.random(nextAllowElementIndex);
		}

		indexResult = addElementWithType(allTypes[addIndex]);

		return indexResult;
	}

	/// <summary>
	/// 添加指定的锥形或者非锥形类型元素至容器,使用随机方向
	/// 当添加用户时使用随机位置
	/// </summary>
	/// <returns>新的添加元素的Index, 如果不成功返回-1</returns>
	/// <param name="intype">添加指定类型,[Type0, Type3, Type4, Type5, Type6, Type7, Type8]</param>
	private int addElementWithType(string intype)
	{
		// Computer elements are marked with their own shape name.
		return addElementWithTypeAndMarkWithType(intype, intype);
	}
	
	/// <summary>
	/// 添加指定的锥形或者非锥形类型元素至容器,并标记添加的元素类型
	/// </summary>
	/// <returns>新的添加元素的Index, 如果不成功返回-1</returns>
	/// <param name="intype">添加指定类型,[Type0, Type3, Type4, Type5, Type6, Type7, Type8]</param>
	/// <param name="inmark">Inmark.</param>
	private int addElementWithTypeAndMarkWithType(string intype, string inmark)
	{
		int result = -1;
		
	
		//找到指定的母板
		int prefabIndex = Array.IndexOf(allTypes, intype);
		// Unknown types, or types with no matching prefab, add nothing and return -1.
		if (prefabIndex >= 0 && prefabIndex < allPrefab.Length && allTypes[prefabIndex].Equals(intype)) {
			
			Vector2 position = Vector2.zero;
			Vector2 speed = Vector2.zero;
			// 元素移动的来源方向
			int fromDirection = -1;
			
			// 元素的边长
			float edge = 2 * Tools.size;
			// Chooses one of four sides and places the element half an edge outside it. Example:
			// Tools.size 10 gives edge 20. Entering from above with screen height 600 puts y at
			// 610, and x at Tools.random(780)+10 for an 800-wide screen. Any other random value
			// leaves position at zero and direction at -1.
			switch (Tools.random(4)) {
			case 0 :
				position.x = Tools.random((int)Math.Round(screenSize.x-edge))+(edge/2);
				position.y = screenSize.y+(edge/2);
				fromDirection = FromUp;
				break;
			case 1 :
				position.x = Tools.random((int)Math.Round(screenSize.x-edge))+(edge/2);
				position.y = -(edge/2);
				fromDirection = FromDown;
				break;
			case 2 :
				position.x = -(edge/2);
				position.y = Tools.random((int)Math.Round(screenSize.y-edge))+(edge/2);
				fromDirection = FromLeft;
				break;
			case 3 :
				position.x = screenSize.x+(edge/2);
				position.y = Tools.random((int)Math.Round(screenSize.y-edge))+(edge/2);
				fromDirection = FromRight;
				break;
			}
			
			//如果新添加的元素是用户，则设置用户添加的位置
			if (inmark.Equals(TypeUser)) {
				// The player always appears at the screen centre. The side chosen above is still
				// recorded in elementsFrom.
				position = new Vector2(screenSize.x/2, screenSize.y/2);
			}
			
			//对集合类添加这个实体化后的新元素
			lock(lockObject) {
				Quaternion rot = new Quaternion(0f, 0f, 0f, 1f);
				// The instance is created at the world origin and moved into place by
				// setPositionOfElement only after it has been appended, because that method finds
				// it by list index.
				GameObject newObject = UnityEngine.Object.Instantiate(allPrefab[prefabIndex], new Vector3(0, Tools.size / 2, 0), rot) as GameObject;
				//开始实例化之后，进行颜色赋值操作
				//对于不同的参数，要执行不同的指令
				Material[] tempMaterials = new Material[2];
				//第一个颜色，随机或者传入
				tempMaterials[0] = bodyMaterial(Color.clear);
				// 用户颜色就是清晰色
				tempMaterials[1] = bodyMaterial(new Color(1f, 1f, 1f, 1f));

				// 如果是用户的颜色，先不管，用于修改粒子特效
	            Color colorBegin = tempMaterials[0].color;
			
				// Only the first child is checked. If its first material is white, the random and
				// white materials swap places, so the white slot stays where the prefab had it.
				int num = 0;
				//对实例化后的改类型罗译遍历设置
				foreach (Transform t in newObject.transform) {
					//核心模块设置
					if (intype.Equals(Type8)) {
						//如果是白色的球形，每个一个都不一样
						if (t.name.StartsWith(PartCore)) {
							// Type8 parts get colours set on their own materials: core takes
							// colors[0] and light takes white. The shared material pair is not
							// used for them.
							t.renderer.material.color = colors[0];
						} else if (t.name.StartsWith(PartLight)) {
							t.renderer.material.color = Color.white;
						}
 					} else {
 						if (num == 0) {
							num++;
							Material[] matArray = t.renderer.materials;
							if (matArray[0].color.Equals(new Color(1f, 1f, 1f, 1f))) {
								Material tmpMat = tempMaterials[0];
								tempMaterials[0] = tempMaterials[1];
								tempMaterials[1] = tmpMat;
							}
						}
						if (t.name.StartsWith(PartCore)) {
							t.renderer.materials = tempMaterials;
						} else if (t.name.StartsWith(PartLight)) {
							//如果是开灯，默认设置为灭灯
							t.renderer.materials = tempMaterials;
							// The player's lights start switched off, except for Type8.
							// userLightAdd later switches them on one at a time.
							if (inmark.Equals(TypeUser) && (!intype.Equals(Type8))) {
								t.renderer.enabled = false;
							}
						}
					}
				}

				//修改粒子特效的颜色
				ParticleAnimator animator = newObject.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
				// colorBegin was taken before any swap, so the particles use the random body
				// colour.
				if (animator) {
					animator.colorAnimation = particleColor(animator, colorBegin);	
				}

				//判断是不是用户，然后设置不同碰撞强度
				if (!inmark.Equals(TypeUser)) {
					// 如果不是用户，就是CPU
					newObject.collider.isTrigger = true;
				}

				// ArrayList.Add returns the new index, which is also the index used in the other
				// three lists that are appended next.
				result = elements.Add(newObject);
				//其他的参数，同步添加
				elementsType.Add(inmark);

				elementsSpeed.Add(speed);

				elementsFrom.Add(fromDirection);

				// Game position (x, y) maps to world (x − width/2, size/2, y − height/2). Example:
				// screen 800×600, position (400, 300) gives world (0, size/2, 0).
				setPositionOfElement(newObject, position);
			}
		}

		return result;
	}

	/// <summary>
	/// 指定Index的元素, 修改类型为指定类型, 当元素是用户元素时产生升级操作
	/// </summary>
	/// <returns><c>true</c>, if element at index was replaced, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	/// <param name="intype">Intype.</param>
	public bool replaceElementAtIndexWithType(int index, string intype)
	{
		bool result = false;
		// The old element is hidden and its collider disabled first, so it can't show or collide
		// while the new one is built. Both are restored if the add fails.
		lock(lockObject) {
			if (index >= 0 && index < elements.Count) {
				string currentType = typeOfElementAtIndex(index);
				
				GameObject element = elementAtIndex(index);
				// 隐藏
				foreach (Transform childrenTransform in element.transform) {
					childrenTransform.renderer.enabled = false;
				}
				element.collider.enabled = false;

				//当前元素是用户元素，则在执行替换操作之前，先得添加一个
				int newIndex = -1;
				// The player is replaced through addUserWithType, so the new object also gets the
				// user mark. Old and new both carry that mark until the old one is removed below;
				// indexOfUser returns the first match.
				if (currentType.Equals(TypeUser)) {
					//使用之前保存的用户类型
					currentType = userType;
					newIndex = addUserWithType(intype);
				} else {
					newIndex = addElementWithType(intype);
				}

				if (newIndex >= 0) {
					// The new element is appended at the end, so the old index still points to the
					// old element here. Growing the player to a rank above level-1 raises level.
					// Example: level 2 and new type Type4 (index 2): 2 > 1, so level becomes 3.
					if (typeOfElementAtIndex(index).Equals(TypeUser) && (Array.IndexOf(allTypes, intype) > level-1)) {
						level++;
					} 
				
					GameObject tempElement = elementAtIndex(newIndex);
					
					// Carries growth over. New scale = new prefab scale + (old current scale − old
					// prefab scale). Example: old prefab x 1, old current x 2.5, new prefab x 1.2
					// gives 2.7.
					int typeIndex = Array.IndexOf(allTypes, currentType);
					Vector3 scaleValue = element.transform.localScale;
					Vector3 prefabeValue = allPrefab[typeIndex].transform.localScale;
					Vector3 oldValue = tempElement.transform.localScale;
					
					Vector3 newValue = new Vector3(oldValue.x + (scaleValue.x - prefabeValue.x), 
			                              oldValue.y + (scaleValue.y - prefabeValue.y), 
			                              oldValue.z + (scaleValue.z - prefabeValue.z));
					
					tempElement.transform.localScale = newValue;		
					
					// Speed is copied through setSpeedOfElementAtIndex, so the new element's own
					// speed cap applies to it.
					setPositionOfElementAtIndex(newIndex, positionOfElementAtIndex(index));
					setSpeedOfElementAtIndex(newIndex, speedOfElementAtIndex(index));
					tempElement.transform.rotation = element.transform.rotation;
					// Removing the old index shifts the new element down by one. The old
					// GameObject only leaves the lists here; this method does not destroy it.
					result = removeElementWithIndex(index);

				} else {
					// 添加失败，将原来的模块显示
					foreach (Transform childrenTransform in element.transform) {
						// If the add fails, the old element is made visible again and its collider
						// re-enabled.
						childrenTransform.renderer.enabled = true;
					}
					element.collider.enabled = true;	
				}
			}
		}
		return result;
	}

	/// <summary>
	/// 移除某个元素的实例, 并及联删除相关集合中的元素信息
	/// </summary>
	/// <returns><c>true</c>, if element was removeed, <c>false</c> otherwise.</returns>
	/// <param name="inelement">Inelement.</param>
	public bool removeElement(GameObject inelement)
	{
		bool result = false;
		// An object that is not in the list gives -1, and removeElementWithIndex then returns
		// false.
		int index = elements.IndexOf(inelement);
		result = removeElementWithIndex(index);
		return result;
	}

	/// <summary>
	/// 移除指定Index的相关数据, 并及联删除相关集合中的元素信息
	/// </summary>
	/// <returns><c>true</c> if this instance remove element with index the specified index; otherwise, <c>false</c>.</returns>
	/// <param name="index">Index.</param>
	public bool removeElementWithIndex(int index)
	{
		bool result = false;
		// The range check runs outside the lock; the four removals inside it keep the lists
		// aligned.
		if (index >= 0 && index < elements.Count) {
			lock(lockObject) {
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
	/// 返回指定Index的元素
	/// </summary>
	/// <returns>The at index.</returns>
	/// <param name="index">Index.</param>
	public GameObject elementAtIndex(int index)
	{
		GameObject result = null;
		if (index >= 0 && index < elements.Count) {
			result = elements[index] as GameObject;
		}
		return result;
	}
	
	/// <summary>
	/// 返回当前用户所有索引
	/// </summary>
	/// <returns>The of user.</returns>
	public int indexOfUser()
	{
		// Returns the first element marked TypeUser, or -1 when there is no player.
		return elementsType.IndexOf(TypeUser);
	}

	/// <summary>
	/// Indexs the of element with object.
	/// </summary>
	/// <returns>The of element.</returns>
	/// <param name="inelement">Inelement.</param>
	public int indexOfElement(GameObject inelement)
	{
		return elements.IndexOf(inelement);
	}

	/// <summary>
	/// 获取指定元素的类型
	/// </summary>
	/// <returns>The of element.</returns>
	/// <param name="inelement">Inelement.</param>
	public string typeOfElement(GameObject inelement)
	{
		string result = TypeEmpty;
		int index = elements.IndexOf(inelement);

		result = typeOfElementAtIndex(index);

		return result;
	}
	
	/// <summary>
	/// Typeofs the element at index.
	/// </summary>
	/// <returns>The of element at index.</returns>
	/// <param name="index">Index.</param>
	public string typeOfElementAtIndex(int index)
	{
		// Recognise user
		string result = TypeEmpty;
		if (index >= 0 && index < elements.Count) {
			// For the player this returns TypeUser, not the shape; typeOfUser returns the shape.
			result = elementsType[index] as String;
		}
		return result;
	}

	/// <summary>
	/// Typeofs the user.
	/// </summary>
	/// <returns>The of user.</returns>
	public string typeOfUser ()
	{
		return userType;
	}


	/// <summary>
	/// 控制用户速度.默认速度为3f
	/// </summary>
	/// <param name="decision">Decision.</param>
	public void userSpeedUp(bool decision)
	{
		// true selects the 7.5 cap and false the normal 3.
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
		if (index >= 0 && index < elements.Count) {
			// An index out of range gives Vector2.zero, the same as a stopped element.
			result = (Vector2)elementsSpeed[index];
		}
		return result;
	}

	public void setSpeedOfElement(GameObject inelement, Vector2 inspeed)
	{
		int index = elements.IndexOf(inelement);
		setSpeedOfElementAtIndex(index, inspeed);
	}

	public void setSpeedOfElementAtIndex(int index, Vector2 inspeed)
	{
		if (index >= 0 && index < elements.Count) {
			float maxSpeed;

			// 设置CPU的速度为一定值
			if(typeOfElementAtIndex(index).Equals(TypeUser)) {
				maxSpeed = maxUserSpeed;
			} else {
				maxSpeed = maxCpuSpeed;
			}


			if (inspeed.x > maxSpeed) {
				inspeed.x = maxSpeed;
			} else if (inspeed.x < -(maxSpeed)) {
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

	/// <summary>
	/// 返回制定元素在游戏中的坐标，以（0，0）为参考点,要进行转换，可以减去screenSize的一半
	/// </summary>
	/// <returns>The of element.</returns>
	/// <param name="inelement">Inelement.</param>
	public Vector2 positionOfElement(GameObject inelement)
	{
		Vector2 result = Vector2.zero;
		int index = elements.IndexOf(inelement);
		result = positionOfElementAtIndex(index);
		return result;
	}
	
	/// <summary>
	/// 返回制定Index的元素在游戏中的坐标，以（0，0）为参考点
	/// </summary>
	/// <returns>The of element at index.</returns>
	/// <param name="index">Index.</param>
	public Vector2 positionOfElementAtIndex(int index)
	{
		Vector2 result = Vector2.zero;
		if (index >= 0 && index < elements.Count) {
			Vector3 elePosition = (elements[index] as GameObject).transform.position;
			// Reverses the mapping in setPositionOfElementAtIndex and reads world z as the game's
			// y. Example: world (−100, _, 50) on an 800×600 screen gives (300, 350).
			result.x = elePosition.x + screenSize.x/2;
			result.y = elePosition.z + screenSize.y/2;
		}
		return result;
	}
	
	/// <summary>
	/// 设置指定元素的坐标，变换时忽略Z坐标轴，x,y对应到x,z
	/// </summary>
	/// <param name="inelement">Inelement.</param>
	/// <param name="inpos">Inpos.</param>
	public void setPositionOfElement(GameObject inelement, Vector2 inpos)
	{
		int  index = elements.IndexOf(inelement);
		setPositionOfElementAtIndex(index, inpos);
	}
	
	/// <summary>
	/// 设置指定Index元素的坐标，变换时忽略Z坐标轴，x,y对应到x,z
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="inpos">Inpos.</param>
	public void setPositionOfElementAtIndex(int index, Vector2 inpos)
	{
		if (index >= 0 && index < elements.Count) {
			// The world height is always forced to size/2, so elements stay on one plane.
			Vector3 transPosition = new Vector3(inpos.x-screenSize.x/2, Tools.size/2, inpos.y-screenSize.y/2);
			(elements[index] as GameObject).transform.position = transPosition;
		}
	}

	public int directionFromOfElement(GameObject inelement)
	{
		int index = indexOfElement(inelement);
		int result = directionFromOfElementAtIndex(index);
		return result;
	}

	public int directionFromOfElementAtIndex(int index)
	{
		int result = -1;
		if (index >= 0 && index < elements.Count) {
			// Returns the side stored at spawn time, or -1 for an index out of range.
			result = (int)elementsFrom[index];
		}
		return result;
	}

	/// <summary>
	/// 印翻转元素的灯光闪烁情况
	/// </summary>
	/// <param name="inelement">Inelement.</param>
	public void elementLightReverse(GameObject inelement)
	{
		int index = indexOfElement(inelement);
		elementLightReverseAtIndex(index);
	}
	
	/// <summary>
	/// 索引反转元素的灯光闪烁情况
	/// </summary>
	/// <param name="index">Index.</param>
	public void elementLightReverseAtIndex(int index)
	{
		if (index >= 0 && index < elements.Count) {
			GameObject element = elementAtIndex(index);
			// Only the first child named core changes: the colours of its first two materials
			// swap, so it needs at least two materials. Calling it twice restores the original
			// colours.
			foreach (Transform childrenTransform in element.transform) {
				if (childrenTransform.name.StartsWith(PartCore)) {
					Material[] mats = childrenTransform.renderer.materials;
					Color tmpColor = mats[0].color;
					mats[0].color = mats[1].color;
					mats[1].color = tmpColor;
					break;
				}
			}

		}
	}

	/// <summary>
	/// 放大元素
	/// </summary>
	/// <param name="inelement">Inelement.</param>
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
	/// Changes the size of element at index.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="resizeType">Resize type.</param>
	private void changeSizeOfElementAtIndex(int index, int resizeType)
	{
		if (index >= 0 && index < elements.Count) {
			// need to know the type of the element, then check the max size
			GameObject element = elements[index] as GameObject;
			string elementType = typeOfElementAtIndex(index);
			if (elementType.Equals(TypeUser)) {
				elementType = userType;
			}
			Vector3 localScale = element.transform.localScale;

			int prefabIndex = Array.IndexOf(allTypes, elementType);
			Vector3 prefabScale = allPrefab[prefabIndex].transform.localScale;
			if (resizeType == ResizeEnlarge) {
				// Adds 0.1 each call, but never past prefab + 5. Example: prefab x 1 and current
				// 5.95; 6.05 is not below 6, so only 0.05 is added and the result is exactly 6.
				localScale.x += (localScale.x +scaleUp < prefabScale.x +maxScaled) ? scaleUp : (prefabScale.x +maxScaled - localScale.x);
				localScale.z += (localScale.z +scaleUp < prefabScale.z +maxScaled) ? scaleUp : (prefabScale.z +maxScaled - localScale.z);
			} else {
				// Removes 0.5 each call, but never below the prefab scale. Example: prefab x 1 and
				// current 1.3; 0.8 is below 1, so only 0.3 is removed. The y scale is never
				// changed.
				localScale.x -= (localScale.x -scaleDown < prefabScale.x) ? (localScale.x - prefabScale.x) : scaleDown;
				localScale.z -= (localScale.z -scaleDown < prefabScale.z) ? (localScale.z - prefabScale.z) : scaleDown;
			}
			element.transform.localScale = localScale;
		}
	}

	/// <summary>
	/// 重置元素的缩放大小为原地
	/// </summary>
	/// <param name="inelement">Inelement.</param>
	public void resetSizeElement(GameObject inelement)
	{
		int index = indexOfElement(inelement);
		resetSizeElementAtIndex(index);
	}

	public void resetSizeElementAtIndex(int index)
	{
		if (index >= 0 && index < elements.Count) {
			lock(lockObject) {
				GameObject element = elements[index] as GameObject;
				string elementType = typeOfElementAtIndex(index);
				if (elementType.Equals(TypeUser)) {
					elementType = userType;
				}

				int prefabIndex = Array.IndexOf(allTypes, elementType);
				Vector3 prefabScale = allPrefab[prefabIndex].transform.localScale;
				// Puts x, y and z back to the prefab's scale, removing all growth from enlarge and
				// replace.
				element.transform.localScale = prefabScale;
			}
		}
	}

	/// <summary>
	/// 判断元素是否在屏显示区内
	/// </summary>
	/// <returns><c>true</c> if this instance element in screen the specified inelement; otherwise, <c>false</c>.</returns>
	/// <param name="inelement">Inelement.</param>
	public bool elementInScreen(GameObject inelement)
	{
		bool result = false;
		int index = indexOfElement(inelement);
		if (index >= 0) {
			Vector2 pos = positionOfElementAtIndex(index);
			// The bounds include the screen edges. A newly spawned element sits half an edge
			// outside them, so it is not counted until it has moved in.
			if (pos.x >= 0 && pos.x <= screenSize.x && pos.y >= 0 && pos.y <= screenSize.y) {
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// 判断元素是否颜色可玩区域
	/// </summary>
	/// <returns><c>true</c> if this instance element in play area the specified inelement; otherwise, <c>false</c>.</returns>
	/// <param name="inelement">Inelement.</param>
	public bool elementInPlayArea(GameObject inelement)
	{
		bool result = false;
		int index = indexOfElement(inelement);
		Vector2 gameSize = Tools.gameSize();

		if (index >= 0) {
			Vector2 pos = positionOfElementAtIndex(index);
			//四个角的极限位置只能在这个区域内
			//放宽了范围一丁点
			float wider = 10f;
			// Uses Tools.gameSize() instead of the screen size, with a 10-unit margin on every
			// side.
			if (pos.x >= (0f-wider) && pos.x <= gameSize.x+wider 
			    	&& pos.y >= (0f-wider) && pos.y <= gameSize.y+wider) {
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// 对元素进行移动，可以加入方向
	/// </summary>
	/// <param name="inMove">In move.</param>
	public void userMovement(Vector2 inMove)
	{
		//获得用户的索引
		int index = elementsType.IndexOf(TypeUser);
		// Needs a player in the list, because indexOfUser returning -1 would make this index out
		// of range.
		elementMovement(elements[index] as GameObject, inMove);
	}

	public void cpuMovement(GameObject inelement, Vector2 inMove)
	{
		//获得元素移动的来源方向
		int direction = directionFromOfElement(inelement);

		// Makes sure a computer element keeps moving away from the side it entered. A push that is
		// zero or points back along that axis is replaced by 0.1. Example: from the left, (−0.3,
		// 0.2) becomes (0.1, 0.2). Direction -1 leaves the push unchanged.
		switch (direction) {
		case FromLeft :
			if (inMove.x <= 0) inMove.x = scaleUp;
			break;
		case FromRight :
			if (inMove.x >= 0) inMove.x = -scaleUp;
			break;
		case FromUp :
			if (inMove.y >= 0) inMove.y = -scaleUp;
			break;
		case FromDown :
			if (inMove.y <= 0) inMove.y = scaleUp;
			break;
		}

		elementMovement(inelement, inMove);
	}

	/// <summary>
	/// Elements the movement.
	/// </summary>
	/// <param name="inelement">Inelement.</param>
	private void elementMovement(GameObject inelement, Vector2 inMove)
	{
		int index = elements.IndexOf(inelement);
		GameObject element = inelement;
		string t = elementsType[index] as string;
		Vector2 v = speedOfElementAtIndex(index);
		
		Transform trans = element.transform;
		Vector3 rot = trans.localRotation.eulerAngles;
		Vector3 pos = trans.position;
		// The push is added to the stored speed and clamped, then the clamped speed is read back.
		// Each call moves the element by one whole speed step.
		setSpeedOfElementAtIndex(index, new Vector2(v.x+inMove.x, v.y+inMove.y));
		v = speedOfElementAtIndex(index);
		
		// 修正元素当前面向，永远面相上方
		rot = new Vector3(270, rot.y, rot.z);
		element.transform.localRotation = Quaternion.Euler(rot);
		// 逆转Z轴的坐标，游戏的Z轴
		element.transform.position = new Vector3(pos.x+v.x, Tools.size/2, pos.z+v.y);
		
		elements[index] = element;
		elementsType[index] = t;
		elementsSpeed[index] = v;
	}

	/// <summary>
	/// 返回用户上一次点亮的灯光类型
	/// </summary>
	public string userPreviousLight()
	{
		return userLight;
	}

	/// <summary>
	/// 返回当前用户插锥开的灯光数量
	/// </summary>
	/// <returns>The light number.</returns>
	public int userLightNum()
	{
		int result = 0;
		lock(lockObject) {
			int userIndex = elementsType.IndexOf(TypeUser);
			if (userIndex >= 0 && userIndex < elements.Count) {
				GameObject user = elementAtIndex(userIndex);
				// Counts only enabled light children whose names do not contain the character '0'.
				foreach (Transform t in user.transform) {
					//只统计非球状模块的灯光模块
					if (t.name.StartsWith(PartLight) 
					    && (t.name.IndexOf('0') < 0) 
					    && t.renderer.enabled) {
						result++;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Users the lignt add.
	/// </summary>
	/// <returns><c>true</c> if the last free light was lit <c>false</c> otherwise.</returns>
	/// <param name="targetLight">Target light.</param>
	public bool userLightAdd(string targetLight)
	{
		bool result = false;
		//添加一个灯光
		int userIndex = elementsType.IndexOf(TypeUser);
		if (userIndex >= 0 && userIndex < elements.Count) {
			GameObject user = elementAtIndex(userIndex);
			
			List<Transform> targetModels = new List<Transform>();
			foreach (Transform t in user.transform) {
				// Collects the player's light children that are switched off.
				if (t.name.StartsWith(PartLight) && !t.renderer.enabled) {
					targetModels.Add(t);
				}
			}
			
			// Does nothing and returns false when every light is already on. Otherwise it records
			// the new light type and switches on the first hidden light, returning true only when
			// that was the last one.
			if (targetModels.Count > 0) {
				userLight = targetLight;
				//如果只剩下最后一个了，确定是满状态
				if (targetModels.Count == 1) {
					result = true;
				}
				targetModels[0].renderer.enabled = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Userlights the reduce.
	/// </summary>
	public void userLightReduce()
	{
		lock(lockObject) {
			int userIndex = elementsType.IndexOf(TypeUser);
			if (userIndex >= 0 && userIndex < elements.Count) {
				GameObject user = elementAtIndex(userIndex);
				List<Transform> targetModels = new List<Transform>();
				Color colorBegin = Color.white;
				
				//如果是球形元素，只灭一盏灯
				if (typeOfUser().Equals(Type8)) {
					// For a Type8 player, only the first enabled light without '0' in its name is
					// switched off, and the method returns. Returning inside the lock still
					// releases it.
					foreach (Transform t in user.transform) {
						if (t.name.StartsWith(PartLight) 
						    && (t.name.IndexOf('0') < 0) 
						    && t.renderer.enabled) {
							targetModels.Add(t);
						}
					}
					if (targetModels.Count > 0) {
						//只灭一盏灯
						targetModels[0].renderer.enabled = false;
					}
					return;
				}
				
				// 找到显示的灯光
				foreach (Transform t in user.transform) {
					// Collects enabled lights. colorBegin is overwritten on each light child, so
					// it ends as the non-white colour of the last one.
					if (t.name.StartsWith(PartLight)) {
						if (t.renderer.enabled) {
							targetModels.Add(t);
						}
						if (t.renderer.materials[0].color.Equals(Color.white)) {
							colorBegin = t.renderer.materials[1].color;
						} else {
							colorBegin = t.renderer.materials[0].color;
						}
					}
				}
				
				if (targetModels.Count > 0) {
					// When the last lit light goes out, the recorded light returns to Type0 and
					// every child's material pair is reset to body colour then white.
					if (targetModels.Count == 1) {
						userLight = Type0;
						//如果只剩下最后一个了，消除光颜色
						foreach (Transform t in user.transform) {
							t.renderer.materials[0].color = colorBegin;
							t.renderer.materials[1].color = Color.white;
						}
					}
					targetModels[0].renderer.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Users the light reset.
	/// </summary>
	public void userLightReset()
	{
		int userIndex = elementsType.IndexOf(TypeUser);
		if (userIndex >= 0 && userIndex < elements.Count) {
			GameObject user = elementAtIndex(userIndex);
			Color colorBegin = Color.white;
			// colorBegin is taken from the first child with a non-white material. Every child then
			// gets that colour first and white second, and every light is switched off. Unlike
			// userLightReduce, this method takes no lock.
			foreach (Transform t in user.transform) {
				//清空灯光的值，默认指向白色，清空所有颜色
				if (colorBegin.Equals(Color.white)) {
					if (t.renderer.materials[0].color.Equals(Color.white)) {
						colorBegin = t.renderer.materials[1].color;
					} else {
						colorBegin = t.renderer.materials[0].color;
					}
				}
				t.renderer.materials[0].color = colorBegin;
				t.renderer.materials[1].color = Color.white;
				if (t.name.StartsWith(PartLight)) {
					t.renderer.enabled = false;
				}
			}
			userLight = Type0;
		}
	}

	/// <summary>
	/// Cpus the speed up.
	/// </summary>
	public void cpuSpeedUp()
	{
		// Raises the computer speed cap by 0.5 per call with no upper limit. This is separate from
		// the level field.
		maxCpuSpeed += oneLevel;
	}

	/// <summary>
	/// Resets the level.
	/// </summary>
	public void resetLevel()
	{
		// Sets level back to 2, the index of Type4.
		level = Array.IndexOf(allTypes, Type4);
	}

	public int currentLevel()
	{
		// Counts the speed-ups from the cap. Example: after three calls the cap is 3.25, (3.25 −
		// 1.75) / 0.5 = 3, so the result is 4.
		return (int)Math.Round((maxCpuSpeed - maxCpuSpeedInit)/oneLevel) + 1;
	}
}
