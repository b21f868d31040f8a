// The assistant's part of the start: starts the server stand-in (the AI service), places what the
// meeting room's scene holds for the assistant (its manager with the guide NPC, the in-room keyboard
// manager, the NPC's name card and the chat panel beside the NPC, the headset at standing height) and
// hands the pointer, the keyboard and the microphone to the commands `click <path>` (e.g.
// NpcAiChatFullUi/FullMode/Canvas/KeyboardModeUi/SendButton), `type <text>` (into the focused input
// field), `key <KeyCode>` and `say <words>` (into the microphone, e.g. after a click of
// NpcAiChatFullUi/FullMode/Canvas/StartButton).
using System;
using CommonComponent;
using StandIn;
using UnityEngine;
using VRMeeting.AI;
using VRMeeting.Menu;
using VRMeeting.UI.NPC;
using Object = UnityEngine.Object;

public static partial class Program
{
    private static void SetupAssistant()
    {
        VRSystem.instance.HmdManager.CameraHeadObj.transform.position = new Vector3(0f, 1.6f, 0f);
        new GameObject("KeyboardManager").AddComponent<MultiLanguageKeyboardManager>();
        Object.Instantiate(Resources.Load<GameObject>("Assistant/AssistantManager")).name = "AssistantManager";
        Transform npc = AssistantManager.instance.AssistantUIController.GetGuideNpcAvatarTransform();
        Object.Instantiate(Resources.Load<GameObject>("UI/NPC/NpcAiNameCard"), npc, false).name = "NpcAiNameCard";
        var panel = Object.Instantiate(Resources.Load<GameObject>("UI/NPC/NpcAiChatFullUi"));
        panel.name = "NpcAiChatFullUi";
        panel.GetComponent<NpcAiChatFullUiController>().SetupUiLocation(npc);

        Commands["click"] = arg =>
        {
            if (!Pointer.Click(GameObject.Find(arg)))
            {
                Console.WriteLine("[Example] nothing to click at " + arg);
            }
        };
        Commands["type"] = arg =>
        {
            if (!Keyboard.Type(arg))
            {
                Console.WriteLine("[Example] no input field has the focus");
            }
        };
        Commands["key"] = arg => Keyboard.Press(Enum.Parse<KeyCode>(arg));
        Commands["say"] = MicrophoneDevice.Say;
    }
}
