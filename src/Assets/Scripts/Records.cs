/*
 * Defines the names of stored game records and reads and updates them through PlayerPrefs2.
 * loadGameRecord seeds defaults for keys that are missing, with descending preset top-five tables
 * for three score series and zero for counters and timers, and resets the two flag keys to 0 on
 * every call. An instance gathers one round's counts and times in public fields, and save merges
 * them into storage: it keeps maxima for best values, inserts the score into the P top-five table
 * and adds counts and durations to running totals. saveInGameTime batches play time in a static
 * accumulator and writes it to the total once it exceeds one second.
 */
using System;
using UnityEngine;
using PlayerPrefs = PlayerPrefs2;


public class Records
{
	/// <summary>
	/// One of the two keys whose writes PlayerPrefs2 also copies to its outgoing file.
	/// </summary>
	public static readonly String LeaderboardOn = "leaderboard_on";

	//achievements on or off
	public static readonly String AchievementOn = "achievement_on";
		
		// ads control
	public static readonly String AdsShow = "show_ads";

	/// <summary>
	/// Set to 1 at the end of every save.
	/// </summary>
	public static readonly String CheckOF = "check_record_to_of";

	// best scores and records
	public static readonly String Sound = "sound";
	public static readonly String FirstGame = "first_time_to_play";
	/// <summary>
	/// Five ranked slots, slot 1 highest; save shifts entries down to insert a score. Here save
	/// fills only the P table, while the C and E tables are only seeded.
	/// </summary>
	public static readonly String BestP1 = "best_score1_p";
	public static readonly String BestP2 = "best_score2_p";
	public static readonly String BestP3 = "best_score3_p";
	public static readonly String BestP4 = "best_score4_p";
	public static readonly String BestP5 = "best_score5_p";
	public static readonly String BestC1 = "best_score1_c";
	public static readonly String BestC2 = "best_score2_c";
	public static readonly String BestC3 = "best_score3_c";
	public static readonly String BestC4 = "best_score4_c";
	public static readonly String BestC5 = "best_score5_c";
	public static readonly String BestE1 = "best_score1_e";
	public static readonly String BestE2 = "best_score2_e";
	public static readonly String BestE3 = "best_score3_e";
	public static readonly String BestE4 = "best_score4_e";
	public static readonly String BestE5 = "best_score5_e";

	/// <summary>
	/// Keeps the largest firstCrashTime any round has reported, stored as a float.
	/// </summary>
	public static readonly String CrashedNone = "never_crash_any_pattern_in_x_sec_in_1_round";
	/// <summary>
	/// Not seeded by loadGameRecord, like TotalNumTransformed and InvincibleCrashed; GetInt gives 0
	/// while it is absent and the first save creates it.
	/// </summary>
	public static readonly String CrashedSelf = "Crach_Same_Angles_number";
	public static readonly String CrashedCircle = "Crash_Circles_number";
	public static readonly String CrashedTrangle = "Crash_Triangles_number";
	public static readonly String CrashedSquare = "Crash_Squares_number";
	public static readonly String CrashedPentagon = "Crash_Pentagons_number";
	public static readonly String CrashedHexagon = "Crash_Hexagons_number";
	public static readonly String CrashedHeptagon = "Crash_Heptagon_number";
	public static readonly String LightOn = "Light_on_time";
	public static readonly String LightOff = "Light_off_time";
	public static readonly String TransformTS = "transform_from_triagnel_to_square";
	public static readonly String TransformSP = "transform_from_square_to_pentagon";
	public static readonly String TransformPH = "transform_from_pentagon_to_hexagon";
	public static readonly String TransformSuper = "transform_to_super_x_time_in_1_round";
	/// <summary>
	/// A single all-time high for the P score, updated by save alongside the P table; the C and E
	/// single values are not touched here.
	/// </summary>
	public static readonly String BestScoreP = "best_score_pattern";
	public static readonly String BestScoreC = "best_score_color";
	public static readonly String BestScoreE = "best_score_evade";
	public static readonly String TotalTimeInGame = "total_in_game_time";
	public static readonly String TotalTimeInPattern = "total_time_in_pattern";
	public static readonly String TotalTimeInColor = "total_time_in_color";
	public static readonly String TotalTimeInEvade = "total_time_in_evade";
	public static readonly String LongestTimeInColor = "longest_time_in_color";
	public static readonly String LongestTimeInEvade = "longest_time_in_evade";
	public static readonly string TotalNumTransformed = "total_times_transformed";
	public static readonly String InvincibleCrashed = "shapes_destroyed_while_invincible";



