/*
 * Drives the assistant's chat panel the way a user would. The constructor builds a fresh scene for
 * each test; tests then click panel children by their path under the panel, type or speak
 * questions, and advance frames with Engine.Step or Engine.RunUntil. Results are read back from
 * which panel objects are active and what text the chat bubbles hold. The helpers turn that
 * hierarchy into plain values: "npc: " or "me: " lines, one icon name, and booleans for the mic
 * and the name card. The constructor creates the host, VRSystem and keyboard manager before the
 * assistant prefab, then uses the guide NPC's transform to hold the name card and to place the
 * panel.
 */
using System.Linq;
using CommonComponent;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.AI;
using VRMeeting.Events.Assistant;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.UI.Event;
using VRMeeting.UI.NPC;
using Xunit;
using Object = UnityEngine.Object;

public class AssistantTests
{
    /// <summary>
    /// Path of the text field under the panel; Send, InputText and the keyboard tests all click or
    /// read this one child.
    /// </summary>
    private const string Input = "FullMode/Canvas/KeyboardModeUi/InputField";
    private readonly GameObject panel;
    private readonly GameObject nameCard;
    /// <summary>
    /// Guide NPC transform from the assistant manager; the name card is parented to it and
    /// SetupUiLocation places the panel from it.
    /// </summary>
    private readonly Transform npc;
    /// <summary>
    /// Headset camera; tests move it to check which way the panel and the name card turn.
    /// </summary>
    private readonly Transform head;

    /// <summary>The scene of the example: the assistant with its guide NPC at (0, 0, 2) facing -z, its name card, the chat panel beside it.</summary>
    public AssistantTests()
    {
        Host.Boot();
        Host.StartServer();
        new GameObject("VRSystem").AddComponent<VRSystem>();
        head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
        // With the head at the origin and the NPC at (0, 0, 2) facing -z, the NPC faces the head
        // two units away, which the facing checks below rely on.
        head.position = new Vector3(0f, 1.6f, 0f);
        new GameObject("KeyboardManager").AddComponent<MultiLanguageKeyboardManager>();
        Object.Instantiate(Resources.Load<GameObject>("Assistant/AssistantManager"));
        npc = AssistantManager.instance.AssistantUIController.GetGuideNpcAvatarTransform();
        // Passing false keeps the card's prefab local pose, now relative to the NPC.
        nameCard = Object.Instantiate(Resources.Load<GameObject>("UI/NPC/NpcAiNameCard"), npc, false);
        panel = Object.Instantiate(Resources.Load<GameObject>("UI/NPC/NpcAiChatFullUi"));
        panel.GetComponent<NpcAiChatFullUiController>().SetupUiLocation(npc);
    }

    /// <summary>
    /// Transform.Find returns null for a missing path, so a renamed child fails here at .gameObject
    /// rather than in a later assertion.
    /// </summary>
    private GameObject Find(string path) => panel.transform.Find(path).gameObject;

    /// <summary>
    /// Pointer.Click reports whether the click was taken (the portal test expects false for a
    /// button that no longer takes clicks), so asserting it makes a dead button fail at the click.
    /// </summary>
    private void Click(string path) => Assert.True(Pointer.Click(Find(path)));

    private string InputText => Find(Input).GetComponent<TMP_InputField>().text;

    /// <summary>
    /// Each bubble reads "npc: " plus its text when its NpcBubble child is active and "me: "
    /// otherwise, in hierarchy order, so Last() is the newest message; a fresh panel gives a single
    /// greeting line.
    /// </summary>
    private string[] Bubbles() => Find("FullMode/Canvas/ChatScrollView/Content").GetComponentsInChildren<NpcAiChatBubbleController>()
        .Select(b => (b.transform.Find("NpcBubble").gameObject.activeSelf ? "npc: " : "me: ") + b.transform.Find("ChatText").GetComponent<TextMeshProUGUI>().text)
        .ToArray();

    /// <summary>
    /// Single throws unless exactly one of the four icons is active, so a state showing two icons
    /// or none fails the test.
    /// </summary>
    private string Icon() => new[] { "Standby", "Listening", "Processing", "Responding" }.Single(n => Find("FullMode/Canvas/" + n + "Icon").activeSelf);

    /// <summary>
    /// The mic counts as open only when Stop is shown and Start hidden; any other mix reads as
    /// closed.
    /// </summary>
    private bool MicOpen() => Find("FullMode/Canvas/StopButton").activeSelf && !Find("FullMode/Canvas/StartButton").activeSelf;

