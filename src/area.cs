/*
 * Unity component that only stores two public float lengths; it has no behaviour of its own.
 */
using UnityEngine;

public class area : MonoBehaviour {
	
	public float total_area_length;
	public float loopable_area_length;
}
