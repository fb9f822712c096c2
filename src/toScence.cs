/*
 * Drives a UI canvas shared by several scenes: it picks the canvas scale mode from the screen
 * shape, calls Android activity methods when a scene starts or changes, pages through story
 * prefabs, and manages save slots. Persistent state lives in PlayerPrefs: the current chapter
 * ("章节"), the dialogue count ("对话数") with one ID per index, and the page index ("页数").
 * write_storage copies those keys into slot-suffixed keys and read_storage copies them back.
 * text_storage saves each slot's label and time strings, and empty puts them into the slot panels
 * for slots 1 to 5. In the Illustration scene, two coroutines restart each other so the background
 * sprite keeps changing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class toScence : MonoBehaviour
{
    /// <summary>
    /// 0.5625 is 9/16. A 1080x2340 screen gives about 0.46, so it matches width (0). A 1080x1920
    /// screen gives exactly 0.5625, so it matches height (1). Screen.currentResolution is the
    /// display's resolution, not the window's.
    /// </summary>
    void Awake()//根据屏幕比例自动调节
    {
        if ((float)Screen.currentResolution.width / Screen.currentResolution.height < 0.5625f)
        {
            transform.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;

        }
        else
        {

            transform.GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
    }

    void Start()
    {
        // Only the "main" scene makes these Android calls. Every call goes through UnityPlayer's
        // currentActivity, so it only takes effect where that Java class exists.
        if (SceneManager.GetActiveScene().name == "main")
        {
            // GameObject.Find only returns active objects. Destroying the marker afterwards stops
            // "loging" from being called again until the scene is reloaded and the marker exists
            // again.
            if (GameObject.Find("main/loging"))
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    AndroidJavaObject js = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    js.Call("loging");
                }
                Destroy(GameObject.Find("main/loging"));
            }

            // "banner" is called every time Start runs in "main", whether or not the marker was
            // found.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject js = jc.GetStatic<AndroidJavaObject>("currentActivity");
                js.Call("banner");
            }

        }
        if (SceneManager.GetActiveScene().name == "Illustration")
        {
            StartCoroutine(sub_color());
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// SceneManager.LoadScene finishes the switch on the next frame, so the Android
    /// "Screenadvertising" call still runs from this object after the load is requested.
    /// </summary>
    public void to(string name)//按下跳转对应场景
    {
        SceneManager.LoadScene(name);

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject js = jc.GetStatic<AndroidJavaObject>("currentActivity");
            js.Call("Screenadvertising");
        }
    }

    public void dele()
    {
        PlayerPrefs.DeleteAll();
    }

    public void dele_key(String _key)
    {
        PlayerPrefs.DeleteKey(_key);
    }


    /// <summary>
    /// Goes back one page, with 0 as the floor. From page 1, the page becomes 0, page0 is loaded
    /// and the "first" notice shows. From page 0, nothing is loaded, but the notice shows again.
    /// </summary>
    public void Up_page()
    {
        int page;
        page = PlayerPrefs.GetInt("页数", 0);
        if (page > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop and every old child is visited.
            for (int i = 0; i < GameObject.Find("novel/text").transform.childCount; i++)
            {
                Destroy(GameObject.Find("novel/text").transform.GetChild(i).gameObject);//删除原故事
            }
            page--;
            PlayerPrefs.SetInt("页数", page);//页数修改
            string page_number = "page" + page.ToString();//更新故事
            // The prefab path is built from the new index, e.g. page 5 loads "Frefab/page/page5".
            // The cast assumes that resource exists.
            GameObject page_obj = (GameObject)Instantiate(Resources.Load("Frefab/page/" + page_number));
            GameObject text_area = GameObject.Find("text");
            // Passing false to SetParent keeps local values rather than world ones, and the next
            // three lines then reset them to the identity.
            page_obj.transform.SetParent(text_area.transform, false);
            page_obj.transform.localScale = new Vector3(1, 1, 1);//保留原有形变
            page_obj.transform.localPosition = new Vector3(0, 0, 0);
            page_obj.transform.localRotation = Quaternion.identity;
        }
        if (page == 0)
        {
            transform.Find("first").gameObject.SetActive(true);
            // first() hides the notice again after 2 seconds. Invoke finds the method by its name
            // string, so renaming first breaks this call.
            Invoke("first", 2f);
        }
    }

    /// <summary>
    /// Mirrors Up_page with 130 as the ceiling. From 129 the page becomes 130, page130 is loaded
    /// and "last" shows. At 130, nothing is loaded and only the notice shows.
    /// </summary>
    public void Next_page()
    {
        int page;
        page = PlayerPrefs.GetInt("页数", 0);
        if (page < 130)
        {
            for (int i = 0; i < GameObject.Find("novel/text").transform.childCount; i++)
            {
                Destroy(GameObject.Find("novel/text").transform.GetChild(i).gameObject);//删除原故事
            }
            page++;
            PlayerPrefs.SetInt("页数", page);//页数修改
            string page_number = "page" + page.ToString();//更新故事
            GameObject page_obj = (GameObject)Instantiate(Resources.Load("Frefab/page/" + page_number));
            GameObject text_area = GameObject.Find("text");
            page_obj.transform.SetParent(text_area.transform, false);
            page_obj.transform.localScale = new Vector3(1, 1, 1);//保留原有形变
            page_obj.transform.localPosition = new Vector3(0, 0, 0);
            page_obj.transform.localRotation = Quaternion.identity;
        }
        if (page == 130)
        {
            transform.Find("last").gameObject.SetActive(true);
            Invoke("last", 2f);
        }
    }

    void first()
    {
        transform.Find("first").gameObject.SetActive(false);
    }

    void last()
    {
        transform.Find("last").gameObject.SetActive(false);
    }

    public void re_game()
    {
        to("game1");
    }

    /// <summary>
    /// The dialogue count is cleared only when the chapter actually changes, so choosing the
    /// current chapter again keeps its progress.
    /// </summary>
    public void expend(int chaper)//章节代码修正
    {
        if (chaper != PlayerPrefs.GetInt("章节", 1))
        {
            PlayerPrefs.DeleteKey("对话数");
            PlayerPrefs.SetInt("章节", chaper);
        }
    }

    /// <summary>
    /// Turns on the toggle for the current chapter. Chapters without a case, such as 5, fall back
    /// to "log1".
    /// </summary>
    public void confirm()
    {
        String _logs = "log1";
        switch (PlayerPrefs.GetInt("章节", 1))
        {
            case 1:
                _logs = "log1";
                break;
            case 2:
                _logs = "log2";
                break;
            case 3:
                _logs = "log3";
                break;
            case 4:
                _logs = "log4";
                break;
            case 11:
                _logs = "log11";
                break;
            case 12:
                _logs = "log12";
                break;
            case 13:
                _logs = "log13";
                break;
        }
        transform.Find("catta/scroll/ground/" + _logs).transform.GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// call is private and is not called anywhere in this class. It makes the object visible and
    /// starts its fade.
    /// </summary>
    void call(GameObject _call)
    {
        _call.SetActive(true);
        StartCoroutine(gradual(_call));
    }

    /// <summary>
    /// After 0.8 s, alpha goes 1, 0.93, 0.86 and so on while it stays above 0.1. That is 13 steps
    /// 0.04 s apart. The full alpha is restored after hiding, so the next call starts opaque.
    /// </summary>
    IEnumerator gradual(GameObject _gameobject)
    {
        yield return new WaitForSeconds(0.8f);

        for (float i = 1f; i > 0.1f; i -= 0.07f)
        {
            _gameobject.transform.GetComponent<Text>().color = new Color(0.992f, 0.298f, 0.427f, i);
            yield return new WaitForSeconds(0.04f);
        }
        _gameobject.SetActive(false);
        _gameobject.transform.GetComponent<Text>().color = new Color(0.992f, 0.298f, 0.427f, 1f);
    }


    /// <summary>
    /// Each dialogue ID is copied to a key of the form "当前对话ID"+slot+index. A missing ID is stored
    /// as 101.
    /// </summary>
    public void write_storage(int num)
    {

        PlayerPrefs.SetInt("存储位" + num.ToString(), PlayerPrefs.GetInt("章节", 1));
        PlayerPrefs.SetInt("当前对话数量" + num.ToString(), PlayerPrefs.GetInt("对话数", 0));

        for (int i = 0; i < PlayerPrefs.GetInt("对话数", 0); i++)
        {
            PlayerPrefs.SetInt("当前对话ID" + num.ToString() + i.ToString(), PlayerPrefs.GetInt("对话ID" + i.ToString(), 101));
        }

    }

    /// <summary>
    /// The loop bound comes from the slot's saved count, which read_storage has just copied into
    /// "对话数". A missing slot restores chapter 1 with zero dialogues.
    /// </summary>
    public void read_storage(int num)
    {
        PlayerPrefs.SetInt("章节", PlayerPrefs.GetInt("存储位" + num.ToString(), 1));
        PlayerPrefs.SetInt("对话数", PlayerPrefs.GetInt("当前对话数量" + num.ToString(), 0));

        for (int i = 0; i < PlayerPrefs.GetInt("当前对话数量" + num.ToString(), 0); i++)
        {
            PlayerPrefs.SetInt("对话ID" + i.ToString(), PlayerPrefs.GetInt("当前对话ID" + num.ToString() + i.ToString(), 101));
        }
    }

    /// <summary>
    /// The ID keys must be deleted before the count key, because the loop bound is read from that
    /// count key.
    /// </summary>
    public void del_storage(int num)
    {

        for (int i = 0; i < PlayerPrefs.GetInt("当前对话数量" + num.ToString(), 0); i++)
        {
            PlayerPrefs.DeleteKey("当前对话ID" + num.ToString() + i.ToString());
        }
        PlayerPrefs.DeleteKey("当前对话数量" + num.ToString());

        PlayerPrefs.DeleteKey("存储位" + num.ToString());
    }


    /// <summary>
    /// Saves the slot's label and time strings for later display by _kong. Both texts are written
    /// to frame n's UI first, and then that UI text is stored.
    /// </summary>
    public void text_storage(int n)//储存章节和时间信息
    {
        Transform noder;

        noder = transform.Find("p_storage");

        Text _text_chaper = noder.transform.Find("frame" + n.ToString()).transform.Find("show/chaper").GetComponent<Text>();//章节名
        s_chapter(_text_chaper);
        PlayerPrefs.SetString("存储点章节" + n.ToString(), _text_chaper.text);


        Text _text_time = noder.transform.Find("frame" + n.ToString()).transform.Find("show/time").GetComponent<Text>();//当下时间
        s_time(_text_time);
        PlayerPrefs.SetString("存储点时间" + n.ToString(), _text_time.text);


    }

    /// <summary>
    /// A chapter without a case leaves the Text unchanged, so whatever it already held is what
    /// text_storage saves.
    /// </summary>
    void s_chapter(Text _text)
    {
        switch (PlayerPrefs.GetInt("章节", 1))
        {
            case 1:
                _text.text = "第一卷·我与你的约定";
                break;
            case 2:
                _text.text = "第二卷·我与你的距离";
                break;
            case 3:
                _text.text = "第三卷·我与你的对立";
                break;
            case 4:
                _text.text = "敬请期待";
                break;
            case 11:
                _text.text = "番外·两个人的重量";
                break;
            case 12:
                _text.text = "番外·擦肩而过的概率";

                break;
            case 13:
                _text.text = "番外·独角兽的角";

                break;

        }
    }

    void s_time(Text _text)
    {
        // DateTime.Now is already local time. The format is 24-hour with zero-padded fields.
        DateTime _time = System.DateTime.Now.ToLocalTime();//不要用UTCime
        _text.text = _time.ToString("yyyy-MM-dd HH:mm:ss");//屏幕显示的时间格式
    }

    /// <summary>
    /// Fills the panels for slots 1 to 5. A slot counts as filled when its "存储位" chapter is
    /// nonzero, which del_storage clears. Unfilled frames are not touched.
    /// </summary>
    public void empty()
    {
        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.GetInt("存储位" + i.ToString(), 0) != 0)
            {
                _kong(i);
            }
        }
    }

    /// <summary>
    /// The panel path depends on the scene: "p_storage" in game1 and "except/p_storage" in main. In
    /// any other scene, nothing happens.
    /// </summary>
    void _kong(int n)
    {
        if (SceneManager.GetActiveScene().name == "game1")
        {
            Transform noder;

            noder = transform.Find("p_storage");

            noder.transform.Find("frame" + n.ToString()).transform.Find("show").gameObject.SetActive(true);
            noder.transform.Find("frame" + n.ToString()).transform.Find("empty").gameObject.SetActive(false);

            noder.transform.Find("frame" + n.ToString()).transform.Find("show/chaper").gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("存储点章节" + n.ToString(), string.Empty);
            noder.transform.Find("frame" + n.ToString()).transform.Find("show/time").gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("存储点时间" + n.ToString(), string.Empty);
            noder.transform.Find("frame" + n.ToString()).transform.Find("show/word").gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("存储点文字" + n.ToString(), string.Empty);




        }
        if (SceneManager.GetActiveScene().name == "main")
        {
            Transform noder;

            noder = transform.Find("except/p_storage");

            noder.transform.Find("frame" + n.ToString()).transform.Find("show").gameObject.SetActive(true);
            noder.transform.Find("frame" + n.ToString()).transform.Find("empty").gameObject.SetActive(false);

            noder.transform.Find("frame" + n.ToString()).transform.Find("show/chaper").gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("存储点章节" + n.ToString(), string.Empty);
            noder.transform.Find("frame" + n.ToString()).transform.Find("show/time").gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("存储点时间" + n.ToString(), string.Empty);
            noder.transform.Find("frame" + n.ToString()).transform.Find("show/word").gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("存储点文字" + n.ToString(), string.Empty);


        }
    }
    /// <summary>
    /// Waits 15 s, fades "bg" out in steps of 0.012 alpha every 0.02 s (about 84 steps), swaps in a
    /// random sprite, and fades back in. Random.Range with int arguments excludes the upper bound,
    /// so the sprites run from ground1 to ground25.
    /// </summary>
    IEnumerator sub_color()
    {
        yield return new WaitForSeconds(15f);

        int _n = UnityEngine.Random.Range(1, 26);
        string _ground = "ground" + _n.ToString();
        Color c_bg2 = GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().color;
        for (float _f = 1f; _f >= 0; _f -= 0.012f)
        {
            c_bg2.a = _f;
            GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().color = c_bg2;
            yield return new WaitForSeconds(0.02f);
        }
        GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load("Ui/back/" + _ground, typeof(Sprite)) as Sprite;

        for (float _f = 0; _f <= 1f; _f += 0.012f)
        {
            c_bg2.a = _f;
            GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().color = c_bg2;
            yield return new WaitForSeconds(0.02f);
        }

        yield return new WaitForSeconds(12f);

        // help_up starts a new sub_color after 2 s. With the 15 s wait, the next change begins
        // about 29 s after this fade-in ends.
        StartCoroutine(help_up());
        StopCoroutine(sub_color());


    }
    IEnumerator help_up()
    {
        yield return new WaitForSeconds(2f);

        StartCoroutine(sub_color());
    }


}
