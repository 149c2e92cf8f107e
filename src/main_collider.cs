/*
 * Restacks looping level segments when a trigger tagged loopable_collider_helper enters. Each
 * segment stores its shown area as a child index and has a partner segment. Its child 0 is a
 * marker whose position and y scale tell the partner where to stack. Segments flagged
 * papa_collider first advance the shared gameplay counters. The segment then either loops its
 * current area or switches to the gameplay's area.
 */
using System;
using UnityEngine;

public class main_collider : MonoBehaviour {

    /// <summary>
    /// Found by name on the first trigger and then cached, so the scene lookup runs once.
    /// </summary>
    private GameObject gameplay_object;
    private gameplay gameplay_script;

    /// <summary>
    /// These four fields are overwritten on each helper trigger. loop_area and activate_new_area
    /// act on the segment and area stored in them.
    /// </summary>
    public Transform loopable_object;
    public loopable_collider loopable_collider_script;
    public Transform active_area;
    public area active_area_script;

    void OnTriggerEnter(Collider trigger_object)
    {

        if(gameplay_object == null)
        {
            gameplay_object = GameObject.Find("1_GamePlay_object");
            gameplay_script = gameplay_object.GetComponent<gameplay>();
        }

        if(trigger_object.tag.Equals("loopable_collider_helper"))
        {
            loopable_object = trigger_object.transform.parent.parent;
            loopable_collider_script = loopable_object.GetComponent<loopable_collider>();
            active_area = loopable_object.GetChild(loopable_collider_script.active_area);
            active_area_script = active_area.GetComponent<area>();

            if(loopable_collider_script.papa_collider == true)
            {
                // Remaining loops are spent first; at 0 the game moves to the next area and sets
                // that area's loop budget. Example: area 1 with loop_count 0 becomes area 2 with 3
                // loops, so the next three papa triggers only decrement. Area 4 gets 0 loops and
                // moves on at the next papa trigger.
                if(gameplay_script.loop_count > 0)
                {
                    gameplay_script.loop_count--;
                }
                else
                {
                    
                    gameplay_script.active_area++;

                    if(gameplay_script.active_area == 2)
                    {
                        gameplay_script.loop_count = 3;
                    }

                    if (gameplay_script.active_area == 3)
                    {
                        gameplay_script.loop_count = 3;
                    }

                    if (gameplay_script.active_area == 4)
                    {
                        gameplay_script.loop_count = 0;
                    }

                    if (gameplay_script.active_area == 5)
                    {
                        gameplay_script.loop_count = 99999999;
                    }
                }
            }


            if (loopable_collider_script.type.Equals("primary"))//first image to collide
            {
                // This test and the next one exclude each other, because loop_area leaves
                // active_area unchanged.
                if(loopable_collider_script.active_area == gameplay_script.active_area)//current area is same normal loop only
                {
                    loop_area();
                }

                if(loopable_collider_script.active_area != gameplay_script.active_area)//move needed to new area
                {
                    activate_new_area();
                }

            }

            if(loopable_collider_script.type.Equals("secondry"))//second image to collide
            {

                // A secondary segment follows its partner's area rather than the gameplay's, so it
                // switches only after the partner has.
                if (loopable_collider_script.active_area == loopable_collider_script.partner_loopable_object.GetComponent<loopable_collider>().active_area)//current area is same normal loop only
                {
                    loop_area();
                }

                if (loopable_collider_script.active_area != loopable_collider_script.partner_loopable_object.GetComponent<loopable_collider>().active_area)//move needed to new area
                {
                    activate_new_area();
                }

            }


        }

    }


    /// <summary>
    /// Starts at the partner's marker and rises by loopable_area_length. For each non-image child
    /// it then lowers the segment and raises the marker by that child's height, so the marker stays
    /// put in world space. With unrotated transforms, a length of 20 and one child 4 high leave the
    /// segment 16 above the partner's marker and its own marker 20 above it.
    /// </summary>
    public void loop_area()
    {

        loopable_object.position = loopable_collider_script.partner_loopable_object.GetChild(0).position;
        loopable_object.Translate(0,active_area_script.loopable_area_length,0);       
        loopable_object.GetChild(0).localPosition = new Vector3(0,0,0);

        for (int i=0;i<active_area.childCount;i++)
        {
            
            if(active_area.GetChild(i).tag.Equals("env_loopable_image") == false)
            {

                // Shown only long enough to read its BoxCollider bounds.
                active_area.GetChild(i).gameObject.SetActive(true);
                loopable_object.Translate(0, - (active_area.GetChild(i).GetComponent<BoxCollider>().bounds.size.y), 0);
                loopable_object.GetChild(0).Translate(0, (active_area.GetChild(i).GetComponent<BoxCollider>().bounds.size.y), 0);
                active_area.GetChild(i).gameObject.SetActive(false);

            }
            else
            {
               
                // Stores the image height in the marker's y scale; activate_new_area reads it from
                // the partner as the stacking offset.
                loopable_object.GetChild(0).localScale = new Vector3(1,active_area.GetChild(i).GetComponent<BoxCollider>().bounds.size.y, 1);

            }

        }
      
    }

    /// <summary>
    /// Switches the shown area child to the gameplay's area and places the segment at the partner's
    /// marker plus that marker's y scale. It then rebuilds its own marker like loop_area, but
    /// without lowering the segment and with non-image children left active.
    /// </summary>
    public void activate_new_area()
    {



        loopable_object.GetChild(loopable_collider_script.active_area).gameObject.SetActive(false);
        loopable_collider_script.active_area = gameplay_script.active_area;
        loopable_object.GetChild(loopable_collider_script.active_area).gameObject.SetActive(true);


        loopable_object.position = loopable_collider_script.partner_loopable_object.GetChild(0).position;//next loopable object position is reference
        loopable_object.Translate(0, loopable_collider_script.partner_loopable_object.GetChild(0).localScale.y, 0);


        // Refetched because the index just changed; the field set on trigger still names the old
        // area.
        active_area = loopable_object.GetChild(loopable_collider_script.active_area);//for bg image scaling
        loopable_object.GetChild(0).localPosition = new Vector3(0, 0, 0);

        for (int i = 0; i < active_area.childCount; i++)
        {
            
            if (active_area.GetChild(i).tag.Equals("env_loopable_image") == false)
            {

                active_area.GetChild(i).gameObject.SetActive(true);
                loopable_object.GetChild(0).Translate(0, (active_area.GetChild(i).GetComponent<BoxCollider>().bounds.size.y), 0);

            }
            else
            {
                loopable_object.GetChild(0).localScale = new Vector3(1, active_area.GetChild(i).GetComponent<BoxCollider>().bounds.size.y, 1);
            }

        }



    }

}
