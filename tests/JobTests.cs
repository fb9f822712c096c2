/*
 * Drives the host's Runner with the text commands a user would type, then checks what its show
 * command prints and what the scripts keep in PlayerPrefs. The constructor empties the saved
 * values, sends console output to a StringWriter and builds a Runner, which loads main and runs
 * its first frames, so every test starts there. Run returns only the text printed by its own
 * commands, and Saved reads a saved int with -1 for absence.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps its state in static members.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the host's command runner as a user does, from cleared saved data.
public class JobTests
{
    // story1 up to its choice row 104, and on through choice A and the condition row 107 to its last row 110.
    const string toChoice = "scene game1\ntap\ntap\ntap\ntap";
    const string toEnd = toChoice + "\npress game.changeA\ntap\ntap\ntap";

    readonly StringWriter output = new StringWriter();
    Runner runner;

    public JobTests()
    {
        // DeleteAll first loads any PlayerPrefs.txt and then empties the dictionary, so each test
        // starts from nothing; nothing here calls Save, so the file is not written.
        PlayerPrefs.DeleteAll();
        // Redirected before the Runner exists, so what main's first frames print, such as the
        // sign-in call counted below, is captured.
        Console.SetOut(output);
        runner = new Runner(1080, 1920);
    }

    // Runs the commands, one a line, and gives what they print.
    string Run(string commands)
    {
        // If the log already holds 120 characters, start is 120 and only what this batch printed
        // comes back; each line is one command followed by one frame.
        int start = output.ToString().Length;
        foreach (string line in commands.Split('\n')) runner.Run(line);
        return output.ToString().Substring(start);
    }

    /// <summary>
    /// GetInt falls back to -1 when the key is missing or holds a string, so -1 in an assertion
    /// means never set or deleted.
    /// </summary>
    static int Saved(string key) => PlayerPrefs.GetInt(key, -1);

    [Fact]
    public void ScreenFitMatchesWidthOnlyWhenNarrowerThan9To16()
    {
        // 1080/1920 is exactly 9:16 and expects 1; the second Runner's 1080/2340, about 0.46, is
        // narrower and expects 0.
        Assert.Contains("main  match: 1", Run("show"));
        runner = new Runner(1080, 2340);
        Assert.Contains("Canvas  match: 0", Run("scene Illustration\nshow"));
    }

    [Fact]
    public void MainSignsInOnceAndMenusChangeScenesWithAnAd()
    {
        // show prints only active objects, so by now the sign-in object has been hidden or
        // removed.
        Assert.DoesNotContain("main/loging", Run("show"));
        Run("press toScence.to novel");
        // The scene asked for by the press loads at the end of that command's frame, when the
        // Runner builds novel, so it is active once Run returns.
        Assert.Equal("novel", SceneManager.GetActiveScene().name);
        Run("press toScence.re_game");
        Assert.Equal("game1", SceneManager.GetActiveScene().name);
        string printed = output.ToString();
        // These count over the whole log since the constructor, across main's opening and both
        // scene changes.
        Assert.Single(Regex.Matches(printed, "android: loging"));
        Assert.Single(Regex.Matches(printed, "android: banner"));
        Assert.Equal(2, Regex.Matches(printed, "android: Screenadvertising").Count);
    }

    [Fact]
    public void ChapterChoiceKeepsProgressOfTheSameChapterAndTurnsOnItsLog()
    {
        Run("scene game1\ntap\nscene main\npress toScence.expend 1");
        Assert.Equal(1, Saved("对话数"));
        Assert.Contains("log2  on: True", Run("press toScence.expend 2\npress toScence.confirm\nshow"));
        Assert.Equal(2, Saved("章节"));
        Assert.Equal(-1, Saved("对话数"));
        Assert.Contains("log1  on: True", Run("scene main\npress toScence.expend 5\npress toScence.confirm\nshow"));
    }

    [Fact]
    public void PlayShowsEachLineWithItsSpeakersPrefabAndChangesMusic()
    {
        string opened = Run("press toScence.expend 1\nscene game1\nshow");
        Assert.Contains("Canvas  clip: bg6", opened);
        Assert.Contains("Canvas/head  sprite: chpater1", opened);
        Assert.Contains("bg  sprite: ground25 alpha: 1.00", opened);
        string shown = Run("tap\ntap\ntap\nshow");
        Assert.Contains("Canvas/dialog/lead(Clone)/Name  text: 男孩", shown);
        Assert.Contains("Canvas/dialog/aside(Clone)/Text  text: 台词102", shown);
        Assert.Contains("Canvas/dialog/role(Clone)/icon  sprite: 少女", shown);
        Assert.Contains("Canvas  clip: bg8", shown);
    }

    [Fact]
    public void AChoiceShowsItsOptionsAndGoesOnAtTheChosenLine()
    {
        // wait 0.02 gives Round(0.02 / 0.02) = 1, so its loop runs no frame and only the command's
        // own frame passes; Make strips the '!' that made the panel inactive, so its shown path
        // has none.
        string offered = Run(toChoice + "\nwait 0.02\nshow");
        Assert.Contains("Canvas/change_button/Change1/Text  text: 选项甲", offered);
        Assert.Contains("Canvas/change_button/Change2/Text  text: 选项乙", offered);
        string chosen = Run("press game.changeB\nshow");
        Assert.DoesNotContain("change_button", chosen);
        Assert.Contains("text: 台词106", chosen);
    }

    [Fact]
    public void CluesAndUnlocksAreKeptAndAMetConditionTakesJumpA()
    {
        Run(toChoice + "\npress game.changeA");
        Assert.Equal((1, 5), (Saved("线索"), Saved("线索数值0")));
        Assert.Equal((1, 2), (Saved("解锁"), Saved("解锁数值0")));
        string shown = Run("tap\ntap\nshow");
        Assert.Contains("text: 台词108", shown);
        Assert.DoesNotContain("台词109", shown);
    }

    [Fact]
    public void AConditionNotMetTakesJumpB()
    {
        string shown = Run(toChoice + "\npress game.changeB\ntap\ntap\nshow");
        Assert.Equal(-1, Saved("线索"));
        Assert.Contains("text: 台词109", shown);
        Assert.DoesNotContain("台词108", shown);
    }

    [Fact]
    public void ChapterEndFadesToTheLastBackgroundClearsCluesAndLogThenOpensMain()
    {
        // wait 1.2 rounds to 60 frames: 59 from the loop plus the command's own, 1.2 s on the
        // frame clock; the trailing space keeps ground2 from matching ground25.
        Assert.Contains("bg  sprite: ground2 ", Run(toEnd + "\nwait 1.2\nshow"));
        Assert.Equal((-1, -1, -1), (Saved("线索"), Saved("线索数值0"), Saved("对话数")));
        Assert.Equal("game1", SceneManager.GetActiveScene().name);
        Run("wait 1");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ResumeReplaysTheSavedLinesAndGoesOnWhereTheConditionLed()
    {
        Run(toChoice + "\npress game.changeB\ntap\nscene main");
        string replayed = Run("scene game1\nshow");
        // Six dialogue Text objects are rebuilt from the saved lines as game1 opens, before any
        // tap.
        Assert.Equal(6, Regex.Matches(replayed, "/Text  text: 台词").Count);
        Assert.Contains("text: 台词109", Run("tap\nshow"));
    }

    [Fact]
    public void SaveSlotsAreWrittenListedLoadedAndDeleted()
    {
        string written = Run("scene game1\ntap\ntap\npress toScence.write_storage 1\npress toScence.text_storage 1\n"
            + "press game.text_storage 1\npress toScence.empty\nshow");
        Assert.Contains("Canvas/p_storage/frame1/show/chaper  text: 第一卷·我与你的约定", written);
        Assert.Contains("Canvas/p_storage/frame1/show/word  text: 台词103", written);
        Assert.DoesNotContain("frame2/show", written);
        string listed = Run("scene main\npress toScence.expend 2\npress toScence.empty\npress toScence.read_storage 1\nshow");
        Assert.Contains("main/except/p_storage/frame1/show/word  text: 台词103", listed);
        Assert.Equal((1, 2), (Saved("章节"), Saved("对话数")));
        Assert.Contains("text: 台词102", Run("scene game1\nshow"));
        Assert.DoesNotContain("frame1/show", Run("scene main\npress toScence.del_storage 1\npress toScence.empty\nshow"));
        Assert.Equal((-1, -1), (Saved("存储位1"), Saved("当前对话数量1")));
    }

    [Fact]
    public void NovelOpensAtTheSavedPageAndShowsTheFirstNoticeAtPage0()
    {
        string reopened = Run("scene novel\npress toScence.Next_page\nscene main\nscene novel\nshow");
        Assert.Contains("novel/text/page1(Clone)", reopened);
        Assert.DoesNotContain("page0", reopened);
        string back = Run("press toScence.Up_page\nshow");
        Assert.Contains("novel/text/page0(Clone)", back);
        Assert.Contains("novel/first", back);
        Assert.DoesNotContain("page1", back);
        Assert.DoesNotContain("novel/first", Run("wait 2\nshow"));
    }

    [Fact]
    public void NovelStopsAtPage130WithTheLastNotice()
    {
        // The 131 presses try to go one past page 130; the count stays at 130 and only one page
        // object is shown.
        string last = Run("scene novel" + string.Concat(Enumerable.Repeat("\npress toScence.Next_page", 131)) + "\nshow");
        Assert.Equal(130, Saved("页数"));
        Assert.Single(Regex.Matches(last, "novel/text/page"));
        Assert.Contains("novel/text/page130(Clone)", last);
        Assert.Contains("novel/last", last);
    }

    [Fact]
    public void GalleryShowsOnlyUnlockedRoles()
    {
        string shown = Run("scene Illustration\nshow");
        Assert.Contains("Canvas/role1/clock", shown);
        Assert.DoesNotContain("role2/clock", shown);
    }

    [Fact]
    public void UnlocksOfALaterChapterAddToThoseBefore()
    {
        // wait 2.2 outlasts the end fade and the return to main, so chapter 2 is chosen there.
        Run(toEnd + "\nwait 2.2\npress toScence.expend 2\nscene game1\ntap");
        string shown = Run("scene Illustration\nshow");
        Assert.Contains("Canvas/role2/clock", shown);
        Assert.Contains("Canvas/role3/clock", shown);
    }

    [Fact]
    public void IllustrationBackgroundFadesToARandomGroundAgainAndAgain()
    {
        // wait 19 runs 950 frames; the number after ground is captured and must lie from 1 to 25.
        Match first = Regex.Match(Run("scene Illustration\nwait 19\nshow"), @"bg  sprite: ground(\d+) alpha: 1");
        Assert.InRange(int.Parse(first.Groups[1].Value), 1, 25);
        Assert.Matches(@"bg  sprite: ground\d+ alpha: 0", Run("wait 29\nshow"));
    }

    [Fact]
    public void ClearDataDeletesOneKeyOrAll()
    {
        // Press converts the rest of the line to the method's one string parameter, so the key is
        // passed as written.
        Run("press toScence.expend 2\nscene novel\npress toScence.Next_page\npress toScence.dele_key 页数");
        Assert.Equal((-1, 2), (Saved("页数"), Saved("章节")));
        Run("press toScence.dele");
        Assert.Equal(-1, Saved("章节"));
    }
}
