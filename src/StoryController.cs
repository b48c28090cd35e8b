/*
 * Keeps an ordered list of dialogs and the index of the current one. Show sets the index,
 * activates this object and shows that dialog. Next and HasNext advance until the last entry, and
 * Hide hides every dialog and the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryController : MonoBehaviour
{
    /// <summary>
    /// Dialogs of the story;
    /// </summary>
    public List<DialogController> Dialogs;

    private int _currentDialogIndex;

    public event System.Action StoryEnded;

    /// <summary>
    /// Initialization;
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// Initialization;
    /// </summary>
    void Start()
    {
    }

    public DialogController Show(int index = 0)
    {
        // The index is not checked. An index outside the list makes GetCurrentDialog throw from
        // the list indexer.
        _currentDialogIndex = index;
        gameObject.SetActive(true);
        DialogController dialog= GetCurrentDialog();
        dialog.Show();
        return dialog;
    }


    public bool Next(out DialogController dialog)
    {
        // Advances only while the index is below the last position. With 3 dialogs, index 2
        // returns false with a null dialog, and an empty list also returns false since Count - 1
        // is -1.
        if (_currentDialogIndex < Dialogs.Count - 1)
        {
            _currentDialogIndex++;
            dialog=Show(_currentDialogIndex);
            return true;
        }
        else
        {
            dialog = null;
            return false;
        }
    }

    public bool HasNext()
    {
        if (_currentDialogIndex < Dialogs.Count - 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Hide()
    {
        // Every dialog is hidden, not only the current one.
        foreach (var t in Dialogs)
        {
            t.Hide();
        }

        gameObject.SetActive(false);
    }

    public DialogController GetCurrentDialog()
    {
        return Dialogs[_currentDialogIndex];
    }
}
