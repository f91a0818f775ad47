// Stand-in for the native dialog plugin's DialogManager (an outside plugin, not in this repo): the
// Android system dialog is printed as `[Dialog] message` and answered at once with its first
// button (true).
public class DialogManager
{
    static DialogManager s_instance;

    public static DialogManager Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = new DialogManager();
            return s_instance;
        }
    }

    /// <summary>The button labels of the next dialogs; a printed dialog shows none.</summary>
    public void SetLabel(string decide, string cancel, string close)
    {
    }

    /// <summary>A one-button dialog; answered with its button.</summary>
    public void ShowSubmitDialog(string msg, System.Action<bool> del)
    {
        System.Console.Out.WriteLine("[Dialog] " + msg);
        del(true);
    }

    /// <summary>A two-button dialog; answered with its first button.</summary>
    public void ShowSelectDialog(string msg, System.Action<bool> del)
    {
        System.Console.Out.WriteLine("[Dialog] " + msg);
        del(true);
    }
}
