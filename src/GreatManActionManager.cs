/*
 * Loads situation-based action lists, each entry giving a great man id, a motion and a voice file,
 * from a JSON asset. It then gathers the lists for the chosen situations, loads each voice clip
 * from an asset bundle and plays a random matching action. The parsed table, the AudioSource and
 * the volume are static and shared; the gathered _actions and loaded _voices belong to each
 * instance. init and setAssets must run before initActions. initActions first gathers actions and
 * then loads voices one at a time before calling onSuccess, and playVoice finds clips only after
 * that. Title actions come from saved data under "title_voices" when present, and from the parsed
 * asset otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using JsonDeserialization;
using SaveData;

//各シチュエーションによる偉人の動きを管理するクラス
public class GreatManActionManager : MonoBehaviour
{
    //偉人の行動リスト
    static GreatManActions _greatManActions;


    //現在使われている偉人の行動リスト
    List<GreatManAction> _actions;

    //ボイス用のソース
    static AudioSource _voiceSource;

    //ボイス用のオーディオクリップ
    List<AudioClip> _voices;

    //強制再生をするか
    bool _isForcibly;

    /// <summary>
    /// This is a one-shot override; playAction clears it after an action is played.
    /// </summary>
    public bool isForcibly
    {
        set { _isForcibly = value; }
    }


    //偉人のシチュエーション
    public enum Situation
    {
        title,
        enter,
        tap,
        decide,
        profile,
        loading
    }


    //初期化処理
    public static void init()
    {
        // The AudioSource is added to GameManager's object only once, so a repeated init only
        // resets the volume to the default.
        if (_voiceSource == null)
        {
            _voiceSource = GameManager.gameManager.gameObject.AddComponent<AudioSource>();
        }

        volume = GameDefine.DEFAULT_VOICE_VOLUME;
        _voiceSource.volume = volume;
    }

    //偉人の行動リストをセットする
    public static bool setAssets(Object[] objects)
    {
        // Only the first object is parsed, and only when its type is exactly TextAsset; its text
        // replaces the whole shared action table.
        if (objects == null)
        {
            Debug.Log("アセットバンドルが無いか中身が空です");
            return false;
        }

        if (objects[0].GetType() == typeof(TextAsset))
        {
            var textAsset = objects[0] as TextAsset;

            try
            {
                _greatManActions = JsonUtility.FromJson<GreatManActions>(textAsset.ToString());
            }
            catch (System.Exception e)
            {
                Debug.Log("Json Error: " + e.Message);
                return false;
            }

            return true;
        }

        return false;
    }

    #region 偉人のシチュエーションマネージャーのシングルトンのインスタンス
    /// <summary>
    /// Each call builds a new GameObject with a fresh component; nothing here looks for an existing
    /// instance.
    /// </summary>
    public static GreatManActionManager create()
    {
        //シチュエーションマネージャーのオブジェクトを生成
        var instance = new GameObject("GreatManActionManager").AddComponent<GreatManActionManager>();
        return instance;
    }
    #endregion

    //偉人のアクションマネージャーのメンバを初期化する。
    public void initActions(Situation[] situations, UnityAction onSuccess)
    {
        // The completion step resets _voices before loading, so a repeated initActions discards
        // previously loaded clips.
        var action = new UnityAction(() => {

            _voices = new List<AudioClip>();

            loadVoices(() =>
            {
                if (onSuccess != null)
                    onSuccess();
            });
        });

        

        StartCoroutine(getActions(situations, action));
        
    }

    //全体の音量をセットする
    public static void setVolume(float value)
    {
        volume = value;
        _voiceSource.volume = volume;
    }

    //現在使える偉人の行動リストを作成する
    IEnumerator getActions(Situation[] situations, UnityAction onDone)
    {
        // Situations are handled in the order given and their actions are appended, duplicates
        // included. Title is asynchronous, so the loop waits one frame at a time until its
        // callback sets isDone. Other situations finish at once, and a null list for them is
        // skipped.
        bool isDone = false;

        //行動リストの初期化
        _actions = new List<GreatManAction>();

        foreach (Situation situation in situations)
        {
            isDone = false;
            List<GreatManAction> actions = null;

            //アクションリストを取得
            if (situation == Situation.title)
            {
                var action = new UnityAction<List<GreatManAction>>((titleActions) =>
                {
                    actions = titleActions;
                    _actions.AddRange(actions);
                    isDone = true;
                });

                getTitleActions(action);
            }
            else
            {
                actions = getActionsBySituation(situation);

                if (actions != null)
                    _actions.AddRange(actions);

                isDone = true;
            }


            while (!isDone)
            {
                yield return null;
            }
        }

        if (onDone != null)
        {
            onDone();
        }
            

    }

    //リストに積まれた情報を元にボイスをロードする
    public void loadVoices(UnityAction onDone)
    {
        var action = new UnityAction(() => {

            Debug.Log("ボイス読み込み完了");

            if (onDone != null)
                onDone();
        });

        StartCoroutine(startLoadVoices(action));
    }

    /// <summary>
    /// Voices are loaded one after another in _actions order. A clip that fails or is null is
    /// skipped, so _voices can be shorter than _actions, and a voice file shared by two actions is
    /// loaded twice.
    /// </summary>
    IEnumerator startLoadVoices(UnityAction onComplete)
    {
        foreach (var action in _actions)
        {
            bool isDone = false;
            loadVoice(action.voice_file, (AudioClip clip) =>
            {
                if (_voices != null && clip != null)
                    _voices.Add(clip);

                isDone = true;
            });

            while (!isDone)
            {
                yield return null;
            }

        }

        yield return null;

        if (onComplete != null)
            onComplete();
    }

    //ボイスをロードする
    void loadVoice(string file, UnityAction<AudioClip> onDone)
    {
        AudioClip clip = null;
        // For example, voice_file "abc" becomes "story/albert_res/abc.bin".
        file = "story/albert_res/" + file + ".bin";

        var loader = AssetBundleLoader.create();
        // The callbacks are success with the loaded objects, an ignored progress callback and a
        // failure callback; each of the result paths calls onDone exactly once.
        loader.loadAssets(file,
            (Object[] objects) =>
            {
                // A null array is reported as no clip, so the waiting loop in startLoadVoices
                // goes on.
                if (objects != null)
                {
                    clip = (AudioClip)objects[0];

                    if (clip != null)
                    {
                        if (onDone != null)
                            onDone(clip);
                    }
                    else
                    {
                        if (onDone != null)
                            onDone(null);
                    }
                }
                else if (onDone != null)
                {
                    onDone(null);
                }
            },

            (float progress) =>
            {
            },

            () =>
            {
                // Failure reports a null clip so that the waiting loop in startLoadVoices still
                // ends.
                if (onDone != null)
                    onDone(null);
            },
            false
         );
    }


    /// <summary>
    /// シチュエーションに応じたアクションのセット
    /// </summary>
    /// <param name="situation"></param>
    public List<GreatManAction> getActionsBySituation(Situation situation)
    {
        List<GreatManAction> actions = null;

        // Title has no case here and returns null, because title lists come through
        // getTitleActions. _greatManActions must already be set by setAssets.
        switch (situation)
        {
            case Situation.enter:
                actions = _greatManActions.enter;
                break;
            case Situation.tap:
                actions = _greatManActions.tap;
                break;
            case Situation.decide:
                actions = _greatManActions.decide;
                break;
            case Situation.profile:
                actions = _greatManActions.profile;
                break;
            case Situation.loading:
                actions = _greatManActions.loading;
                break;

        }

        return actions;
    }


    //タイトルの偉人のボイス情報を取得
    void getTitleActions(UnityAction<List<GreatManAction>> onDone)
    {
        List<GreatManAction> actions = null;

        // A non-null saved object supplies the title list; a null result or the failure callback
        // uses the asset's title list instead. onDone is not null-checked here, which works
        // because getActions always passes one.
        SaveDataManager.load<TitleActions>("title_voices",
            (object obj) =>
            {
                if (obj != null)
                {
                    var actionData = (TitleActions)obj;
                    actions = actionData.actions;

                    onDone(actions);

                }
                else
                {
                    actions = _greatManActions.title;
                    onDone(actions);
                    
                }

                
            },

            () =>
            {
                //ローカルデータが無い場合 or 指定キーに対応する値がない場合

                actions = _greatManActions.title;
                onDone(actions);
            });
    }

    //現在のタイトルデータをセーブ
    public void saveTitleActions(UnityAction onDone)
    {
        // Without a parsed table this returns without calling onDone, so the caller's callback
        // never runs.
        if (_greatManActions == null)
        {
            return;
        }

        TitleActions actionData = new TitleActions();
        actionData.actions = _greatManActions.title;

        // Success and failure both just call onDone, so the caller cannot tell whether the save
        // worked.
        SaveDataManager.save(actionData, "title_voices",

        () =>
        {
            //ローカルデータ保存完了
            onDone();
            
        },

        () =>
        {
            //ローカルデータ保存失敗
            onDone();
            
        });
    }

    /// <summary>
    /// 偉人にアクションを起こす
    /// </summary>
    /// <param name="greatManId"></param>
    /// <param name="situation"></param>
    public void playAction(int greatManId, Situation situation, GreatMan greatMan = null)
    {
        //偉人が待機中でなく強制再生でもなければ終了
        if (greatMan != null && _isForcibly == false && greatMan.isIdle != true)
        {
            return;
        }

        // Actions come from the parsed table, not from _actions, so any situation works here, but
        // its voice plays only if initActions loaded that clip.
        List<GreatManAction> actions = new List<GreatManAction>();

        //シチュエーションに応じた動き
        actions = getActionsBySituation(situation);

        //偉人によって音声の動きを変化させる
        actions = actions.FindAll(action => action.greatman_id == greatManId);
        // Random.Range with ints excludes the maximum, so three matches give 0, 1 or 2. With no
        // matches the index is 0, but the next check returns before it is used.
        int actionIndex = Random.Range(0, actions.Count);

        if (actions.Count < 1)
            return;

        if (greatMan != null)
            greatMan.startMotion(actions[actionIndex].motion, false, true);

        playVoice(actions[actionIndex].voice_file);

        // The flag is cleared only after an action plays; the early return for no matching actions
        // leaves a forced request pending.
        _isForcibly = false;

    }

    /// <summary>
    /// 音声を再生する
    /// </summary>
    /// <param name="name"></param>
    public void playVoice(string name)
    {

        if(string.IsNullOrEmpty(name))
        {
            return;
        }

        if (_voices == null)
        {
            Debug.Log("ボイスアセットバンドルが存在しません");
            return;
        }

        if (_voices.Count < 1)
        {
            Debug.Log("ボイス素材"+ name+" が存在しません");
            return;
        }

        Debug.Log("ボイス : " + name + "を再生");
        // The current voice is stopped before the lookup, so even a name with no loaded clip
        // silences what was playing.
        if (_voiceSource.isPlaying)
        {
            _voiceSource.Stop();
        }

        // Clips are matched by their asset name against the voice_file value, and the first match
        // wins.
        int index = _voices.FindIndex(c => c.name == name);
        if (index < 0)
            return;

        //現在のボイスリストからボイス再生
        AudioClip voice = _voices[index];

        if (voice != null)
        {
            if (_voiceSource.isPlaying)
            {
                _voiceSource.Stop();
            }
            
            _voiceSource.PlayOneShot(voice);
        }
        
    }

    /// <summary>
    /// ボイスをランダムに再生する
    /// </summary>
    public void playVoiceRandom()
    {
        // This picks from all loaded clips regardless of great man or situation.
        if (_voices.Count < 1)
            return;

        int voiceIndex = Random.Range(0, _voices.Count);
        AudioClip voice = _voices[voiceIndex];

        if (voice != null)
        {
            if (_voiceSource.isPlaying)
            {
                _voiceSource.Stop();
            }

            _voiceSource.PlayOneShot(voice);
        }
    }

    //全体の音量値を保存
    public static float volume;
}
