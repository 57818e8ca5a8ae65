/*
 * Runs small scene components inside a World and checks what they do to the hierarchy under "UI
 * Root". It then loads the OnlineUpdate level and checks its download by reading standard error
 * and the persistent data folder. World.Run advances time, World.Tick processes one frame and
 * World.Find resolves slash-separated paths, so each assertion sits after the step that should
 * have taken effect.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The small scene components as the engine runs them, and OnlineUpdate's download.</summary>
public class ComponentTests
{
    [Fact]
    public void TheSmallComponentsHideRemoveAndShowTheirObjects()
    {
        using (World w = new World(false))
        {
            GameObject root = new GameObject("UI Root");
            GameObject hidden = NGUITools.AddChild(root);
            hidden.name = "Hidden";
            hidden.AddComponent<DeActive>().Run();
            Assert.False(hidden.activeSelf);

            GameObject gone = NGUITools.AddChild(root);
            gone.name = "Gone";
            gone.AddComponent<Destroy>().delay = 0.5f;
            GameObject ani = NGUITools.AddChild(root);
            ani.name = "Ani";
            UIPlayAnimation play = ani.AddComponent<UIPlayAnimation>();
            ani.AddComponent<RemoveAni>().delay = 0.5f;
            // This run stops before the 0.5-second delays, so both objects are untouched; the
            // later Run(0.6) takes the total to 0.8 seconds, past them.
            w.Run(0.2);
            Assert.NotNull(World.Find("UI Root/Gone"));
            Assert.True(play.enabled);
            w.Run(0.6);
            Assert.Null(World.Find("UI Root/Gone"));
            // RemoveAni only disables the animation component and leaves its object in place,
            // unlike Destroy.
            Assert.False(play.enabled);
            Assert.NotNull(World.Find("UI Root/Ani"));

            UILoader.load("Prefab/StageBreak", root).GetComponent<StageBreak>().Close();
            SkillNameFx.Show(root, "剑气纵横");
            Assert.Equal("剑气纵横", World.Text("UI Root/SkillName(Clone)/Label"));
            World.Find("UI Root/SkillName(Clone)").SendMessage("Close");     // the prefab's own SkillNameFx
            // The frame lets the pending destructions from Close take effect before the Null
            // checks.
            w.Tick();
            Assert.Null(World.Find("UI Root/StageBreak(Clone)"));
            Assert.Null(World.Find("UI Root/SkillName(Clone)"));
        }
    }

    [Fact]
    public void OnlineUpdateSavesTheConfiguredDownloadAndStopsPolling()
    {
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        using (World w = new World())
        {
            try
            {
                w.Launch();
                // Error output is swapped only after Launch, so the log holds just the update's
                // messages; the finally block restores it even if the wait below fails.
                Console.SetError(TextWriter.Synchronized(log));
                Application.LoadLevel("OnlineUpdate");
                w.RunUntil(() => log.ToString().Contains("repeat task has been cancelled."), 10);
                // The extra 1.2 seconds after cancellation gives a late poll time to appear, so
                // the single "is done." line shows that polling really stopped.
                w.Run(1.2);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.DoesNotContain("Download Error", log.ToString());
            Assert.Equal(File.ReadAllBytes(Path.Combine(World.Root, "data/update/data/products.json")),
                File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "products.json")));
            Assert.Single(log.ToString().Split('\n'), l => l.Contains("is done."));
        }
    }
}
