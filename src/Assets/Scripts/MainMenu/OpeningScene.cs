/*
 * Fades a full-screen white texture and a second texture, drawn at half its GUI-resized size, in
 * over guiFadeTime seconds. It holds them fully visible for guiWait seconds, fades them out the
 * same way and then loads the MainMenu scene. All timing runs in OnGUI with Tools.guiDeltaTime,
 * and one shared alpha reaches both textures through GUI.color.
 */
using UnityEngine;

public class OpeningScene : MonoBehaviour {

    private const float guiFadeTime = 2.0f, guiWait = 2.0f;

    private bool guiShow = true;
    private float guiAlpha, waited;


	// Use this for initialization
	void Start () {
        guiAlpha = 0;
        waited = 0;
        guiShow = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        if (guiShow)
        {
            guiAlpha += (1.0f / guiFadeTime) * Tools.guiDeltaTime();

            if (guiAlpha > 1.0f)
                guiAlpha = 1.0f;
        }
        else
        {
            guiAlpha -= (1.0f / guiFadeTime) * Tools.guiDeltaTime();

            if (guiAlpha < 0.0f)
                guiAlpha = 0.0f;
        }

        Color temp = GUI.color;

        // waited grows only while fully visible; once it passes guiWait, guiShow flips and the
        // fade-out starts, and reaching zero alpha then loads the menu.
        if (guiAlpha >= 1.0f)
        {
            waited = waited + Tools.guiDeltaTime();
        }
        else if (guiAlpha <= 0.0f && !guiShow)
        {
            Application.LoadLevel("MainMenu");
        }

        if (waited > guiWait)
        {
            guiShow = false;
        }

        Color guiColor = temp;
        guiColor.a = guiAlpha;
        GUI.color = guiColor;

        Texture2D picTexture = Resources.Load("Textures/white") as Texture2D;

        Vector2 guiSize = Tools.screenSize();
        Vector2 guiPos = Tools.guiReposition(new Vector2(0.5f, 0.5f));

        GUI.DrawTexture(new Rect(guiPos.x - guiSize.x / 2, guiPos.y - guiSize.y / 2, guiSize.x, guiSize.y), picTexture);

        picTexture = Resources.Load("Textures/HOTPOT-GAMES") as Texture2D;

        guiSize = Tools.guiResize(new Vector2(picTexture.width, picTexture.height));
        guiSize.Scale(new Vector2(0.5f, 0.5f));
        guiPos = Tools.guiReposition(new Vector2(0.5f, 0.5f));

        

        GUI.DrawTexture(new Rect(guiPos.x - guiSize.x / 2, guiPos.y - guiSize.y / 2, guiSize.x, guiSize.y), picTexture);
    }
}
