/*
 * Drives the game's UI and gameplay components inside the shared scene and checks what they move,
 * show, destroy and report to Lua. The constructor swaps five Lua global handlers for recorders
 * that append each call to the Lua string calls. Calls() reads and clears that string. Dispose
 * puts the saved handlers back, resets time scale and mouse position, and destroys the objects
 * made through Make. Components are mostly added to inactive objects, so their fields can be set
 * before the objects are switched on.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using FENVEVEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Scene")]
public class ComponentTests : System.IDisposable
{
    /// <summary>
    /// Opens a Lua loop over the five handler names; each use appends the loop body and the end
    /// that closes it.
    /// </summary>
    const string Handlers = "for n in ('OnFishDie OnDoubleClickFish CallUIEvent OnBulletHitFish OnMonsterClicked'):gmatch('%S+') do ";
    readonly SceneFixture scene;
    readonly List<GameObject> made = new List<GameObject>();

    // Lua's handlers note their calls in calls; the hall's own come back afterwards.
    public ComponentTests(SceneFixture scene)
    {
        this.scene = scene;
        // Each recorder writes its name and arguments space-separated, userdata by its name and
        // anything else by tostring, then a semicolon, so OnFishDie with fish 4 and 0 adds
        // "OnFishDie 4 0;". The last end closes the loop opened by Handlers.
        UnityToLua.luaMgr.DoString("calls = '' savedHandlers = {} " + Handlers + "savedHandlers[n] = _G[n] _G[n] = function(...) local a = {n, ...} "
            + "for i, v in ipairs(a) do a[i] = type(v) == 'userdata' and v.name or tostring(v) end calls = calls .. table.concat(a, ' ') .. ';' end end");
    }

    public void Dispose()
    {
        UnityToLua.luaMgr.DoString(Handlers + "_G[n] = savedHandlers[n] end");
        Time.timeScale = 1;
        StandIn.SetMousePosition(Vector3.zero);
        foreach (GameObject go in made)
        {
            // Objects the tested code destroyed, such as tweens with finishDestroy, test false
            // here and are skipped.
            if (go)
            {
                Object.Destroy(go);
            }
        }
        StandIn.Step();
    }

    string Calls()
    {
        // Returns the recorded text and empties it, so each check sees only the calls made since
        // the previous read.
        return (string)UnityToLua.luaMgr.DoString("local c = calls calls = '' return c")[0];
    }

    GameObject Make(string name, float x = 0, float y = 0, float z = 0, bool active = true, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // The active state is set before any component is added, so components on an inactive
        // object stay asleep until it is switched on.
        go.SetActive(active);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, z);
        made.Add(go);
        return go;
    }

    // Inactive, so the script wakes with the fields the test sets.
    T Off<T>(string name) where T : Component
    {
        return Make(name, active: false).AddComponent<T>();
    }

    [Fact]
    public void TweensFollowTheirCurvesAndEffectsPlayHideOrGo()
    {
        UITweenScale scale = Off<UITweenScale>("scale");
        scale.tagetScale = new Vector3(3, 3, 3);
        scale.IgnoreTimeScale = false;
        scale.finishDestroy = true;
        Transform target = Make("target", 100).transform;
        UITweenPosition pos = Off<UITweenPosition>("pos");
        pos.playType = TweenType.pingPang;
        pos.tagetObj = target;
        UITweenRotation rot = Off<UITweenRotation>("rot");
        rot.playType = TweenType.loop;
        rot.tagetRotation = new Vector3(0, 90, 0);
        UITweenCurvesPosition curves = Off<UITweenCurvesPosition>("curves");
        curves.tagetPosition = new Vector3(10, 0, 0);
        curves.curve2 = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        curves.dela = -0.3f;
        curves.finishDestroy = true;
        UITweenPosition once = Off<UITweenPosition>("once");
        once.tagetPosition = new Vector3(0, 50, 0);
        UITweenRotation turn = once.gameObject.AddComponent<UITweenRotation>();
        turn.tagetRotation = new Vector3(0, 0, 90);
        scale.Speed = pos.Speed = rot.Speed = curves.Speed = once.Speed = turn.Speed = 2;

        AnimPlay fx = Off<AnimPlay>("fx");
        GameObject spark = Make("spark", parent: fx.transform);
        spark.AddComponent<ParticleSystem>();
        fx.particals = new[] { fx.gameObject.AddComponent<ParticleSystem>() };
        fx.animations = new[] { fx.gameObject.AddComponent<Animation>() };
        fx.audios = new[] { fx.gameObject.AddComponent<AudioSource>() };
        fx.audios[0].clip = AudioClip.Create("boom", 1, 1, 8000, false);
        fx.gameObject.AddComponent<Animator>();
        fx.gameObject.AddComponent<TXAnim>().animName = "burst";
        DestroyYield hide = Off<DestroyYield>("hide");
        DestroyYield off = Off<DestroyYield>("off");
        hide.hide = true;
        hide.timer = off.timer = 0.2f;
        DestroyYieldGC stopped = Off<DestroyYieldGC>("stopped");
        DestroyYieldGC gcGone = Off<DestroyYieldGC>("gcGone");
        AnimationCtrl ctrl = Off<AnimationCtrl>("ctrl");
        foreach (GameObject go in made.ToArray())
        {
            go.SetActive(true);
        }
        // off is disabled at once, so its 0.2 s timer never acts and the object is still there and
        // active at the end.
        off.enabled = false;
        // stopped is enabled and then disabled and survives, gcGone stays enabled and is gone by
        // the end, and ctrl is gone after its OnAnimationEnd message.
        stopped.Enable();
        stopped.Disable();
        gcGone.Enable();
        ctrl.SendMessage("OnAnimationEnd");

        // Stopped time holds back the scaled tween, not the IgnoreTimeScale one.
        Time.timeScale = 0;
        Assert.True(scene.RunUntil(() => pos.transform.localPosition.x > 0, 2));
        Assert.Equal(Vector3.one, scale.transform.localScale);
        Time.timeScale = 1;
        // The target moves to x 200 after the tween began, and the count below waits for x 199.99,
        // so the tween follows the target's current position.
        target.localPosition = new Vector3(200, 0, 0);
        StandIn.Step();
        Assert.Equal(Vector3.zero, curves.transform.localPosition);
        float side = 0, angle = 0;
        int turns = 0;
        bool looped = false;
        Assert.True(scene.RunUntil(() =>
        {
            // pingPang: out to the moved target, back to the start, out again.
            float x = pos.transform.localPosition.x;
            // turns goes from 0 to 1 when x reaches about 200, from 1 to 2 when x is back at
            // exactly 0, and from 2 to 3 once x leaves 0 again.
            turns += turns == 0 && x >= 199.99f || turns == 1 && x == 0 || turns == 2 && x > 0 ? 1 : 0;
            // A drop of more than 30 degrees between checks, say from 88 to 2, means the looping
            // rotation wrapped back to its start.
            looped |= rot.transform.localEulerAngles.y < angle - 30;
            angle = rot.transform.localEulerAngles.y;
            // curves is destroyed when it finishes, so its peak height is kept only while it
            // exists; curve2 peaks at the middle and is expected to lift it above 40.
            side = curves ? System.Math.Max(side, curves.transform.localPosition.y) : side;
            return turns == 3 && looped && !ctrl && !scale && !curves && !gcGone && !hide.gameObject.activeSelf;
        }, 5));
        Assert.True(side > 40);
        // hide ends hidden but not destroyed, off was disabled before its timer ran, and stopped
        // was disabled after it started.
        Assert.True(hide && off && off.gameObject.activeSelf && stopped);
        // Finished once tweens play again from their own start when shown again.
        Assert.Equal(new Vector3(0, 50, 90), new Vector3(0, once.transform.localPosition.y, once.transform.localEulerAngles.z));
        once.gameObject.SetActive(false);
        once.gameObject.SetActive(true);
        Assert.Equal(Vector3.zero, new Vector3(0, once.transform.localPosition.y, once.transform.localEulerAngles.z));

        fx.gameObject.SetActive(false);
        fx.gameObject.SetActive(true);
        // Showing fx again replays the child's particles and the Animation, and the audio and
        // Animator lines appear twice, once for each time fx became active.
        Assert.True(spark.GetComponent<ParticleSystem>().isPlaying && fx.animations[0].isPlaying);
        Assert.Equal(2, Regex.Matches(scene.Log, "AudioSource fx plays boom").Count);
        Assert.Equal(2, Regex.Matches(scene.Log, "Animator fx plays state burst").Count);
    }

    /// <summary>
    /// Makes a still, living fish named by id at (x, 0, z), with a Collider for bullets and clicks.
    /// </summary>
    FishAction Fish(string id, float x, float z)
    {
        GameObject go = Make(id, x, 0, z);
        go.AddComponent<Collider>();
        FishAction fish = go.AddComponent<FishAction>();
        fish.isDie = false;
        fish.moveSpeed = 0;
        return fish;
    }

    /// <summary>
    /// Makes a bullet at (x, 0, 50) that heads by its y rotation, with its two sprites left null; a
    /// null target leaves it without TargObj.
    /// </summary>
    BulletAction Bullet(string name, float x, float heading, FishAction target)
    {
        GameObject go = Make(name, x, 0, 50);
        go.transform.localEulerAngles = new Vector3(0, heading, 0);
        BulletAction bullet = go.AddComponent<BulletAction>();
        bullet.image = go.AddComponent<Image>();
        bullet.bulletSprites = new Sprite[2];
        bullet.TargObj = target ? target.gameObject : null;
        return bullet;
    }

    [Fact]
    public void FishBulletsAndMonstersMoveAndReportToLua()
    {
        FishAction clicked = Fish("1", 100, 100);
        FishAction plain = Fish("3", 0, 0);
        FishAction leaving = Fish("4", 2800, 0);
        leaving.moveSpeed = 600;
        leaving.rotateSpeed = 100;
        leaving.tagerRotation = new Vector3(0, 90, 0);
        File.WriteAllText(Path.Combine(scene.Root, "Assets", "Resources", "testfish.prefab"), "2: RectTransform Collider FishAction\n2/body: Animator(parameterNames=die:Bool)\n");
        FishAction dying = ((GameObject)Object.Instantiate(Resources.Load("testfish"))).GetComponent<FishAction>();
        made.Add(dying.gameObject);
        dying.name = "2";

        StandIn.Click(clicked.gameObject);
        // A single click reaches Lua only as CallUIEvent Down and Up on FightPanel
        // BackPic/backbutton.
        Assert.Equal("CallUIEvent Down FightPanel BackPic/backbutton;CallUIEvent Up FightPanel BackPic/backbutton;", Calls());
        float firstClick = Time.unscaledTime;
        StandIn.Click(clicked.gameObject);
        // A second click inside the window reports OnDoubleClickFish with the fish's name and 1,
        // and the third click does not, so a double click uses up the window.
        Assert.EndsWith("OnDoubleClickFish 1 1;", Calls());
        StandIn.Click(clicked.gameObject);
        Assert.DoesNotContain("Double", Calls());
        plain.BeDie();
        dying.BeDie();
        // Without an Animator, BeDie hides the fish and turns its Collider off at once, while fish
        // 2 stays shown with die set and is hidden at least a second later.
        Assert.False(plain.gameObject.activeSelf || plain.GetComponent<Collider>().enabled);
        Assert.True(dying.gameObject.activeSelf && dying.GetComponentInChildren<Animator>().GetBool("die"));
        float died = Time.time;
        Assert.True(scene.RunUntil(() => !dying.gameObject.activeSelf && !leaving.gameObject.activeSelf, 3));
        Assert.True(Time.time - died >= 1);
        Assert.Equal(90, leaving.transform.localEulerAngles.y, 1);
        // Fish 4, moving at 600 from x 2800, turns to 90 degrees and is hidden, and it alone
        // reports OnFishDie; BeDie on fish 3 and fish 2 records nothing.
        Assert.Equal("OnFishDie 4 0;", Calls());
        // The double-click window closes 2 s after the click that opened it.
        scene.RunUntil(() => Time.unscaledTime - firstClick > 2.05f, 3);
        StandIn.Click(clicked.gameObject);
        // After the window has closed, the next click only opens a new one, and the click after it
        // is a double again.
        Assert.DoesNotContain("Double", Calls());
        StandIn.Click(clicked.gameObject);
        Assert.Contains("Double", Calls());

        GameObject effect = Make("TX_bullet");
        // TX_bullet enters the pool and serves as the template for the hit effect found under
        // Bullets below.
        PackageManager.InitObj(effect);
        FishAction chased = Fish("11", 300, 300);
        FishAction hitFish = Fish("12", 400, 400);
        BulletAction edge = Bullet("b1", 600, 90, null);
        BulletAction chaser = Bullet("b3", 0, 0, chased);
        BulletAction hitter = Bullet("b4", 100, 0, hitFish);
        StandIn.Step();
        // b1 starts at x 600 heading 90, and after one step it heads 270 and sits left of 568.
        Assert.Equal(270, edge.transform.localEulerAngles.y, 1);
        Assert.True(edge.transform.localPosition.x < 568);
        // From (0, 50), facing straight at (300, 300) would be atan2(300, 250) ≈ 50 degrees, and
        // one step leaves b3 between 45 and 60.
        Assert.InRange(chaser.transform.localEulerAngles.y, 45, 60);
        chased.isDie = true;
        StandIn.Step();
        Assert.Null(chaser.TargObj);
        hitter.SendMessage("OnTriggerEnter", hitFish.GetComponent<Collider>());
        // The hit reports the bullet's and the fish's names, hides the bullet and places a pooled
        // TX_bullet at its position.
        Assert.Equal("OnBulletHitFish b4 12;", Calls());
        Assert.False(hitter.gameObject.activeSelf);
        GameObject burst = GameObject.Find("UIS/Canvas/Panel/Bullets/TX_bullet");
        made.Add(burst);
        PackageManager.mapOldSave[1].Remove(effect);
        Assert.Equal(hitter.transform.localPosition, burst.transform.localPosition);

        MonsterEvent ant = Make("ant", 0, 0, 5).AddComponent<MonsterEvent>();
        LineRenderer line = Make("spider").AddComponent<LineRenderer>();
        MonsterEvent spider = line.gameObject.AddComponent<MonsterEvent>();
        ant.m_MonsterType = (int)MonsterTypeEnum.ANT_M;
        spider.m_MonsterType = (int)MonsterTypeEnum.SPIDER_M;
        ant.m_MoveSpeed = spider.m_MoveSpeed = 1000;
        ant.m_Id = 21;
        StandIn.Step();
        // The ant ends at (100, 50, 5), keeping its own z of 5, and faces right with x scale -1;
        // it goes back to 1 when sent toward x 0.
        ant.MoveTo("100,50,9");
        // MoveBy is relative, so the spider ends 30 lower.
        spider.MoveBy("0,-30,0");
        Assert.Equal(new Vector3(-1, 1, 1), ant.transform.localScale);
        Assert.True(scene.RunUntil(() => ant.transform.localPosition == new Vector3(100, 50, 5) && spider.transform.localPosition.y == -30, 2));
        Assert.Equal(new Vector3(0, 72, -100), line.GetPosition(1));
        ant.MoveTo("0,50,5");
        Assert.Equal(Vector3.one, ant.transform.localScale);
        // Clicks reach Lua as OnMonsterClicked with m_Id and the name only while the event is
        // registered.
        ant.RegisterButtonClickEvent();
        StandIn.Click(ant.gameObject);
        Assert.Equal("OnMonsterClicked 21 ant;", Calls());
        ant.UnRegisterButtonClickEvent();
        StandIn.Click(ant.gameObject);
        Assert.Equal("", Calls());

        ShowLock aim = Make("lock", 0, 5).AddComponent<ShowLock>();
        aim.StartObj = Make("start", 0, 5).transform;
        aim.obj = Make("marker");
        aim.targetba = Make("ba").transform;
        aim.items = new[] { Make("i0").transform, Make("i1").transform };
        aim.TargetObj = Make("fish", 40, 0, 80).transform;
        StandIn.Step();
        // One step locks onto the active target, and targetba takes the fish's x and z at the
        // start's height 5.
        Assert.True(aim.isLocking && aim.obj.activeSelf);
        Assert.Equal(new Vector3(40, 5, 80), aim.targetba.position);
        // With two items, items[1] sits halfway from start (0, 5, 0) to target (40, 5, 80), which
        // is (20, 5, 40).
        Assert.Equal(new Vector3(20, 5, 40), aim.items[1].position);
        aim.TargetObj.gameObject.SetActive(false);
        StandIn.Step();
        // A hidden target ends the lock and hides the marker.
        Assert.False(aim.isLocking || aim.obj.activeSelf);
    }

    // Items shown, then arrows.
    static string Shown(ScrollbarItemCenter c)
    {
        string s = "";
        foreach (TagLimit t in c.tagScals)
        {
            s += t.gameObject.activeSelf ? "1" : "0";
        }
        return s + (c.left.activeSelf ? " <" : " ") + (c.right.activeSelf ? ">" : "");
    }

    [Fact]
    public void CarouselShowsAWindowAroundThePickAndLayoutHelpersFollow()
    {
        string pics = Path.Combine(scene.Root, "pics");
        File.WriteAllText(pics, "=== assets/pics/ball_0.png\n=== assets/pics/ball_3.png\n");
        AssetsBundleControl.GameAssetsDic["pics"] = AssetBundle.LoadFromFile(pics);
        GameObject root = Make("carousel");
        ScrollbarItemCenter carousel = root.AddComponent<ScrollbarItemCenter>();
        // tagpoint sits at x 60, where item 3 (3 × 20) lies, and the items are spaced 20 apart in
        // content.
        Make("tagpoint", 60, parent: root.transform);
        Transform content = Make("content", parent: root.transform).transform;
        carousel.sc = root.AddComponent<Scrollbar>();
        carousel.left = Make("left");
        carousel.right = Make("right");
        carousel.tagScals = new List<TagLimit>();
        BallItemStatus[] balls = new BallItemStatus[10];
        for (int i = 0; i < 10; i++)
        {
            carousel.tagScals.Add(Make(i.ToString(), i * 20, parent: content).AddComponent<TagLimit>());
            balls[i] = Make("ball", parent: carousel.tagScals[i].transform).AddComponent<BallItemStatus>();
            balls[i].ballimage = balls[i].gameObject.AddComponent<Image>();
            balls[i].buttonItem = balls[i].gameObject.AddComponent<Button>();
        }
        GameObject list = Make("list");
        UIItemSizeList sizes = list.AddComponent<UIItemSizeList>();
        sizes.parent = list.transform;
        sizes.childs_trans = new[] { Make("half", 250, parent: list.transform).transform };
        UIpoint point = Make("point", 150, 20, 7).AddComponent<UIpoint>();
        TipLabel tip = Make("tip").AddComponent<TipLabel>();
        tip.TextLable = tip.gameObject.AddComponent<Text>();
        tip.TextLable.text = "abcd";
        tip.image = tip.GetComponent<RectTransform>();
        UIDragPanel drag = Make("drag").AddComponent<UIDragPanel>();
        drag.LimitRect = drag.GetComponent<RectTransform>();
        drag.DragObj = Make("handle", parent: drag.transform).GetComponent<RectTransform>();
        InputSet input = Make("input").AddComponent<InputSet>();
        // A tenth of a second of running lets the new components act before the checks.
        scene.RunUntil(() => false, 0.1f);

        // Size (not below 0) and height fall with the distance to tagpoint; the sprite is the item's, or ball_0.
        Assert.Equal(new Vector3(2.6f, 2.6f, 0), balls[3].transform.localScale);
        // Item 0 is 60 from tagpoint, so its size has fallen to 0 and its height to -30, while
        // item 3 at distance 0 gets 2.6.
        Assert.Equal(new Vector3(0, -30, 0), balls[0].transform.localPosition);
        Assert.Equal(Vector3.zero, balls[0].transform.localScale);
        Assert.Equal("ball_3 ball_0", balls[3].ballimage.sprite.name + " " + balls[4].ballimage.sprite.name);

        carousel.SetPoint(10);
        carousel.SetPoint(-1);
        // Points 10 and -1 lie outside 0..9 and leave all ten items shown with both arrows.
        Assert.Equal("1111111111 <>", Shown(carousel));
        carousel.SetPoint(0);
        Assert.Equal(new Vector2(-0.4f, 0), new Vector2(carousel.center.x, carousel.sc.value));
        // Point 0 shows a five-item window from the left edge, with only the right arrow.
        Assert.Equal("1111100000 >", Shown(carousel));
        // Picked at tagRight from the left edge: -0.4 now, 0.5 a second later.
        StandIn.Click(balls[4].gameObject);
        // With ten items each step is 1/9 of the bar, so item 4 gives 4/9 ≈ 0.444, and the window
        // moves to items 1..8 with both arrows.
        Assert.Equal(4f / 9, carousel.sc.value, 5);
        Assert.Equal(-0.4f, carousel.tagScals[4].GetComponent<RectTransform>().pivot.x);
        Assert.Equal("0111111110 <>", Shown(carousel));
        float picked = Time.time;
        Assert.True(scene.RunUntil(() => carousel.center.x == 0.5f, 2) && Time.time - picked >= 1);
        carousel.SetPoint(9);
        Assert.Equal(new Vector2(0.5f, 1), new Vector2(carousel.center.x, carousel.sc.value));
        Assert.Equal("0000011111 <", Shown(carousel));
        // Reversed order, six items.
        carousel.tagScals.RemoveRange(6, 4);
        carousel.start = 1;
        carousel.SetPoint(1);
        // There are five steps now, counted from the far end, so point 1 gives 1 - 1/5 = 0.8.
        Assert.Equal(0.8f, carousel.sc.value, 5);

        Assert.Equal(0.5f, sizes.childs_trans[0].localScale.x);
        // UIpoint stretches x by (1920 / 1080) / 1.5 ≈ 1.185, so 150 becomes about 177.8, y stays
        // 20 and z 7 becomes 0.
        Assert.Equal(new Vector3(150 * (1920 / 1080f / 1.5f), 20, 0), point.transform.localPosition);
        Assert.Equal(new Vector2(150, 60), tip.image.sizeDelta);
        Assert.Equal(InputField.LineType.MultiLineSubmit, input.GetComponent<InputField>().lineType);
        StandIn.SetMousePosition(new Vector3(960, -540, 0));
        StandIn.Drag(drag.gameObject, Vector2.zero);
        Assert.Equal(new Vector2(50, 0), drag.DragObj.anchoredPosition);
    }
}
