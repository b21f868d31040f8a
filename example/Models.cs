// The shared 3D models' part of the start: the meeting's managers, a ModelViewingDevice and the AR
// test room; the signed-in user joins room-0001 of the server stand-in. As the file browser does,
// "open <file or url> [streaming]" raises Open3DModelFileEvent (a polygon-streaming model with
// "streaming"); "models" prints the placed models; "artest" clicks the AR test button. The dialog
// that asks the user before another player's model downloads is placed as the room's scene would.
using System;
using System.IO;
using CommonComponent;
using StandIn;
using UnityEngine;
using VRMeeting;
using VRMeeting.AR;
using VRMeeting.Events;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.PlacedObjects;
using Object = UnityEngine.Object;

public static partial class Program
{
    private static void SetupModels()
    {
        Object.Instantiate(Resources.Load<GameObject>("Managers/VRMeetingManagers"));
        Engine.RunUntil(() => SocialManager.instance.SignInAccountId != null, 300);
        Object.Instantiate(Resources.Load<GameObject>("Menu/ModelViewingDevice"));
        Object.Instantiate(Resources.Load<GameObject>("Menu/Ask3DModelConfirmDialog")).name = "Ask3DModelConfirmDialog";
        var arTest = Object.Instantiate(Resources.Load<GameObject>("AR/ARTestRoom")).GetComponent<ARTestController>();
        bool joined = false;
        ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoom("room-0001", "meeting", (result, message) => joined = true);
        Engine.RunUntil(() => joined, 300);

        Commands["open"] = arg =>
        {
            var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var url = File.Exists(parts[0]) ? new Uri(Path.GetFullPath(parts[0])).AbsoluteUri : parts[0];
            var file = new Uri(url).IsFile ? new FileInfo(new Uri(url).LocalPath) : null;
            long size = file != null && file.Exists ? file.Length : 0;
            long updated = file != null && file.Exists ? new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeSeconds() : 0;
            EventBus.TriggerEvent(new Open3DModelFileEvent(url, Path.GetFileName(new Uri(url).LocalPath), size, updated, parts.Length > 1 && parts[1] == "streaming"));
        };
        Commands["models"] = arg => EventBus.TriggerEvent(new RetrieveSharedModelPlacedInfosEvent());
        EventBus.StartListeningEvent<ReturnSharedModelPlacedInfosEvent>(e =>
        {
            foreach (SharedModelPlacedInfo info in e.placedObjectInfos)
            {
                Console.WriteLine($"[Example][Models] {info.id} {info.objectName} ({info.fileType}) by {info.ownerName}, {info.creationDate}, {info.modelMemoryUsageMB:0.###} MB");
            }
        });
        Commands["artest"] = arg => arTest.OnClickARTest();
    }
}