	/// <summary>
	/// Each default is written only when its key is missing, so existing records survive, but every
	/// SetInt and SetFloat saves the whole file, so a first run rewrites it about forty times.
	/// </summary>
	public static void loadGameRecord ()
	{
		if (!PlayerPrefs.HasKey (Records.FirstGame)) {
			PlayerPrefs.SetInt (Records.FirstGame, 1);
		}
		if (!PlayerPrefs.HasKey (Records.Sound)) {
			PlayerPrefs.SetInt (Records.Sound, 1);
		}
		if (!PlayerPrefs.HasKey (Records.BestP1)) {
			// Seeded in descending order from 1000000 down to 50000, so the table is sorted from
			// the start and a score must exceed 50000 to enter it.
			PlayerPrefs.SetInt (Records.BestP1, 1000000);
		}
		if (!PlayerPrefs.HasKey (Records.BestP2)) {
			PlayerPrefs.SetInt (Records.BestP2, 500000);
		}
		if (!PlayerPrefs.HasKey (Records.BestP3)) {
			PlayerPrefs.SetInt (Records.BestP3, 250000);
		}
		if (!PlayerPrefs.HasKey (Records.BestP4)) {
			PlayerPrefs.SetInt (Records.BestP4, 100000);
		}
		if (!PlayerPrefs.HasKey (Records.BestP5)) {
			PlayerPrefs.SetInt (Records.BestP5, 50000);
		}
		if (!PlayerPrefs.HasKey (Records.BestC1)) {
			PlayerPrefs.SetInt (Records.BestC1, 1000000);
		}
		if (!PlayerPrefs.HasKey (Records.BestC2)) {
			PlayerPrefs.SetInt (Records.BestC2, 500000);
		}
		if (!PlayerPrefs.HasKey (Records.BestC3)) {
			PlayerPrefs.SetInt (Records.BestC3, 250000);
		}
		if (!PlayerPrefs.HasKey (Records.BestC4)) {
			PlayerPrefs.SetInt (Records.BestC4, 100000);
		}
		if (!PlayerPrefs.HasKey (Records.BestC5)) {
			PlayerPrefs.SetInt (Records.BestC5, 50000);
		}
		if (!PlayerPrefs.HasKey (Records.BestE1)) {
			PlayerPrefs.SetInt (Records.BestE1, 1000000);
		}
		if (!PlayerPrefs.HasKey (Records.BestE2)) {
			PlayerPrefs.SetInt (Records.BestE2, 500000);
		}
		if (!PlayerPrefs.HasKey (Records.BestE3)) {
			PlayerPrefs.SetInt (Records.BestE3, 250000);
		}
		if (!PlayerPrefs.HasKey (Records.BestE4)) {
			PlayerPrefs.SetInt (Records.BestE4, 100000);
		}
		if (!PlayerPrefs.HasKey (Records.BestE5)) {
			PlayerPrefs.SetInt (Records.BestE5, 50000);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedNone)) {
			// Seeded through SetFloat because save compares and stores this key as a float.
			PlayerPrefs.SetFloat (Records.CrashedNone, 0);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedCircle)) {
			PlayerPrefs.SetInt (Records.CrashedCircle, 0);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedTrangle)) {
			PlayerPrefs.SetInt (Records.CrashedTrangle, 0);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedSquare)) {
			PlayerPrefs.SetInt (Records.CrashedSquare, 0);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedPentagon)) {
			PlayerPrefs.SetInt (Records.CrashedPentagon, 0);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedHexagon)) {
			PlayerPrefs.SetInt (Records.CrashedHexagon, 0);
		}
		if (!PlayerPrefs.HasKey (Records.CrashedHeptagon)) {
			PlayerPrefs.SetInt (Records.CrashedHeptagon, 0);
		}
		if (!PlayerPrefs.HasKey (Records.LightOn)) {
			PlayerPrefs.SetInt (Records.LightOn, 0);
		}
		if (!PlayerPrefs.HasKey (Records.LightOff)) {
			PlayerPrefs.SetInt (Records.LightOff, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TransformTS)) {
			PlayerPrefs.SetInt (Records.TransformTS, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TransformSP)) {
			PlayerPrefs.SetInt (Records.TransformSP, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TransformPH)) {
			PlayerPrefs.SetInt (Records.TransformPH, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TransformSuper)) {
			PlayerPrefs.SetInt (Records.TransformSuper, 0);
		}

		if (!PlayerPrefs.HasKey (Records.BestScoreP)) {
			PlayerPrefs.SetInt (Records.BestScoreP, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TotalTimeInGame)) {
			PlayerPrefs.SetFloat (Records.TotalTimeInGame, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TotalTimeInPattern)) {
			PlayerPrefs.SetFloat (Records.TotalTimeInPattern, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TotalTimeInColor)) {
			PlayerPrefs.SetFloat (Records.TotalTimeInColor, 0);
		}
		if (!PlayerPrefs.HasKey (Records.TotalTimeInEvade)) {
			PlayerPrefs.SetFloat (Records.TotalTimeInEvade, 0);
		}
		if (!PlayerPrefs.HasKey (Records.LongestTimeInColor)) {
			PlayerPrefs.SetFloat (Records.LongestTimeInColor, 0);
		}
		if (!PlayerPrefs.HasKey (Records.LongestTimeInEvade)) {
			PlayerPrefs.SetFloat (Records.LongestTimeInEvade, 0);
		}
		// These two flags are reset on every call, not only when missing, and since they are flag
		// keys each reset also writes the outgoing file.
		PlayerPrefs.SetInt (Records.LeaderboardOn, 0);
		PlayerPrefs.SetInt (Records.AchievementOn, 0);

		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Per-round values, filled in by the caller before save merges them into storage.
	/// </summary>
	public int score;
	public int crashedPattern;
	public int invincibleScore;
	public int invincibleCrashed;
	public float firstCrashTime;
	public float timePattern;
	public float timeColor;
	public float timeEvade;
	public int crashSelf;
	public int crashCircle;
	public int crashTrangle;
	public int crashSquare;
	public int crashPentagon;
	public int crashHexagon;
	public int crashHeptagon;
	public int lightOn;
	public int lightOff;
	public int transformTS;
	public int transformSP;
	public int transformPH;
	public int transformSuper;
	/// <summary>
	/// Static, so one accumulator is shared across all instances and calls.
	/// </summary>
	public static float dt=0;

	/// <summary>
	/// Example: calls with 0.4, 0.4 and 0.4 leave dt at 0.4, 0.8 and then 1.2, which passes the
	/// strict check, so 1.2 is added to the total and dt resets. A remainder of one second or less
	/// is held until later calls push it past the threshold.
	/// </summary>
	public static void saveInGameTime(float intime) {
		
		dt += intime;
		if(dt>1) {
			PlayerPrefs.SetFloat(Records.TotalTimeInGame, PlayerPrefs.GetFloat(Records.TotalTimeInGame)+dt);
			dt = 0;
		}
	}
	
	public bool save(){
		// Nothing below changes this, so save returns true.
		bool save = true;
		if (score > PlayerPrefs.GetInt(Records.BestScoreP)) {
			PlayerPrefs.SetInt(Records.BestScoreP, score);
		}
		
		// Example with slots 1000000, 500000, 250000, 100000, 50000 and score 300000: the first
		// match is i = 2, so j runs 4 then 3, copying slot 4 into slot 5 and slot 3 into slot 4,
		// and slot 3 takes the score, giving 1000000, 500000, 300000, 250000, 100000. The old
		// lowest value drops out.
		String[] bestPs = {Records.BestP1,Records.BestP2,Records.BestP3,Records.BestP4,Records.BestP5};
		for (int i=0;i<bestPs.Length;i++) {
			// Strict comparison: a score equal to a slot is not placed above it, and break makes
			// the insertion happen at most once.
			if (score > PlayerPrefs.GetInt(bestPs[i])) {
				for (int j=bestPs.Length-1;j>=i+1;j--) {
					PlayerPrefs.SetInt(bestPs[j], PlayerPrefs.GetInt(bestPs[j-1]));
				}
				PlayerPrefs.SetInt (bestPs[i], score);
				break;
			}
		}
		
		// Keeps the maximum over rounds rather than a sum.
		if (firstCrashTime > PlayerPrefs.GetFloat(Records.CrashedNone)) {
			PlayerPrefs.SetFloat(Records.CrashedNone, firstCrashTime);
		}
		
		// These counters add the round's counts to the running totals, so calling save twice for
		// one round counts it twice.
		PlayerPrefs.SetInt(Records.CrashedSelf, PlayerPrefs.GetInt(Records.CrashedSelf)+crashSelf);
		PlayerPrefs.SetInt(Records.CrashedCircle, PlayerPrefs.GetInt(Records.CrashedCircle)+crashCircle);
		PlayerPrefs.SetInt(Records.CrashedTrangle, PlayerPrefs.GetInt(Records.CrashedTrangle)+crashTrangle);
		PlayerPrefs.SetInt(Records.CrashedSquare, PlayerPrefs.GetInt(Records.CrashedSquare)+crashSquare);
		PlayerPrefs.SetInt(Records.CrashedPentagon, PlayerPrefs.GetInt(Records.CrashedPentagon)+crashPentagon);
		PlayerPrefs.SetInt(Records.CrashedHexagon, PlayerPrefs.GetInt(Records.CrashedHexagon)+crashHexagon);
		PlayerPrefs.SetInt(Records.CrashedHeptagon, PlayerPrefs.GetInt(Records.CrashedHeptagon)+crashHeptagon);
		PlayerPrefs.SetInt(Records.LightOff, PlayerPrefs.GetInt(Records.LightOff)+lightOff);
		PlayerPrefs.SetInt(Records.LightOn, PlayerPrefs.GetInt(Records.LightOn)+lightOn);
		PlayerPrefs.SetInt(Records.TransformTS, PlayerPrefs.GetInt(Records.TransformTS)+transformTS);
		PlayerPrefs.SetInt(Records.TransformSP, PlayerPrefs.GetInt(Records.TransformSP)+transformSP);
		PlayerPrefs.SetInt(Records.TransformPH, PlayerPrefs.GetInt(Records.TransformPH)+transformPH);
		PlayerPrefs.SetInt(Records.TransformSuper, PlayerPrefs.GetInt(Records.TransformSuper)+transformSuper);
		// The total adds the sum of all four transform counters for the round.
		PlayerPrefs.SetInt(Records.TotalNumTransformed, PlayerPrefs.GetInt(Records.TotalNumTransformed)+transformTS+transformSP+transformPH+transformSuper);
		PlayerPrefs.SetInt(Records.InvincibleCrashed, PlayerPrefs.GetInt(Records.InvincibleCrashed)+invincibleCrashed);
		
		// The longest times keep the maximum, while the totals below add the round's durations.
		if (timeEvade > PlayerPrefs.GetFloat(Records.LongestTimeInEvade)) {
			PlayerPrefs.SetFloat (Records.LongestTimeInEvade, timeEvade);
		}
		if (timeColor > PlayerPrefs.GetFloat(Records.LongestTimeInColor)) {
			PlayerPrefs.SetFloat (Records.LongestTimeInColor, timeColor);
		}
		PlayerPrefs.SetFloat(Records.TotalTimeInPattern, PlayerPrefs.GetFloat(Records.TotalTimeInPattern)+timePattern);
		PlayerPrefs.SetFloat(Records.TotalTimeInColor, PlayerPrefs.GetFloat(Records.TotalTimeInColor)+timeColor);
		PlayerPrefs.SetFloat(Records.TotalTimeInEvade, PlayerPrefs.GetFloat(Records.TotalTimeInEvade)+timeEvade);



		PlayerPrefs.SetInt (Records.CheckOF, 1);
		// Every set above has already saved the file; this is one more full write.
		PlayerPrefs.Save ();

		return save;
	}

}
