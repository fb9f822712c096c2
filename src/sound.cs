/*
 * Turns on the child clock when the number in _toggle is among the unlocks that game.role_sorage
 * saved under 解锁 and 解锁数值.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class sound : MonoBehaviour {

	public int _toggle;
	// Use this for initialization

	void Start () {
        toggle(_toggle);
	}

    /// <summary>
    /// 播放设置
    /// </summary>
    public void toggle(int t)
    {
        // Seeded with 1 as in game, so a _toggle of 1 always shows clock.
        List<int> roles = new List<int>() { 1 };
        for (int i = 0; i < PlayerPrefs.GetInt("解锁", 0); i++)
        {
            roles.Add(PlayerPrefs.GetInt("解锁数值" + i.ToString(), 0));
        }

        if (roles.Contains(t))
        {//解锁开
            gameObject.transform.Find("clock").gameObject.SetActive(true);
        }
    }
}
