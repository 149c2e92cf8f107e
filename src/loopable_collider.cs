/*
 * Per-tile data: active area and partner tile, set by arrange_loopable_objects.
 */
using UnityEngine;

public class loopable_collider : MonoBehaviour
{
	public int active_area;

	public bool papa_collider;

	public string type;

	public Transform partner_loopable_object;
}
