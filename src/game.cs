/*
 * Runs one chapter of a branching dialogue read from a comma-separated story table. Awake picks
 * the chapter's table, background, music and portrait from PlayerPrefs and loads the table. Start
 * replays any saved lines, and Update then either advances on a tap or applies a chosen option.
 * Each line shown goes through produce: it changes the background or music when the row says so,
 * adds a dialogue bubble, saves clues, unlocks and the line's ID, and picks the next row. The
 * shared field button carries the mode between these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class game: MonoBehaviour {
    //全局变量定义区
    List<int> cues = new List<int> () { 1 };//用作检索线索
    List<int> roles = new List<int> () { 1 };//用作已经解锁角色
    /// <summary>
    /// Mode read by Update and game_b: 0 waits for a tap, 1 and 2 apply option A or B, 3 shows the
    /// options and 4 ends the chapter; button_i, changeA and changeB set it.
    /// </summary>
    int button = 0;//选择跳转
    /// <summary>
    /// Next index for the 对话ID keys; read replays saved lines through dialog, which rebuilds this
    /// count from 0.
    /// </summary>
    int storage_num = 0;//定义存档的数量
    int cue_num = 0;//定义线索存档数量
    int role_num = 0;//定义解锁存档数量
    private GameObject game_ui;//获得ui组件

    //存储数据库
    private string[][] Array;//储存数据库
    /// <summary>
    /// Raw rows of the story table; Array holds the same rows split into cells, with row 0 as the
    /// column names.
    /// </summary>
    private string[] allitems;
    /// <summary>
    /// ID of the row the next tap shows; game_b and produce move it on in place through ref.
    /// </summary>
    int start_ID;//初始ID
                 //载入章节选择文件
    string _text;
    string ground;//背景图路径缓存
    string music;
    string head;//头像缓存
    
 

    void Awake()
    {
        //读取章节并选择背景和背景音乐读取剧情
        _chaper();
        // Needs _text, which _chaper has just set, so these two calls must stay in this order.
        DescDataInit();
        // Unlocks go on after those saved before, in any chapter.
        role_num = PlayerPrefs.GetInt("解锁", 0);
        // Child objects such as head, change_button and p_storage are looked up from this root.
        game_ui = transform.root.gameObject;
    }

    // Use this for initialization
    //初始化赋值区
    void Start () {
        //剧情初始化
        read(); 
       
        //读取头像
         game_ui.transform.Find("head").transform.GetComponent<Image>().sprite = Resources.Load("Ui/public/" + head, typeof(Sprite)) as Sprite;
       

        //背景初始化
        GameObject.Find("bg").transform.GetComponent<SpriteRenderer>().sprite = Resources.Load("Ui/back/" + ground, typeof(Sprite)) as Sprite;

        //音频初始化
        game_ui.transform.GetComponent<AudioSource>().clip = Resources.Load("sound/" + music, typeof(AudioClip)) as AudioClip;
        //首次播放
        game_ui.transform.GetComponent<AudioSource>().Play();

        
    } 
	
	// Update is called once per frame
	void Update () {
        //记录存档和返回游戏页面
        if (button == 4)
        {
            // Ending the chapter clears the saved lines and clues, so the next visit starts at row
            // 101; unlocks stay saved.
            cue_del();
            talk_del();
            Invoke("toscence", 2);
        }
        else
        {
            // Passing start_ID by ref lets produce and the option jumps advance it in place.
            game_b(ref start_ID);
        }
               
    }
    //章节分配模块
    void _chaper()
    {
        // Each listed chapter starts at row ID 101 and differs only in table, background, music
        // and portrait names.
        switch (PlayerPrefs.GetInt("章节", 1))
        {
            case 1:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story1";
                ground = "ground25";
                music = "bg6";
                head = "chpater1";
                break;
            case 2:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story2";
                ground = "ground23";
                music = "bg8";
                head = "chpater2";
                break;
            case 3:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story3";
                ground = "ground1";
                music = "bg8";
                head = "chpater3";
                break;
            case 4:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story4";
                ground = "ground1";
                music = "bg8";
                head = "chpater3";
                break;
            case 11:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story11";
                ground = "ground1";
                music = "bg8";
                head = "chpater11";
                break;
            case 12:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story12";
                ground = "ground22";
                music = "bg12";
                head = "chpater12";
                break;
            case 13:
                //按脚本的第一个调试ID读取剧情
                start_ID = 101;
                _text = "Text/story13";
                ground = "ground1";
                music = "bg12";
                head = "chpater13";
                break;

        }
    }

    #region 数据区
    /// <summary>
    /// 数据库数组转换
    /// </summary>
    void DescDataInit()
    {
        TextAsset binAsset = Resources.Load(_text, typeof(TextAsset)) as TextAsset; //如果想换 Txt 文本直接这里改文件址   
        // With CRLF line endings, splitting on '\r' alone leaves the '\n' at the start of every
        // following row, and GetDataByIdAndName matches IDs with that '\n' included.
        allitems = binAsset.text.Split('\r');
        Array = new string[allitems.Length][];
        for (int i = 0; i < allitems.Length; i++)
        {
            // Cells are split on ',' with no quoting, so a text cell cannot hold a comma.
            Array[i] = allitems[i].Split(',');
        }

    }

    /// <summary>
    /// 通过id和指定数据名从数据表中获取数据信息
    /// </summary>
    /// <param name="nId"></param>
    /// <param name="strName"></param>
    /// <returns></returns>
    string GetDataByIdAndName(int nId, string strName)
    {
        if (Array.Length <= 0)
        {
            return string.Empty;
        }

        // 行数
        int rows = Array.Length;
        // 列数
        int colums = Array[0].Length;

        // 从id数据所在列的行开始查找
        for (int i = 1; i < rows; ++i)
        {
            // Because of the '\r' split, ID 101 is matched as the cell "\n101"; the header row 0
            // is skipped.
            string temp = string.Format("\n{0}", nId);
            if (Array[i][0] == temp)
            {
                // 从数据项所在行的列开始查找
                for (int j = 0; j < colums; ++j)
                {
                    // Columns are found by name in header row 0.
                    if (Array[0][j] == strName)
                    {
                        return Array[i][j];
                    }
                }
            }
        }

        // An unknown ID or column name gives an empty string.
        return string.Empty;
    }
    #endregion
    //选择模式
    public void changeA()
    {
        // Only sets the mode; on the next frame Update reaches game_b, which applies the option.
        button = 1;
    }
    public void changeB()
    {
        button = 2;
    }
    //游戏按钮设置
    int game_b(ref int _id)
    {
        GameObject change_button = game_ui.transform.Find("change_button").gameObject;
        switch (button)
        {
            case 0:
        //正常模式
                if ((Input.touchCount > 0))
                {
                        // A tap counts once, when the first touch ends, not while it is held.
                        if (Input.GetTouch(0).phase == TouchPhase.Ended)
                        {
                            // Touches over UI, such as the option buttons, do not advance the
                            // story.
                            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                            {
                                Debug.Log("Hit UI, Ignore Touch");
                                //Your UI was hit. Ignore Touch or do what you want with it!
                            }
                            else
                            {
                                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                                RaycastHit hit;
                                //检测画布单单击
                                if (Physics.Raycast(ray, out hit))
                                    if (hit.collider.name == "Image")
                                    {
                                        // Only a hit on a collider named Image advances.
                                        produce(ref _id);
                                    }
                            }
                        }
                }
                   
                break;
            case 1:
        //选项A
                change_button.SetActive(false);
                // The target comes from the current row's 对话A cell. produce then shows that row
                // and sets button again through button_i, so the option is applied once.
                _id = int.Parse(GetDataByIdAndName(_id, "对话A"));
                produce(ref _id);
                break;
            case 2:
        //选项B
                change_button.SetActive(false);
                _id = int.Parse(GetDataByIdAndName(_id, "对话B"));
                produce(ref _id);
                break;
            case 3:
                // The mode stays at 3 until changeA or changeB is called. The labels come from
                // start_ID, which produce left on the choice row.
                change_button.SetActive(true);
                change_button.transform.Find("Change1/Text").transform.GetComponent<Text>().text = GetDataByIdAndName(_id, "选项A");
                change_button.transform.Find("Change2/Text").transform.GetComponent<Text>().text = GetDataByIdAndName(_id, "选项B");
                
                break;


        }
        return button;
           }
    ///<summary>
    ///储存下一话
    ///</summary>
    void produce(ref int ID)
    {

        // Example: a row whose 条件满足 is 1 always takes 跳转对话A, since cues holds 1. If that cell is
        // 106, the next tap shows 106. If it is 1, ID is put back to this row and its 选项A and 选项B
        // become the choices. If it is 0, the chapter ends.
        int cache_id = ID;
        role_crue(ID);
        // Only a different background name starts the fade. ground is updated right after, so
        // Change_bg, which loads ground once its fade-out is done, shows the new image.
        if (GetDataByIdAndName(ID, "背景") != ground)
        {   
            Color c_bg = GameObject.Find("bg").transform.GetComponent<SpriteRenderer>().color;
            c_bg.a = 1f;
            GameObject.Find("bg").transform.GetComponent<SpriteRenderer>().color = c_bg;
            StartCoroutine(Change_bg());
           
            ground = GetDataByIdAndName(ID, "背景");
            }
        //音频判断
        if (GetDataByIdAndName(ID, "音乐") != music)
        {   
            
            // A different music name switches the clip and restarts playback.
            game_ui.transform.GetComponent<AudioSource>().clip = Resources.Load("sound/" + GetDataByIdAndName(ID, "音乐"), typeof(AudioClip)) as AudioClip;
            //停止衔接旧音频播放新音频
            game_ui.transform.GetComponent<AudioSource>().Play();
            music = GetDataByIdAndName(ID, "音乐");
        }
        
        //对话编辑模式——对话预制体复制
        dialog(ID);
        //编辑ID播放下一句
        if(cues.Contains(int.Parse(GetDataByIdAndName(ID, "条件满足"))))
        { ID = int.Parse(GetDataByIdAndName(ID, "跳转对话A")); }
        else { ID = int.Parse(GetDataByIdAndName(ID, "跳转对话B")); }
        //播放结束判断
        button_i(ID); if (ID == 1) { ID = cache_id; }
        
        
    }
    
    //对话设置章节(生成器)
    void dialog(int _dia)
    {
        //线索保存任务
        crue(_dia);
        // Every line shown is appended to the save, so read can replay them in order.
        storage(_dia);
        //判断条件
        string asset;
        string name = GetDataByIdAndName(_dia, "角色名字");
        // The three named speakers use the lead bubble, the narrator uses the aside bubble and
        // anyone else uses the role bubble.
        switch (name)
        {
            case "男孩" :
            case "幕林" :
            case "古言" :
                asset = "lead";
                break;
            case "旁白":
                asset = "aside";
                break;
            default:
                asset = "role";
                break;
        }
        string obj = "Frefab/" + asset;//字符串拼接替代
        GameObject talk_obj = (GameObject)Instantiate(Resources.Load(obj));

        // SetParent with false keeps the prefab's local values, so the next lines reset them to
        // sit the bubble at this object's origin.
        talk_obj.transform.SetParent(transform, false);

        talk_obj.transform.localScale = Vector3.one;

        talk_obj.transform.localPosition = Vector3.zero;

        talk_obj.transform.localRotation = Quaternion.identity;
        //文字区
        talk_obj.transform.Find("Text").transform.GetComponent<Text>().text = GetDataByIdAndName(_dia, "文字内容");
        talk_obj.transform.Find("icon").transform.GetComponent<Image>().sprite = Resources.Load("Ui/role/" + GetDataByIdAndName(_dia, "角色头像"), typeof(Sprite)) as Sprite;
        talk_obj.transform.Find("Name").transform.GetComponent<Text>().text = GetDataByIdAndName(_dia, "角色名字");

    }
    //按钮设置
    void button_i(int duihua)
    {
        
        // 0 marks the end of the chapter, 1 a choice point, and any other value a normal row ID.
        if (duihua == 0)
        { button = 4; }
        else if (duihua == 1)
        { button = 3; }
        else { button = 0; }

    }
    /// <summary>
    /// 剧情读取
    /// </summary>
    void read()
    {
        //读取调试ID在第一个初始位置跳到下一个ID
        //读取调试ID的文字内容

        //获取已经储存对话ID的数量
        int num = PlayerPrefs.GetInt("对话数", 0);
        // When nothing is saved, the block below is skipped and start_ID keeps the chapter's 101.
        int _value = 0;
        //读取数字
        if (num > 0)
        {
            // Replaying through dialog rebuilds the bubbles, the clue list and the storage_num and
            // cue_num counters. It also rewrites the same save keys from index 0.
            for (int i = 0; i < num; i++)
            {
                _value = PlayerPrefs.GetInt("对话ID" + i.ToString(), 101);
                dialog(_value);
            }
            // As in produce, the replayed clues pick 跳转对话A or B of the last saved line. A normal
            // jump resumes at that next row; a choice or an end resumes on the saved line itself.
            string jump = cues.Contains(int.Parse(GetDataByIdAndName(_value, "条件满足"))) ? "跳转对话A" : "跳转对话B";
            button_i(int.Parse(GetDataByIdAndName(_value, jump)));
            // If the last saved line ended the chapter, button is now 4, and Update at once clears
            // the save and returns to the main scene.
            switch (button)
            {
                case 0:
                    start_ID = int.Parse(GetDataByIdAndName(_value, jump));
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    start_ID = _value;
                    break;

            }
            //游戏初始背景
            if (GetDataByIdAndName(_value, "背景") != ground)
            {
                // Set directly without a fade; Start then applies ground to the background again.
                GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load("Ui/back/" + GetDataByIdAndName(_value, "背景"), typeof(Sprite)) as Sprite;
                ground = GetDataByIdAndName(_value, "背景");
            }
            //音频
            if (GetDataByIdAndName(_value, "音乐") != music)
            {   

                game_ui.transform.GetComponent<AudioSource>().clip = Resources.Load("sound/" + GetDataByIdAndName(_value, "音乐"), typeof(AudioClip)) as AudioClip;
                game_ui.transform.GetComponent<AudioSource>().Play();
                music = GetDataByIdAndName(_value, "音乐");
            }

        }

    }
    /// <summary>
    /// 添加线索
    /// </summary>
    /// <param name="_cue">Cue.</param>
    void crue(int _cue)
    {
        // cues is seeded with 1, so a 获得线索 of 1 is never stored and acts as no clue.
        int getvalue = int.Parse(GetDataByIdAndName(_cue, "获得线索"));
        if(!cues.Contains(getvalue))
        {
            cues.Add(int.Parse(GetDataByIdAndName(_cue, "获得线索")));
            string str_value = cue_num.ToString();

            // Saved as 线索数值0, 线索数值1 and so on, with the count under 线索; storage and role_sorage
            // use the same scheme.
            PlayerPrefs.SetInt("线索数值" + str_value, getvalue);
            cue_num++;
            PlayerPrefs.SetInt("线索", cue_num);
        }
       
    }
    void role_crue(int r_cue) {
        int getvalue = int.Parse(GetDataByIdAndName(r_cue, "解锁"));
        // roles starts as {1} on every load, so an ID unlocked in an earlier session is appended
        // to the save again. sound.toggle only tests membership, so a repeated entry does not
        // change its result.
        if (!roles.Contains(getvalue)) {
            roles.Add(int.Parse(GetDataByIdAndName(r_cue, "解锁")));
            role_sorage(int.Parse(GetDataByIdAndName(r_cue, "解锁")));
        }
    }
    /// <summary>
    /// 储存ID系统
    /// </summary>
    /// <param name="_storage">Storage.</param>
    void storage(int _storage)
    {
        string str_value = storage_num.ToString();

        // Example: the third line shown is saved as 对话ID2, and 对话数 becomes 3.
        PlayerPrefs.SetInt("对话ID" + str_value, _storage);
        storage_num++;
        PlayerPrefs.SetInt("对话数", storage_num);

    }
    /// <summary>
    /// 储存Role 解锁系统
    /// </summary>
    void role_sorage(int r_id) {
        // sound.toggle reads these back as 解锁数值0 up to the 解锁 count.
        string str_value = role_num.ToString();
        PlayerPrefs.SetInt("解锁数值" + str_value, r_id);
        role_num++;
        PlayerPrefs.SetInt("解锁", role_num);


    }
    //线索删除
    void cue_del()
    {
        // The count key is deleted only after the loop, because the loop bound reads it on every
        // pass.
        for (int i = 0; i < PlayerPrefs.GetInt("线索", 0); i++)
        {

            PlayerPrefs.DeleteKey("线索数值" + i.ToString());
        }
        PlayerPrefs.DeleteKey("线索");

    }
    //ID删除
    void talk_del()
    {
        
        for (int i = 0; i < PlayerPrefs.GetInt("对话数", 0); i++)
        {
            PlayerPrefs.DeleteKey("对话ID" + i.ToString());

        }
        PlayerPrefs.DeleteKey("对话数");
    }
    /// <summary>
    /// Called by name through Invoke in Update.
    /// </summary>
    void toscence()
    {
        SceneManager.LoadScene("main");
    }
        /// <summary>
        /// 复制字符到自定义位置
        /// </summary>
    public void text_storage(int n)
    {
        // Fills slot n: the frame's text shows the 文字内容 of start_ID and is saved under 存储点文字 plus
        // n. In tap mode that row is the one the next tap will show.
        Transform p_ui = game_ui.transform.Find("p_storage");
        Text word = p_ui.transform.Find("frame" + n.ToString ()).transform.Find ("show/word").transform.GetComponent<Text> ();
        text_word(word);
        //储存数字
        PlayerPrefs.SetString ("存储点文字" + n.ToString (), word.text);
    }
    //辅助
    private void text_word(Text _text)
    {
        _text.text = GetDataByIdAndName(start_ID, "文字内容");
    }


    //背景动画
    System.Collections.IEnumerator Change_bg()
    {

        
             // A copy of the color; each step writes it back with the new alpha.
             Color c_bg2 = GameObject.Find("bg").transform.GetComponent<SpriteRenderer>().color;
         
             float fade_out;
             // Alpha falls from 1 by 0.02 every 0.02 s to about 0.1, close to 0.9 s; the fade-in
             // below climbs back the same way.
             for (fade_out = 1; fade_out >= 0.1f; fade_out -= 0.02f)
             {
                 c_bg2.a = fade_out;

                 GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().color = c_bg2;

                 yield return new WaitForSeconds(0.02f);

             }
        //替换背景


        GameObject.Find("bg").transform.GetComponent<SpriteRenderer>().sprite = Resources.Load("Ui/back/" + ground, typeof(Sprite)) as Sprite;
             // The sprite is the background of the row that started the fade, which produce keeps
             // in ground.
             float fade_in;
             for (fade_in = 0.1f; fade_in <= 1f; fade_in += 0.02f)
             {
                 c_bg2.a = fade_in;

                 GameObject.Find("bg").gameObject.GetComponent<SpriteRenderer>().color = c_bg2;

                 yield return new WaitForSeconds(0.02f);

             }

         StopCoroutine(Change_bg());

     }
}
