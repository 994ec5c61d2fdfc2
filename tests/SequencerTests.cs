/*
 * Plays story scenarios built in memory through the Pelnorix sequencer and checks what each
 * command family leaves on screen. C builds one command with every option its Keys entry names,
 * Pre builds a preload entry, and Scenario serializes both lists together with a map from label
 * names to command indices. Play writes the scenario files into the World's persistent folder and
 * starts PelnorixPlayer on a new camera. Its finish callback sets the static finished flag, which
 * Play resets. Tests then step frames and taps and read the engine's objects by path, mostly its
 * Text components through the Text helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Pelnorix sequencer's command families, each played from scenario text.</summary>
public class SequencerTests
{
    // The option keys each command reads; every one stands in the scenario, null when not given.
    static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
    {
        { "canvas_show", "enabled" }, { "label", "name" }, { "name_area", "name" }, { "text", "text" },
        { "l", "" }, { "r", "" }, { "cm", "" }, { "msg_window_hide", "" }, { "subroutine_end", "" }, { "se_stop", "" }, { "voice_stop", "" },
        { "engine_init_bg", "crossfade_time" }, { "engine_init_subroutine", "storage" },
        { "pos_new", "name center_offset_x center_offset_y" }, { "depend_offset_pos", "name offset_x offset_y" },
        { "overlap_fadein", "wait color time" }, { "overlap_fadeout", "wait time" },
        { "jump", "target storage" }, { "subroutine", "target storage" }, { "wait", "time" }, { "bg", "wait storage method time" },
        { "l2d_chara_new", "name storage reflect jname" }, { "l2d_chara_face", "name face label" },
        { "l2d_chara_motion", "name motion group index" },
        { "l2d_chara_show", "wait name face motion pos time reflect zindex offset_x offset_y" },
        { "l2d_chara_hide", "wait name time" }, { "cc_z", "name zindex" }, { "cc_move_x", "wait name center_offset_x time ease" },
        { "cc_bright", "value" }, { "quake", "wait count time hmax vmax" },
        { "bgm_play", "wait storage loop volume time" }, { "bgm_stop", "wait time" },
        { "se_play", "storage loop clear volume" }, { "voice_play", "storage clear volume" },
    };

    /// <summary>
    /// Builds one command. Every key in Keys[cmd] starts null with its _is_default flag true, and
    /// each name/value pair then overrides a key and sets its flag false. For example, C("wait",
    /// "time", 300L) gives opt {time: 300, time_is_default: false}. A cmd absent from Keys throws
    /// KeyNotFoundException.
    /// </summary>
    static object C(string cmd, params object[] pairs)
    {
        Dictionary<string, object> opt = new Dictionary<string, object>();
        // An empty key string, as for "l", splits to nothing, so opt stays empty.
        foreach (string key in Keys[cmd].Split(' ', StringSplitOptions.RemoveEmptyEntries)) { opt[key] = null; opt[key + "_is_default"] = true; }
        // Pairs may name keys outside Keys, such as p1 or name_type_of. They are added the same
        // way, and a trailing odd value is ignored.
        for (int i = 0; i + 1 < pairs.Length; i += 2) { opt[(string)pairs[i]] = pairs[i + 1]; opt[pairs[i] + "_is_default"] = false; }
        return new Dictionary<string, object> { { "cmd", cmd }, { "opt", opt } };
    }

    /// <summary>
    /// A preload entry tells the engine which file to load, its type, and the name commands use for
    /// it.
    /// </summary>
    static object Pre(string type, string file, string name)
    {
        return new Dictionary<string, string> { { "type", type }, { "file_name", file }, { "register_name", name } };
    }

    /// <summary>
    /// label_map maps each label command's name to its index in cmd_list; for a repeated name the
    /// later index wins.
    /// </summary>
    static string Scenario(object[] cmds, params object[] preload)
    {
        Dictionary<string, int> labels = new Dictionary<string, int>();
        for (int i = 0; i < cmds.Length; i++)
        {
            Dictionary<string, object> c = (Dictionary<string, object>)cmds[i];
            if ((string)c["cmd"] == "label") labels[(string)((Dictionary<string, object>)c["opt"])["name"]] = i;
        }
        return JsonSerializer.Serialize(new Dictionary<string, object> { { "cmd_list", cmds }, { "preload_list", preload }, { "label_map", labels } });
    }

    /// <summary>
    /// Static, so it carries the finish of the current Play across the test's polling lambdas; Play
    /// resets it before each run.
    /// </summary>
    static bool finished;

    /// <summary>Plays test.alsj (and sub.alsj) from a folder of their own, with the shipped body and art.</summary>
    static void Play(World world, string main, string sub = null)
    {
        // Each World has its own persistent path, so scenario files from one test never reach
        // another.
        string dir = Path.Combine(world.persistent, "scenario");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "test.alsj"), main);
        if (sub != null) File.WriteAllText(Path.Combine(dir, "sub.alsj"), sub);
        World.BootToTitle();
        GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.GUEST;
        finished = false;
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        // The scenario root is passed as a file URL ending in a slash, so "test.alsj" and
        // preloaded file names resolve inside that folder.
        Pelnorix.InitParam init = new Pelnorix.InitParam("file://" + dir + "/", "", "story/albert_res/", "body001.bin", 100f, 50f);
        PelnorixPlayer.create().play(camera, init, "test.alsj", null, null, null, () => finished = true);
        // The engine's root must exist and be active before any command output is read.
        Assert.True(World.RunUntil(() => Host.Find("/PelnorixEngine") != null && Host.Find("/PelnorixEngine").activeSelf));
    }

    /// <summary>
    /// Finds a Text under the engine's Canvas by name; a missing object throws.
    /// </summary>
    static string Text(string name) { return Host.Find("/PelnorixEngine/Canvas/" + name).GetComponent<Text>().text; }

    /// <summary>
    /// Text commands type the name and lines, r starts the second line, l waits for a tap, and cm
    /// clears both lines.
    /// </summary>
    [Fact]
    public void TextCommandsTypeNameAndLinesWaitForATapAndClear()
    {
        using (World world = new World())
        {
            Play(world, Scenario(new[] {
                C("canvas_show", "enabled", true),
                C("name_area", "name", "ch0001,ルートヴィヒ"),
                C("text", "text", "こんにちは、世界の皆さん"), C("r"), C("text", "text", "二行目"), C("l"),
                C("cm"), C("name_area", "name", "ナレーション"), C("text", "text", "終"), C("l"),
                C("text", "text", "わりまで読んでくださってありがとうございました"), C("l"), C("msg_window_hide") }));

            // From "ch0001,ルートヴィヒ" only the part after the comma is shown as the name.
            Assert.True(World.RunUntil(() => Text("TextName") == "ルートヴィヒ"));
            Assert.True(World.RunUntil(() => Text("TextMessage1").Length > 0));
            // The line is still typing here, and the tap below completes it at once.
            Assert.NotEqual("こんにちは、世界の皆さん", Text("TextMessage1"));
            Host.Tap();
            World.Run(0.3f);
            Assert.Equal("こんにちは、世界の皆さん", Text("TextMessage1"));
            Assert.Equal("二行目", Text("TextMessage2"));
            // Half a second more changes nothing, because l holds until a tap.
            World.Run(0.5f);
            Assert.Equal("二行目", Text("TextMessage2"));
            Assert.True(Host.Find("/PelnorixEngine/ViewText/ReturnMark").activeSelf);

            Assert.True(World.TapUntil(() => Text("TextMessage1") == "終"));
            Assert.Equal(string.Empty, Text("TextMessage2"));
            Assert.Equal("ナレーション", Text("TextName"));
            // Text added to a line and skipped stands after what the line held.
            Assert.True(World.TapUntil(() => Text("TextMessage1").Length > 1));
            Host.Tap();
            World.Run(0.3f);
            Assert.Equal("終わりまで読んでくださってありがとうございました", Text("TextMessage1"));
            Assert.True(World.TapUntil(() => finished));
            // After msg_window_hide and the end of play, the engine's canvas is no longer shown.
            Assert.False(Host.Find("/PelnorixEngine") != null && Host.Find("/PelnorixEngine/Canvas").activeSelf);
            World.NoErrors();
        }
    }

    [Fact]
    public void JumpsLabelsAndSubroutinesWithTypedArgumentsRunInOrder()
    {
        using (World world = new World())
        {
            // Under name_type_of and text_type_of 0 the placeholders are replaced inside text.
            // Under time_type_of 1 the string "300" becomes the wait time, which the elapsed-time
            // check below confirms.
            string sub = Scenario(new[] {
                C("label", "name", "say"), C("name_area", "name", "?@1?", "name_type_of", 0L),
                C("wait", "time", "?@2", "time_type_of", 1L), C("text", "text", "?@3?", "text_type_of", 0L), C("subroutine_end") });
            Play(world, Scenario(new[] {
                C("canvas_show", "enabled", true), C("engine_init_subroutine", "storage", "sub.alsj"),
                C("subroutine", "target", "say", "p1", "ガリレオ", "p2", "300", "p3", "呼ばれた"),
                C("text", "text", "戻った"), C("l"),
                C("jump", "target", "nowhere"), C("jump", "target", "end"),
                C("text", "text", "飛ばされる"), C("l"),
                C("label", "name", "end"), C("cm"), C("text", "text", "最後"), C("l") },
                Pre("scenario", "sub.alsj", "sub.alsj")), sub);

            DateTime start = DateTime.Now;
            Assert.True(World.RunUntil(() => Text("TextMessage1").StartsWith("呼ばれた")));
            // The subroutine's 300 millisecond wait runs before its text appears.
            Assert.True((DateTime.Now - start).TotalMilliseconds >= 300);
            Assert.Equal("ガリレオ", Text("TextName"));
            // The returned text is appended to the subroutine's line, because neither l nor cm
            // comes between them.
            Assert.True(World.RunUntil(() => Text("TextMessage1") == "呼ばれた戻った"));
            Assert.True(World.TapUntil(() => Text("TextMessage1") == "最後"));
            // The jump to "nowhere", a label absent from label_map, does not stop play, and the
            // jump to end skips the line that would be logged.
            Assert.False(World.Logged("飛ばされる"));
            Assert.True(World.TapUntil(() => finished));
            World.NoErrors();
        }
    }

    /// <summary>
    /// The background crossfades in, the overlap fades in and out, and the quake shakes the
    /// background without holding the script.
    /// </summary>
    [Fact]
    public void BackgroundOverlapQuakeAndWaitRunForTheirTime()
    {
        using (World world = new World())
        {
            Play(world, Scenario(new[] {
                C("canvas_show", "enabled", true), C("engine_init_bg", "crossfade_time", 200L),
                C("bg", "storage", "bg01", "method", "crossfade"),
                C("overlap_fadein", "color", "ff0000", "time", 200L),
                C("quake", "count", 2L, "time", 200L, "hmax", 10L, "vmax", 10L, "wait", false),
                C("wait", "time", 300L),
                C("overlap_fadeout", "time", 200L), C("bg"), C("l") },
                Pre("img_bg", "bg01.png", "bg01")));

            // DataFix appears once the crossfade has placed the preloaded bg01 sprite.
            Assert.True(World.RunUntil(() => Host.Find("/PelnorixEngine/ViewBG/DataFix") != null));
            Assert.Equal("bg01", Host.Find("/PelnorixEngine/ViewBG/DataFix").GetComponent<SpriteRenderer>().sprite.texture.name);
            Assert.True(World.RunUntil(() => Host.Find("/PelnorixEngine/ViewOverlap/Overlap").activeSelf));
            // With wait false the quake moves ViewBG while the following commands run.
            Assert.True(World.RunUntil(() => Host.Find("/PelnorixEngine/ViewBG").transform.position.x != 0));
            Assert.True(World.RunUntil(() => !Host.Find("/PelnorixEngine/ViewOverlap/Overlap").activeSelf));
            // After the quake ends, ViewBG is back at the origin, and the faded-out overlap keeps
            // its red color at alpha 0.
            Assert.Equal(Vector3.zero, Host.Find("/PelnorixEngine/ViewBG").transform.position);
            Assert.Equal(new Color(1, 0, 0, 0), Host.Find("/PelnorixEngine/ViewOverlap/Overlap").GetComponent<MeshRenderer>().material.color);
            Assert.True(World.TapUntil(() => finished));
            World.NoErrors();
        }
    }

    /// <summary>
    /// A Live2D character is placed from a named position plus its own offset, layered, lit, moved
    /// and hidden.
    /// </summary>
    [Fact]
    public void Live2DCharacterIsShownPlacedLayeredLitAndHidden()
    {
        using (World world = new World())
        {
            // The first l2d_chara_show comes before l2d_chara_new, and the scenario still reaches
            // the name line.
            Play(world, Scenario(new[] {
                C("canvas_show", "enabled", true),
                C("pos_new", "name", "left", "center_offset_x", -160L, "center_offset_y", 0L),
                C("depend_offset_pos", "name", "ch0003", "offset_x", 10L, "offset_y", 20L),
                C("l2d_chara_show", "name", "ch0003", "face", "smile", "motion", "greet", "pos", "left"),
                C("l2d_chara_new", "name", "ch0003", "storage", "ch0003_0001.bin", "jname", "ガリレオ"),
                C("l2d_chara_face", "name", "ch0003", "face", "smile"),
                C("l2d_chara_motion", "name", "ch0003", "motion", "greet", "group", "greet", "index", 0L),
                C("l2d_chara_show", "name", "ch0003", "face", "smile", "motion", "greet", "pos", "left", "time", 200L, "zindex", 3L),
                C("name_area", "name", "ch0003"), C("l"),
                C("cc_z", "name", "ch0003", "zindex", 5L), C("cc_bright", "value", 100L),
                C("cc_move_x", "name", "ch0003", "center_offset_x", 40L, "time", 200L, "ease", "qdo"),
                C("l2d_chara_hide", "name", "ch0003", "time", 100L), C("l"),
                C("cc_move_x", "name", "ch0003", "center_offset_x", 0L, "time", 100L), C("cc_move_x", "name", "ch0009", "center_offset_x", 0L), C("l") },
                Pre("char_live2d", "ch0003_0001.bin", "ch0003"), Pre("char_live2d", "ch0003_0001.bin", "ch0003")));

            Assert.True(World.RunUntil(() => Text("TextName") == "ガリレオ"));
            // An L2D_CHARA_MOTION failure for ch0003 is expected in the log.
            Assert.True(World.Logged("XXX Error. L2D_CHARA_MOTION キャラクタデータ（MdlCharacterLive2D）取得失敗 name=ch0003"));
            Transform sprite = Host.Find("/PelnorixEngine/Live2D Root/ch0003-MeshSprite").transform;
            // x is -160 from the position plus 10 from the offset, which gives -150; offset_y 20
            // ends as -20 in local y.
            Assert.Equal(new Vector3(-150, -20, 0), new Vector3(sprite.localPosition.x, sprite.localPosition.y, 0));
            Assert.True(Host.Find("/PelnorixEngine/Live2D Root/ch0003").activeSelf);
            // The mesh is fully opaque once the 200 millisecond show is over.
            Assert.Equal(1f, sprite.GetComponent<MeshFilter>().sharedMesh.colors[0].a);

            Host.Tap();
            Assert.True(World.RunUntil(() => !Host.Find("/PelnorixEngine/Live2D Root/ch0003").activeSelf));
            // The eased move to center_offset_x 40 ends at 360, and cc_bright 100 leaves the
            // material white.
            Assert.Equal(360f, sprite.localPosition.x);
            Assert.Equal(new Color(1, 1, 1, 1), sprite.GetComponent<MeshRenderer>().material.GetColor("_Color"));
            // A model preloaded twice is made once; a move without ease is linear, and one of a
            // character not shown ends at once.
            Assert.Single(Host.Find("/PelnorixEngine/Live2D Root").GetComponentsInChildren<GreatMan>(true));
            // The move to center_offset_x 0 ends at 320.
            Assert.True(World.TapUntil(() => sprite.localPosition.x == 320f));
            Assert.True(World.TapUntil(() => finished));
            World.NoErrors();
        }
    }

    /// <summary>
    /// Sounds play at the volume given in percent, and every stop command removes its source.
    /// </summary>
    [Fact]
    public void SoundsPlayAtTheirVolumesAndStop()
    {
        using (World world = new World())
        {
            Play(world, Scenario(new[] {
                C("canvas_show", "enabled", true),
                C("bgm_play", "storage", "bgm01", "volume", 50L, "time", 100L),
                C("se_play", "storage", "se01", "loop", true), C("voice_play", "storage", "voice01", "volume", 200L), C("l"),
                C("se_stop"), C("voice_stop"), C("bgm_stop", "time", 100L), C("l") },
                Pre("bgm", "bgm01.wav", "bgm01"), Pre("se", "se01.wav", "se01"), Pre("voice", "voice01.wav", "voice01")));

            // AudioSource.played records the names of the clips started, so the voice start can be
            // awaited.
            Assert.True(World.RunUntil(() => AudioSource.played.Contains("voice01")));
            World.Run(0.3f);
            Transform sound = Host.Find("/PelnorixEngine/Sound").transform;
            // A bgm volume of 50 is applied as 0.5, once the 100 millisecond fade has passed.
            Assert.Equal(0.5f, sound.Find("BGM Inst:1").GetComponent<AudioSource>().volume, 3);
            Assert.True(sound.Find("SE Inst:2").GetComponent<AudioSource>().isPlaying);
            Host.Tap();
            World.Run(0.5f);
            // After se_stop, voice_stop and the faded bgm_stop, no sound object remains under
            // Sound.
            Assert.Equal(0, sound.childCount);
            Assert.True(World.TapUntil(() => finished));
            World.NoErrors();
        }
    }
}
