/*
 * Builds the run's map under a new "Map" object in Start. LEVEL mode loads one prefab for the
 * current level, and ENDLESS mode chains random chunk prefabs end to end. Each chunk's
 * "RevivePoints" child is handed to ReviveMgr. mapEndPos gives the x of the latest chunk's "End"
 * marker.
 */
using UnityEngine;
using System.Collections.Generic;


public class MapLoader : MonoBehaviour {
	string MapPath = "GameMap";
	List<string> ChunkList;
	public static MapLoader instance;
	Vector3 CreatePos = Vector3.zero;
	GameObject tempChunkObj;
	
	
	Vector3 endlessPreChunkEndPos = Vector3.zero;
	const int endlessInitChunkNum = 3;
	const int endlessChunkNum = 7;
	List<int> endlessChunkList = new List<int> ();
	List<Transform> endlessTrans = new List<Transform> ();
	
	public float mapEndPos {
		get {
			return endlessPreChunkEndPos.x;
		}
	}
	
	Transform MapContent;
	
	void Awake(){
		instance = this;
		GameObject go = new GameObject ();
		go.name = "Map";
		MapContent = go.transform;
	}
	
	
	void Start () {
		LoadMap ();
	}
	
	
	void LoadMap(){
		if(GlobalData.gameMode==GameModel.LEVEL){
			CreateLevelMap ();
		}else if(GlobalData.gameMode==GameModel.ENDLESS){
			CreateEndlessMap();
		}
	}

	
	//初始化 关卡
	void CreateLevelMap(){
		if (endlessChunkList.Count == 0) {
			//创建Chunk
			tempChunkObj = Instantiate(Resources.Load(string.Format("{0}/Level/BFYFLevel_{1}",MapPath,GlobalData.curLevel)) as GameObject,CreatePos,Quaternion.identity);
			tempChunkObj.transform.parent = MapContent;
			// Total progress is the x of the "Finish"-tagged object minus 0.5, e.g. a finish at x
			// = 120 gives 119.5.
			TimeCtrl.instance.totalProgress = GameObject.FindGameObjectWithTag ("Finish").transform.position.x - 0.5f;
			ReviveMgr.instance.AddLevelRevivePoints(tempChunkObj.transform.Find("RevivePoints"));
		}
	}
	
	//初始化 无尽 -- 每次随机 出现两个 每出现一个 抛弃最后 一个随机出下一个
	//开始时 ： 连续出现三个
	public void CreateEndlessMap(){
		if (endlessChunkList.Count==0) {
			for (int i=0; i<endlessInitChunkNum; i++) {		
				// Because index starts at 0, the first chunk is always Chunk_0; each later draw
				// repeats until it finds an index not yet in the list.
				int index = 0;
				while (endlessChunkList.Contains(index)) {
					index = UnityEngine.Random.Range(0, endlessChunkNum);
				}
				endlessChunkList.Add(index);
				if(endlessChunkList.Count == 0)
				{
					CreateEndlessChunk (index, true);
				}else{
					CreateEndlessChunk (index);
				}
			}
		}else{
			// Later calls redraw until the index differs from the last two entries, e.g. after 0,
			// 4, 2 neither 4 nor 2 can follow.
			int index = UnityEngine.Random.Range(0, endlessChunkNum);
			while (index == endlessChunkList[endlessChunkList.Count - 1] || index == endlessChunkList[endlessChunkList.Count - 2]) {
				index = UnityEngine.Random.Range(0, endlessChunkNum);
			}
			endlessChunkList.Add(index);
			CreateEndlessChunk (index);
		}
	}
	void CreateEndlessChunk(int index, bool isFirst = false){
		//创建Chunk
		tempChunkObj = Instantiate(Resources.Load(string.Format("{0}/Endless/Chunk_{1}",MapPath,index)) as GameObject,CreatePos,Quaternion.identity);
		tempChunkObj.transform.parent = MapContent;
		// A zero end position means no chunk has been placed yet, so the first goes to x = -2.5;
		// each later chunk starts at the previous chunk's End.
		if (endlessPreChunkEndPos == Vector3.zero) {
			tempChunkObj.transform.position = Vector3.left * 2.5f;
		}else{
			tempChunkObj.transform.position = endlessPreChunkEndPos;
		}
		endlessPreChunkEndPos = tempChunkObj.transform.Find("End").position;
		endlessTrans.Add (tempChunkObj.transform.Find ("End"));
		ReviveMgr.instance.AddEndlessRevivePoints(tempChunkObj.transform.Find("RevivePoints"));
	}
}