    /// <summary>
    /// Clickable means the Bg child shown and WhiteBg hidden.
    /// </summary>
    private bool NameCardClickable() => nameCard.transform.Find("Bg").gameObject.activeSelf && !nameCard.transform.Find("WhiteBg").gameObject.activeSelf;

    /// <summary>Types the question into the input field and sends it.</summary>
    private void Send(string question)
    {
        Click(Input);
        Keyboard.Type(question);
        Click("FullMode/Canvas/KeyboardModeUi/SendButton");
    }

    /// <summary>Sends the question and waits until the answer has played; returns the answer.</summary>
    private string Ask(string question)
    {
        Send(question);
        // Counted after Send, so the count already includes the user's bubble and the answer is
        // the one bubble more.
        int count = Bubbles().Length;
        // Waiting for both the answer bubble and the standby icon means playback has ended, so the
        // next Ask starts from standby.
        Assert.True(Engine.RunUntil(() => Bubbles().Length == count + 1 && Icon() == "Standby"));
        return Bubbles().Last();
    }

    /// <summary>
    /// The 1e-3 tolerance absorbs rounding in expected values such as 0.9848 for sin 80°.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    [Fact]
    public void TypedQuestionShowsProcessingThenTheAnswerAndReturnsToStandby()
    {
        Assert.Equal(new[] { "npc: Hi, I'm your AI assistant. Ask me anything about this meeting room." }, Bubbles());
        Assert.Equal("Standby", Icon());

        Send("What is VR?");
        Assert.Equal("me: What is VR?", Bubbles().Last());
        Assert.Equal("Processing", Icon());
        // Sending a typed question does not open the mic, and the field is cleared at once.
        Assert.False(MicOpen());
        Assert.Equal("", InputText);

        // Three bubbles: greeting, question, answer.
        Assert.True(Engine.RunUntil(() => Bubbles().Length == 3));
        // The answer echoes the question and counts it as question 1 of this conversation.
        Assert.Equal("npc: You asked me \"What is VR?\" (question 1 to GuideAssistant).", Bubbles()[2]);
        Assert.True(Engine.RunUntil(() => Icon() == "Standby"));
        Assert.True(NameCardClickable());
        Assert.False(MicOpen());
    }

    [Fact]
    public void EmptyInputSendsNothingEnterSendsAndPasteAppendsTheClipboard()
    {
        // With the field empty, Send adds no bubble and the icon stays on standby.
        Click("FullMode/Canvas/KeyboardModeUi/SendButton");
        Assert.Single(Bubbles());
        Assert.Equal("Standby", Icon());

        Click(Input);
        Keyboard.Type("Hi");
        // Paste appends the clipboard to what is already typed: "Hi" + " there".
        Clipboard.Text = " there";
        Click("FullMode/Canvas/KeyboardModeUi/PasteButton");
        Assert.Equal("Hi there", InputText);
        // Return submits like the send button, once a frame has run.
        Keyboard.Press(KeyCode.Return);
        Engine.Step();
        Assert.Equal("me: Hi there", Bubbles().Last());
        Assert.Equal("", InputText);
    }

    [Fact]
    public void InRoomKeyboardKeysMirrorTheKeyboardTextIntoTheField()
    {
        Click(Input);
        // The in-room keyboard opened by focusing the field; each key writes into the field
        // without a frame step.
        Assert.True(Pointer.Click(GameObject.Find("InRoomKeyboard(Clone)/Keys/o")));
        Assert.True(Pointer.Click(GameObject.Find("InRoomKeyboard(Clone)/Keys/k")));
        Assert.Equal("ok", InputText);

        Assert.True(Pointer.Click(GameObject.Find("InRoomKeyboard(Clone)/Keys/BACKSPACE")));
        // Backspace takes effect only after a frame, turning "ok" into "o".
        Engine.Step();
        Assert.Equal("o", InputText);

        // ENTER sends at once, with no frame stepped.
        Assert.True(Pointer.Click(GameObject.Find("InRoomKeyboard(Clone)/Keys/ENTER")));
        Assert.Equal("me: o", Bubbles().Last());
    }

