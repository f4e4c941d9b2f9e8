// Stand-in for the native pop-up plugin: it prints the dialog with its buttons and keeps the
// callback until the dialog is answered.
using System;
using UnityEngine;

public class DialogManager
{
    public static readonly DialogManager Instance = new DialogManager();

    private static string decide = "Yes", cancel = "No";
    private static Action<bool> open;

    public void SetLabel(string decide, string cancel, string close)
    {
        DialogManager.decide = decide;
        DialogManager.cancel = cancel;
    }

    public void ShowSelectDialog(string title, string message, Action<bool> callback)
    {
        open = callback;
        Debug.Log("Dialog: " + title + " | " + message + " [" + decide + "] [" + cancel + "]");
    }

    /// <summary>Answers the open dialog; false when none is open.</summary>
    public static bool Answer(bool yes)
    {
        Action<bool> callback = open;
        open = null;
        if (callback == null) return false;
        callback(yes);
        return true;
    }
}
