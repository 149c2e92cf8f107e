using UnityEngine;

public class temp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Grows 0.005 per frame on every axis, so the rate depends on frame rate: about 0.3 per
        // second at 60 fps.
        this.transform.localScale = new Vector3(this.transform.localScale.x + 0.005f, this.transform.localScale.y + 0.005f, this.transform.localScale.z + 0.005f);
	}

    void OnCollisionEnter(Collision collision_object)
    {
        // Logs the tag of each collider this object hits.
        print(collision_object.collider.tag);
    }
}
