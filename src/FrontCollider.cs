/*
 * Counts 2D collisions currently touching this object; canMoveX starts true and is true again only
 * once every contact has exited.
 */
using UnityEngine;

public class FrontCollider : MonoBehaviour {
    public bool canMoveX = true;
    private int contacts;


	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	}
    void OnCollisionEnter2D(Collision2D coll)
    {
        contacts++;
        canMoveX = false;
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        contacts--;
        canMoveX = contacts == 0;
    }
}
