using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorvelin.Tests
{
    // What the start builds, for tests: an empty engine with the start's scene table, a fresh player-data folder and no store set up yet.
    public static class TestEngine
    {
        public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "lorvelin-tests-" + Environment.ProcessId);

        public static void Reset()
        {
            Headless.Reset();
            IAPManager.m_StoreController = null;   // the store stays set up for the process, as on a device
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
            Environment.SetEnvironmentVariable("LORVELIN_DATA", DataDir);
            SceneTable.Register();
        }

        // A new player's start, on a device of its own and a fresh title server, run to the main menu.
        public static void NewPlayer(string name)
        {
            Environment.SetEnvironmentVariable("LORVELIN_DEVICE_ID", name + "-" + Guid.NewGuid().ToString("N"));
            Boot("LoginScene");
            PlayFab.Internal.TitleServer.Reset(Path.Combine(Path.GetTempPath(), name + "-test-" + Environment.ProcessId + ".json"));
            Headless.Run(10);
        }

        // The player quits and starts the game again on the same device.
        public static void Restart()
        {
            Headless.Quit();
            Headless.Reset();
            SceneTable.Register();
            Headless.LoadScene("LoginScene");
            Headless.Run(10);
        }

        // Reset, load a scene of the table and run its first frame.
        public static void Boot(string scene)
        {
            Reset();
            Headless.LoadScene(scene);
            Headless.Step();
        }
    }
}
