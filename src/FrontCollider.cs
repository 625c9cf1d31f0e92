using UnityEngine;

public class FrontCollider : MonoBehaviour {
    public bool canMoveX = true;


	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	}
    void OnCollisionEnter2D(Collision2D coll)
    {
        canMoveX = false;
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        canMoveX = true;
    }
}
