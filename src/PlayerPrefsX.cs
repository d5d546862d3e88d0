/*
 * Stores booleans in PlayerPrefs as floats 1 or 0. The one-argument GetBool reads a missing key as
 * false; the two-argument form returns the given default instead.
 */
using UnityEngine;

public static class PlayerPrefsX {
	public static void SetBool(string name, bool booleanValue) {
		PlayerPrefs.SetFloat (name, booleanValue ? 1 : 0);
	}
	
	public static bool GetBool(string name) {
		return PlayerPrefs.GetFloat (name) == 1 ? true : false;
	}
    
	public static bool GetBool(string name, bool defaultValue) {
		if(PlayerPrefs.HasKey(name)) {
			return GetBool (name);
		}
		return defaultValue;
	}
}
