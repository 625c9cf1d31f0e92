/*
 * In body mode, calls the parent HeroCtrl's TouchFloor on each physics step it overlaps a
 * "floor"-tagged collider while hero.volume exceeds GetMoveMinStep().
 */
using UnityEngine;

public class HeroTrigger : MonoBehaviour {
	public HeroTriggerType triggerType;
	HeroCtrl hero;
	void Start(){
		hero = transform.parent.GetComponent<HeroCtrl> ();
	}
	
	void OnTriggerStay(Collider other)
	{
		if (triggerType == HeroTriggerType.body) {
			if (other.gameObject.CompareTag ("floor") && hero.volume > hero.GetMoveMinStep ()) {
				hero.TouchFloor ();
			}
		} else if (triggerType == HeroTriggerType.foot) {
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		
	}

}
