/*
 * Static helpers for immediate-mode GUI code: bounded random integers, frame time inside OnGUI,
 * screen and virtual sizes, scaling of values laid out for 1024x768, digit textures cut from two
 * sprite sheets, and a fixed color palette. The sheets, the digit cache and the palette are built
 * on first use and kept in static fields for later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Tools {

	public enum textColor {
        red = 0,
        blue = 1
    }

    private static Texture2D numberRed, numberBlue;
    /// <summary>
    /// Maps each textColor to an inner table from character to its cut-out texture.
    /// </summary>
    private static IDictionary numbers;
    private static Color[] allcolors;

    // element edge of a shape is twice this, its height half of it
    public const float size = 20f;

    /// <summary>
    /// Range gives 0 to 9999, and the modulo maps that to 0 to maxWithout - 1; for example
    /// maxWithout 3 and a roll of 9998 give 2. maxWithout must be positive, since zero throws a
    /// divide-by-zero exception.
    /// </summary>
    public static int random (int maxWithout) {

        int rand = UnityEngine.Random.Range(0, 10000);
        int output = rand % maxWithout;

        return output;
    }

	// OnGUI runs once for each GUI event, so a frame's time counts in its repaint alone
	public static float guiDeltaTime ()
	{
		return Event.current.type == EventType.Repaint ? Time.deltaTime : 0;
	}

	public static Vector2 gameSize ()
	{
		// With padding at 0 the result equals monitorSize.
		float padding = 0f;
		Vector2 wholeSize = monitorSize ();
		Vector2 gameSize = new Vector2 (wholeSize.x, wholeSize.y - padding / 3);
		return gameSize;
	}

	public static Vector2 monitorSize ()
	{
		// The virtual height is fixed at 320 and the width follows the aspect ratio, so a
		// 1920x1080 screen gives about 568.9 by 320.
		float height = 320;
		float width = Screen.width / (float)Screen.height * height;
		
		Vector2 size = new Vector2 (width, height);
		return size;
	}

	public static Vector2 screenSize ()
	{
		float height = Screen.height;
		// Since height is Screen.height, this width is Screen.width up to float rounding.
		float width = Screen.width / (float)Screen.height * height;
		
		Vector2 size = new Vector2 (width, height);
		return size;
	}

	public static Vector2 guiResize (Vector2 size)
	{
		Vector2 originSize = new Vector2 (1024, 768);
		Vector2 monitor = screenSize ();
		
		Vector2 whRatio = new Vector2 (size.x / originSize.x, size.y / originSize.y);
		// Both axes end up scaled by monitor.y / 768, so shapes keep their proportions whatever
		// the aspect; on a 2048x1536 screen a 100x50 size becomes 200x100 before the 1.3 factor.
		float ratio = originSize.x / originSize.y * monitor.y / monitor.x;
		
		Vector2 resize = new Vector2(monitor.x * whRatio.x * ratio, monitor.y * whRatio.y);
		resize.Scale(new Vector2(1.3f, 1.3f));
		return resize;
	}

	public static Vector2 guiReposition (Vector2 position)
	{
		Vector2 size = screenSize ();
		
		// Positions are fractions of the screen, so (0.5, 0.5) maps to the center.
		Vector2 reposition = new Vector2 (size.x * position.x, size.y * position.y);
		return reposition;
	}
	#region Game numbers

	public static Texture2D numberTexture (char inchar, textColor incolor)
	{
		if (numberRed == null) {
			numberRed = Resources.Load ("Textures/Text/number_red") as Texture2D;
		}
		if (numberBlue == null) {
			numberBlue  = Resources.Load ("Textures/Text/number_blue") as Texture2D;
		}
		if (numbers == null) {
			IDictionary numRed = new Hashtable ();
			IDictionary numBlue = new Hashtable ();
			numbers = new Hashtable ();
			numbers.Add (textColor.red, numRed);
			numbers.Add(textColor.blue, numBlue);
		}
		
		Texture2D tex = null;
		Texture2D srcTexture = null;
		float xPos = 0;
		Vector2 size = new Vector2 (30, 66);
		
		// A Hashtable indexer returns null for an absent key, so the first request for a character
		// falls into the build step.
		tex = (numbers [incolor] as IDictionary) [inchar] as Texture2D;

		if (tex == null) {
			switch (inchar) {
			case '1':
				xPos = 14;
				break;
			case '2':
				xPos = 43;
				break;
			case '3':
				xPos = 71;
				break;
			case '4':
				xPos = 100;
				break;
			case '5':
				xPos = 128;
				break;
			case '6':
				xPos = 155;
				break;
			case '7':
				xPos = 184;
				break;
			case '8':
				xPos = 211;
				break;
			case '9':
				xPos = 239;
				break;
			case '0':
				xPos = 267;
				break;
			case '.':
				xPos = 322;
				break;
			case '+' :
			case '-' :
				xPos = 296;
				break;
			case ',' :
				xPos = 345;
				break;
			case ':' :
				xPos = 366;
				break;
			case 'x' :
			case 'X' :
				xPos = 393;
				break;
			default :
				xPos = -1;
				break;
			}

			switch (incolor) {
			case textColor.red :
				srcTexture = numberRed;
				xPos += 4;
				break;
			case textColor.blue :
				srcTexture = numberBlue;
				xPos += 4;
				break;
			}
			
			if (xPos >= 0) {
				
				// Builds a 30x66 texture from the block at that x offset and row 0 of the sheet;
				// GetPixels needs the sheet imported as readable, and Apply uploads the pixels.
				tex = new Texture2D ((int)Math.Round(size.x), (int)Math.Round(size.y), TextureFormat.RGBA32, false);
				tex.SetPixels (srcTexture.GetPixels ((int)Math.Round(xPos), 0, (int)Math.Round(size.x), (int)Math.Round(size.y)));
				tex.Apply ();
			}
			
			(numbers [incolor] as IDictionary) [inchar] = tex;
		}
		
		return tex;
	}
	#endregion

	public static Color[] colors ()
	{
		// Seven colors built once; the same array is returned on every call, so a change made by
		// any caller is seen by all.
		if (allcolors == null) {
			allcolors = new Color[] {
				new Color(0, 1, 1, 1), new Color(1, 0, 0, 1), new Color(15f/255, 1, 174f/255, 1), new Color(137f/255, 51f/255, 0, 1), new Color(1, 8f/255, 229f/255, 1), new Color(25f/255, 1, 1f/225, 1), new Color(1, 222f/255, 0, 1)
			};
		}
		return allcolors;
	}

}
