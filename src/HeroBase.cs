/*
 * Holds shared tuning values and state for hero controllers; setting CurState records a respawn
 * point and calls the overridable ChangeState hook.
 */
using UnityEngine;
public class HeroBase : MonoBehaviour {
	public enum HeroState
	{
		stand,
		run,
		jump,
		drop,
		die
	}
	[Header("英雄当前状态")]
	public HeroState curState;
	[Header("X轴移动速度 :")]
	public float moveSpeedX=1.5f;  
	[Header("Y轴下落速度限制 :")]
	public float moveSpeedY=-6f;   
	[Header("Y轴最小起跳速度限制 :")]
	public float moveMinSpeedY = 1f;
	[Header("Y轴最大起跳速度限制 :")]
	public float moveMaxSpeedY=3f;
	[Header("单跳Y轴速度 :")]
	public float jumpSingleSpeedY=11f;
	[Header("连跳Y轴速度 :")]
	public float jumpCombSpeedY=11f;
	[Header("小跳Y轴速度 :")]
	public float jumpSmallSpeedY = 8;
	[Header("连跳次数限制 :")]
	public int jumpNumLimit=2; 
	[Header("重力指数 :")]
	public float gravity=2.5f; 
	[Header("连跳是否翻滚 :")]
	public bool isJumpCombRoll=true;
	[Header("连跳是否翻滚 :")]
	public float hideTimeForDie =0.3f;
	
	protected int jumpCount=0;
	
	protected Vector3 safePos;
	
	protected HeroState CurState{
		get{ 
			return curState;
		}
		set{
			// Same-state assignments do nothing; leaving run or stand at (10, 0, 0) sets safePos
			// to (9.2, 0.5, 0). Writing curState directly skips both steps.
			if(value != curState)
			{
				if(curState == HeroState.run ||curState == HeroState.stand ){
					safePos = transform.position + new Vector3 (-0.8f, 0.5f, 0);
				}
			curState = value;
			ChangeState(curState);
			}
		}

	}

	protected virtual void ChangeState(HeroState curState){}
}
