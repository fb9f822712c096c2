/*
 * Reads the saved page number under 页数 (0 when unset), loads the prefab Frefab/page/page plus that
 * number, and puts it under the object named text at its origin.
 */
using UnityEngine;

public class novel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		int num = PlayerPrefs.GetInt ("页数",0);
		string frefab="page"+num.ToString ();
		//路径预制体编组
		string talk = "Frefab/page/" + frefab;

		GameObject talk_obj = (GameObject)Instantiate(Resources.Load(talk));
		//预制体复制
		GameObject talk_area = GameObject.Find ("text");
		talk_obj.transform.SetParent(talk_area.transform, false);

		talk_obj.transform.localScale = Vector3.one;

		talk_obj.transform.localPosition = Vector3.zero;

		talk_obj.transform.localRotation = Quaternion.identity;

	}
}
