/*
 * Stores the chosen language as an integer index (0–8) through the PlayerPrefs2 alias and exposes
 * it as a short code such as "en". currentLanguage reads and caches the code once. changeLanguage
 * updates both the cache and the stored index.
 */
using UnityEngine;
using PlayerPrefs = PlayerPrefs2;

public class Language {
	public static string KEY_LANGUAGE = "language_key";
	
	public static string LANG_EN = "en";
	public static string LANG_FR = "fr";
	public static string LANG_IT = "it";
	public static string LANG_GE = "ge";
	public static string LANG_SP = "sp";
	public static string LANG_JA = "ja";
	public static string LANG_KO = "ko";
	public static string LANG_TC = "tc";
	public static string LANG_SC = "sc";

	/// <summary>
	/// Null until the first currentLanguage call, which then reuses it, so the stored index is read
	/// only once.
	/// </summary>
	private static string language;
    public static string currentLanguage() {
        if (language == null) {
	        if (!PlayerPrefs.HasKey(KEY_LANGUAGE)) {
				PlayerPrefs.SetInt(KEY_LANGUAGE, 0);
				PlayerPrefs.Save();
			}
			
			int index = PlayerPrefs.GetInt(KEY_LANGUAGE);
			switch (index) {
			case 0:
				language = LANG_EN; break;
			case 1:
				language = LANG_FR; break;
			case 2:
				language = LANG_IT; break;
			case 3:
				language = LANG_GE; break;
			case 4:
				language = LANG_SP; break;
			case 5:
				language = LANG_JA; break;
			case 6:
				language = LANG_KO; break;
			case 7:
				language = LANG_TC; break;
			case 8:
				language = LANG_SC; break;
			// A stored index outside 0–8 falls back to English, so a stored 9 gives "en".
			default:
				language = LANG_EN; break;
			}
		}
		return language; 
    }
    
    /// <summary>
    /// The index order must match currentLanguage's switch. An unrecognised code leaves the index
    /// at -1, so nothing is cached or saved.
    /// </summary>
    public static void changeLanguage(string inLanguage) {
		int index = -1;
		if (inLanguage.Equals(LANG_EN)) {
			index = 0;
		} else if (inLanguage.Equals(LANG_FR)) {
			index = 1;
		} else if (inLanguage.Equals(LANG_IT)) {
			index = 2;
		} else if (inLanguage.Equals(LANG_GE)) {
			index = 3;
		} else if (inLanguage.Equals(LANG_SP)) {
			index = 4;
		} else if (inLanguage.Equals(LANG_JA)) {
			index = 5;
		} else if (inLanguage.Equals(LANG_KO)) {
			index = 6;
		} else if (inLanguage.Equals(LANG_TC)) {
			index = 7;
		} else if (inLanguage.Equals(LANG_SC)) {
			index = 8;
		}
		
		if (index >= 0) {
			language = inLanguage;
			PlayerPrefs.SetInt(KEY_LANGUAGE, index);
			PlayerPrefs.Save();
		}
	}
}
