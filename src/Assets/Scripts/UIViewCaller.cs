/*
 * Declares a MonoBehaviour with a static viewAdded flag, initially false.
 */
using UnityEngine;
using System;

public class UIViewCaller : MonoBehaviour
{
	public static bool viewAdded = false;
	
	public static void addViewController (String stringView)
	{
	}
	static UIViewCaller ()
	{
	}

}