    [Fact]
    public void StartListeningDropsTheAnswerInProgressAndStopReturnsToStandby()
    {
        Send("first");
        // Listening is started while the answer to "first" is still pending.
        Click("FullMode/Canvas/StartButton");
        Assert.Equal("Listening", Icon());
        Assert.True(MicOpen());

        // The pending answer is logged as dropped instead of being shown.
        Assert.True(Engine.RunUntil(() => Engine.Log.Any(l => l.message.Contains("answer dropped : first"))));
        // A few more frames confirm that no late answer bubble appears and the panel is still
        // listening.
        Engine.Step(3);
        Assert.DoesNotContain(Bubbles(), b => b.StartsWith("npc: You asked"));
        Assert.Equal("Listening", Icon());

        Click("FullMode/Canvas/StopButton");
        Assert.Equal("Standby", Icon());
        Assert.False(MicOpen());
    }

    [Fact]
    public void SpokenTurnEndsInSilenceIsAnsweredWithTheWordsHeardAndThePanelListensAgain()
    {
        Click("FullMode/Canvas/StartButton");
        // After turn n the list holds the greeting plus n question/answer pairs, so its length is
        // 1 + 2n, e.g. 5 after turn 2.
        for (int turn = 1; turn <= 2; turn++)
        {
            MicrophoneDevice.Say("where is room " + turn);
            // A turn ends on silence; the wait also needs the mic open again, so the panel is back
            // to listening.
            Assert.True(Engine.RunUntil(() => Bubbles().Length == 1 + 2 * turn && MicOpen()));
            // Skip(2n - 1) leaves the newest pair: for turn 2, skipping 3 leaves bubbles 4 and 5;
            // the question number rises with each turn.
            Assert.Equal(new[] { "me: where is room " + turn, $"npc: You asked me \"where is room {turn}\" (question {turn} to GuideAssistant)." }, Bubbles().Skip(2 * turn - 1));
            Assert.Equal("Listening", Icon());
        }

        // After Stop, speech over 90 frames adds no bubble.
        Click("FullMode/Canvas/StopButton");
        var shown = Bubbles();
        MicrophoneDevice.Say("not heard");
        Engine.Step(90);
        Assert.Equal(shown, Bubbles());
    }

    [Fact]
    public void SimpleModeFloatsAboveTheAssistantAndTurnsToTheHeadset()
    {
        Click("FullMode/Canvas/ToSimpleModeButton");
        Assert.True(Find("SimpleMode").activeSelf);
        Assert.False(Find("FullMode").activeSelf);
        // Simple mode sits above the NPC at (0, 2.46, 2).
        AssertNear(new Vector3(0f, 2.46f, 2f), panel.transform.position);

        Engine.Step();
        // After a frame the panel's forward points away from the head: panel at z = 2, head at z =
        // 0, so +z. It turns only about the vertical, since the head's 1.6 height gives no y
        // component.
        AssertNear(new Vector3(0f, 0f, 1f), panel.transform.forward);
        head.position = new Vector3(3f, 1.6f, 2f);
        Engine.Step();
        // With the head at (3, 1.6, 2), the panel's forward points from the head towards the
        // panel, along -x.
        AssertNear(new Vector3(-1f, 0f, 0f), panel.transform.forward);

        Click("SimpleMode/Canvas/ToFullModeButton");
        // The expected full-mode position works out as x = sin 80° ≈ 0.9848 and z = 2 - cos 80° ≈
        // 1.8264, at head height 1.6.
        Assert.True(Find("FullMode").activeSelf);
        // Full mode stands one unit along the NPC's forward (-z), turned -80 degrees about its up axis.
        AssertNear(new Vector3(0.9848f, 1.6f, 1.8264f), panel.transform.position);
        // Stepping a frame leaves full mode where it was.
        Engine.Step();
        AssertNear(new Vector3(0.9848f, 1.6f, 1.8264f), panel.transform.position);
    }

