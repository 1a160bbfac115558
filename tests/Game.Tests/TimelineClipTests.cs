/*
 * Checks the game's custom timeline clips. Each test builds a TimelineAsset in code, binds tracks
 * and exposed names on a PlayableDirector, and calls Play so the graph exists.
 * CinematicTests.PlayClip then runs one clip's behaviour at a time. Effects are read from the
 * bound Animator, the SceneRenderer's private camera targets, the ScreenFlash and the audio
 * manager. Clip assets come from the Clip helper. Private fields are set by reflection, including
 * the exposedName inside an ExposedReference.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// The game's own timeline clips (src/UnityEngine/Timeline). The director builds the graph when it
/// plays; each clip's behaviour is then called as the engine calls it when the playhead enters the
/// clip, and it acts on its bound object or on the scene renderer through its event.
/// </summary>
public class TimelineClipTests : EngineTest
{
    /// <summary>Names a clip's ExposedReference field, as the Inspector does when a scene object is dropped on it.</summary>
    public static void Expose(object asset, string field, string name)
    {
        object reference = Get<object>(asset, field);
        // ExposedReference is a struct, so Get returns a boxed copy. The name is set on that box
        // and written back with Set; without the last step the asset would keep its old name.
        reference.GetType().GetField("exposedName").SetValue(reference, name);
        Set(asset, field, reference);
    }

    private static T Clip<T>(TrackAsset track, out TimelineClip clip) where T : PlayableAsset
    {
        // CreateClip adds a clip of type T to the track. Its asset is cast back to T so the caller
        // can set fields on it.
        clip = track.CreateClip<T>();
        return (T)clip.asset;
    }

    private static Vector3 Target(SceneRenderer renderer)
    {
        // toPosition is the renderer's private camera target, read by reflection.
        return Get<Vector3>(renderer, "toPosition");
    }

    [Fact]
    public void EachClipActsOnItsBoundObject()
    {
        // The started game scene supplies the SceneRenderer and ScreenFlash that the camera clips
        // act on.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        SceneRenderer renderer = Object.FindObjectOfType<SceneRenderer>();
        GameObject owner = new GameObject("Cutscene");
        PlayableDirector director = owner.AddComponent<PlayableDirector>();
        Animator actor = new GameObject("Actor").AddComponent<Animator>();
        Transform focus = new GameObject("FocusTarget").transform;
        focus.position = new Vector3(1f, 2f, 0f);
        PlayableCallBack callBack = owner.AddComponent<PlayableCallBack>();
        // The callback component is reached through the exposed name callBack, which is resolved
        // by the director below.
        callBack.unityEvent = new UnityEvent();
        int called = 0;
        callBack.unityEvent.AddListener(() => called++);

        TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        TimelineClip setTrigger, setBool, playAnimation, zoom, focusClip, shake, flash, rotation, resetRotation, audio, callBackClip;
        CustomAnimationTrack animation = timeline.CreateTrack<CustomAnimationTrack>("Animation");
        Clip<SetTrigger>(animation, out setTrigger).triggerName = "Jump";
        SetBool boolAsset = Clip<SetBool>(animation, out setBool);
        boolAsset.boolName = "Sleeping";
        boolAsset.boolValue = true;
        Clip<PlayAnimation>(animation, out playAnimation).animationName = "WakeUp";
        // Binding the animation track to the actor makes it receive the trigger, the bool and the
        // state change.
        director.SetGenericBinding(animation, actor);
        CameraTrack camera = timeline.CreateTrack<CameraTrack>("Camera");
        // zoom is a private field on both Zoom and Focus, so it is set by reflection.
        Set(Clip<Zoom>(camera, out zoom), "zoom", 2f);
        Focus focusAsset = Clip<Focus>(camera, out focusClip);
        Set(focusAsset, "zoom", 4f);
        Expose(focusAsset, "targetPosition", "focus");
        // The director resolves the name focus to the FocusTarget transform at (1, 2).
        director.SetReferenceValue("focus", focus);
        Shake shakeAsset = Clip<Shake>(camera, out shake);
        shakeAsset.time = 1.5f;
        shakeAsset.strength = 3f;
        Clip<Flash>(camera, out flash);
        Clip<Rotation>(camera, out rotation).angle = 90f;
        Clip<ResetRotation>(camera, out resetRotation).angleToResetTo = 0f;
        AudioPlayer audioAsset = Clip<AudioPlayer>(timeline.CreateTrack<TetragonAudioTrack>("Audio"), out audio);
        audioAsset.audioType = AudioCathegory.MUSIC;
        audioAsset.audioPath = "event:/Music/Cutscene";
        audioAsset.play = true;
        Expose(Clip<CallBackPlayableAsset>(timeline.CreateTrack<CallBackTrack>("Callbacks"), out callBackClip), "callBackExposedReference", "callBack");
        director.SetReferenceValue("callBack", callBack);
        director.playableAsset = timeline;
        // Play builds the playable graph, which PlayClip needs before it can reach a clip's
        // behaviour.
        director.Play();

        CinematicTests.PlayClip<SetTriggerBehaviour>(director, setTrigger);
        CinematicTests.PlayClip<SetBoolBehaviour>(director, setBool);
        CinematicTests.PlayClip<PlayAnimationBehaviour>(director, playAnimation);
        Assert.True(actor.GetBool("Jump"));
        Assert.True(actor.GetBool("Sleeping"));
        Assert.True(actor.GetCurrentAnimatorStateInfo(0).IsName("WakeUp"));

        CinematicTests.PlayClip<ZoomBehaviour>(director, zoom);
        // A zoom of 2 is expected to give a target of z -6.5 at the origin, and a focus with zoom
        // 4 a target of z -3.25 at the focus position.
        Assert.Equal(new Vector3(0f, 0f, -6.5f), Target(renderer));
        CinematicTests.PlayClip<FocusBehaviour>(director, focusClip);
        Assert.Equal(new Vector3(1f, 2f, -3.25f), Target(renderer));
        CinematicTests.PlayClip<ShakeBehaviour>(director, shake);
        Assert.Equal(1.5f, Get<float>(renderer, "shakeTime"));
        Assert.Equal(3f, Get<float>(renderer, "shakeStrenght"));
        CinematicTests.PlayClip<FlashBehaviour>(director, flash);
        Assert.True(Get<bool>(Object.FindObjectOfType<ScreenFlash>(), "isAnimating"));
        CinematicTests.PlayClip<RotationBehaviour>(director, rotation);
        Assert.Equal(90f, Get<Quaternion>(renderer, "toRotation").eulerAngles.z, 3);
        // The camera is turned to 30 degrees first, so resetting to 0 has to change the rotation
        // target.
        game.SceneCamera.transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
        CinematicTests.PlayClip<ResetRotationBehaviour>(director, resetRotation);
        Assert.Equal(0f, Get<Quaternion>(renderer, "toRotation").eulerAngles.z, 3);

        CinematicTests.PlayClip<AudioPlayerBehaviour>(director, audio);
        Assert.True(AudioManager.Instance.IsPlaying("event:/Music/Cutscene"));
        // The callback clip finds its component through the exposed name and raises its UnityEvent
        // once.
        CinematicTests.PlayClip<CallBackBehaviour>(director, callBackClip);
        Assert.Equal(1, called);
        Assert.Empty(errors);
    }

    [Fact]
    public void CurvesNeedTwoKeysAndAClipNamesTheAnimationItPlays()
    {
        GameObject owner = new GameObject("Cutscene");
        PlayableDirector director = owner.AddComponent<PlayableDirector>();
        Animator actor = new GameObject("Actor").AddComponent<Animator>();
        TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        TimelineClip zoom, rotation, focus, resetRotation, play;
        CameraTrack camera = timeline.CreateTrack<CameraTrack>("Camera");
        // A one-key curve is expected to be dropped, leaving ease null on the behaviour. A two-key
        // curve is passed on as the same instance.
        AnimationCurve oneKey = new AnimationCurve(new Keyframe(0f, 0f));
        AnimationCurve twoKeys = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        Set(Clip<Zoom>(camera, out zoom), "ease", oneKey);
        Clip<Rotation>(camera, out rotation).ease = twoKeys;
        Set(Clip<Focus>(camera, out focus), "ease", twoKeys);
        Clip<ResetRotation>(camera, out resetRotation).ease = oneKey;
        CustomAnimationTrack animation = timeline.CreateTrack<CustomAnimationTrack>("Animation");
        PlayAnimation playAsset = Clip<PlayAnimation>(animation, out play);
        playAsset.animationName = "Ignored";
        // With a clip assigned, the animator state comes from the clip's name and animationName is
        // ignored.
        playAsset.clip = new AnimationClip { name = "FromClip" };
        director.SetGenericBinding(animation, actor);
        director.playableAsset = timeline;
        director.Play();

        PlayableGraph graph = director.playableGraph;
        // The camera track's mixer is the first input of the graph's root. Its inputs follow the
        // clip order: zoom, rotation, focus, reset.
        Playable cameraMixer = graph.GetRootPlayable(0).GetInput(0);
        Assert.Null(((ScriptPlayable<ZoomBehaviour>)cameraMixer.GetInput(0)).GetBehaviour().ease);
        Assert.Same(twoKeys, ((ScriptPlayable<RotationBehaviour>)cameraMixer.GetInput(1)).GetBehaviour().ease);
        Assert.Same(twoKeys, ((ScriptPlayable<FocusBehaviour>)cameraMixer.GetInput(2)).GetBehaviour().ease);
        Assert.Null(((ScriptPlayable<ResetRotationBehaviour>)cameraMixer.GetInput(3)).GetBehaviour().ease);
        CinematicTests.PlayClip<PlayAnimationBehaviour>(director, play);
        Assert.True(actor.GetCurrentAnimatorStateInfo(0).IsName("FromClip"));
        Assert.Empty(errors);
    }

    [Fact]
    public void AudioClipsStartOrStopByKindAndAnUnboundCallBackIsSkipped()
    {
        // This test starts no game scene, so the audio manager is initialized here.
        AudioManager.Instance.Initialize();
        GameObject owner = new GameObject("Cutscene");
        PlayableDirector director = owner.AddComponent<PlayableDirector>();
        TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        TetragonAudioTrack track = timeline.CreateTrack<TetragonAudioTrack>("Audio");
        TimelineClip loopOn, loopOff, oneShot, musicOff, ambience, callBack;
        AudioPlayer a = Clip<AudioPlayer>(track, out loopOn);
        a.audioType = AudioCathegory.SFX; a.looping = true; a.play = true; a.audioPath = "event:/Loop";
        a = Clip<AudioPlayer>(track, out loopOff);
        a.audioType = AudioCathegory.SFX; a.looping = true; a.play = false; a.audioPath = "event:/Loop";
        a = Clip<AudioPlayer>(track, out oneShot);
        a.audioType = AudioCathegory.SFX; a.play = false; a.audioPath = "event:/OneShot";
        a = Clip<AudioPlayer>(track, out musicOff);
        a.audioType = AudioCathegory.MUSIC; a.play = false; a.audioPath = "event:/Music";
        a = Clip<AudioPlayer>(track, out ambience);
        a.audioType = AudioCathegory.AMBIENCE; a.play = true; a.audioPath = "event:/Ambience";
        Expose(Clip<CallBackPlayableAsset>(timeline.CreateTrack<CallBackTrack>("Callbacks"), out callBack), "callBackExposedReference", "unbound");
        director.playableAsset = timeline;
        director.Play();

        // A looping SFX with play true starts its event, and the same path with play false stops
        // it.
        CinematicTests.PlayClip<AudioPlayerBehaviour>(director, loopOn);
        Assert.True(AudioManager.Instance.IsPlaying("event:/Loop"));
        CinematicTests.PlayClip<AudioPlayerBehaviour>(director, loopOff);
        Assert.False(AudioManager.Instance.IsPlaying("event:/Loop"));
        // A non-looping SFX is expected to be playing even though play is false.
        CinematicTests.PlayClip<AudioPlayerBehaviour>(director, oneShot);
        Assert.True(AudioManager.Instance.IsPlaying("event:/OneShot"));
        // Music is started by hand so the music clip with play false has something to stop.
        AudioManager.Instance.PlayMusic("event:/Music");
        CinematicTests.PlayClip<AudioPlayerBehaviour>(director, musicOff);
        Assert.False(AudioManager.Instance.IsPlaying("event:/Music"));
        CinematicTests.PlayClip<AudioPlayerBehaviour>(director, ambience);
        // An ambience clip with play true is expected not to be playing afterwards.
        Assert.False(AudioManager.Instance.IsPlaying("event:/Ambience"));
        // The name unbound is never given a value on the director, so the behaviour's callBack is
        // null and no error is logged.
        Assert.Null(CinematicTests.PlayClip<CallBackBehaviour>(director, callBack).callBack);
        Assert.Empty(errors);
    }
}
