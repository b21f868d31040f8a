/*
 * These tests drive the streaming model and its controller end to end. Each test writes small glTF
 * files of cube hierarchies, sets up a main camera and a controller, runs the engine, and checks
 * which nodes are shown. Model writes the files, Controller and Stream build the scene objects,
 * Load waits for initialization plus one frame, and Shown and ShownNodes read the result. Every
 * cube has 12 triangles, and the triangle counts and budgets below are multiples of that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using SharpGLTF.Schema2;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Valsafen;
using Xunit;
using Camera = UnityEngine.Camera;
using Mesh = UnityEngine.Mesh;
using Vector3 = UnityEngine.Vector3;

public class StreamingTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the host is booted again before every test.
    /// </summary>
    public StreamingTests() => Host.Boot();

    /// <summary>
    /// Writes an XRG (glTF) model: each node a cube of the given size at a model-space z (x = 0);
    /// parent -1 makes a root. Returns its file URL.
    /// </summary>
    private static string Model(params (string name, int parent, float z, float size)[] nodes)
    {
        var gltf = ModelRoot.CreateModel();
        // Corner i takes x, y and z from bits 0, 1 and 2 of i, each minus 0.5, which gives a unit
        // cube centred on the origin; for example i = 6 gives (-0.5, 0.5, 0.5).
        var corners = Enumerable.Range(0, 8).Select(i => new System.Numerics.Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f));
        var positions = gltf.CreateAccessor();
        // The positions are 8 corners of 3 floats of 4 bytes each, so 96 bytes.
        positions.SetVertexData(gltf.UseBufferView(corners.SelectMany(c => new[] { c.X, c.Y, c.Z }).SelectMany(BitConverter.GetBytes).ToArray()), 0, 8, DimensionType.VEC3, EncodingType.FLOAT, false);
        var indices = gltf.CreateAccessor();
        // These are six quads, one per face, given as four corner indices each.
        var faces = new byte[] { 0, 2, 3, 1, 4, 5, 7, 6, 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5 };
        // Each quad is split into the triangles (0,1,2) and (0,2,3) of its corners, so 6 × 6 = 36
        // byte indices, or 12 triangles per cube.
        indices.SetIndexData(gltf.UseBufferView(Enumerable.Range(0, 6).SelectMany(f => new[] { 0, 1, 2, 0, 2, 3 }.Select(k => faces[4 * f + k])).ToArray()), 0, 36, IndexEncodingType.UNSIGNED_BYTE);
        var primitive = gltf.CreateMesh("cube").CreatePrimitive();
        primitive.SetVertexAccessor("POSITION", positions);
        primitive.SetIndexAccessor(indices);
        var created = new List<SharpGLTF.Schema2.Node>();
        foreach (var (name, parent, z, size) in nodes)
        {
            // The parent value indexes into nodes created earlier, so a parent must be listed
            // before its children.
            var node = parent < 0 ? gltf.UseScene(0).CreateNode(name) : created[parent].CreateNode(name);
            node.Mesh = primitive.LogicalParent;
            // The size scales the unit cube about its centre before the translation moves it to z,
            // so a node spans z ± size/2.
            node.WorldMatrix = Matrix4x4.CreateScale(size) * Matrix4x4.CreateTranslation(0, 0, z);
            created.Add(node);
        }
        // A new GUID gives each call its own file, so models never overwrite each other.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".glb");
        gltf.SaveGLB(path);
        return new Uri(path).AbsoluteUri;
    }

    // Two roots, near (z 0) and far (z 6), each refined by two halves.
    private static readonly string TwoRoots = Model(("Near", -1, 0, 1), ("Far", -1, 6, 1), ("NearA", 0, -0.25f, 0.5f), ("NearB", 0, 0.25f, 0.5f), ("FarA", 1, 5.75f, 0.5f), ("FarB", 1, 6.25f, 0.5f));

    private static StreamController Controller(Vector3 cameraPosition)
    {
        // The MainCamera tag is set so that Camera.main resolves to this camera, which the tests
        // later move.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = cameraPosition;
        return new GameObject("StreamController").AddComponent<StreamController>();
    }

    private static StreamingModel Stream(StreamController controller, string url, float x = 0)
    {
        var model = new GameObject("Model").AddComponent<StreamingModel>();
        model.transform.position = new Vector3(x, 0, 0);
        model.streamController = controller;
        model.sourceUrl = url;
        return model;
    }

    private static void Load(StreamingModel model)
    {
        // Load fails the test if the engine gives up before the implementation reports that it is
        // initialized. The extra step lets the first streaming pass show nodes.
        Assert.True(Engine.RunUntil(() => model.m_implementation != null && model.m_implementation.IsInitialized));
        Engine.Step();
    }

    /// <summary>
    /// A node missing from the hierarchy also counts as not shown.
    /// </summary>
    private static bool Shown(StreamingModel model, string node) => model.transform.Find(node) is Transform t && t.gameObject.activeSelf;

    /// <summary>
    /// Inactive objects are left out by GetComponentsInChildren. The names are sorted so that the
    /// assertions do not depend on the order of the hierarchy.
    /// </summary>
    private static string[] ShownNodes(StreamingModel model) =>
        model.GetComponentsInChildren<MeshRenderer>().Select(r => r.name).OrderBy(n => n).ToArray();

    private static void MoveCamera(float z)
    {
        Camera.main.transform.position = new Vector3(0, 0, z);
        // One step lets the streaming react to the new camera position.
        Engine.Step();
    }

    [Fact]
    public void StreamsNearNodesFirstWithinTheBudgetAndCoarsensAway()
    {
        var controller = Controller(new Vector3(0, 0, -2));
        // A budget of 36 triangles is exactly three cubes.
        controller.streamControllerInitOptions.TriangleBudget = 36;
        var model = Stream(controller, TwoRoots);
        Load(model);

        // Both roots want refining; the budget lets only the nearer one be.
        Assert.Equal(new[] { "Far", "NearA", "NearB" }, ShownNodes(model));
        Assert.False(Shown(model, "Near"));
        // The count is Far (12) plus NearA (12) plus NearB (12), which is 36.
        Assert.Equal(36, controller.m_implementation.ShownTriangles);
        // Every mesh still attached is a single 12-triangle cube.
        Assert.All(model.GetComponentsInChildren<MeshFilter>(), f => Assert.Equal(12, f.sharedMesh.triangles.Length / 3));

        // A budget of 48 affords four half-size cubes, so Far is refined too.
        controller.streamControllerInitOptions.TriangleBudget = 48;
        Engine.Step();
        Assert.Equal(new[] { "FarA", "FarB", "NearA", "NearB" }, ShownNodes(model));

        // Refine distance of Near: radius 0.87 x MaximumQuality 10; at 9.4 m a refined node stays
        // refined (removal padding 1) but a coarse one is not refined (creation padding 0.5).
        MoveCamera(-9.9f);
        Assert.True(Shown(model, "NearA"));
        // A coarsened node's children are removed from the hierarchy, not just hidden.
        Assert.False(model.transform.Find("FarA"));
        MoveCamera(-40);
        Assert.Equal(new[] { "Far", "Near" }, ShownNodes(model));
        // With the camera at -40, only the two roots are shown: 24 triangles.
        Assert.Equal(24, controller.m_implementation.ShownTriangles);
        MoveCamera(-9.9f);
        // Back at -9.9, Near stays coarse, because the lower creation threshold applies to a node
        // that is not yet refined.
        Assert.Equal(new[] { "Far", "Near" }, ShownNodes(model));
    }

    [Fact]
    public void HigherQualityPriorityModelIsRefinedFirst()
    {
        var controller = Controller(Vector3.zero);
        // The root plus its two children cost 36 triangles, so only one of the two copies can be
        // refined.
        controller.streamControllerInitOptions.TriangleBudget = 36;
        var url = Model(("Root", -1, 5, 1), ("A", 0, 4.75f, 0.5f), ("B", 0, 5.25f, 0.5f));
        var low = Stream(controller, url, -1);
        // Both copies sit 1 m to either side of the camera at the same distance, so only
        // qualityPriority separates them.
        var high = Stream(controller, url, 1);
        high.StreamingRuntimeOptionsSettings.qualityPriority = 1;
        Load(low);
        Load(high);
        Assert.Equal(new[] { "Root" }, ShownNodes(low));
        Assert.Equal(new[] { "A", "B" }, ShownNodes(high));
    }

    [Fact]
    public void BudgetOptionsAndHiddenNodes()
    {
        var controller = Controller(new Vector3(0, 0, -40));
        var options = controller.streamControllerInitOptions;
        options.TriangleBudget = 24;
        // With alwaysCountRoots false, the roots cost nothing, so the budget of 24 goes entirely
        // to NearA and NearB.
        options.alwaysCountRoots = false;
        options.removeHiddenNodeMesh = true;
        var model = Stream(controller, TwoRoots);
        Load(model);
        var near = model.transform.Find("Near").GetComponent<MeshFilter>();
        Assert.NotNull(near.sharedMesh);

        // Roots are free: the budget pays for the children of the first refinement. The refined
        // node's mesh is freed while it is hidden, and rebuilt when it is shown again.
        MoveCamera(-2);
        Assert.Equal(new[] { "Far", "NearA", "NearB" }, ShownNodes(model));
        // Near's mesh is released while its children stand in for it, which is what
        // removeHiddenNodeMesh asks for.
        Assert.Null(near.sharedMesh);
        MoveCamera(-40);
        Assert.NotNull(near.sharedMesh);

        // With the camera inside Near, a high-priority refinement may pass the budget.
        options.TriangleBudget = 0;
        // At z = 0 the camera is inside Near's cube, which spans ±0.5.
        MoveCamera(0);
        Assert.Equal(new[] { "Far", "Near" }, ShownNodes(model));
        controller.streamControllerMonobehaviourConfiguration.hiddenNodeSettings.allowHighPriorityBudgetOverride = true;
        Engine.Step();
        Assert.Equal(new[] { "Far", "NearA", "NearB" }, ShownNodes(model));
    }

    [Fact]
    public void LoadCallbacksAndFailures()
    {
        var controller = Controller(new Vector3(0, 0, -2));
        var model = Stream(controller, TwoRoots);
        int loaded = 0;
        model.SetLoadedCallback(() => loaded++);
        Load(model);
        // The extra frames check that the loaded callback does not fire again.
        Engine.Step(3);
        Assert.Equal(1, loaded);
        model.SetLoadedCallback(() => loaded++);
        // A callback set after the model has loaded is called at once.
        Assert.Equal(2, loaded);

        var garbage = Path.GetTempFileName();
        File.WriteAllText(garbage, "not a model");
        var failures = new List<Exception>();
        Stream(controller, new Uri(garbage).AbsoluteUri).SetLoadFailedCallback(failures.Add);
        // One load is a text file that is not a model; the other points at a file that does not
        // exist.
        Stream(controller, new Uri(garbage + ".missing").AbsoluteUri).SetLoadFailedCallback(failures.Add);
        Assert.True(Engine.RunUntil(() => failures.Count == 2));
        Assert.Contains(failures, e => e is IOException && e.Message.Contains(".missing"));

        // A limit of 0.0001 MB is roughly a hundred bytes, less than the 96 bytes of positions
        // plus the indices and JSON in the model file.
        controller.streamControllerInitOptions.MaxDownloadSizeInMB = 0.0001f;
        Exception tooLarge = null;
        Stream(controller, TwoRoots).SetLoadFailedCallback(e => tooLarge = e);
        Assert.True(Engine.RunUntil(() => tooLarge != null));
        Assert.IsType<InvalidDataException>(tooLarge);
    }

    [Fact]
    public void DisablingRemovesTheNodesAndEnablingReloads()
    {
        var controller = Controller(new Vector3(0, 0, -2));
        var events = new List<string>();
        controller.OnAddStreamingModel = m => events.Add("add");
        controller.OnRemoveStreamingModel = m => events.Add("remove");
        // The model loads from its own copy, so deleting it below leaves the shared TwoRoots file
        // intact for other tests.
        var path = new Uri(TwoRoots).LocalPath;
        var copy = path + ".copy.glb";
        File.Copy(path, copy);
        var model = Stream(controller, new Uri(copy).AbsoluteUri);
        model.hashCode = "v1";
        Load(model);
        Assert.NotEmpty(ShownNodes(model));

        model.enabled = false;
        Engine.Step();
        // Disabling the model removes all of its node objects.
        Assert.Equal(0, model.transform.childCount);
        // Named by its hashCode the model comes from the cache, not the deleted file.
        File.Delete(copy);
        model.enabled = true;
        Load(model);
        Assert.NotEmpty(ShownNodes(model));
        // The add event fires on each load and the remove event on the disable.
        Assert.Equal(new[] { "add", "remove", "add" }, events);
    }

    [Fact]
    public void OcclusionHidesNodesNoRayHitsAndFollowsTheViewerCamera()
    {
        var controller = Controller(new Vector3(0, 0, -5));
        var config = controller.streamControllerMonobehaviourConfiguration;
        // With timeSlicing 10, the occlusion rays are spread over 10 frames, 64 per frame.
        config.timeSlicing = 10;
        config.raysPerFrame = 64;
        var model = Stream(controller, Model(("Box", -1, 0, 2)));
        Load(model);
        var box = model.transform.Find("Box");
        // The node is put on the PolygonStreaming layer and given a MeshCollider so that the
        // occlusion rays can hit it.
        Assert.Equal(LayerMask.NameToLayer("PolygonStreaming"), box.gameObject.layer);
        Assert.NotNull(box.GetComponent<MeshCollider>());

        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(20, 20, 0.1f);
        // The wall at z = -3 stands between the camera at -5 and the front face of the box at -1.
        wall.transform.position = new Vector3(0, 0, -3);
        // Twelve steps cover a full slice of ten frames with some spare.
        Engine.Step(12);
        Assert.False(box.GetComponent<MeshRenderer>().enabled);
        // Another controller going (its scene unloading) leaves the shared culler to this one.
        var second = new GameObject("Second").AddComponent<StreamController>();
        Engine.Step();
        UnityEngine.Object.Destroy(second.gameObject);
        Engine.Step(12);
        Assert.False(box.GetComponent<MeshRenderer>().enabled);
        UnityEngine.Object.Destroy(wall.gameObject);
        Engine.Step(4);
        // The box is shown again within four frames, sooner than a full slice.
        Assert.True(box.GetComponent<MeshRenderer>().enabled);

        // A new viewer camera: nothing is hidden until its rays had a full time slice.
        wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(20, 20, 0.1f);
        wall.transform.position = new Vector3(0, 0, -3);
        Engine.Step(12);
        var other = new GameObject("Other").AddComponent<Camera>();
        other.transform.position = new Vector3(0, 0, -5);
        config.viewerCamera = other;
        // After two frames the new camera has not finished a slice, so the box stays visible even
        // though the wall blocks it.
        Engine.Step(2);
        Assert.True(box.GetComponent<MeshRenderer>().enabled);
        Assert.Same(other, model.m_implementation.ViewerCamera);
        Engine.Step(10);
        Assert.False(box.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void WithoutTheLayerStreamsWithoutCullingOnTheMainCamera()
    {
        // This boots the VRMeeting project, where the PolygonStreaming layer is not defined.
        Engine.Boot(Path.Combine(Host.RepoRoot, "VRMeeting"));
        var controller = Controller(new Vector3(0, 0, -40));
        var model = Stream(controller, TwoRoots);
        Load(model);
        Assert.Contains(Engine.Log, l => l.type == LogType.Warning && l.message.Contains("Defaulting to Camera.main"));
        Assert.Contains(Engine.Log, l => l.type == LogType.Error && l.message.Contains("PolygonStreaming layer not found"));
        Assert.Same(Camera.main, controller.streamControllerMonobehaviourConfiguration.viewerCamera);
        // Streaming still works without the layer: at -40 both roots are shown coarse.
        Assert.Equal(new[] { "Far", "Near" }, ShownNodes(model));
        // Without the layer, no colliders are added.
        Assert.Empty(model.GetComponentsInChildren<Collider>());
    }

    [Fact]
    public void FetchColliderMeshGivesTheCoarseMesh()
    {
        var task = StreamingModel.FetchColliderMesh(TwoRoots);
        Assert.True(Engine.RunUntil(() => task.IsCompleted));
        Mesh mesh = task.Result;
        // Only the two roots are in the mesh: 2 × 8 vertices and 2 × 36 indices.
        Assert.Equal(16, mesh.vertices.Length);
        Assert.Equal(72, mesh.triangles.Length);
        // Far's cube is centred at z = 6 and reaches 6.5.
        Assert.Equal(6.5f, mesh.bounds.max.z, 4);

        var bad = StreamingModel.FetchColliderMesh("file:///nowhere/model.glb");
        Assert.True(Engine.RunUntil(() => bad.IsCompleted));
        Assert.True(bad.IsFaulted);
    }

    [Fact]
    public void DebuggerShowsTheStatisticsOfTheSample()
    {
        var controller = Controller(new Vector3(0, 0, -3));
        var model = Stream(controller, new Uri(Path.Combine(Host.RepoRoot, "example", "sample.gltf")).AbsoluteUri);
        var debugger = model.gameObject.AddComponent<StreamingModelDebugger>();
        debugger.model = model;
        debugger.streamController = controller;
        debugger.textElementToUpdate = new GameObject("Text").AddComponent<Text>();
        Load(model);
        Engine.Step();
        // The text shows shown triangles against the budget, shown nodes against all nodes, and
        // the number and size of downloads.
        Assert.Equal("Triangles: 24 / 1000000\nNodes: 2 / 3\nDownloads: 1 (0.9 KB)", debugger.textElementToUpdate.text);

        // The example's "camera" command: the viewer camera moved far away shows the root alone.
        controller.streamControllerMonobehaviourConfiguration.viewerCamera.transform.position = new Vector3(0, 0, -5000);
        Engine.Step();
        // Seen from 5000 m away, only the 12-triangle root is shown.
        Assert.StartsWith("Triangles: 12 / 1000000\nNodes: 1 / 3", debugger.textElementToUpdate.text);
        Assert.DoesNotContain(Engine.Log, l => l.type == LogType.Exception);
    }
}
