/*
 * Loads audio clips from Resources paths the first time each is requested and caches each one in
 * its own static field, so later calls return the same clip without loading again. No clip loads
 * until its accessor is called. When Resources.Load finds nothing, or the asset is not an
 * AudioClip so the as cast yields null, the field stays null and the next call tries the load
 * again.
 */
using UnityEngine;


public class Sounds
{
	/// <summary>
	/// Static fields keep the loaded clips for as long as the app runs and share them among all
	/// callers.
	/// </summary>
	private static AudioClip buttonClip;
	private static AudioClip time10sClip;
	private static AudioClip explosionClip;
	private static AudioClip iExplosionClip;
	private static AudioClip readyClip;
	private static AudioClip readyGoClip;
	private static AudioClip timeoverClip;
	private static AudioClip bgmClip;
	private static AudioClip bgm2Clip;
	private static AudioClip bgm3Clip;
	private static AudioClip bgmInvicibleClip;

	public static AudioClip bgm() {
		if (bgmClip == null) {
			// Resources paths are relative to a Resources folder and carry no file extension.
			bgmClip = Resources.Load ("Sounds/BGM/Technology Jam 2") as AudioClip;
		}
		return bgmClip;
	}
	public static AudioClip bgm2() {
		if (bgm2Clip == null) {
			bgm2Clip = Resources.Load ("Sounds/BGM/Technology Jam 2_Fast") as AudioClip;
		}
		return bgm2Clip;
	}
	public static AudioClip bgm3() {
		if (bgm3Clip == null) {
			bgm3Clip = Resources.Load ("Sounds/BGM/Technology Jam 2_Fast 2") as AudioClip;
		}
		return bgm3Clip;
	}
	public static AudioClip bgmInvincible() {
		if (bgmInvicibleClip == null) {
			bgmInvicibleClip = Resources.Load ("Sounds/SFX/invincible/invincible") as AudioClip;
		}
		return bgmInvicibleClip;
	}

	public static AudioClip time10s ()
	{
		if (time10sClip == null) {
			time10sClip = Resources.Load ("Sounds/SFX/10 seconds left/10_sec_left_loop") as AudioClip;
		}
		return time10sClip;
	}

	public static AudioClip button() {
		if (buttonClip == null) {
			buttonClip = Resources.Load("Sounds/SFX/button/button") as AudioClip;
		}
		return buttonClip;
	}
	public static AudioClip explosion() {
		if (explosionClip == null) {
			explosionClip = Resources.Load("Sounds/SFX/explosion/explosion") as AudioClip;
		}

		return explosionClip;
	}
	public static AudioClip invincibleExplosion() {
		// Same lazy check as the other accessors, written without braces.
		if (iExplosionClip == null)
			iExplosionClip = Resources.Load("Sounds/SFX/invincible explosion/invincible_explosion") as AudioClip;
		return iExplosionClip;
	}
	public static AudioClip ready ()
	{
		if (readyClip == null) {
			readyClip = Resources.Load ("Sounds/SFX/start/count") as AudioClip;
		}
		return readyClip;
	}
	public static AudioClip readyGo ()
	{
		if (readyGoClip == null) {
			readyGoClip = Resources.Load ("Sounds/SFX/start/go") as AudioClip;
		}
		return readyGoClip;
	}
	public static AudioClip timeover ()
	{
		if (timeoverClip == null) {
			timeoverClip = Resources.Load ("Sounds/SFX/timeover/timeover") as AudioClip;
		}
		return timeoverClip;
	}
}
