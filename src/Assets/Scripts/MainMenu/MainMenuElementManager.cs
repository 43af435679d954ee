/*
 * Keeps the menu's moving pieces in four parallel lists (GameObject, type mark, 2D speed, spawn
 * side) that must share indexes, so every add and remove touches all four together. Pieces are
 * spawned from prefabs ordered like allTypes. CPU pieces start just off a random screen edge and
 * the user piece starts at the centre. Each piece moves by adding a push to its clamped stored
 * speed. Positions are kept in screen units and mapped onto the world x/z plane, with the screen
 * centre at the origin. The user piece also has light children that are shown and hidden, and its
 * two material colours are swapped to show how the last absorbed type ranks against its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainMenuElementManager {
    /// <summary>
    /// Returned by the type lookups when an index or GameObject is not in the lists.
    /// </summary>
    public const string TypeEmpty = "empty";
    /// <summary>
    /// Stored in elementsType in place of the shape type for the user piece; the user's shape type
    /// itself is kept in userType.
    /// </summary>
    public const string TypeUser = "user";
    
    /// <summary>
    /// The order of these in allTypes (0, 3, 4, 5, 6, 7, 8) is the rank used by
    /// compareConerWithUser and the level check, and it must match the order of the prefab lists
    /// passed to the constructor.
    /// </summary>
    public const string Type0 = "coner 0";
    public const string Type3 = "coner 3";
    public const string Type4 = "coner 4";
    public const string Type5 = "coner 5";
    public const string Type6 = "coner 6";
    public const string Type7 = "coner 7";
    public const string Type8 = "coner 8";

    /// <summary>
    /// Child-name prefixes that pick out the body and light parts of a prefab; matching is by
    /// StartsWith.
    /// </summary>
    public const string PartCore = "core";
    public const string PartLight = "light";

    private const int ResizeEnlarge = 0, ResizeReduce = 1;

    /// <summary>
    /// Spawn edge stored per element; cpuMovement uses it to keep the piece drifting away from that
    /// edge.
    /// </summary>
    public const int FromLeft = 0, FromRight = 1, FromUp = 2, FromDown = 3;

    /// <summary>
    /// Per-call scale steps for enlarge (+0.1 on x and z) and reduce (-0.5), and the most a piece
    /// may grow past its prefab scale; scaleUp is also cpuMovement's inward push.
    /// </summary>
    private const float scaleUp = 0.1f, scaleDown = 0.5f, maxScaled = 5.0f;

    /// <summary>
    /// First prefab of each list, indexed like allTypes; also the reference scale for every resize.
    /// </summary>
    private GameObject[] allPrefab;
    private GameObject[][] allPrefabList;
    private string[] allTypes;

    /// <summary>
    /// Parallel lists: entry i in each describes the same piece, so entries are added and removed
    /// in all four at once.
    /// </summary>
    private IList elements;
    private IList elementsType;
    private IList elementsSpeed;
    private IList elementsFrom;

    /// <summary>
    /// userType is the user's shape type; userLight is the type of the light last absorbed, and it
    /// goes back to Type0 when none is lit.
    /// </summary>
    private string userType;
    private string userLight;

    /// <summary>
    /// Rank in allTypes that a user replacement must reach to raise the level; it starts at the
    /// rank of Type4, which is 2.
    /// </summary>
    private int level;

    /// <summary>
    /// Per-axis speed caps; the user's cap is switched by userSpeedUp and the CPU cap only grows
    /// through cpuSpeedUp.
    /// </summary>
    private float maxUserSpeed = 3.0f;
    public float maxCpuSpeed = 1.5f;

    private Vector2 screenSize;

    private Color[] colors;
    /// <summary>
    /// One shared Material per colour, filled on demand by bodyMaterial.
    /// </summary>
    private IDictionary<Color, Material> colorMaterials;

    /// <summary>
    /// Guards list changes; C# locks can be re-entered by the same thread, so the nested locks
    /// taken by replaceElementAtIndexWithType, addElementWithTypeAndMarkWithType and
    /// removeElementWithIndex do not block each other.
    /// </summary>
    private object lockObject;

    /// <summary>
    /// Each inner array needs at least one prefab, because only its first entry is kept.
    /// </summary>
    public MainMenuElementManager(GameObject[][] inPrefabList)
    {
        allPrefabList = inPrefabList;
        allPrefab = new GameObject[allPrefabList.Length];
        for (int i = 0; i < allPrefabList.Length; i++)
        {
            allPrefab[i] = allPrefabList[i][0];
        }
        allTypes = new string[] { Type0, Type3, Type4, Type5, Type6, Type7, Type8 };

        elements = new ArrayList();
        elementsType = new ArrayList();
        elementsSpeed = new ArrayList();
        elementsFrom = new ArrayList();

        // Read once here; spawn edges and the screen-to-world mapping both use this size.
        screenSize = Tools.monitorSize();
        lockObject = new object();

        colors = Tools.colors();
        colorMaterials = new Dictionary<Color, Material>();

        // Runs after allTypes is filled, since resetLevel looks up Type4 in it.
        resetLevel();
    }

    /// <summary>
    /// Color.clear means pick a random palette colour; either way the material is cached by colour,
    /// so all pieces of one colour share one Material instance.
    /// </summary>
    private Material bodyMaterial(Color incolor)
    {
        Color myColor = Color.clear;

        if (incolor == Color.clear)
            myColor = colors[Tools.random(colors.Length)];
        else
            myColor = incolor;

        if (!colorMaterials.ContainsKey(myColor))
        {
            Material mat = new Material(Shader.Find("Diffuse"));
            mat.color = myColor;
            colorMaterials[myColor] = mat;
        }

        return colorMaterials[myColor];
    }

    /// <summary>
    /// Keeps the animator's colour count, fills every entry but the last with the given colour, and
    /// ends on half-transparent white.
    /// </summary>
    private Color[] particleColor(ParticleAnimator pAnimator, Color incolor)
    {
        Color[] oldColors = pAnimator.colorAnimation;
        Color[] newColors = new Color[oldColors.Length];

        for (int i = 0; i < oldColors.Length - 1; i++)
            newColors[i] = incolor;

        newColors[newColors.Length - 1] = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        return newColors;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later adds and removes.
    /// </summary>
    public IList allElements(){
        return elements;
    }

    /// <summary>
    /// Ranks the target's type against the user's by position in allTypes. A Type0 target is always
    /// Circle and a target not in the lists gives Empty. Example: a Type4 user (rank 2) against
    /// Type5 (3) gives MoreOne, against Type7 (5) More, against Type3 (1) LessOne, and against
    /// Type4 Same.
    /// </summary>
    public Comparasion compareConerWithUser(GameObject targetObject)
    {
        Comparasion ret = Comparasion.Empty;

        int indexEle = indexOfElement(targetObject);

        if (indexEle >= 0 && indexEle < elements.Count)
        {
            int userIndex = Array.IndexOf(allTypes, userType);
            int eleIndex = Array.IndexOf(allTypes, typeOfElementAtIndex(indexEle));

            if (allTypes[eleIndex].Equals(Type0))
            {
                ret = Comparasion.Circle;
            }
            else if (userIndex == eleIndex - 1)
            {
                ret = Comparasion.MoreOne;
            }
            else if (userIndex == eleIndex + 1)
            {
                ret = Comparasion.LessOne;
            }
            else if (userIndex < eleIndex)
            {
                ret = Comparasion.More;
            }
            else if (userIndex > eleIndex)
            {
                ret = Comparasion.Less;
            }
            else
            {
                ret = Comparasion.Same;
            }
        }

        return ret;
    }

    /// <summary>
    /// Adding with the user mark places the piece at the screen centre with its lights hidden. On
    /// success the method records the shape type, clears the absorbed light to Type0 and makes the
    /// particles white.
    /// </summary>
    public int addUserWithType(string intype)
    {
        int ret = -1;
        ret = addElementWithTypeAndMarkWithType(intype, TypeUser);

        if (ret != -1)
        {
            userType = intype;
            userLight = Type0;

            // This replaces the particle colours that the add step had just set from the body
            // colour.
            ParticleAnimator pAnimator = elementAtIndex(ret).GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;

            if (pAnimator)
            {
                Color inColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                pAnimator.colorAnimation = particleColor(pAnimator, inColor);
            }
        }

        return ret;
    }

    /// <summary>
    /// Picks a shape type at random and spawns it at a random edge; returns its list index, or -1
    /// when the add fails.
    /// </summary>
    public int addCpuElement()
    {
        int ret = -1;

        int randomIndex = Tools.random(allTypes.Length - 1);
        ret = addElementWithType(allTypes[randomIndex]);

        return ret;

    }

    private int addElementWithType(string intype)
    {
        return addElementWithTypeAndMarkWithType(intype, intype);
    }

    /// <summary>
    /// Spawns a prefab of type intype and records it under inmark. Returns the new index in the
    /// lists, or -1 when intype is not in allTypes or has no prefab.
    /// </summary>
    private int addElementWithTypeAndMarkWithType(string intype, string inmark)
    {
        int ret = -1;


        int index = Array.IndexOf(allTypes, intype);

        if (index >= 0 && index < allPrefab.Length && allTypes[index].Equals(intype))
        {
            Vector2 position = Vector2.zero;
            Vector2 speed = Vector2.zero;
            int from = -1;

            // Pieces start half of this, one Tools.size, outside the chosen edge, and the random
            // coordinate along the edge keeps them that far from the corners. Example: width 100
            // and Tools.size 5 give elesize 10, so FromUp sets x to random(90) plus 5 and y to
            // 105.
            float elesize = 2 * Tools.size;

            switch (Tools.random(4))
            {
                case 0:
                    position.x = Tools.random((int)Math.Round(screenSize.x - elesize)) + elesize / 2;
                    position.y = screenSize.y + elesize / 2;
                    from = FromUp;
                    break;
                case 1:
                    position.x = Tools.random((int)Math.Round(screenSize.x - elesize)) + elesize / 2;
                    position.y = -elesize / 2;
                    from = FromDown;
                    break;
                case 2:
                    position.x = -elesize / 2;
                    position.y = Tools.random((int)Math.Round(screenSize.y - elesize)) + elesize / 2;
                    from = FromLeft;
                    break;
                case 3:
                    position.x = screenSize.x + elesize / 2;
                    position.y = Tools.random((int)Math.Round(screenSize.y - elesize)) + elesize / 2;
                    from = FromRight;
                    break;
            }

            // The user still draws a random edge, so its from value is recorded, but it is placed
            // at the screen centre.
            if(inmark.Equals(TypeUser))
            {
                position = new Vector2(screenSize.x / 2.0f, screenSize.y / 2.0f);
            }

            lock(lockObject)
            {
                Quaternion rotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
                // Instantiated at the origin; the real position is set after the piece is in the
                // lists, because setPositionOfElement needs to find its index.
                GameObject element = UnityEngine.Object.Instantiate(allPrefab[index], new Vector3(0.0f, Tools.size / 2, 0.0f), rotation) as GameObject;

                // Slot 0 gets a random palette colour and slot 1 gets white; lightColor keeps the
                // random colour from before any swap, for the particles.
                Material[] picMaterial = new Material[2];
                picMaterial[0] = bodyMaterial(Color.clear);
                picMaterial[1] = bodyMaterial(new Color(1.0f, 1.0f, 1.0f, 1.0f));

                Color lightColor = picMaterial[0].color;

                int count = 0;
                foreach (Transform child in element.transform)
                {
                    // Type8 pieces keep their own material layout; only the core is recoloured to
                    // the first palette colour and the lights to white.
                    if (intype.Equals(Type8))
                    {
                        if (child.name.StartsWith(PartCore))
                        {
                            child.renderer.material.color = colors[0];
                        }
                        else if (child.name.StartsWith(PartLight))
                        {
                            child.renderer.material.color = Color.white;
                        }
                    }
                    else
                    {
                        // Only the first child is inspected: if its prefab has white in slot 0,
                        // the pair is swapped so white stays in that slot, and every later core
                        // and light child gets the same order.
                        if (count == 0)
                        {
                            count++;
                            Material[] childMaterials = child.renderer.materials;
                            Material tempMaterial;
                            if (childMaterials[0].color.Equals(new Color(1.0f, 1.0f, 1.0f, 1.0f)))
                            {
                                tempMaterial = picMaterial[0];
                                picMaterial[0] = picMaterial[1];
                                picMaterial[1] = tempMaterial;
                            }
                        }

                        if (child.name.StartsWith(PartCore))
                        {
                            child.renderer.materials = picMaterial;
                        }
                        else if (child.name.StartsWith(PartLight))
                        {
                            child.renderer.materials = picMaterial;
                            if (inmark.Equals(TypeUser) && !intype.Equals(Type8))
                            {
                                // The user's lights start hidden and are shown one at a time by
                                // userLightAdd.
                                child.renderer.enabled = false;
                            }
                        }
                    }
                }

                ParticleAnimator pAnimator = element.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;

                if (pAnimator)
                {
                    pAnimator.colorAnimation = particleColor(pAnimator, lightColor);
                }

                // CPU colliders become triggers; the user's collider stays solid.
                if (!inmark.Equals(TypeUser))
                    element.collider.isTrigger = true;

                // ArrayList.Add returns the new index, which is also the index in the other three
                // lists, because they grow in step.
                ret = elements.Add(element);
                elementsType.Add(inmark);
                elementsSpeed.Add(speed);
                elementsFrom.Add(from);

                setPositionOfElement(element, position);
            }
        }

        return ret;
    }

    /// <summary>
    /// Replaces the piece at index with a new piece of intype that keeps the old piece's growth
    /// over its prefab scale, its position, speed and rotation. The old entry is then dropped from
    /// the lists. Returns true only when both the add and the removal succeed.
    /// </summary>
    public bool replaceElementAtIndexWithType(int index, string intype)
    {
        bool ret = false;

        lock(lockObject)
        {
            if (index >= 0 && index < elements.Count)
            {
                string targetType = typeOfElementAtIndex(index);
                GameObject target = elementAtIndex(index);
                // The old piece is hidden and its collider switched off while the replacement is
                // added; both are switched back on if the add fails.
                foreach (Transform children in target.transform)
                {
                    children.renderer.enabled = false;
                }
                target.collider.enabled = false;

                int newIndex = -1;
                // For the user, the old shape type is read from userType before addUserWithType
                // overwrites it, because the scale carry-over needs the old prefab.
                if (targetType.Equals(TypeUser))
                {
                    targetType = userType;
                    newIndex = addUserWithType(intype);
                }
                else
                {
                    newIndex = addElementWithType(intype);
                }

                if (newIndex >= 0)
                {
                    // The new piece was appended, so index still points at the old one. The level
                    // rises when the user becomes a type ranked at or above level. Example: at
                    // level 2, a user that becomes Type5 (rank 3) raises the level to 3.
                    if (typeOfElementAtIndex(index).Equals(TypeUser) && Array.IndexOf(allTypes, intype) > level - 1)
                    {
                        level = level + 1;
                    }

                    GameObject newElement = elementAtIndex(newIndex);
                    int typeIndex = Array.IndexOf(allTypes, targetType);

                    Vector3 targetScale = target.transform.localScale;
                    Vector3 prefabScale = allPrefab[typeIndex].transform.localScale;

                    Vector3 newScale = newElement.transform.localScale;
                    // New scale = new prefab scale + (old scale - old prefab scale) on each axis.
                    // Example: an old prefab at 1.0 grown to 1.3 and a new prefab at 2.0 give 2.3.
                    newScale = new Vector3(newScale.x + (targetScale.x - prefabScale.x), newScale.y + (targetScale.y - prefabScale.y), newScale.z + (targetScale.z - prefabScale.z));
                    newElement.transform.localScale = newScale;

                    setPositionOfElementAtIndex(newIndex, positionOfElementAtIndex(index));

                    // The copied speed is clamped again against the new piece's cap.
                    setSpeedOfElementAtIndex(newIndex, speedOfElementAtIndex(index));

                    newElement.transform.rotation = target.transform.rotation;

                    // Removing the old, lower index shifts the new piece down by one in every
                    // list; the old GameObject is not destroyed here and stays hidden.
                    ret = removeElementWithIndex(index);
                }
                else
                {
                    foreach (Transform children in target.transform)
                    {
                        children.renderer.enabled = true;
                    }
                    target.collider.enabled = true;
                }
            }
        }

        return ret;
    }

    public bool removeElement(GameObject inelement)
    {
        bool ret = false;

        // An object not in the list gives -1, so the call below returns false.
        int index = elements.IndexOf(inelement);
        ret = removeElementWithIndex(index);

        return ret;
    }

    /// <summary>
    /// Drops the entry from all four lists together to keep them aligned; the GameObject itself
    /// stays in the scene.
    /// </summary>
    public bool removeElementWithIndex(int index)
    {
        bool ret = false;
        if (index >= 0 && index < elements.Count)
        {
            lock (lockObject)
            {
                elements.RemoveAt(index);
                elementsSpeed.RemoveAt(index);
                elementsType.RemoveAt(index);
                elementsFrom.RemoveAt(index);

                ret = true;
            }
        }

        return ret;
    }

    public GameObject elementAtIndex(int index)
    {
        GameObject ret = null;
        if (index >= 0 && index < elements.Count)
        {
            ret = elements[index] as GameObject;
        }

        return ret;
    }

    /// <summary>
    /// First entry with the user mark, or -1 when there is none.
    /// </summary>
    public int indexOfUser()
    {
        return elementsType.IndexOf(TypeUser);
    }

    public int indexOfElement(GameObject inelement)
    {
        return elements.IndexOf(inelement);
    }

    /// <summary>
    /// Returns the stored mark, which is TypeUser for the user piece rather than its shape;
    /// typeOfUser gives the shape.
    /// </summary>
    public string typeOfElement(GameObject inelement)
    {
        string ret = TypeEmpty;
        int index = elements.IndexOf(inelement);

        ret = typeOfElementAtIndex(index);

        return ret;
    }

    public string typeOfElementAtIndex(int index)
    {
        string ret = TypeEmpty;
        if (index >= 0 && index < elements.Count)
        {
            ret = elementsType[index] as string;
        }

        return ret;
    }

    public string typeOfUser()
    {
        return userType;
    }

    /// <summary>
    /// Changes only the cap, which takes effect at the next speed update, when the stored speed is
    /// clamped.
    /// </summary>
    public void userSpeedUp(bool decision)
    {
        if (decision)
        {
            maxUserSpeed = 7.0f;
        }
        else
        {
            maxUserSpeed = 3.0f;
        }
    }

    public Vector2 speedOfElement(GameObject inelement)
    {
        Vector2 ret = Vector2.zero;

        int index = elements.IndexOf(inelement);
        ret = speedOfElementAtIndex(index);

        return ret;
    }

    public Vector2 speedOfElementAtIndex(int index)
    {
        Vector2 ret = Vector2.zero;
        if (index >= 0 && index < elements.Count)
        {
            ret = (Vector2)elementsSpeed[index];
        }

        return ret;
    }

    public void setSpeedOfElement(GameObject inelement, Vector2 inspeed)
    {
        int index = elements.IndexOf(inelement);

        setSpeedOfElementAtIndex(index, inspeed);
    }

    /// <summary>
    /// Each axis is clamped separately to the owner's cap, so diagonal speed can reach about 1.41
    /// times the cap. Example: a CPU cap of 1.5 and input (5, -2) store (1.5, -1.5).
    /// </summary>
    public void setSpeedOfElementAtIndex(int index, Vector2 inspeed)
    {
        if (index >= 0 && index < elements.Count)
        {
            float maxSpeed;
            if (typeOfElementAtIndex(index).Equals(TypeUser))
            {
                maxSpeed = maxUserSpeed;
            }
            else
            {
                maxSpeed = maxCpuSpeed;
            }

            if(inspeed.x > maxSpeed)
                inspeed.x = maxSpeed;
            else if(inspeed.x < -maxSpeed)
                inspeed.x = -maxSpeed;
            if (inspeed.y > maxSpeed)
                inspeed.y = maxSpeed;
            else if (inspeed.y < -maxSpeed)
                inspeed.y = -maxSpeed;

            elementsSpeed[index] = inspeed;
        }
    }

    public Vector2 positionOfElement(GameObject inelement)
    {
        Vector2 ret = Vector2.zero;

        int index = elements.IndexOf(inelement);

        ret = positionOfElementAtIndex(index);

        return ret;
    }

    /// <summary>
    /// World x/z are stored relative to the screen centre, and adding half the screen turns them
    /// into screen units. Example: a 100 by 60 screen and world x -50, z 0 give (0, 30).
    /// </summary>
    public Vector2 positionOfElementAtIndex(int index)
    {
        Vector2 ret = Vector2.zero;
        if (index >= 0 && index < elements.Count)
        {
            Vector3 pos = (elements[index] as GameObject).transform.position;
            ret.x = pos.x + screenSize.x / 2;
            ret.y = pos.z + screenSize.y / 2;
        }

        return ret;
    }

    public void setPositionOfElement(GameObject inelement, Vector2 inpos)
    {
        int index = elements.IndexOf(inelement);

        setPositionOfElementAtIndex(index, inpos);
    }

    public void setPositionOfElementAtIndex(int index, Vector2 inpos)
    {
        if (index >= 0 && index < elements.Count)
        {
            // Inverse of positionOfElementAtIndex; the height is always Tools.size/2.
            Vector3 pos = new Vector3(inpos.x - screenSize.x / 2, Tools.size / 2, inpos.y - screenSize.y / 2);
            (elements[index] as GameObject).transform.position = pos;
        }
    }

    public int directionFromOfElement(GameObject inelement)
    {
        int index = indexOfElement(inelement);


        int ret = directionFromOfElementAtIndex(index);

        return ret;
    }

    /// <summary>
    /// Gives -1 when the index is out of range.
    /// </summary>
    public int directionFromOfElementAtIndex(int index)
    {
        int ret = -1;
        if (index >= 0 && index < elements.Count)
        {
            ret = (int)elementsFrom[index];
        }

        return ret;
    }

    public void elementLightReverse(GameObject inelement)
    {
        int index = indexOfElement(inelement);

        elementLightReverseAtIndex(index);
    }

    /// <summary>
    /// Swaps the two material colours of the first core child only, which reverses which slot is
    /// white.
    /// </summary>
    public void elementLightReverseAtIndex(int index)
    {
        if (index >= 0 && index < elements.Count)
        {
            GameObject element = elementAtIndex(index);
            foreach (Transform child in element.transform)
            {
                if (child.name.StartsWith(PartCore))
                {
                    Material[] childMaterials = child.renderer.materials;
                    Color childMaterialColor = childMaterials[0].color;
                    childMaterials[0].color = childMaterials[1].color;
                    childMaterials[1].color = childMaterialColor;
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
    /// Enlarge adds scaleUp to x and z but never goes past prefab scale plus maxScaled. Reduce
    /// takes off scaleDown but never goes below the prefab scale. y is left as it is. Example with
    /// prefab x 1: 5.95 grows by 0.05 to 6, and 1.3 shrinks by 0.3 to 1.
    /// </summary>
    private void changeSizeOfElementAtIndex(int index, int resizeType)
    {
        if (index >= 0 && index < elements.Count)
        {
            GameObject element = elements[index] as GameObject;
            string type = typeOfElementAtIndex(index);
            if (type.Equals(TypeUser))
            {
                // The user's size is measured against its shape prefab, found through userType.
                type = userType;
            }
            Vector3 scale = element.transform.localScale;
            int typeIndex = Array.IndexOf(allTypes, type);
            Vector3 prefabScale = allPrefab[typeIndex].transform.localScale;
            if (resizeType == ResizeEnlarge)
            {
                scale.x = scale.x + ((scale.x + MainMenuElementManager.scaleUp < prefabScale.x + MainMenuElementManager.maxScaled) ? MainMenuElementManager.scaleUp : (prefabScale.x + MainMenuElementManager.maxScaled) - scale.x);
                scale.z = scale.z + ((scale.z + MainMenuElementManager.scaleUp < prefabScale.z + MainMenuElementManager.maxScaled) ? MainMenuElementManager.scaleUp : (prefabScale.z + MainMenuElementManager.maxScaled) - scale.z);
            }
            else
            {
                scale.x = scale.x - ((scale.x - MainMenuElementManager.scaleDown >= prefabScale.x) ? MainMenuElementManager.scaleDown : scale.x - prefabScale.x);
                scale.z = scale.z - ((scale.z - MainMenuElementManager.scaleDown >= prefabScale.z) ? MainMenuElementManager.scaleDown : scale.z - prefabScale.z);
            }

            element.transform.localScale = scale;
        }
    }

    public void resetSizeElement(GameObject inelement)
    {
        int index = indexOfElement(inelement);
        resetSizeElementAtIndex(index);
    }

    /// <summary>
    /// Sets the piece back to its type's prefab scale, undoing any enlarge or reduce.
    /// </summary>
    public void resetSizeElementAtIndex(int index)
    {
        if (index >= 0 && index < elements.Count)
        {
            lock (lockObject)
            {
                GameObject element = elements[index] as GameObject;
                string type = typeOfElementAtIndex(index);
                if (type.Equals(TypeUser))
                {
                    type = userType;
                }
                int typeIndex = Array.IndexOf(allTypes, type);
                Vector3 prefabScale = allPrefab[typeIndex].transform.localScale;

                element.transform.localScale = prefabScale;


            }
        }
    }

    public bool elementInScreen(GameObject inelement)
    {
        bool ret = false;

        int index = indexOfElement(inelement);

        if (index >= 0)
        {
            Vector2 pos = positionOfElementAtIndex(index);

            // The bounds are inclusive, so a piece exactly on an edge counts as on screen; newly
            // spawned edge pieces start outside.
            if (pos.x >= 0 && pos.x <= screenSize.x && pos.y >= 0 && pos.y <= screenSize.y)
            {
                ret = true;
            }
        }

        return ret;
    }

    public bool elementInPlayArea(GameObject inelement)
    {
        bool ret = false;

        int index = indexOfElement(inelement);
        Vector2 gameSize = Tools.gameSize();

        if (index >= 0)
        {
            Vector2 pos = positionOfElementAtIndex(index);

            // Pieces up to 10 units outside the game area still count as inside it.
            float edge = 10.0f;

            if (pos.x >= 0 - edge && pos.x <= gameSize.x + edge && pos.y >= 0 - edge && pos.y <= gameSize.y + edge)
            {
                ret = true;
            }
        }

        return ret;
    }

    public void userMovement(Vector2 inMove)
    {
        int index = elementsType.IndexOf(TypeUser);
        elementMovement(elements[index] as GameObject, inMove);
    }

    /// <summary>
    /// A move that would push the piece back toward its spawn side is replaced by an inward push of
    /// scaleUp, so the piece keeps crossing away from the edge it entered at.
    /// </summary>
    public void cpuMovement(GameObject inelement, Vector2 inMove)
    {
        int dir = directionFromOfElement(inelement);

        switch (dir)
        {
            case MainMenuElementManager.FromLeft:
                if (inMove.x <= 0)
                {
                    inMove.x = scaleUp; //move faster from left to right
                }
                break;
            case MainMenuElementManager.FromRight:
                if (inMove.x >= 0)
                {
                    inMove.x = -scaleUp; //move faster from right to left
                }
                break;
            case MainMenuElementManager.FromUp:
                if (inMove.y >= 0)
                {
                    inMove.y = -scaleUp; //move faster from up to down
                }
                break;
            case MainMenuElementManager.FromDown:
                if (inMove.y <= 0)
                {
                    inMove.y = scaleUp; //move faster from down to up
                }
                break;
        }

        elementMovement(inelement, inMove);
    }

    /// <summary>
    /// inMove works as a push: it is added to the stored speed and clamped, and the clamped speed
    /// is added to the world position once per call with no time scaling. Each call forces the x
    /// rotation to 270 and keeps y and z.
    /// </summary>
    private void elementMovement(GameObject inelement, Vector2 inMove)
    {
        int index = elements.IndexOf(inelement);
        GameObject element = inelement;
        string type = elementsType[index] as string;
        Vector2 speed = speedOfElementAtIndex(index);

        Transform elementTransform = element.transform;
        Vector3 elementRotation = elementTransform.localRotation.eulerAngles;
        Vector3 elementPosition = elementTransform.position;

        setSpeedOfElementAtIndex(index, new Vector2(speed.x + inMove.x, speed.y + inMove.y));
        speed = speedOfElementAtIndex(index);

        elementRotation = new Vector3(270, elementRotation.y, elementRotation.z);
        element.transform.localRotation = Quaternion.Euler(elementRotation);

        // Speed x moves world x and speed y moves world z, matching the screen-to-world mapping.
        element.transform.position = new Vector3(elementPosition.x + speed.x, Tools.size / 2, elementPosition.z + speed.y);

        elements[index] = element;
        elementsType[index] = type;
        elementsSpeed[index] = speed;
    }

    public string userPreviousLight()
    {
        return userLight;
    }

    /// <summary>
    /// Counts lit light children, leaving out any whose name contains '0'.
    /// </summary>
    public int userLightNum()
    {
        int ret = 0;

        lock(lockObject)
        {
            int index = elementsType.IndexOf(TypeUser);
            if (index >= 0 && index < elements.Count)
            {
                GameObject element = elementAtIndex(index);
                foreach (Transform child in element.transform)
                {
                    if (child.name.StartsWith(PartLight) && child.name.IndexOf('0') < 0 && child.renderer.enabled)
                    {
                        ret++;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Shows the first hidden light child and records targetLight as the last absorbed type.
    /// Returns true when that light was the last hidden one. The colour comes from the non-white
    /// slot of the hidden lights, with the last one found winning.
    /// </summary>
    public bool userLightAdd(string targetLight)
    {
        bool ret = false;
        int index = elementsType.IndexOf(TypeUser);

        if (index >= 0 && index < elements.Count)
        {
            GameObject element = elementAtIndex(index);
            List<Transform> disableLights = new List<Transform>();
            Color theColor = Color.white;
            foreach (Transform child in element.transform)
            {
                if (child.name.StartsWith(PartLight) && !child.renderer.enabled)
                {
                    disableLights.Add(child);
                    if (child.renderer.materials[0].color.Equals(Color.white))
                    {
                        theColor = child.renderer.materials[1].color;
                    }
                    else
                    {
                        theColor = child.renderer.materials[0].color;
                    }
                }
            }
            if (disableLights.Count > 0)
            {
                userLight = targetLight;
                if (disableLights.Count == 1)
                {
                    ret = true;
                }
                disableLights[0].renderer.enabled = true;
                // The slot order records the rank on every child, so each child needs a renderer
                // with at least two materials. A targetLight ranked above the user's type puts the
                // colour in slot 0 and white in slot 1; otherwise white goes in slot 0. An unknown
                // targetLight ranks -1 and takes the second branch.
                if (Array.IndexOf(allTypes, userLight) > Array.IndexOf(allTypes, userType))
                {
                    foreach (Transform child in element.transform)
                    {
                        child.renderer.materials[1].color = Color.white;
                        child.renderer.materials[0].color = theColor;
                    }
                }
                else
                {
                    foreach (Transform child in element.transform)
                    {
                        child.renderer.materials[0].color = Color.white;
                        child.renderer.materials[1].color = theColor;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Hides one lit light. For Type8 it hides the first lit light whose name has no '0'. For other
    /// types it hides the first lit light child. When that is the only lit one, userLight returns
    /// to Type0 and every child is set to colour in slot 0 and white in slot 1.
    /// </summary>
    public void userLightReduce()
    {
        lock (lockObject)
        {
            int index = elementsType.IndexOf(TypeUser);
            if (index >= 0 && index < elements.Count)
            {
                GameObject element = elementAtIndex(index);
                List<Transform> enableLights = new List<Transform>();
                Color theColor = Color.white;
                if (typeOfUser().Equals(MainMenuElementManager.Type8))
                {
                    foreach (Transform child in element.transform)
                    {
                        if (child.name.StartsWith(PartLight) && child.name.IndexOf('0') < 0 && child.renderer.enabled)
                        {
                            enableLights.Add(child);
                        }
                    }
                    if (enableLights.Count > 0)
                    {
                        enableLights[0].renderer.enabled = false;
                    }
                }
                else
                {
                    foreach (Transform child in element.transform)
                    {
                        if (child.name.StartsWith(PartLight))
                        {
                            if (child.renderer.enabled)
                            {
                                enableLights.Add(child);
                            }
                            if (child.renderer.materials[0].color.Equals(Color.white))
                            {
                                theColor = child.renderer.materials[1].color;
                            }
                            else
                            {
                                theColor = child.renderer.materials[0].color;
                            }
                        }
                    }
                    if (enableLights.Count > 0)
                    {
                        if (enableLights.Count == 1)
                        {
                            userLight = Type0;
                            foreach (Transform child in element.transform)
                            {
                                child.renderer.materials[0].color = theColor;
                                child.renderer.materials[1].color = Color.white;
                            }
                        }
                        enableLights[0].renderer.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts every child back to colour in slot 0 and white in slot 1, hides all light children and
    /// clears userLight to Type0. The colour is taken from the first child with a non-white slot
    /// and is not read again after that.
    /// </summary>
    public void userLightReset()
    {
        int index = elementsType.IndexOf(TypeUser);
        if (index >= 0 && index < elements.Count)
        {
            GameObject element = elementAtIndex(index);
            Color theColor = Color.white;
            foreach (Transform child in element.transform)
            {
                if (theColor.Equals(Color.white))
                {
                    if (child.renderer.materials[0].color.Equals(Color.white))
                    {
                        theColor = child.renderer.materials[1].color;
                    }
                    else
                    {
                        theColor = child.renderer.materials[0].color;
                    }
                }
                child.renderer.materials[0].color = theColor;
                child.renderer.materials[1].color = Color.white;

                if (child.name.StartsWith(PartLight))
                {
                    child.renderer.enabled = false;
                }
            }
            userLight = Type0;
        }
    }

    /// <summary>
    /// Raises the CPU cap by 0.5 per call with no upper limit; resetLevel does not undo it.
    /// </summary>
    public void cpuSpeedUp()
    {
        maxCpuSpeed = maxCpuSpeed + 0.5f;
    }

    /// <summary>
    /// The level starts at the rank of Type4, which is 2.
    /// </summary>
    public void resetLevel()
    {
        level = Array.IndexOf(allTypes, Type4);
    }
}
