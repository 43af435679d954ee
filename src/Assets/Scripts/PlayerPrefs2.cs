/*
 * Keeps key-value records as child elements of one XML root element in a file under the persistent
 * data path, with int, float and string getters and setters, a key check and deletion. Every
 * public method first calls loadFile, which reads the file once into a static XmlDocument and
 * then, whenever a separate incoming file exists, replaces the document with it, saves it to the
 * main path and deletes it. Each write saves the whole document to the main file, and writes to
 * the two Records flag keys also save it to a second, outgoing file. Getters return 0, 0f or null
 * for a missing key.
 */
using UnityEngine;
using System;
using System.Xml;

public class PlayerPrefs2
	{

	/// <summary>
	/// Shared by every method; stays null until the first loadFile call and is then reused for the
	/// rest of the session.
	/// </summary>
	private static XmlDocument xmlfile;
	private static String path = Application.persistentDataPath + "/saveData.xml";
	private static String pathAtoU = Application.persistentDataPath + "/saveDataAtoU.xml";
	private static String pathUtoA = Application.persistentDataPath + "/saveDataUtoA.xml";
	private static String rootNodeName = "data";

	static XmlDocument loadFile ()
	{
		if (xmlfile == null) {
			xmlfile = new XmlDocument ();
			// Stops the document from resolving external resources while it loads.
			xmlfile.XmlResolver = null;
			// データファイルがない場合はxmlヘッダのみ持つファイルを作成する
			if (!System.IO.File.Exists (path)) {  
				XmlTextWriter xmlWriter = new XmlTextWriter (path, System.Text.Encoding.UTF8);
				xmlWriter.Formatting = Formatting.Indented;  
				xmlWriter.WriteProcessingInstruction ("xml", "version='1.0' encoding='UTF-8'");  
				xmlWriter.WriteStartElement (rootNodeName);  
				xmlWriter.Close ();  
			}

			xmlfile.Load (path);
		}
		// This check runs on every call, not only on the first load, so an incoming file that
		// appears at any time replaces the whole cached document at the next access.
		if (System.IO.File.Exists (pathAtoU)) {
			xmlfile.Load (pathAtoU);
			xmlfile.Save (path);
			System.IO.File.Delete (pathAtoU);
		}

		return xmlfile;
	}

	public static void SetInt (string inKey, int inValue)
	{
		XmlDocument xmlfile = loadFile ();
		// The key is joined into an XPath path, so it must be a plain element name;
		// SelectSingleNode returns the first matching element.
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			node.InnerText = inValue.ToString ();
		} else {
			XmlNode root = xmlfile.SelectSingleNode (rootNodeName);
			// CreateElement needs the key to be a valid XML name, or it throws.
			XmlElement element = xmlfile.CreateElement (inKey);
			element.InnerText = inValue.ToString ();
			root.AppendChild (element);
		}
		// The entire document is rewritten on every set, so a run of N sets costs N full file
		// writes.
		xmlfile.Save (path);
		// Only these two keys also update the outgoing file; other keys reach it only when it is
		// next saved after one of them.
		if (inKey.Equals (Records.AchievementOn) || inKey.Equals (Records.LeaderboardOn))
			xmlfile.Save (pathUtoA);
	}

	public static int GetInt (string inKey)
	{
		XmlDocument xmlfile = loadFile ();
		int value = 0;
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			// TryParse leaves value at 0 on failure, so a missing key and unparsable text both
			// give 0.
			int.TryParse (node.InnerText, out value);
		}

		return value;
	}

	public static void SetFloat (string inKey, float inValue)
	{
		XmlDocument xmlfile = loadFile ();
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			node.InnerText = inValue.ToString ();
		} else {
			XmlNode root = xmlfile.SelectSingleNode (rootNodeName);
			XmlElement element = xmlfile.CreateElement (inKey);
			element.InnerText = inValue.ToString ();
			root.AppendChild (element);
		}
		xmlfile.Save (path);
		if (inKey.Equals (Records.AchievementOn) || inKey.Equals (Records.LeaderboardOn))
			xmlfile.Save (pathUtoA);
	}

	public static float GetFloat (string inKey)
	{
		XmlDocument xmlfile = loadFile ();
		float value = 0f;
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			// ToString and TryParse both use the current culture, so the decimal separator stored
			// depends on the device locale.
			float.TryParse (node.InnerText, out value);
		}

		return value;
	}

	public static void SetString (string inKey, string inValue)
	{
		XmlDocument xmlfile = loadFile ();
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			node.InnerText = inValue.ToString ();
		} else {
			XmlNode root = xmlfile.SelectSingleNode (rootNodeName);
			XmlElement element = xmlfile.CreateElement (inKey);
			element.InnerText = inValue;
			root.AppendChild (element);
		}
		xmlfile.Save (path);
		if (inKey.Equals (Records.AchievementOn) || inKey.Equals (Records.LeaderboardOn))
			xmlfile.Save (pathUtoA);
	}

	public static string GetString (string inKey)
	{
		XmlDocument xmlfile = loadFile ();
		// A missing key gives null, while an element that exists but is empty gives an empty
		// string.
		string value = null;
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			value = node.InnerText;
		}

		return value;
	}
	public static bool HasKey(string inKey)
	{
		XmlDocument xmlfile = loadFile ();
		bool value = false;
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			value = true;
		}

		return value;
	}
	public static void DeleteKey (string inKey)
	{
		XmlDocument xmlfile = loadFile ();
		XmlNode node = xmlfile.SelectSingleNode (rootNodeName + "/" + inKey);
		if (node != null) {
			XmlNode root = xmlfile.SelectSingleNode (rootNodeName);
			root.RemoveChild (node);
		}
		xmlfile.Save (path);
		if (inKey.Equals (Records.AchievementOn) || inKey.Equals (Records.LeaderboardOn))
			xmlfile.Save (pathUtoA);
	}

	public static void DeleteAll ()
	{
		XmlDocument xmlfile = loadFile ();
		XmlNode root = xmlfile.SelectSingleNode (rootNodeName);
		// RemoveAll on the root drops its children and attributes but keeps the root element
		// itself, so later lookups and appends under it still work.
		root.RemoveAll ();
		xmlfile.Save (path);
		// Unlike the other writes, this always updates the outgoing file as well.
		xmlfile.Save (pathUtoA);
	}

	public static void Save ()
	{
		XmlDocument xmlfile = loadFile ();
		// Setters have already saved, so this only rewrites the current state once more.
		xmlfile.Save (path);
	}
}