    /// <summary>
    /// The window is 1280x720. The expected scales equal the reference height over 1100 (1080/1100
    /// ≈ 0.9818, 1100/1100 = 1), and with width 0 no CanvasScaler is added and the scale is
    /// 720/1100 ≈ 0.6545.
    /// </summary>
    [Theory]
    [InlineData(1920, 1080, 655.4545f, 64.8f, 0.981818f)]
    [InlineData(640, 1100, 280f, 66f, 1f)]
    [InlineData(0, 0, 428.6364f, 50f, 0.654545f)]
    public void NonVrModeMovesThePanelIntoTheViewerWindow(int referenceWidth, int referenceHeight, float x, float y, float scale)
    {
        VRSystem.instance.IsNonVRMode = true;
        Window.Resize(1280, 720);
        var canvas = new GameObject("Canvas");
        canvas.transform.SetParent(new GameObject("2DMenu").AddComponent<VRMeeting2DMenuManager>().transform);
        if (referenceWidth > 0)
        {
            canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(referenceWidth, referenceHeight);
        }
        var window = new GameObject("ContentWindow").AddComponent<ViewerContentWindowPanelController>();
        window.transform.SetParent(canvas.transform);

        panel.GetComponent<NpcAiChatFullUiController>().SetupUiLocation(npc);

        // In non-VR mode the panel is reparented into the viewer's content window.
        Assert.Same(window.transform, panel.transform.parent);
        AssertNear(new Vector3(x, y, 0f), panel.transform.localPosition);
        AssertNear(new Vector3(scale, scale, scale), panel.transform.localScale);
        // The inner canvas keeps unit scale; only the panel root is scaled.
        AssertNear(Vector3.one, Find("FullMode/Canvas").transform.localScale);
    }

    [Fact]
    public void AnotherPanelOpeningSwitchesToSimpleModeOnlyInNonVrMode()
    {
        EventBus.TriggerEvent(new InformAiNpcUiOtherPanelOpenEvent());
        // In VR mode another panel opening leaves full mode showing.
        Assert.True(Find("FullMode").activeSelf);

        VRSystem.instance.IsNonVRMode = true;
        EventBus.TriggerEvent(new InformAiNpcUiOtherPanelOpenEvent());
        Assert.True(Find("SimpleMode").activeSelf);
        Assert.False(Find("FullMode").activeSelf);
        // The same position as simple mode in VR, now at scale 0.002.
        AssertNear(new Vector3(0f, 2.46f, 2f), panel.transform.position);
        AssertNear(new Vector3(0.002f, 0.002f, 0.002f), panel.transform.localScale);
    }

    [Fact]
    public void ClosingThePanelResetsToStandbyAndStartsANewConversation()
    {
        // Questions in one conversation are numbered 1 and 2.
        Assert.EndsWith("(question 1 to GuideAssistant).", Ask("one"));
        Assert.EndsWith("(question 2 to GuideAssistant).", Ask("two"));
        // The mic is opened so that the reset is checked from listening.
        Click("FullMode/Canvas/StartButton");

        panel.SetActive(false);
        // Deactivating the panel sets the icon back to standby.
        Assert.Equal("Standby", Icon());
        panel.SetActive(true);
        // Reopened, the numbering restarts at 1: a new conversation.
        Assert.EndsWith("(question 1 to GuideAssistant).", Ask("three"));
    }

    [Fact]
    public void NameCardIsClickableByTheConversationRulesAndFacesTheHeadset()
    {
        // With the panel hidden, only the status events below drive the name card.
        panel.SetActive(false);
        void Status(AiSolutionStatus status) => EventBus.TriggerEvent(new SetAiNpcUiStatusEvent(status));

        // Before a conversation starts, only a finished playback makes it clickable.
        Status(AiSolutionStatus.Standby);
        Assert.False(NameCardClickable());
        Status(AiSolutionStatus.AudioPlayingFinished);
        Assert.True(NameCardClickable());
        Status(AiSolutionStatus.Listening);
        Assert.False(NameCardClickable());

        // Once a conversation has started, standby also makes the card clickable, while processing
        // does not.
        EventBus.TriggerEvent(new StartAssistantConversationEvent(false, Hand.RIGHT));
        Status(AiSolutionStatus.Standby);
        Assert.True(NameCardClickable());
        Status(AiSolutionStatus.Processing);
        Assert.False(NameCardClickable());

        EventBus.TriggerEvent(new StopAssistantConversationEvent(false, Hand.RIGHT));
        // After the conversation stops, the name-card status event sets standby directly, and that
        // now counts as clickable.
        EventBus.TriggerEvent(new SetAiNpcNameCardStatusEvent(AiSolutionStatus.Standby));
        Assert.True(NameCardClickable());

        Engine.Step();
        // After a frame the card's forward is +z: NPC at z = 2, head at the origin, so it points
        // away from the head.
        AssertNear(new Vector3(0f, 0f, 1f), nameCard.transform.forward);
    }
}
