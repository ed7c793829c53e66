// Stand-in for Master Server Kit's dialog windows: a list of the current scene's open dialogs, printed as they open.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MasterServerKit
{
    public class Window
    {
        public string name;
        public string title;
        public string text;
    }

    public class WindowManager
    {
        public static readonly WindowManager Instance = new WindowManager();

        // The dialogs open in the current scene, oldest first.
        public static readonly List<Window> openWindows = new List<Window>();

        internal static void Open(string name, string title, string text)
        {
            // Subscribing again after removing keeps one subscription, even if the scene manager was reset.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            openWindows.Add(new Window { name = name, title = title, text = text });
            Debug.Log("[dialog] " + (title == null ? "" : title + ": ") + text);
        }

        // Closes the newest open window with that name.
        public void CloseWindow(string windowName)
        {
            int i = openWindows.FindLastIndex(w => w.name == windowName);
            if (i >= 0)
                openWindows.RemoveAt(i);
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            openWindows.Clear();
        }
    }

    public static class WindowUtils
    {
        public static void OpenLoadingDialog(string text)
        {
            WindowManager.Open("Client_LoadingDialog", null, text);
        }

        public static void OpenAlertDialog(string title, string text)
        {
            WindowManager.Open("Client_AlertDialog", title, text);
        }
    }
}
