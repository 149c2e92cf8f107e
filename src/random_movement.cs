/*
 * Moves an enemy left and right across the screen. Each enable restores the saved start position,
 * sets speed from the gameplay score and, when width is at most 9, starts
 * sideways_movement_coroutine. That loop moves the object along world x while animated is set, no
 * blade power-up runs and the gameplay allows enemy movement. At the x limits it restarts
 * switch_direction, which flips direction and facing at once and then again every 8 to 11 seconds;
 * direction_can_be_switched gives a 1.2 second cooldown between edge flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class random_movement : MonoBehaviour
{
    private GameObject gameplay_object;
    private gameplay gameplay_script;

    public string type;

    public bool animated;

	//variables for left right movement
	private bool direction_can_be_switched;
    private int direction;//0 for standing still, 1 for right movement, -1 for left movement
    private Transform self_transform;
    private float moving_left_right_speed;
    private int rand;
	/// <summary>
	/// Captured on the first enable only, so later enables return to the same local spot.
	/// </summary>
	private float original_x_position;
	private float original_y_position;
	public float width;


    void OnEnable()
    {

		if(gameplay_object == null)
		{
            gameplay_object = GameObject.Find("1_GamePlay_object");
			gameplay_script = gameplay_object.GetComponent<gameplay>();
			self_transform = this.transform;
			original_x_position = this.transform.localPosition.x;
			original_y_position = this.transform.localPosition.y;

			if(width == 0)
			{
				width = 2;
			}
		}

        // Speed grows with score, clamped to 1 below 300 and to 3 above 900; for example, a score
        // of 600 gives 2.
        moving_left_right_speed = gameplay_script.score/300;

        if(gameplay_script.score < 300)
        {
            moving_left_right_speed = 1;
        }

        if(gameplay_script.score >900)
        {
            moving_left_right_speed = 3;
        }



        direction = 0;

        this.transform.localPosition = new Vector3(original_x_position, original_y_position, 0);

		// Objects wider than 9 never start moving.
		if(width <= 9)
		{
        	sideways_movement();
		}

        direction_can_be_switched = true;

    }

    void OnDisable()
    {
		
    }

	public IEnumerator direction_can_be_switched_coroutine()
	{
		yield return new WaitForSeconds(1.2f);
		direction_can_be_switched = true;
	}

	public void sideways_movement()
	{
		StartCoroutine("sideways_movement_coroutine",0);		
	}

	public IEnumerator sideways_movement_coroutine()
	{
		for(;;)
		{
            
			if (animated && !gameplay_script.blade_power_up_running && gameplay_script.enemy_random_movement)
			{
				// The limits are x = ±(6 − width/2) in world space, so width 2 gives ±5. After a
				// flip at a limit, further flips wait for the cooldown, so one crossing does not
				// trigger repeated flips.
				if(self_transform.position.x >= (6 - width/2) || self_transform.position.x <= (-6 + width/2))
				{
					if(direction_can_be_switched)
					{
				        // Stopped by name first so that only one switch_direction loop runs.
				        StopCoroutine("switch_direction");
						StartCoroutine("switch_direction",0);
					    direction_can_be_switched = false;
					    StartCoroutine("direction_can_be_switched_coroutine",0);
					}					           
                }

                if (direction == 0)
                {
                    // StartCoroutine runs switch_direction up to its first yield at once, so
                    // direction is already nonzero after this call.
                    StartCoroutine("switch_direction", 0);
                }

                // The step scales with Time.deltaTime; direction 0 leaves the object still.
                self_transform.Translate(moving_left_right_speed * direction * Time.deltaTime, 0, 0, Space.World);
			}

			yield return new WaitForSeconds(0.01f);			
		}
	}

    public IEnumerator switch_direction()
    {

        if(direction == 0)
        {
		    rand = UnityEngine.Random.Range(2, 3);
		
	      	if(rand == 1) // move left
		    {
			    direction = -1;
                
		    }
		    if(rand == 2) // move right
		    {
			    direction = 1;
		    }
        }

		for(;;)
		{			

            // Each pass flips the sign: −1 becomes 1 and faces rotation y 180, and any other value
            // becomes −1 and faces y 0. red_ninja rotates itself, while red_ninja_4 rotates its
            // first four children.
            if (direction == -1)
            {
                direction = 1;

                if (type == "red_ninja")
                {
                    this.transform.localEulerAngles = new Vector3(0, 180, 0);
                }

                if (type == "red_ninja_4")
                {
                    self_transform.GetChild(0).localEulerAngles = new Vector3(0, 180, 0);
                    self_transform.GetChild(1).localEulerAngles = new Vector3(0, 180, 0);
                    self_transform.GetChild(2).localEulerAngles = new Vector3(0, 180, 0);
                    self_transform.GetChild(3).localEulerAngles = new Vector3(0, 180, 0);
                }
            }
            else
            {
                direction = -1;

                if (type == "red_ninja")
                {
                    this.transform.localEulerAngles = new Vector3(0, 0, 0);
                }

                if (type == "red_ninja_4")
                {
                    self_transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
                    self_transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 0);
                    self_transform.GetChild(2).localEulerAngles = new Vector3(0, 0, 0);
                    self_transform.GetChild(3).localEulerAngles = new Vector3(0, 0, 0);
                }
            }
		

			// Int Random.Range excludes 12, so the next flip comes after 8 to 11 whole seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(8, 12));
		}
    }


}
