/*
 * Bundles one touch with a list of colliders and a moved flag.
 */
using UnityEngine;
using System.Collections;

public class Finger {
	public Touch touch;
	public ArrayList colliders = new ArrayList();
	public bool moved;
}
