/*
 * Turns a press, drag and release on the screen into a drawn line, the rope, over a collider
 * tagged create_rope_collider. It reads touch input on devices and the mouse in the editor. A
 * press that raycasts onto that collider sets mouse_held_down and places the rope, the helper cube
 * and the start and end markers at the hit point. Each drag moves the helper cube and stretches
 * the rope toward it. On the first jump, release checks the rope's pitch and either starts the
 * jump through gameplay or clears the line. game_gui switches controls_active off and on around
 * pauses and dialogs to gate all of this.
 */
using UnityEngine;

public class controls : MonoBehaviour {
	
	gameplay gameplay_script;
	
	GameObject gui_object;
	game_gui game_gui_script;
	sounds sounds_script;
	character_script characterScript;
	
	
	public bool controls_active = true;
	custom_functions custom_functions_script;
	public bool mouse_held_down = false;
	/// <summary>
	/// Bit mask that selects only physics layer 12, so every raycast in this class ignores
	/// colliders on other layers.
	/// </summary>
	public int layerMask = 1 << 12;
	
	
	Touch touch;
	
	
	public GameObject character;
	public Transform rope_helper_cube;
	public Transform rope;
	
	public Transform rope_start_point;
	public Transform rope_end_point;
	
	public float rope_length;
	
	Ray ray;
	RaycastHit hit;
	
	void Start () {
		gameplay_script = GetComponent<gameplay>();
		gui_object = GameObject.Find("3_GUI");
		game_gui_script = gui_object.GetComponent<game_gui>();
		sounds_script = GetComponent<sounds>();
	}
	
	void Update () {

		if (controls_active == true) {
			if (Input.touchCount>0) {
				// Only the first touch is read, so any other fingers on the screen are ignored.
				touch = Input.touches[0];
				if (touch.phase == TouchPhase.Began) {
					finger_touched_screen ();	
				}
				if (touch.phase == TouchPhase.Moved)
				{
					// Moves and lifts count only after a press has landed on the rope collider,
					// because that is the only place mouse_held_down is set true.
					if (mouse_held_down == true) {
						finger_moved(touch.position);
					}
				}
				if (touch.phase == TouchPhase.Ended)
				{
					if (mouse_held_down == true) {
						finger_lifted();
					}
				}
				
			}
			// In the editor the mouse drives the same three steps, so the game can be played
			// without a touch screen.
			if (Application.isEditor) {
				if (Input.GetMouseButtonDown(0)  && (mouse_held_down == false))
				{
					finger_touched_screen ();
				}
				// This runs every frame while the button is held, whether or not the mouse moved,
				// so the rope keeps tracking the cursor.
				if (mouse_held_down == true && rope_helper_cube.gameObject.activeInHierarchy)
				{
					finger_moved(Input.mousePosition);
				}
				if (Input.GetMouseButtonUp(0)  && (mouse_held_down == true))
				{
					finger_lifted ();
				}
			}
		}
	}
		
	void finger_touched_screen () {
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		// Rays reach 60 units. A press that misses, or hits something on layer 12 without the tag,
		// leaves mouse_held_down false, so the drag and release that follow are ignored.
		if (Physics.Raycast(ray, out hit, 60, layerMask)) {
			if (hit.collider.tag == "create_rope_collider") {
				mouse_held_down = true;
				game_gui_script.text_game_name.SetActive(false);
				game_gui_script.homescreen.SetActive(false);
				game_gui_script.score_textmesh.SetActive(true);
				game_gui_script.score_textmesh.transform.GetChild(0).gameObject.SetActive(true);
				
				rope_helper_cube.gameObject.SetActive(true);
				rope_helper_cube.position = hit.point;
				
				rope.gameObject.SetActive(true);
				rope.position = hit.point;
				// The rope's z scale holds its length. Starting it at zero keeps the rope
				// invisible until the first drag.
				rope.localScale = new Vector3(0,1,1);
				rope.LookAt(rope_helper_cube);
				
				rope_start_point.gameObject.SetActive(true);
				rope_start_point.position = hit.point;
				rope_start_point.Translate(0,0,-0.2f);
				
				rope_end_point.gameObject.SetActive(true);
				rope_end_point.position = hit.point;
				rope_length = 0;
				rope.localScale = new Vector3(1,1,rope_length);
				gameplay_script.game_gui_script.text_draw_a_line.SetActive(false);
			}
		}
	}
	
	void finger_moved (Vector3 finger_position) {
		ray = Camera.main.ScreenPointToRay(finger_position);
		
			if (Physics.Raycast(ray, out hit, 60, layerMask)) {
				rope_helper_cube.position = hit.point;
				// Length is the distance from the rope origin to the cursor hit divided by 2.5.
				// For example, 5 units gives 2.0, which is accepted; 6 units gives 2.4, which is
				// over the 2.3 cap, so the rope and end marker keep their last accepted state
				// while the helper cube still follows the cursor.
				rope_length = (Vector3.Distance(rope.position,rope_helper_cube.position))/2.5f;
					if (rope_length < 2.3f) {
						rope_end_point.position = hit.point;
						rope_end_point.Translate(0,0,-0.1f);
						rope.LookAt(rope_helper_cube);
						rope.localScale = new Vector3(1,1,rope_length);
					}
			}
	}
	
	void finger_lifted () {

		// Pitch is checked only before the first jump. Later releases just clear the held flag.
		if (gameplay_script.character_jumping_first_time == true) {
			// Euler x lies in 0 to 360, so this accepts a pitch within 30° up (330 to 360) or 30°
			// down (0 to 30) of flat. Anything steeper resets the line.
			if ((rope.localEulerAngles.x >= 0 && rope.localEulerAngles.x <= 30) || (rope.localEulerAngles.x >= 330 && rope.localEulerAngles.x <= 360)) {
				gameplay_script.character_first_jump();
			} else {
				rope.gameObject.SetActive(false);
				rope_end_point.gameObject.SetActive(false);
				rope_start_point.gameObject.SetActive(false);
				game_gui_script.text_draw_a_line.SetActive(true);
				game_gui_script.homescreen.SetActive(true);
				game_gui_script.show_mini_notification(2,"Please Draw A Straight Line");
			}
		}
		// Cleared in both branches, so the next press must hit the rope collider again.
		mouse_held_down = false;
	}
		
}
